/*
 * Drives the SDK directly, without any form. Each fact creates a device from scan text, usually
 * connects an ImagerSdk to COM3, and checks return values, events and the device log. Blocking
 * calls are checked on return, and no-wait calls after pumping until their event arrives. The
 * connection is counted across instances, so the order of connects and disconnects between
 * instances decides when the port closes. Configuration objects write through the connected
 * imager, and a newly built one reads what was stored.
 */
using System.Collections.Generic;
using System.IO;
using Honeywell.WinForms.JALRIVO.SDK;
using Xunit;

namespace Honeywell.WinForms.JALRIVO.Tests
{
    /// <summary>
    /// One test per SDK job, through ImagerSdk and the configuration classes against the imager
    /// stand-in.
    /// </summary>
    public class ImagerSdkTests
    {
        /// <summary>
        /// Lines taken in order. The first is a barcode with letter j, code ID C, modifier 0 and
        /// message AB, 0x1D, C. Then come an empty line, a TEXT message, and a barcode with letter
        /// b, code ID E, modifier 4 and message 12345.
        /// </summary>
        const string SCAN = "j C 0 AB\\x1dC\n\nTEXT battery low\nb E 4 12345\n";

        /// <summary>
        /// The caller owns the returned instance; tests wrap it in using.
        /// </summary>
        static ImagerSdk Connected()
        {
            ImagerSdk sdk = new ImagerSdk();
            sdk.Connect(eCommPort.COM3);
            return sdk;
        }

        [Fact]
        public void EnumerationListsThePortsFile()
        {
            using (new TestDevice(SCAN))
            {
                ImagerEnumeration imgrEnum = new ImagerEnumeration();
                ImagerDeviceInfo info = new ImagerDeviceInfo();
                // This must run before NumberOfImagers and GetImagerDeviceInfo reflect the ports
                // file.
                imgrEnum.ReadImagerEnumeration();
                Assert.Equal(2, imgrEnum.NumberOfImagers);
                // Index 1 is the second entry, counting from zero.
                imgrEnum.GetImagerDeviceInfo(1, ref info);
                Assert.Equal(eCommPort.COM5, info.Port);
                Assert.Equal(eInterfaceType.USB_PORT, info.Interface);
                Assert.Equal("Second Imager", info.Name);
            }
        }

        [Fact]
        public void ConnectOpensOnlyAListedPort()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (ImagerSdk sdk = new ImagerSdk())
            {
                // A port not in the list throws and leaves the instance disconnected.
                ImagerException e = Assert.Throws<ImagerException>(() => sdk.Connect(eCommPort.COM7));
                Assert.Equal(ImagerResult.RESULT_ERR_FAILED_TO_CONNECT, e.ResultCode);
                Assert.False(sdk.IsConnected());

                sdk.Connect();
                Assert.True(sdk.IsConnected());
                Assert.Equal(eCommPort.COM3, sdk.commPort);
                // nConnectCount is static and shared by all instances. It drops back to 0 once the
                // only connection closes.
                Assert.Equal(1, ImagerSdk.nConnectCount);
                sdk.Disconnect();
                Assert.Equal(0, ImagerSdk.nConnectCount);
                Assert.Contains("connect COM3", dev.Log);
            }
        }

