/*
 * Tests SDK rules that need no connected imager: editing a barcode sequence list and its bounds,
 * range checks on image capture fields, keeping the default COM port, turning unprintable
 * characters into names or hex, transfer percentages, and building a Bitmap from gray pixels. Each
 * test builds its own objects. The COM port test is the exception: it writes to the current user's
 * registry and puts the old port back in its finally block.
 */
using System.Drawing;
using Honeywell.WinForms.JALRIVO.SDK;
using Xunit;

namespace Honeywell.WinForms.JALRIVO.Tests
{
    /// <summary>
    /// The SDK's own rules that need no imager.
    /// </summary>
    public class SdkRulesTests
    {
        /// <summary>
        /// Builds an entry marked only by its start characters, so the order of a list can be read
        /// back as a string.
        /// </summary>
        static SequenceBarcode Code(string strStart)
        {
            SequenceBarcode code = new SequenceBarcode();
            code.StartChars = strStart;
            return code;
        }

        /// <summary>
        /// Joins the start characters of each entry in index order, so entries A, B and C give
        /// "ABC"; a fresh entry is filled through the ref argument at each index.
        /// </summary>
        static string List(SequenceMode seq)
        {
            string strList = "";
            for (int i = 0; i < seq.NumberOfBarcodes; i++)
            {
                SequenceBarcode code = new SequenceBarcode();
                seq.GetSequenceBarcode(i, ref code);
                strList += code.StartChars;
            }
            return strList;
        }

        [Fact]
        public void SequenceModeEditsKeepTheListInOrder()
        {
            SequenceMode seq = new SequenceMode();
            seq.AddSequenceBarcode(Code("A"));
            seq.AddSequenceBarcode(Code("C"));
            // Inserting at index 1 moves C from index 1 to index 2.
            seq.InsertSequenceBarcode(Code("B"), 1);
            Assert.Equal("ABC", List(seq));

            seq.SetSequenceBarcode(Code("X"), 0);
            // With three entries, setting index 3 appends a fourth entry instead of throwing.
            seq.SetSequenceBarcode(Code("D"), 3);
            Assert.Equal("XBCD", List(seq));

            seq.RemoveSequenceBarcode(0);
            Assert.Equal("BCD", List(seq));

            // With three entries, inserting or removing at index 3 throws, although setting at
            // index 3 was accepted above; setting at 5 is beyond that and throws.
            Assert.Throws<ImagerException>(() => seq.InsertSequenceBarcode(Code("E"), 3));
            Assert.Throws<ImagerException>(() => seq.RemoveSequenceBarcode(3));
            Assert.Throws<ImagerException>(() => seq.SetSequenceBarcode(Code("E"), 5));
            // Fills the list to its maximum, so the next add is the first one over the limit.
            for (int i = seq.NumberOfBarcodes; i < SequenceMode.MAX_NUM_SEQUENCE_BARCODES; i++)
                seq.AddSequenceBarcode(Code("Z"));
            ImagerException e = Assert.Throws<ImagerException>(() => seq.AddSequenceBarcode(Code("Z")));
            Assert.Equal(ImagerResult.RESULT_ERR_PARAMETER, e.ResultCode);
        }

        [Fact]
        public void IQImageDataRefusesValuesOutsideTheFrame()
        {
            IQImageData iq = new IQImageData();
            // The boundary values 0 and ImgMax.x are accepted.
            iq.aspectRatio = 0;
            iq.width = ImgMax.x;
            iq.maxHeight = 0;
            Assert.Throws<ImagerException>(() => iq.aspectRatio = 101);
            Assert.Throws<ImagerException>(() => iq.width = 0);
            Assert.Throws<ImagerException>(() => iq.height = ImgMax.y + 1);
            Assert.Throws<ImagerException>(() => iq.maxWidth = -1);
            // A rejected set keeps the earlier value.
            Assert.Equal(ImgMax.x, iq.width);
        }

        [Fact]
        public void CommPortsStoresTheDefaultPortOneBased()
        {
            CommPorts ports = new CommPorts();
            eCommPort oldPort = ports.DefaultCommPort;
            // The registry value outlives the test, so the old port is restored even when an
            // assert fails.
            try
            {
                ports.DefaultCommPort = eCommPort.COM3;
                // A new instance reads back COM3, so the port is kept outside the instance.
                Assert.Equal(eCommPort.COM3, new CommPorts().DefaultCommPort);
                // COM3 is stored as the number 3.
                Assert.Equal(3, (int)Microsoft.Win32.Registry.CurrentUser
                    .OpenSubKey("SOFTWARE\\Honeywell\\Hand Held Imaging").GetValue("Port"));

                ports.DefaultCommPort = eCommPort.LAST_COM_PORT;
                Assert.Equal(eCommPort.LAST_COM_PORT, new CommPorts().DefaultCommPort);
            }
            finally
            {
                ports.DefaultCommPort = oldPort;
                ports.Dispose();
            }
        }

        [Fact]
        public void TranslateStringNamesOrHexesUnprintables()
        {
            ImagerSdk sdk = new ImagerSdk();
            string strMsg = "A\u001DB\r\n\u00E9";
            // The second argument caps the characters handled. Here GS becomes <GS>, while CR, LF
            // and é pass through.
            Assert.Equal("A<GS>B\r\n\u00E9", sdk.TranslateString(strMsg, 6, true, false, false));
            Assert.Equal("A<GS>B<CR><LF>E9", sdk.TranslateString(strMsg, 6, true, true, true));
            // With the third flag off, the same characters come out as hex instead of names, e.g.
            // GS as 1D and é as E9.
            Assert.Equal("A1DB0D0AE9", sdk.TranslateString(strMsg, 6, false, true, true));
            // A cap of 3 keeps only "A", GS and "B", and here GS is left as it is.
            Assert.Equal("A\u001DB", sdk.TranslateString(strMsg, 3, false, false, true));
            sdk.Dispose();
        }

        [Fact]
        public void TransferProgressRoundsAndMarksUnknownTotals()
        {
            // 333 of 1000 is 33.3, which rounds to 33; 995 of 1000 is 99.5, which rounds up to
            // 100.
            Assert.Equal(33, new CTransferProgress(333, 1000).PercentComplete);
            Assert.Equal(100, new CTransferProgress(995, 1000).PercentComplete);
            // These arguments make the total unknown, so both properties report -1.
            CTransferProgress unknown = new CTransferProgress(5, 1);
            Assert.Equal(-1, unknown.PercentComplete);
            Assert.Equal(-1, unknown.BytesReceived);
        }

        [Fact]
        public void ImageFromBufferSpreadsGrayRowsOverPaddedBitmapRows()
        {
            // Six bytes form a 3×2 image stored row by row.
            byte[] pixels = { 0, 50, 100, 150, 200, 250 };
            // A width of 3 makes each source row shorter than a 4-byte-aligned bitmap row; each
            // gray value must still land at its own x and y.
            Bitmap bmp = (Bitmap)ImageFromBuffer.GetImageFromBuffer(3, 2, pixels);
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 3; x++)
                    Assert.Equal(Color.FromArgb(pixels[y * 3 + x], pixels[y * 3 + x], pixels[y * 3 + x]).ToArgb(),
                                 bmp.GetPixel(x, y).ToArgb());
            // A zero width gives null rather than an exception.
            Assert.Null(ImageFromBuffer.GetImageFromBuffer(0, 2, pixels));
        }
    }
}
