/*
 * Exercises the image control end to end. Each fact goes through Run, which builds a form holding
 * the control at a fixed size and position, shows it, lets layout settle and usually connects,
 * then hands the device folder and control to the test body. Helpers read the result back from the
 * control's single PictureBox and scroll bars, from what the box actually draws, and from the
 * device log. DataEvents are collected in m_events, and their count is how tests learn that an
 * asynchronous capture has finished. Keys and mouse moves arrive as real desktop input, so the
 * form must be shown and focused before they are sent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.SDK;
using Xunit;
using ImgCtl = Honeywell.WinForms.JALRIVO.ImageControl.ImageControl;

namespace Honeywell.WinForms.JALRIVO.Tests
{
    /// <summary>
    /// One test per ImageControl job, through the control on a form shown under Xvfb, with the
    /// imager and user32 stand-ins; keys and mouse come from xdotool.
    /// </summary>
    public class ImageControlTests
    {
        /// <summary>
        /// Control size used by Run. The 300 x 200 large picture exceeds it both ways, so both bars
        /// are needed, and box bounds are checked against it.
        /// </summary>
        const int W = 200, H = 150;
        /// <summary>
        /// DataEvents from the current test in arrival order. xUnit builds a new class instance for
        /// each fact, so the list starts empty every time.
        /// </summary>
        readonly List<DataEvent> m_events = new List<DataEvent>();

        /// <summary>
        /// Runs the test on a device folder and a shown form holding the control (W x H at 10, 10),
        /// past the control's first layout tick, connected to COM3 unless told not to; DataEvents
        /// are collected in m_events.
        /// </summary>
        void Run(Action<TestDevice, ImgCtl> test, bool bConnect = true)
        {
            using (TestDevice dev = new TestDevice(""))
            using (Form form = new Form())
            {
                ImgCtl ctl = new ImgCtl();
                // The client area leaves room right of the control, where a focus test puts a
                // TextBox at x = W + 20, plus a 10-pixel margin below.
                form.ClientSize = new Size(W + 170, H + 20);
                ctl.Location = new Point(10, 10);
                ctl.Size = new Size(W, H);
                form.Controls.Add(ctl);
                // Subscribed before Show and Connect so that no event raised during setup or the
                // test is lost.
                ctl.DataEvent += (o, e) => m_events.Add(e);
                form.Show();
                // A condition that never holds makes Pump just run events for 200 ms, so control
                // geometry is settled before any test reads it.
                TestDevice.Pump(() => false, 200);
                // Tests of connecting, or of behaviour while disconnected, pass false and start
                // unconnected.
                if (bConnect)
                    ctl.Connect(eCommPort.COM3);
                test(dev, ctl);
            }
        }

        /// <summary>
        /// Replaces the device's picture with a 300 x 200 horizontal gray ramp, larger than the control.
        /// </summary>
        static byte[] LargePicture(TestDevice dev)
        {
            // One byte per pixel, row after row. i % 300 is the column, so every row is the same
            // ramp: column 0 gives 0, column 150 gives 150*255/300 = 127, and column 299 gives 254
            // after truncation.
            byte[] pixels = new byte[300 * 200];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)(i % 300 * 255 / 300);
            // Binary PGM: the P5 header gives width 300, height 200 and maximum 255, and the raw
            // pixels follow directly. The device serves this file as its next picture.
            File.WriteAllBytes(dev.PathOf("image.pgm"), Encoding.ASCII.GetBytes("P5\n300 200\n255\n").Concat(pixels).ToArray());
            // Returned so that tests can compare drawn colours against the source ramp.
            return pixels;
        }

        /// <summary>
        /// Each helper expects exactly one child of its type, and Single throws if there are none
        /// or several.
        /// </summary>
        static PictureBox Box(ImgCtl ctl) { return ctl.Controls.OfType<PictureBox>().Single(); }
        static HScrollBar HBar(ImgCtl ctl) { return ctl.Controls.OfType<HScrollBar>().Single(); }
        static VScrollBar VBar(ImgCtl ctl) { return ctl.Controls.OfType<VScrollBar>().Single(); }

        /// <summary>
        /// Checks only visibility; a bar can exist and still be hidden.
        /// </summary>
        static void AssertBars(ImgCtl ctl, bool bHorizontal, bool bVertical)
        {
            Assert.Equal(bHorizontal, HBar(ctl).Visible);
            Assert.Equal(bVertical, VBar(ctl).Visible);
        }

        /// <summary>
        /// The colour that the picture box draws at (x, y).
        /// </summary>
        static Color Drawn(ImgCtl ctl, int x, int y)
        {
            // Renders the box's current look into an off-screen bitmap of the box's own size, so x
            // and y are box coordinates, not control coordinates.
            using (Bitmap bmp = new Bitmap(Box(ctl).Width, Box(ctl).Height))
            {
                Box(ctl).DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                return bmp.GetPixel(x, y);
            }
        }

        /// <summary>
        /// Box position for a picture smaller than the control: half the spare width and height,
        /// using integer division.
        /// </summary>
        static readonly Point Centred = new Point((W - TestDevice.Width) / 2, (H - TestDevice.Height) / 2);

        [Fact]
        public void ConnectFormsReadBackThePortOpened()
        {
            Run((dev, ctl) =>
            {
                // Called with no port, Connect is expected to open COM3.
                ctl.Connect();
                Assert.True(ctl.IsConnected());
                Assert.Equal(eCommPort.COM3, ctl.commPort);
                ctl.Disconnect();
                Assert.False(ctl.IsConnected());
                ctl.Connect(eCommPort.COM5);
                Assert.Equal(eCommPort.COM5, ctl.commPort);
                // Connecting while on COM5 must close COM5 first, which the log prefix checked
                // below confirms.
                ctl.Connect(eCommPort.COM3, new SerialPortConfig());
                Assert.Equal(eCommPort.COM3, ctl.commPort);
                // COM7 is not among the device's ports, so Connect throws with the
                // failed-to-connect code rather than returning.
                ImagerException e = Assert.Throws<ImagerException>(() => ctl.Connect(eCommPort.COM7));
                Assert.Equal(ImagerResult.RESULT_ERR_FAILED_TO_CONNECT, e.ResultCode);
                // StartsWith leaves unchecked whatever the failed COM7 attempt adds to the log.
                Assert.StartsWith("connect COM3\ndisconnect COM3\nconnect COM5\ndisconnect COM5\nconnect COM3", dev.Log);
            }, false);
        }

        [Fact]
        public void CaptureImageShowsTheSmallPictureCentredAndIgnoresACallWhileBusy()
        {
            Run((dev, ctl) =>
            {
                // The blocking call returns only after the picture is stored, so ImgData and Image
                // can be checked at once.
                ctl.CaptureImage(null, null);
                Assert.Equal(dev.Pixels, ctl.ImgData.buffer);
                // Pixel (33, 7) is row 7, column 33 of the row-major buffer, and its green channel
                // must equal that source byte.
                Assert.Equal(dev.Pixels[7 * TestDevice.Width + 33], ((Bitmap)ctl.Image).GetPixel(33, 7).G);
                // A picture smaller than the control keeps its own size at the centred position,
                // and no bar shows.
                Assert.Equal(new Rectangle(Centred, new Size(TestDevice.Width, TestDevice.Height)), Box(ctl).Bounds);
                AssertBars(ctl, false, false);

                LargePicture(dev);
                // A blocking capture requested while the no-wait one runs must return without
                // capturing. ImgData keeps the old width until the first capture's DataEvent
                // brings the 300-pixel picture.
                ctl.CaptureImageNoWait(null, null);
                ctl.CaptureImage(null, null);
                Assert.Equal(TestDevice.Width, ctl.ImgData.imgWidth);
                Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                Assert.Equal(300, ctl.ImgData.imgWidth);
            });
        }

        [Fact]
        public void LargerPictureGetsTheScrollBarsThatImgScrollBarsChooses()
        {
            Run((dev, ctl) =>
            {
                LargePicture(dev);
                ctl.CaptureImage(null, null);
                AssertBars(ctl, true, true);
                // With both bars shown, the box fills the control less each bar's thickness and
                // one more pixel each way.
                Assert.Equal(new Size(W - VBar(ctl).Width - 1, H - HBar(ctl).Height - 1), Box(ctl).Size);
                // Each ImgScrollBars change lays out again at once, so the checks follow without
                // pumping.
                ctl.ImgScrollBars = ScrollBars.Vertical;
                AssertBars(ctl, false, true);
                ctl.ImgScrollBars = ScrollBars.Horizontal;
                AssertBars(ctl, true, false);
                ctl.ImgScrollBars = ScrollBars.None;
                AssertBars(ctl, false, false);
                // With no bars, the box takes the whole control from the origin and crops the
                // picture.
                Assert.Equal(new Rectangle(0, 0, W, H), Box(ctl).Bounds);
            });
        }

        [Fact]
        public void ImageDisplayModesPlaceThePicture()
        {
            Run((dev, ctl) =>
            {
                byte[] pixels = LargePicture(dev);
                ctl.CaptureImage(null, null);
                // Centered mode lays the picture out without bars or scrolling, in a box the size
                // of the control.
                ctl.ImageDisplay = ImgCtl.ImageDisplayMode.Centered;
                AssertBars(ctl, false, false);
                Assert.Equal(new Rectangle(0, 0, W, H), Box(ctl).Bounds);
                // Each row is the same ramp, so pixels[20 + 50] is column 70. The 300-wide picture
                // centred in 200 is offset by 50, so box column 20 shows picture column 70. The
                // tolerance of 4 allows for drawing differences.
                Assert.InRange(Drawn(ctl, 20, 60).G - pixels[20 + (300 - W) / 2], -4, 4);
                ctl.ImageDisplay = ImgCtl.ImageDisplayMode.ScaledToFit;
                AssertBars(ctl, false, false);
                // Fitting 300 x 200 into 200 x 150 scales by 200/300, so box column 20 shows
                // picture column 20*300/200 = 30. The tolerance is wider because of interpolation.
                Assert.InRange(Drawn(ctl, 20, 60).G - pixels[20 * 300 / W], -6, 6);
            });
        }

        [Fact]
        public void CaptureImageNoWaitAndRetrieveLastImageRaiseDataEvent()
        {
            Run((dev, ctl) =>
            {
                ctl.CaptureImageNoWait(null, null);
                // The no-wait call returns before the picture arrives, so Image is still null.
                Assert.Null(ctl.Image);
                Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                Assert.Equal(EventType.ET_IMAGE, m_events[0].EventType);
                Assert.Equal(dev.Pixels, ctl.ImgData.buffer);
                Assert.NotNull(ctl.Image);

                // With the image file gone a new capture would fail, yet the retrieves must still
                // return the earlier picture.
                File.Delete(dev.PathOf("image.pgm"));
                ctl.RetrieveLastImageNoWait(null);
                Assert.True(TestDevice.Pump(() => m_events.Count == 2));
                Assert.Equal(dev.Pixels, ctl.ImgData.buffer);
                // Clearing the box's image first shows that the blocking retrieve puts the picture
                // back.
                Box(ctl).Image = null;
                ctl.RetrieveLastImage(null);
                Assert.Equal(dev.Pixels, ctl.ImgData.buffer);
                Assert.NotNull(ctl.Image);
            });
        }

        [Fact]
        public void TriggerKeyCapturesOnlyWhileTheControlHasFocus()
        {
            Run((dev, ctl) =>
            {
                TextBox other = new TextBox();
                other.Location = new Point(W + 20, 10);
                ctl.Parent.Controls.Add(other);
                // The form's window must hold desktop input focus before Focus() calls and key
                // presses have any effect.
                TestDevice.Xdotool("windowfocus --sync " + ctl.Parent.Handle);
                ctl.Focus();
                TestDevice.Xdotool("key F9");
                // Run did not connect, so F9 on the focused control raises nothing within 300 ms.
                Assert.False(TestDevice.Pump(() => m_events.Count > 0, 300));
                ctl.Connect(eCommPort.COM3);
                other.Focus();
                TestDevice.Xdotool("key F9");
                // Connected but not focused: still nothing.
                Assert.False(TestDevice.Pump(() => m_events.Count > 0, 300));
                ctl.Focus();
                TestDevice.Xdotool("key F9");
                // Connected and focused: one press gives one event with the device picture. A
                // second press gives a second event, so the key keeps working.
                Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                Assert.Equal(dev.Pixels, ctl.ImgData.buffer);
                TestDevice.Xdotool("key F9");
                Assert.True(TestDevice.Pump(() => m_events.Count == 2));
            }, false);
        }

        [Fact]
        public void LocalHotKeyCapturesWithoutFocus()
        {
            Run((dev, ctl) =>
            {
                // Setting LocalHotKey makes F8 trigger a capture with no focus given to the
                // control.
                ctl.LocalHotKey = TriggerKeys.TK_F8;
                TestDevice.Xdotool("key F8");
                Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                Assert.Equal(dev.Pixels, ctl.ImgData.buffer);
                // TK_NONE removes the hotkey, and the 500 ms wait checks that no second event
                // arrives.
                ctl.LocalHotKey = TriggerKeys.TK_NONE;
                TestDevice.Xdotool("key F8");
                Assert.False(TestDevice.Pump(() => m_events.Count > 1, 500));
            });
        }

        [Fact]
        public void CaptureWhoseImageIsDroppedWhileInactiveLeavesTheControlFreeOnReactivation()
        {
            Run((dev, ctl) =>
            {
                // The hotkey's key-up goes to another control, as when the control lacks focus.
                TextBox other = new TextBox();
                ctl.Parent.Controls.Add(other);
                other.Focus();
                ctl.LocalHotKey = TriggerKeys.TK_F8;
                // The transfer progress, posted ahead of the image, makes the control inactive.
                bool bDrop = false;
                // Each progress event sets ControlActive to the opposite of bDrop. In the dropping
                // round the control goes inactive before its picture arrives; in the other round
                // it stays active.
                ctl.TransferProgressEvent += (o, e) => ctl.ControlActive = !bDrop;
                // The no-wait call and the hotkey are both run through the same drop-then-recover
                // sequence.
                foreach (Action start in new Action[] { () => ctl.CaptureImageNoWait(null, null), () => TestDevice.Xdotool("key F8") })
                {
                    bDrop = true;
                    start();
                    Assert.True(TestDevice.Pump(() => !ctl.ControlActive));
                    // The extra 300 ms gives a dropped picture time to raise a DataEvent, if it
                    // were going to.
                    TestDevice.Pump(() => false, 300);
                    Assert.Empty(m_events);
                    bDrop = false;
                    // After reactivation the same start must work again and give exactly one
                    // event, so the dropped capture left nothing pending.
                    ctl.ControlActive = true;
                    start();
                    Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                    // Cleared so that the next start's round counts from zero.
                    m_events.Clear();
                }
            });
        }

        [Fact]
        public void DragInNormalModePansThePictureAndMovesTheScrollBars()
        {
            Run((dev, ctl) =>
            {
                LargePicture(dev);
                ctl.CaptureImage(null, null);
                // Screen coordinates of the control's centre, because the real pointer is moved.
                Point p = ctl.PointToScreen(new Point(W / 2, H / 2));
                // Press at the centre, drag by (-20, -10) and then to (-40, -30) in total, and
                // release. Each step gets 100 ms so the control handles it before the next.
                foreach (string strStep in new[] { "mousemove " + p.X + " " + p.Y, "mousedown 1",
                    "mousemove " + (p.X - 20) + " " + (p.Y - 10), "mousemove " + (p.X - 40) + " " + (p.Y - 30), "mouseup 1" })
                {
                    TestDevice.Xdotool(strStep);
                    TestDevice.Pump(() => false, 100);
                }
                // Dragging left by 40 and up by 30 moves the box to (-40, -30), and the bars take
                // the matching positive values.
                Assert.Equal(new Point(-40, -30), Box(ctl).Location);
                Assert.Equal(40, HBar(ctl).Value);
                Assert.Equal(30, VBar(ctl).Value);
            });
        }

        [Fact]
        public void ScrollBarPositionsAreSavedRestoredAndRefreshed()
        {
            Run((dev, ctl) =>
            {
                LargePicture(dev);
                ctl.CaptureImage(null, null);
                // Setting a bar's value moves the box by minus that value.
                HBar(ctl).Value = 50;
                VBar(ctl).Value = 20;
                Assert.Equal(new Point(-50, -20), Box(ctl).Location);
                ctl.SaveScrollBarPositions();
                // A new capture shows the picture from the origin again.
                ctl.CaptureImage(null, null);
                Assert.Equal(Point.Empty, Box(ctl).Location);
                // Restore brings back the saved 50 and 20, and the box follows.
                ctl.RestoreScrollBarPositions();
                Assert.Equal(50, HBar(ctl).Value);
                Assert.Equal(new Point(-50, -20), Box(ctl).Location);
                // RefreshImage shows the picture from the start, with the bars back at zero.
                ctl.RefreshImage();
                Assert.Equal(0, HBar(ctl).Value);
                Assert.Equal(Point.Empty, Box(ctl).Location);
            });
        }

        [Fact]
        public void ImageSizeLocationAndBackColorLayOutThePicture()
        {
            Run((dev, ctl) =>
            {
                // With DisplayImageInControl off, a capture fills ImgData but sets no Image.
                ctl.DisplayImageInControl = false;
                ctl.CaptureImage(null, null);
                Assert.Null(ctl.Image);
                // Assigning Image by hand lays the picture out like a captured one, centred.
                ctl.Image = ImageFromBuffer.GetImageFromBuffer(TestDevice.Width, TestDevice.Height, ctl.ImgData.buffer);
                Assert.Equal(Centred, Box(ctl).Location);
                // Shrinking the control below the picture's size brings both bars; going back to W
                // x H removes them.
                ctl.Size = new Size(30, 20);
                AssertBars(ctl, true, true);
                ctl.Size = new Size(W, H);
                // Moving the control leaves the box's position inside it unchanged.
                ctl.Location = new Point(60, 0);
                Assert.Equal(Centred, Box(ctl).Location);
                AssertBars(ctl, false, false);

                // In Centered mode the box spans the control. The test expects (5, 5) to lie
                // outside the smaller picture, where BackColor shows.
                ctl.BackColor = Color.Red;
                ctl.ImageDisplay = ImgCtl.ImageDisplayMode.Centered;
                Assert.Equal(Color.Red.ToArgb(), Drawn(ctl, 5, 5).ToArgb());
            });
        }

        [Fact]
        public void TextMessageRaisesDataEventAndCancelIOEndsTheCapture()
        {
            // A second SDK instance on the same imager starts a barcode capture that the control
            // did not start.
            using (ImagerSdk other = new ImagerSdk())
            {
                Run((dev, ctl) =>
                {
                    // Another SDK user on the same imager scans; its text message reaches the control.
                    CBarcodeEvent barcode = null;
                    other.barcodeEvent += (o, e) => barcode = e;
                    // The scan holds only a TEXT line, so the other instance's capture raises a
                    // text message and keeps waiting under its 60-second timeout.
                    File.WriteAllText(dev.PathOf("scan"), "TEXT battery low\n");
                    other.Connect(eCommPort.COM3);
                    other.CaptureBarcodeNoWait(60000);
                    Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                    Assert.Equal(EventType.ET_TEXT_MSG, m_events[0].EventType);
                    Assert.Equal("battery low", ctl.TextMsgData.message);
                    // CancelIO on the control ends that capture too, which reports
                    // RESULT_ERR_CANCEL within 2 s.
                    ctl.CancelIO();
                    Assert.True(TestDevice.Pump(() => barcode != null, 2000));
                    Assert.Equal(ImagerResult.RESULT_ERR_CANCEL, barcode.nResult);
                });
            }
        }

        [Fact]
        public void UpgradesRaiseFlashingAndProgressEvents()
        {
            Run((dev, ctl) =>
            {
                List<CFlashingEvent> flashing = new List<CFlashingEvent>();
                List<CTransferProgress> progress = new List<CTransferProgress>();
                ctl.FlashingStatusEvent += (o, e) => flashing.Add(e);
                ctl.TransferProgressEvent += (o, e) => progress.Add(e);
                // 3000 zero bytes; the log line checked below includes this size.
                File.WriteAllBytes(dev.PathOf("fw.bin"), new byte[3000]);
                ctl.UpgradeFirmware(dev.PathOf("fw.bin"));
                Assert.Equal(100, progress.Last().PercentComplete);
                ctl.UpgradeBootCode(dev.PathOf("fw.bin"));
                // Each upgrade gives a start and an end flashing event, in this order: firmware
                // gives (True, False) then (False, False), and boot code gives (True, True) then
                // (False, False).
                Assert.Equal(new[] { "True False", "False False", "True True", "False False" },
                             flashing.Select(e => e.IsFlashing + " " + e.FlashingBootCode));
                Assert.Contains("firmware flashed " + dev.PathOf("fw.bin") + " 3000 bytes\nboot code flashed", dev.Log);
                // A missing file throws the bad-file code.
                ImagerException e2 = Assert.Throws<ImagerException>(() => ctl.UpgradeFirmware(dev.PathOf("none.bin")));
                Assert.Equal(ImagerResult.RESULT_ERR_BAD_FILE, e2.ResultCode);
            });
        }

        [Fact]
        public void CommandsReachTheImager()
        {
            Run((dev, ctl) =>
            {
                ctl.SendActionCommand(ActionType.ACTION_ILLUMINATION, EnableState.DISABLE);
                ctl.SendBeepCommand(BeepMode.BEEPMODE_ACTION);
                byte[] reply = new byte[8];
                int nReplyLen = 0;
                // true asks for a reply. The device echoes the two bytes and adds 0x06, and
                // nReplyLen is set to 3.
                ctl.SendCommand(new byte[] { 0x16, 0x4D }, true, reply, ref nReplyLen);
                Assert.Equal(new byte[] { 0x16, 0x4D, 0x06 }, reply.Take(nReplyLen).ToArray());
                // EndsWith: these three calls must be the last log entries, in order, with bytes
                // in hex.
                Assert.EndsWith("action ACTION_ILLUMINATION DISABLE\nbeep BEEPMODE_ACTION\ncommand len=2 raw=1 16 4D\n", dev.Log);
            });
        }

        /// <summary>
        /// The files opened in a folder since the last call (inotify), so a test sees which wave
        /// file the PlaySound stand-in opened.
        /// </summary>
        sealed class OpenWatch : IDisposable
        {
            [DllImport("libc")] static extern int inotify_init1(int nFlags);
            [DllImport("libc")] static extern int inotify_add_watch(int fd, string strPath, uint nMask);
            [DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr n);
            [DllImport("libc")] static extern int close(int fd);
            /// <summary>
            /// Non-blocking, so read returns a non-positive value instead of waiting when no event
            /// is queued.
            /// </summary>
            readonly int m_fd = inotify_init1(0x800);   // IN_NONBLOCK

            /// <summary>
            /// Watches only open events in this folder. Events queue from here until Opened drains
            /// them.
            /// </summary>
            public OpenWatch(string strDir) { inotify_add_watch(m_fd, strDir, 0x20); }   // IN_OPEN

            public string Opened()
            {
                StringBuilder sbNames = new StringBuilder();
                byte[] buffer = new byte[4096];
                // Reads until nothing is left, and one read may hold several events.
                for (int n; (n = (int)read(m_fd, buffer, (IntPtr)buffer.Length)) > 0; )
                    for (int i = 0, nLen; i < n; i += 16 + nLen)
                        sbNames.Append(Encoding.ASCII.GetString(buffer, i + 16, nLen = BitConverter.ToInt32(buffer, i + 12)) + " ");
                return sbNames.ToString();
            }

            public void Dispose() { close(m_fd); }
        }

        [Fact]
        public void AutoSoundsPlaysThePassOrFailSound()
        {
            Run((dev, ctl) =>
            {
                // The assignment sets the property and creates an empty file at that path; the
                // test detects playback only by the file being opened.
                File.WriteAllText(ctl.PassSoundWaveFileName = dev.PathOf("pass.wav"), "");
                File.WriteAllText(ctl.NotPassSoundWaveFileName = dev.PathOf("fail.wav"), "");
                using (OpenWatch watch = new OpenWatch(dev.Dir))
                {
                    ctl.CaptureImage(null, null);
                    // A successful capture opens the pass sound.
                    Assert.Contains("pass.wav", watch.Opened());
                    // Without image.pgm the next capture fails with RESULT_ERR_BAD_FILE, and only
                    // the fail sound opens.
                    File.Delete(dev.PathOf("image.pgm"));
                    ctl.CaptureImageNoWait(null, null);
                    Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                    Assert.Equal(ImagerResult.RESULT_ERR_BAD_FILE, m_events[0].nResult);
                    string strOpened = watch.Opened();
                    Assert.True(strOpened.Contains("fail.wav") && !strOpened.Contains("pass.wav"), strOpened);
                    // With AutoSounds off, a further failing capture opens no wave file.
                    ctl.AutoSounds = false;
                    ctl.CaptureImageNoWait(null, null);
                    Assert.True(TestDevice.Pump(() => m_events.Count == 2));
                    Assert.DoesNotContain(".wav", watch.Opened());
                }
            });
        }

        [Fact]
        public void PreviewImageModeShowsThePictureWithoutSound()
        {
            Run((dev, ctl) =>
            {
                File.WriteAllText(ctl.PassSoundWaveFileName = dev.PathOf("pass.wav"), "");
                ctl.PreviewImageMode = true;
                ImageAcquisition acqu = new ImageAcquisition();
                using (OpenWatch watch = new OpenWatch(dev.Dir))
                {
                    ctl.CaptureImageNoWait(acqu, null);
                    // Preview mode leaves the caller's acquisition object with previewImage false.
                    Assert.False(acqu.previewImage);
                    Assert.True(TestDevice.Pump(() => m_events.Count == 1));
                    Assert.Equal(dev.Pixels, ctl.ImgData.buffer);
                    Assert.NotNull(ctl.Image);
                    ctl.CaptureImage(null, null);
                    // Neither the no-wait nor the blocking preview capture opened the pass sound.
                    Assert.DoesNotContain(".wav", watch.Opened());
                }
            });
        }

        [Fact]
        public void GlobalHotKeyCallsTheHandlerUntilUnregistered()
        {
            Run((dev, ctl) =>
            {
                List<CHotKey> keys = new List<CHotKey>();
                // Registration returns true, and the handler receives the key code as HotKey.
                Assert.True(ctl.RegisterGlobalHotKey(Keys.F7, HotKeyModifiers.ModNone, (o, e) => keys.Add(e)));
                TestDevice.Xdotool("key F7");
                Assert.True(TestDevice.Pump(() => keys.Count == 1));
                Assert.Equal((int)Keys.F7, keys[0].HotKey);
                Assert.True(ctl.UnRegisterGlobalHotKey());
                TestDevice.Xdotool("key F7");
                // After unregistering, no second call arrives within 500 ms. Run did not connect,
                // so the global hotkey needs no imager.
                Assert.False(TestDevice.Pump(() => keys.Count > 1, 500));
            }, false);
        }
    }
}
