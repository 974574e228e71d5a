using System;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Hands out one settings object per symbology: FlagsRange for those with a length range,
    /// FlagsOnly for the others and SymCodeOCR for OCR. The static tables describe what each
    /// symbology offers and are indexed by SymID.
    /// </summary>
    public class SymbologyConfig : ImagerUtils
    {
        #region Symbology Tables

        const SymFlags ADDENDA_FLAGS = SymFlags.SYM_2_DIGIT_ADDENDA | SymFlags.SYM_5_DIGIT_ADDENDA |
                                       SymFlags.SYM_ADDENDA_REQUIRED | SymFlags.SYM_ADDENDA_SEPARATOR;

        static readonly string[] m_symNames =
        {
            "Aztec Code", "Codabar", "Code 11", "Code 128", "Code 39", "Code 93", "Data Matrix",
            "EAN-8", "EAN-13", "Interleaved 2 of 5", "PDF417", "QR Code", "UPC-A", "UPC-E", "OCR"
        };

        /// <summary>
        /// The flags each symbology lets a caller change; the dialogs show one check box for each.
        /// </summary>
        static readonly SymFlags[] m_symFlags =
        {
            SymFlags.SYM_ENABLE,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_REQUIRED | SymFlags.SYM_CHECK_TRANSMIT |
                SymFlags.SYM_START_STOP_XMIT | SymFlags.SYM_ENABLE_APPEND_MODE,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_REQUIRED,
            SymFlags.SYM_ENABLE | SymFlags.SYM_ENABLE_APPEND_MODE,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_REQUIRED | SymFlags.SYM_CHECK_TRANSMIT |
                SymFlags.SYM_START_STOP_XMIT | SymFlags.SYM_ENABLE_APPEND_MODE | SymFlags.SYM_ENABLE_FULLASCII,
            SymFlags.SYM_ENABLE,
            SymFlags.SYM_ENABLE,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_TRANSMIT | ADDENDA_FLAGS,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_TRANSMIT | ADDENDA_FLAGS,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_REQUIRED | SymFlags.SYM_CHECK_TRANSMIT,
            SymFlags.SYM_ENABLE,
            SymFlags.SYM_ENABLE,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_TRANSMIT | SymFlags.SYM_NUM_SYS_TRANSMIT | ADDENDA_FLAGS,
            SymFlags.SYM_ENABLE | SymFlags.SYM_CHECK_TRANSMIT | SymFlags.SYM_NUM_SYS_TRANSMIT | ADDENDA_FLAGS |
                SymFlags.SYM_EXPANDED_UPCE,
            SymFlags.SYM_FLAGS_NONE
        };

        /// <summary>
        /// Shortest and longest message each symbology allows; 0, 0 means it has no length range.
        /// </summary>
        static readonly int[,] m_symMinMax =
        {
            { 1, 3750 }, { 2, 60 }, { 1, 80 }, { 1, 80 }, { 1, 48 }, { 1, 80 }, { 1, 3116 },
            { 0, 0 }, { 0, 0 }, { 4, 80 }, { 1, 2750 }, { 1, 7089 }, { 0, 0 }, { 0, 0 }, { 0, 0 }
        };

        /// <summary>
        /// Names of the flag bits, lowest bit first.
        /// </summary>
        static readonly string[] m_flagNames =
        {
            "Enable", "Check Char Required", "Check Char Transmit", "Start/Stop Transmit",
            "Append Mode", "Full ASCII", "Number System Transmit", "2 Digit Addenda",
            "5 Digit Addenda", "Addenda Required", "Addenda Separator", "Expanded UPC-E"
        };

        #endregion

        object[] m_symbols = new object[(int)SymID.NUM_SYMBOLOGIES];

        public SymbologyConfig()
        {
        }

        /// <summary>
        /// The same object is returned for a symbology every time, so what one caller reads or
        /// changes is seen by the next.
        /// </summary>
        public object SymbolFromId(SymID symId)
        {
            if (symId < 0 || symId >= SymID.NUM_SYMBOLOGIES)
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "symId Out Of Range.");

            if (m_symbols[(int)symId] == null)
            {
                if (symId == SymID.SYM_OCR)
                    m_symbols[(int)symId] = new SymCodeOCR();
                else if (HasRange(symId))
                    m_symbols[(int)symId] = new FlagsRange(symId);
                else
                    m_symbols[(int)symId] = new FlagsOnly(symId);
            }
            return m_symbols[(int)symId];
        }

        public static string SymbologyNameFromSymID(SymID symId)
        {
            if (symId < 0 || symId >= SymID.NUM_SYMBOLOGIES)
                return symId.ToString();

            return m_symNames[(int)symId];
        }

        public static SymFlags AllSymbolFlags(SymID symId)
        {
            if (symId < 0 || symId >= SymID.NUM_SYMBOLOGIES)
                return SymFlags.SYM_FLAGS_NONE;

            return m_symFlags[(int)symId];
        }

        /// <summary>
        /// The name of a single flag bit; a value that is not one known bit gives an empty name.
        /// </summary>
        public static string SymFlagNameFromFlag(SymFlags flag)
        {
            for (int nBit = 0; nBit < m_flagNames.Length; nBit++)
            {
                if ((int)flag == (1 << nBit))
                    return m_flagNames[nBit];
            }
            return "";
        }

        /// <summary>
        /// One configuration item holds every symbology, so a symbology's SetToDefaults restores
        /// them all.
        /// </summary>
        internal static void SetSymbologiesToDefaults(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpSetConfigItemToDefaults(ConfigItem.CI_SYMBOLOGY, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        internal static bool HasRange(SymID symId)
        {
            return m_symMinMax[(int)symId, 1] > 0;
        }

        internal static void MinMaxFromSymID(SymID symId, ref int nMin, ref int nMax)
        {
            nMin = m_symMinMax[(int)symId, 0];
            nMax = m_symMinMax[(int)symId, 1];
        }
    }
}
