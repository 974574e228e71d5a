/*
 * Tests exercise SdkComponent and DecodeControl against scripted imager replies passed to
 * TestDevice, checking raised events, the control's displayed text, hotkeys and commands. Shown
 * puts a DecodeControl on a visible form and connects it before a test uses it. Asynchronous
 * results arrive through the message loop, so tests call TestDevice.Pump with a condition and rely
 * on its return value as the result, or pass a condition that never holds to just let messages run
 * for a set time. xdotool sends real key presses. PointAt steers them to the right window, and
 * CharTarget captures what virtual key mode types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.SDK;
using Honeywell.WinForms.JALRIVO.SdkComponent;
using Xunit;
using DecodeCtl = Honeywell.WinForms.JALRIVO.DecodeControl.DecodeControl;

namespace Honeywell.WinForms.JALRIVO.Tests
{
    /// <summary>
    /// The SdkComponent and DecodeControl jobs, on a shown form, against the imager stand-in.
    /// </summary>
    public class DecodeControlTests
    {
        /// <summary>
        /// Each line is one reply, consumed in order: code id, aim id, modifier, then data. The
        /// asserts show "j C 0 AB\x1dC" as AB&lt;GS&gt;C with AimID 67 ('C') and CodeID 106 ('j').
        /// "b E 4 12345" shows as 12345 with AimID 69 ('E') and modifier 4. The blank line gives a
        /// no-decode result, and the TEXT line gives a text message.
        /// </summary>
        const string SCAN = "j C 0 AB\\x1dC\nb E 4 12345\n\nTEXT battery low\nb E 4 678\n";

        static DecodeCtl Shown(Form form)
        {
            DecodeCtl dc = new DecodeCtl();
            // The width gives single-line results room. Connect with no port is expected to pick
            // COM3, as ConnectOpensThePortInEachForm checks.
            dc.Width = 400;
            form.Controls.Add(dc);
            form.Show();
            dc.Connect();
            return dc;
        }

        /// <summary>
        /// Records the WM_CHAR messages it receives.
        /// </summary>
        class CharTarget : Control
        {
            public string Chars = "";

            protected override void WndProc(ref Message m)
            {
                // wParam holds the character code. base.WndProc still runs, so the control handles
                // the message normally as well.
                if (m.Msg == 0x102)
                    Chars += (char)m.WParam.ToInt32();
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Without a window manager the keyboard goes to the window under the pointer.
        /// </summary>
        static void PointAt(Control ctl)
        {
            // Five pixels inside the top-left corner, so the pointer lands on the control itself
            // and not on its edge.
            System.Drawing.Point pos = ctl.PointToScreen(new System.Drawing.Point(5, 5));
            TestDevice.Xdotool("mousemove " + pos.X + " " + pos.Y);
        }

        [Fact]
        public void SdkComponentForwardsTheSdkEvents()
        {
            using (TestDevice dev = new TestDevice("j C 0 AB\\x1dC\nTEXT battery low\nb E 4 678\n"))
            using (SdkComponent.SdkComponent comp = new SdkComponent.SdkComponent())
            {
                List<string> events = new List<string>();
                comp.BarcodeRecieved += (o, e) => events.Add("barcode " + e.BarcodeData.message);
                comp.TextMessageReceived += (o, e) => events.Add("text " + e.Text.message);
                comp.ImageReceived += (o, e) => events.Add("image " + e.Image.imgWidth);
                comp.IQBarcodeReceived += (o, e) => events.Add("iq barcode " + e.BarcodeData.message);
                comp.IQImageRecieved += (o, e) => events.Add("iq image " + e.Image.imgWidth);
                comp.TransferProgressReceived += (o, e) => events.Add("progress");
                comp.FlashingStatusReceived += (o, e) => events.Add("flashing");
                // commPort set on the component must reach its Imager, which the assert after
                // Connect checks.
                comp.commPort = eCommPort.COM5;
                comp.Imager.Connect();
                Assert.Equal(eCommPort.COM5, comp.Imager.commPort);

                comp.Imager.CaptureImageNoWait(null, null);
                // Each NoWait call returns at once. Pump waits for the matching event, and the
                // width in the event text tells which handler fired.
                Assert.True(TestDevice.Pump(() => events.Contains("image 40")));
                IQImageData iq = new IQImageData();
                iq.yOffset = 0;
                iq.width = 10;
                // The IQ image width is expected to follow the requested iq.width of 10.
                comp.Imager.CaptureIntelligentImageNoWait(iq, 1000);
                Assert.True(TestDevice.Pump(() => events.Contains("iq image 10")));
                // The earlier script lines are expected to have produced the IQ barcode and the
                // text message. Those are only checked at the end, once every reply has been
                // consumed.
                comp.Imager.CaptureBarcodeNoWait(1000);
                Assert.True(TestDevice.Pump(() => events.Contains("barcode 678")));
                File.WriteAllBytes(dev.PathOf("fw.bin"), new byte[100]);
                // The upgrade runs to completion in this call, so its progress and flashing events
                // are checked below without pumping.
                comp.Imager.UpgradeFirmware(dev.PathOf("fw.bin"));

                Assert.Contains("iq barcode AB\u001DC", events);
                Assert.Contains("text battery low", events);
                Assert.Contains("progress", events);
                Assert.Contains("flashing", events);
            }
        }

        [Fact]
        public void SdkComponentHotKeyRaisesHotKeyReceivedUntilDisposed()
        {
            using (new TestDevice(SCAN))
            {
                SdkComponent.SdkComponent comp = new SdkComponent.SdkComponent();
                CHotKey pressed = null;
                comp.HotKeyReceived += (o, e) => pressed = e;
                // HotKey and HotKeyModifier together register Shift+F8, so the xdotool press
                // reaches HotKeyReceived.
                comp.HotKey = TriggerKeys.TK_F8;
                comp.HotKeyModifier = HotKeyModifiers.ModShift;
                TestDevice.Xdotool("key shift+F8");
                Assert.True(TestDevice.Pump(() => pressed != null));
                Assert.Equal((int)TriggerKeys.TK_F8, pressed.HotKey);

                // After Dispose, a new ImagerSdk can register the same key and modifier again,
                // showing that Dispose released the registration.
                comp.Dispose();
                using (ImagerSdk sdk = new ImagerSdk())
                    Assert.True(sdk.RegisterLocalHotKey(TriggerKeys.TK_F8, HotKeyModifiers.ModShift, null));
            }
        }

        [Fact]
        public void ConnectOpensThePortInEachForm()
        {
            using (new TestDevice(SCAN))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                Assert.True(dc.IsConnected());
                Assert.Equal(eCommPort.COM3, dc.commPort);
                dc.Disconnect();
                Assert.False(dc.IsConnected());

                // Each Connect overload must update commPort, and connecting to COM7 must throw
                // ImagerException rather than leave the control in a half-connected state.
                dc.Connect(eCommPort.COM5);
                Assert.Equal(eCommPort.COM5, dc.commPort);
                dc.Connect(eCommPort.COM3, new SerialPortConfig());
                Assert.Equal(eCommPort.COM3, dc.commPort);
                Assert.Throws<ImagerException>(() => dc.Connect(eCommPort.COM7));
            }
        }

        [Fact]
        public void CaptureBarcodeShowsTheResultAndRaisesDataEvent()
        {
            using (new TestDevice(SCAN))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                List<DataEvent> events = new List<DataEvent>();
                dc.DataEvent += (o, e) => events.Add(e);
                dc.CaptureBarcode();
                // The default display appends AimID, CodeID, Modifier and Length. 67 and 106 are
                // the character codes of C and j, and Length 4 counts A, B, the group separator
                // and C.
                Assert.Equal("AB<GS>C AimID: 67 CodeID: 106 Modifier: 0 Length: 4", dc.Text);

                dc.Multiline = true;
                dc.Text = "";
                dc.DisplayCodeID = false;
                dc.DisplayLength = false;
                dc.DisplayNoDecodeMessage = true;
                dc.ScanTimeout = 50;
                // The first capture shows 12345 with each enabled field on its own line in
                // multiline mode. The second reads the blank reply and shows No Decode, and every
                // entry ends with an empty line.
                dc.CaptureBarcode();
                dc.CaptureBarcode();
                Assert.Equal("12345\r\nAimID: 69\r\nModifier: 4\r\n\r\nNo Decode\r\n\r\n", dc.Text);
                // events[2] is the no-decode capture, because the first capture, made before the
                // options changed, raised events[0].
                Assert.Equal(ImagerResult.RESULT_ERR_NO_DECODE, events[2].nResult);
                Assert.Equal(EventType.ET_BARCODE, events[2].EventType);

                // 30001 ms is just past the accepted range, and a rejected value leaves the
                // previous 50 in place.
                Assert.Throws<ImagerException>(() => dc.ScanTimeout = 30001);
                Assert.Equal(50, dc.ScanTimeout);
            }
        }

        [Fact]
        public void CaptureBarcodeNoWaitShowsTheAsyncResultAndRefusesASecondScan()
        {
            using (new TestDevice(SCAN))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                dc.DisplayAimID = dc.DisplayCodeID = dc.DisplayCodeModifier = dc.DisplayLength = false;
                List<DataEvent> events = new List<DataEvent>();
                dc.DataEvent += (o, e) => events.Add(e);
                dc.Disconnect();
                // Both NoWait captures refuse to start while disconnected. The IQ one's code,
                // RESULT_ERR_NOT_INITIALIZED, is checked.
                Assert.Throws<ImagerException>(() => dc.CaptureBarcodeNoWait());
                Assert.Equal(ImagerResult.RESULT_ERR_NOT_INITIALIZED,
                             Assert.Throws<ImagerException>(() => dc.CaptureIntelligentImageNoWait()).ResultCode);
                dc.Connect();
                dc.CaptureBarcodeNoWait();
                // While the asynchronous scan runs, a blocking capture is refused with
                // RESULT_ERR_SCAN_IN_ACTION instead of waiting its turn.
                ImagerException e2 = Assert.Throws<ImagerException>(() => dc.CaptureBarcode());
                Assert.Equal(ImagerResult.RESULT_ERR_SCAN_IN_ACTION, e2.ResultCode);
                // Only one DataEvent arrives: the refused capture raises none.
                Assert.True(TestDevice.Pump(() => events.Count == 1));
                Assert.Equal("AB<GS>C", dc.Text);
            }
        }

        [Fact]
        public void TriggerKeyCapturesAndKeyUpCancels()
        {
            using (new TestDevice("b E 4 12345\n\n"))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                List<DataEvent> events = new List<DataEvent>();
                dc.DataEvent += (o, e) => events.Add(e);
                dc.TriggerKey = TriggerKeys.TK_F9;
                dc.DisplayAimID = dc.DisplayCodeID = dc.DisplayCodeModifier = dc.DisplayLength = false;
                PointAt(dc);
                // TriggerKey acts on key presses the control receives, so the form is activated
                // and the control focused before any key is sent.
                form.Activate();
                dc.Focus();
                TestDevice.Pump(() => dc.Focused, 1000);
                // A trigger press while disconnected must start no capture. The 300 ms pump gives
                // any stray event time to arrive before the count of 1 is checked.
                dc.Disconnect();
                TestDevice.Xdotool("key F9");
                TestDevice.Pump(() => false, 300);
                dc.Connect();
                TestDevice.Xdotool("key F9");
                Assert.True(TestDevice.Pump(() => events.Count == 1));
                Assert.Equal("12345", dc.Text);

                // The long timeout keeps the scan running while F9 is held. Releasing the key is
                // expected to end it with RESULT_ERR_CANCEL well before the timeout.
                dc.ScanTimeout = 20000;
                TestDevice.Xdotool("keydown F9");
                TestDevice.Pump(() => false, 300);
                TestDevice.Xdotool("keyup F9");
                Assert.True(TestDevice.Pump(() => events.Count == 2, 3000));
                Assert.Equal(ImagerResult.RESULT_ERR_CANCEL, events[1].nResult);
            }
        }

        [Fact]
        public void HotKeysStartACaptureOrReachTheCaller()
        {
            using (new TestDevice(SCAN))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                dc.DisplayAimID = dc.DisplayCodeID = dc.DisplayCodeModifier = dc.DisplayLength = false;
                dc.LocalHotKeyModifiers = HotKeyModifiers.ModControl;
                dc.LocalHotKey = TriggerKeys.TK_F7;
                // A local hotkey works with the pointer, and so the keyboard, over the form,
                // without focusing the control.
                PointAt(form);
                // Holding Ctrl+F7 captures the first reply. After the release and a short wait, a
                // second press captures the next one.
                TestDevice.Xdotool("keydown ctrl+F7");
                Assert.True(TestDevice.Pump(() => dc.Text == "AB<GS>C"));
                TestDevice.Xdotool("keyup ctrl+F7");
                TestDevice.Pump(() => false, 200);
                TestDevice.Xdotool("key ctrl+F7");
                Assert.True(TestDevice.Pump(() => dc.Text == "12345"));
                // TK_NONE drops the local hotkey before F6 is tried as a global one.
                dc.LocalHotKey = TriggerKeys.TK_NONE;

                CHotKey global = null;
                Assert.True(dc.RegisterGlobalHotKey(Keys.F6, HotKeyModifiers.ModNone, (o, e) => global = e));
                TestDevice.Xdotool("key F6");
                Assert.True(TestDevice.Pump(() => global != null));
                // The global handler receives the Keys value that was registered, not a
                // TriggerKeys value.
                Assert.Equal((int)Keys.F6, global.HotKey);
                Assert.True(dc.UnRegisterGlobalHotKey());
            }
        }

        [Fact]
        public void CaptureIntelligentImageGivesTheBarcodeThenThePicture()
        {
            using (new TestDevice(SCAN))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                List<EventType> events = new List<EventType>();
                dc.DataEvent += (o, e) => events.Add(e.EventType);
                // The IQ region is set before the capture, and its width and height reappear as
                // the size of IQImage.
                dc.IQImageSettings.xOffset = 0;
                dc.IQImageSettings.yOffset = 0;
                dc.IQImageSettings.width = 8;
                dc.IQImageSettings.height = 6;
                dc.CaptureIntelligentImage();
                Assert.Equal("AB<GS>C", dc.Text);
                // One intelligent capture raises two DataEvents: the barcode first, then the
                // image.
                Assert.Equal(new[] { EventType.ET_IQ_BARCODE, EventType.ET_IQ_IMAGE }, events.ToArray());
                Assert.Equal(8, dc.IQImage.Width);

                // The NoWait form raises two more events, hence the count of 4.
                dc.CaptureIntelligentImageNoWait();
                Assert.True(TestDevice.Pump(() => events.Count == 4));
                Assert.Equal("12345", dc.Text);
                Assert.Equal(6, dc.IQImage.Height);
            }
        }

        [Fact]
        public void VirtualKeyModeTypesTheDataIntoTheGivenWindow()
        {
            using (new TestDevice("b E 4 12345\n"))
            using (Form form = new Form())
            {
                CharTarget target = new CharTarget();
                form.Controls.Add(target);
                DecodeCtl dc = Shown(form);
                dc.SetVKWindow(target.Handle);
                // VirtualKeyMode posts the data to the window given by SetVKWindow as WM_CHAR
                // messages. CRLF adds two characters: 5 + 2 = 7.
                dc.VirtualKeyMode = true;
                dc.VirtualKeyTerm = VirtualKeyTerms.CRLF;
                dc.CaptureBarcode();
                Assert.True(TestDevice.Pump(() => target.Chars.Length == 7));
                Assert.Equal("12345\r\n", target.Chars);
            }
        }

        [Fact]
        public void TranslationFlagsChooseHowUnprintablesShow()
        {
            // Three identical replies, A, a group separator and a carriage return, so each flag
            // combination sees the same data.
            using (new TestDevice("j C 0 A\\x1d\\r\nj C 0 A\\x1d\\r\nj C 0 A\\x1d\\r\n"))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                dc.DisplayAimID = dc.DisplayCodeID = dc.DisplayCodeModifier = dc.DisplayLength = false;
                // With TranslateCrLf set, CR shows as <CR> like the other unprintables.
                // ConvertToHex writes each unprintable as two hex digits, 1D and 0D, while A stays
                // as it is. Turning TranslateUnprintableChars off shows the raw characters.
                dc.TranslateCrLf = true;
                dc.CaptureBarcode();
                Assert.Equal("A<GS><CR>", dc.Text);
                dc.ConvertToKeyCodes = false;
                dc.ConvertToHex = true;
                dc.CaptureBarcode();
                Assert.Equal("A1D0D", dc.Text);
                dc.TranslateUnprintableChars = false;
                dc.CaptureBarcode();
                Assert.Equal("A\u001D\r", dc.Text);
            }
        }

        [Fact]
        public void TextMessagesAreShown()
        {
            using (new TestDevice("TEXT battery low\nb E 4 12345\n"))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                dc.Multiline = true;
                List<EventType> events = new List<EventType>();
                dc.DataEvent += (o, e) => events.Add(e.EventType);
                // The TEXT line precedes the barcode, so one asynchronous capture raises two
                // events, and the text message appears first in the box.
                dc.CaptureBarcodeNoWait();
                Assert.True(TestDevice.Pump(() => events.Count == 2));
                // StartsWith is used because Multiline leaves the AimID and other enabled lines
                // after the data.
                Assert.StartsWith("battery low\r\n\r\n12345", dc.Text);
                Assert.Equal("battery low", dc.TextMsgData.message);
            }
        }

        [Fact]
        public void UpgradesForwardProgressAndFlashingOnlyWhileRunning()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                List<string> events = new List<string>();
                dc.TransferProgressEvent += (o, e) => events.Add("progress " + e.PercentComplete);
                dc.FlashingStatusEvent += (o, e) => events.Add("flashing " + e.FlashingBootCode);
                File.WriteAllBytes(dev.PathOf("boot.bin"), new byte[400]);
                // The boot code upgrade raises its progress and flashing events before it returns,
                // reaching 100 percent.
                dc.UpgradeBootCode(dev.PathOf("boot.bin"));
                Assert.Contains("progress 100", events);
                Assert.Contains("flashing True", events);

                events.Clear();
                // Events are forwarded only while an upgrade runs. A scan in progress and an
                // upgrade that fails on a missing file must raise neither, checked after 200 ms of
                // pumping.
                dc.CaptureBarcodeNoWait();
                Assert.Throws<ImagerException>(() => dc.UpgradeFirmware(dev.PathOf("missing.bin")));
                TestDevice.Pump(() => false, 200);
                Assert.Empty(events);
                // dev.Log records what the device received, so the boot code flash from the first
                // step shows there.
                Assert.Contains("boot code flashed", dev.Log);
            }
        }

        [Fact]
        public void CommandsReachTheImager()
        {
            using (TestDevice dev = new TestDevice("\n"))
            using (Form form = new Form())
            {
                DecodeCtl dc = Shown(form);
                dc.SendActionCommand(ActionType.ACTION_ILLUMINATION, EnableState.DISABLE);
                dc.SendBeepCommand(BeepMode.BEEPMODE_ACTION);
                byte[] reply = new byte[8];
                int nLen = 0;
                // SendCommand fills reply and sets nLen. Two bytes are expected, with ACK (0x06)
                // second.
                dc.SendCommand(new byte[] { 0x41 }, true, reply, ref nLen);
                Assert.Equal(2, nLen);
                Assert.Equal(0x06, reply[1]);

                // CancelIO must end the 20 s scan at once. The five-second bound shows it did not
                // run to its timeout.
                DateTime start = DateTime.Now;
                DataEvent result = null;
                dc.DataEvent += (o, e) => result = e;
                dc.ScanTimeout = 20000;
                dc.CaptureBarcodeNoWait();
                dc.CancelIO();
                Assert.True(TestDevice.Pump(() => result != null));
                Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(5));
                Assert.Contains("action ACTION_ILLUMINATION DISABLE", dev.Log);
                Assert.Contains("beep BEEPMODE_ACTION", dev.Log);
            }
        }
    }
}
