/*
 * Holds one packed copy of the imager's OCR settings, which SymCodeOCR's properties edit in place.
 * ReadConfig has the native library fill the struct, the properties change its fields locally, and
 * WriteConfig sends the struct back under the shared symbology configuration item. Failing native
 * calls surface as ImagerException carrying the result code.
 */
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Pack = 1 and the fixed array sizes set the layout byte for byte, so reordering or resizing
    /// any field shifts every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SymCodeOCRStruct
    {
        public int structSize;
        public SymID m_symId;
        public SymBitMask m_mask;
        public OCRMode m_ocrMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SymCodeOCR.MAX_TEMPLATE_LENGTH)]
        public byte[] m_template;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SymCodeOCR.MAX_GROUP_LENGTH)]
        public byte[] m_groupG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SymCodeOCR.MAX_GROUP_LENGTH)]
        public byte[] m_groupH;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SymCodeOCR.MAX_GROUP_LENGTH)]
        public byte[] m_checkChar;

        /// <summary>
        /// The argument is not read; calling this constructor gives the arrays their fixed sizes,
        /// which default(SymCodeOCRStruct) would leave null.
        /// </summary>
        public SymCodeOCRStruct(int n)
        {
            // Marshal.SizeOf gives the unmanaged size of the whole layout, including the 256-byte
            // template and the three 64-byte arrays.
            structSize = Marshal.SizeOf(typeof(SymCodeOCRStruct));
            m_symId = SymID.SYM_OCR;
            // With every mask bit set, a WriteConfig with no changes in between sends all fields.
            m_mask = SymBitMask.SYM_BITMASK_ALL;
            m_ocrMode = OCRMode.OCR_MODE_OFF;
            m_template = new byte[SymCodeOCR.MAX_TEMPLATE_LENGTH];
            m_groupG = new byte[SymCodeOCR.MAX_GROUP_LENGTH];
            m_groupH = new byte[SymCodeOCR.MAX_GROUP_LENGTH];
            m_checkChar = new byte[SymCodeOCR.MAX_GROUP_LENGTH];
        }
    };

    /// <summary>
    /// OCR settings: the font mode, the template that describes the characters to read, the two
    /// user character groups and the check character. Values change locally until WriteConfig.
    /// </summary>
    public class SymCodeOCR : ImagerUtils
    {
        public const int MAX_TEMPLATE_LENGTH = 256;
        public const int MAX_GROUP_LENGTH = 64;

        /// <summary>
        /// The two 44-character lines of a passport's machine readable zone, any character in
        /// each place.
        /// </summary>
        const string US_PASSPORT_TEMPLATE = "eeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee\r" +
                                            "eeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee";

        /// <summary>
        /// Built in the field initializer so the arrays exist before the first ReadConfig or
        /// property set.
        /// </summary>
        internal SymCodeOCRStruct m_ocrStruct = new SymCodeOCRStruct(0);

        public SymCodeOCR()
        {
        }

        public void ReadConfig(SetupType setupType)
        {
            // Passed by ref so the native call overwrites this instance's fields directly.
            ImagerResult res = DecodeDefs.hhpReadConfigItem(setupType, ConfigItem.CI_SYMBOLOGY, ref m_ocrStruct);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Sends only the fields marked in mask.
        /// </summary>
        public void WriteConfig(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpWriteConfigItem(ConfigItem.CI_SYMBOLOGY, ref m_ocrStruct, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        public void SetToDefaults(bool bWriteToFlash)
        {
            // m_ocrStruct keeps its old values after the reset until ReadConfig is called again.
            SymbologyConfig.SetSymbologiesToDefaults(bWriteToFlash);
        }

        /// <summary>
        /// Writes the OCR-B passport setup to the imager and to flash; the groups and the check
        /// character are cleared.
        /// </summary>
        public void SetUsPassport()
        {
            ocrMode = OCRMode.OCR_MODE_B;
            // The template is 44 + 1 + 44 = 89 characters, well under the 256-byte template array.
            template = US_PASSPORT_TEMPLATE;
            groupG = "";
            groupH = "";
            checkChar = "";
            // Set last so the cleared groups and check character are sent along with the new mode
            // and template.
            mask = SymBitMask.SYM_BITMASK_ALL;

            WriteConfig(true);
        }

        public SymBitMask mask
        {
            get { return m_ocrStruct.m_mask; }
            set { m_ocrStruct.m_mask = value; }
        }

        public OCRMode ocrMode
        {
            get { return m_ocrStruct.m_ocrMode; }
            set { m_ocrStruct.m_ocrMode = value; }
        }

        public string template
        {
            get { return StringUtils.ByteArrayToString(m_ocrStruct.m_template, -1); }
            // The text goes into the existing fixed array, so its length is bounded by
            // MAX_TEMPLATE_LENGTH.
            set { StringUtils.StringToFixedArray(value, m_ocrStruct.m_template); }
        }

        public string groupG
        {
            get { return StringUtils.ByteArrayToString(m_ocrStruct.m_groupG, -1); }
            set { StringUtils.StringToFixedArray(value, m_ocrStruct.m_groupG); }
        }

        public string groupH
        {
            get { return StringUtils.ByteArrayToString(m_ocrStruct.m_groupH, -1); }
            set { StringUtils.StringToFixedArray(value, m_ocrStruct.m_groupH); }
        }

        public string checkChar
        {
            get { return StringUtils.ByteArrayToString(m_ocrStruct.m_checkChar, -1); }
            set { StringUtils.StringToFixedArray(value, m_ocrStruct.m_checkChar); }
        }
    }
}