        [Fact]
        public void OnlyTheLastConnectedInstanceClosesTheConnection()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (ImagerSdk a = Connected())
            using (ImagerSdk b = Connected())
            {
                // b still holds the connection after a disconnects: b can capture, and the port
                // closes only when b disconnects.
                a.Disconnect();
                DecodeData data = new DecodeData();
                b.CaptureBarcode(data, 1000);
                Assert.Equal("AB\u001DC", data.message);
                Assert.DoesNotContain("disconnect", dev.Log);
                b.Disconnect();
                Assert.Contains("disconnect COM3", dev.Log);
            }
        }

        [Fact]
        public void ALateResultForADisposedImagerReachesNoNewOne()
        {
            using (new TestDevice(SCAN))
            {
                using (ImagerSdk old = Connected())
                    old.CaptureBarcodeNoWait(1000);
                using (ImagerSdk sdk = new ImagerSdk())
                {
                    CBarcodeEvent late = null;
                    sdk.barcodeEvent += (o, e) => late = e;
                    // Pump returns false after a full second without the event.
                    Assert.False(TestDevice.Pump(() => late != null, 1000));
                }
            }
        }

        [Fact]
        public void CaptureBarcodeReadsTheNextScanLine()
        {
            using (new TestDevice(SCAN))
            using (ImagerSdk sdk = Connected())
            {
                DecodeData data = new DecodeData();
                // The first scan line gives four characters, AB, 0x1D, C, with its letter, code ID
                // and modifier.
                sdk.CaptureBarcode(data, 1000);
                Assert.Equal("AB\u001DC", data.message);
                Assert.Equal(4, data.length);
                Assert.Equal('j', (char)data.symLetter);
                Assert.Equal('C', (char)data.codeID);
                Assert.Equal('0', data.symModifier);

                // The next blocking call, with 100 ms, throws RESULT_ERR_NO_DECODE.
                ImagerException e = Assert.Throws<ImagerException>(() => sdk.CaptureBarcode(data, 100));
                Assert.Equal(ImagerResult.RESULT_ERR_NO_DECODE, e.ResultCode);
            }
        }

        [Fact]
        public void CaptureBarcodeNoWaitRaisesTheBarcodeEventAndTextFirst()
        {
            using (new TestDevice("TEXT battery low\nb E 4 12345\n"))
            using (ImagerSdk sdk = Connected())
            {
                CBarcodeEvent barcode = null;
                CTextEvent text = null;
                sdk.barcodeEvent += (o, e) => barcode = e;
                sdk.textMsgEvent += (o, e) => text = e;
                sdk.CaptureBarcodeNoWait(1000);
                // Both events must arrive: the TEXT line comes before the barcode line, and each
                // uses its own event.
                Assert.True(TestDevice.Pump(() => barcode != null && text != null));
                Assert.Equal(ImagerResult.RESULT_SUCCESS, barcode.nResult);
                Assert.Equal("12345", barcode.BarcodeData.message);
                Assert.Equal("battery low", text.Text.message);
            }
        }

        [Fact]
        public void IntelligentImageReturnsTheBarcodeAndTheImageWindow()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (ImagerSdk sdk = Connected())
            {
                IQImageData iq = new IQImageData();
                iq.xOffset = 2;
                iq.yOffset = 3;
                iq.width = 10;
                // A 10 x 5 window at offset (2, 3) in the device picture.
                iq.height = 5;
                DecodeData data = new DecodeData();
                ImageData image = new ImageData();
                sdk.CaptureIntelligentImage(iq, data, image, 1000);
                Assert.Equal("AB\u001DC", data.message);
                Assert.Equal(10, image.imgWidth);
                Assert.Equal(5, image.imgHeight);
                // Window row 1 is picture row 3 + 1 = 4, and column 9 is picture column 2 + 9 =
                // 11, so window byte 19 equals picture byte 4*Width + 11.
                Assert.Equal(dev.Pixels[4 * TestDevice.Width + 2 + 9], image.buffer[1 * 10 + 9]);

                CImageEvent iqImage = null;
                sdk.iqImageEvent += (o, e) => iqImage = e;
                // A second blocking call with 100 ms throws. The no-wait form with 1000 ms then
                // delivers a window of 10*5 = 50 bytes.
                Assert.Throws<ImagerException>(() => sdk.CaptureIntelligentImage(iq, data, image, 100));
                sdk.CaptureIntelligentImageNoWait(iq, 1000);
                Assert.True(TestDevice.Pump(() => iqImage != null));
                Assert.Equal(10 * 5, iqImage.Image.buffer.Length);
            }
        }

        [Fact]
        public void CaptureAndRetrieveImageReturnThePicture()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (ImagerSdk sdk = Connected())
            {
                ImageData image = new ImageData();
                sdk.CaptureImage(image, null, null);
                Assert.Equal(TestDevice.Width, image.imgWidth);
                Assert.Equal(dev.Pixels, image.buffer);

                // With the image file gone, RetrieveLastImage still returns the earlier capture.
                File.Delete(dev.PathOf("image.pgm"));
                ImageData last = new ImageData();
                sdk.RetrieveLastImage(last, null);
                Assert.Equal(dev.Pixels, last.buffer);

                List<CImageEvent> events = new List<CImageEvent>();
                List<CTransferProgress> progress = new List<CTransferProgress>();
                sdk.imageEvent += (o, e) => events.Add(e);
                sdk.transferEvent += (o, e) => progress.Add(e);
                sdk.RetrieveLastImageNoWait(null);
                Assert.True(TestDevice.Pump(() => events.Count == 1));
                Assert.Equal(dev.Pixels, events[0].Image.buffer);
                // The first progress event comes before the whole picture has arrived. Every event
                // gives the full size as its total, and the last one gives 100 percent.
                Assert.True(progress[0].BytesReceived < dev.Pixels.Length);
                Assert.All(progress, p => Assert.Equal(dev.Pixels.Length, p.TotalBytesToTransfer));
                Assert.Equal(100, progress[progress.Count - 1].PercentComplete);
            }
        }

        [Fact]
        public void ConfigurationIsReadWrittenAndRestored()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (ImagerSdk sdk = Connected())
            {
                SerialPortConfig port = sdk.serialPortCfg;
                port.ReadConfig(SetupType.ST_CURRENT);
                eBaudRate oldRate = port.BaudRate;
                port.BaudRate = eBaudRate.SERIAL_BAUD_9600;
                port.WriteConfig(false);
                port.ReadConfig(SetupType.ST_CURRENT);
                Assert.Equal(eBaudRate.SERIAL_BAUD_9600, port.BaudRate);
                // SetToDefaults brings back the rate read at the start.
                port.SetToDefaults(false);
                port.ReadConfig(SetupType.ST_CURRENT);
                Assert.Equal(oldRate, port.BaudRate);
                // A fresh SerialPortConfig matches the current data bits, and setting its rate
                // changes only that field.
                SerialPortConfig portSet = new SerialPortConfig();
                portSet.BaudRate = eBaudRate.SERIAL_BAUD_9600;
                Assert.Equal(port.DataBits, portSet.DataBits);
                Assert.Equal(eBaudRate.SERIAL_BAUD_9600, portSet.BaudRate);

                SequenceMode seq = sdk.seqMode;
                SequenceBarcode code = new SequenceBarcode();
                code.StartChars = "AB";
                seq.AddSequenceBarcode(code);
                seq.SeqMode = SequenceMode.SeqModes.SEQ_MODE_ENABLED;
                // Written sequence settings are seen by new SequenceMode objects: one barcode and
                // the enabled mode.
                seq.WriteSequenceMode(false);
                SequenceMode seqRead = new SequenceMode();
                Assert.Equal(1, seqRead.NumberOfBarcodes);
                Assert.Equal(SequenceMode.SeqModes.SEQ_MODE_ENABLED, seqRead.SeqMode);
                SequenceMode seqEdit = new SequenceMode();
                // Removing index 0 and writing stores an empty list again.
                seqEdit.RemoveSequenceBarcode(0);
                Assert.Equal(0, seqEdit.NumberOfBarcodes);
                seqEdit.WriteSequenceMode(false);

                BeeperConfig beeper = sdk.beeperCfg;
                int oldFreq = beeper.goodReadFreq;
                beeper.goodReadFreq = 2000;
                beeper.beepVolume = BeeperVolume.BV_HIGH;
                // The mask limits the write to the good-read frequency. A new BeeperConfig reads
                // 2000 but still BV_MEDIUM, so the volume was not written.
                beeper.mask = BeeperConfig.BitMask.GOOD_READ_FREQ;
                beeper.WriteConfig(true);
                BeeperConfig beeperRead = new BeeperConfig();
                Assert.Equal(2000, beeperRead.goodReadFreq);
                Assert.Equal(BeeperVolume.BV_MEDIUM, beeperRead.beepVolume);
                // The frequency read at the start comes back, and the log records the restore.
                beeper.SetToDefaults(true);
                beeperRead.ReadConfig(SetupType.ST_CURRENT);
                Assert.Equal(oldFreq, beeperRead.goodReadFreq);
                Assert.Contains("defaults restored", dev.Log);
                // A new BeeperConfig starts from the current frequency, and setting beepsOnError
                // changes only that field.
                BeeperConfig beeperSet = new BeeperConfig();
                beeperSet.beepsOnError = 5;
                Assert.Equal(oldFreq, beeperSet.goodReadFreq);
                Assert.Equal(5, beeperSet.beepsOnError);
            }
        }

        [Fact]
        public void EngineInfoCapabilitiesAndTimeoutsAreRead()
        {
            using (new TestDevice(SCAN))
            using (ImagerSdk sdk = Connected())
            {
                // The capabilities report the full size of the picture the device serves.
                sdk.imgrCaps.ReadImagerCapabilities();
                Assert.Equal(TestDevice.Width, sdk.imgrCaps.fullImgWidth);
                Assert.Equal(TestDevice.Height, sdk.imgrCaps.fullImgHeight);
                sdk.engInfo.ReadEngineInfo();
                // Checks only that some revision text was read.
                Assert.NotEqual("", sdk.engInfo.FirmwareRevision);

                // Timeouts written by one object are read by another. A later new SdkTimeouts
                // still has 1234 after ConfigTimeout is set, so it also starts from stored values.
                SdkTimeouts timeouts = new SdkTimeouts();
                timeouts.ConnectionTimeout = 1234;
                timeouts.WriteConfig(false);
                SdkTimeouts timeoutsRead = new SdkTimeouts();
                timeoutsRead.ReadConfig();
                Assert.Equal(1234, timeoutsRead.ConnectionTimeout);
                timeouts = new SdkTimeouts();
                timeouts.ConfigTimeout = 2500;
                Assert.Equal(1234, timeouts.ConnectionTimeout);
                Assert.Equal(2500, timeouts.ConfigTimeout);
            }
        }

        [Fact]
        public void CommandsReachTheImager()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (ImagerSdk sdk = Connected())
            {
                sdk.SendActionCommand(ActionType.ACTION_AIMER, EnableState.ENABLE);
                sdk.SendBeepCommand(BeepMode.BEEPMODE_ERROR);
                byte[] reply = new byte[16];
                int nReplyLen = 0;
                // true asks for a reply: the three bytes echoed plus 0x06, four in all.
                sdk.SendCommand(new byte[] { (byte)'R', (byte)'E', (byte)'V' }, true, reply, ref nReplyLen);
                Assert.Equal(4, nReplyLen);
                Assert.Equal(new byte[] { (byte)'R', (byte)'E', (byte)'V', 0x06 }, new List<byte>(reply).GetRange(0, 4).ToArray());
                // Checks only that each kind of call reached the log.
                string strLog = dev.Log;
                Assert.Contains("action", strLog);
                Assert.Contains("beep", strLog);
                Assert.Contains("command", strLog);
            }
        }

        [Fact]
        public void UpgradeFirmwareReportsProgressAndFlashing()
        {
            using (TestDevice dev = new TestDevice(SCAN))
            using (ImagerSdk sdk = Connected())
            {
                List<CTransferProgress> progress = new List<CTransferProgress>();
                List<CFlashingEvent> flashing = new List<CFlashingEvent>();
                sdk.transferEvent += (o, e) => progress.Add(e);
                sdk.flashingEvent += (o, e) => flashing.Add(e);
                // 5000 zero bytes; even the first progress event must give 5000 as its total.
                File.WriteAllBytes(dev.PathOf("fw.bin"), new byte[5000]);
                sdk.UpgradeFirmware(dev.PathOf("fw.bin"));
                Assert.Equal(100, progress[progress.Count - 1].PercentComplete);
                Assert.Equal(5000, progress[0].TotalBytesToTransfer);
                // At least one event must show firmware, not boot code, flashing.
                Assert.Contains(flashing, e => e.IsFlashing && !e.FlashingBootCode);
                Assert.Contains("fw.bin", dev.Log);

                // A boot code upgrade from a missing file throws the bad-file code.
                ImagerException e2 = Assert.Throws<ImagerException>(() => sdk.UpgradeBootCode(dev.PathOf("none.bin")));
                Assert.Equal(ImagerResult.RESULT_ERR_BAD_FILE, e2.ResultCode);
            }
        }

        [Fact]
        public void LocalHotKeyPressReachesItsHandler()
        {
            using (new TestDevice(SCAN))
            using (ImagerSdk sdk = new ImagerSdk())
            {
                CHotKey pressed = null;
                // A local hotkey needs no connection. Registering the same key from a second
                // instance throws.
                Assert.True(sdk.RegisterLocalHotKey(TriggerKeys.TK_F9, HotKeyModifiers.ModNone, (o, e) => pressed = e));
                Assert.Throws<ImagerException>(() => new ImagerSdk().RegisterLocalHotKey(TriggerKeys.TK_F9, HotKeyModifiers.ModNone, null));
                TestDevice.Xdotool("key F9");
                Assert.True(TestDevice.Pump(() => pressed != null));
                // HotKey holds the TriggerKeys value as an int.
                Assert.Equal((int)TriggerKeys.TK_F9, pressed.HotKey);
                // Unregistering a registered key returns true.
                Assert.True(sdk.UnRegisterLocalHotKey(TriggerKeys.TK_F9));
            }
        }
    }
}
