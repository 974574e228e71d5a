using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SequenceBarcodeStruct
    {
        public SymID m_symID;
        public int m_nLength;
        /// <summary>
        /// 33 bytes hold up to MAX_START_CHARS characters plus a terminating zero.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] m_startChars;
        public SequenceBarcodeStruct(int n)
        {
            m_symID = SymID.NUM_SYMBOLOGIES;
            m_nLength = SequenceBarcode.MATCH_ALL_LENGTH;
            m_startChars = new byte[33];
        }
    };

    public class SequenceBarcode
    {
        public const int MAX_START_CHARS = 32;
        /// <summary>
        /// A length of 9999 is the value ClearSequenceBarcode writes into a freed slot.
        /// </summary>
        public const int MATCH_ALL_LENGTH = 9999;
        
        internal SequenceBarcodeStruct seqCode = new SequenceBarcodeStruct(0);

        public SequenceBarcode()
        {
        }

        /// <summary>
        /// Retrieves and sets the sequence barcode symbology.
        /// </summary>
        public SymID SymID
        {
            get { return seqCode.m_symID; }
            set { seqCode.m_symID = value; }
        }

        /// <summary>
        /// Retrieves and sets the sequence barcode length.
        /// </summary>
        public int Length
        {
            get { return seqCode.m_nLength; }
            set { seqCode.m_nLength = value; }
        }

        /// <summary>
        /// Retrieves and sets the sequence barcode start charactar.
        /// </summary>
        public string StartChars
        {
            get { return StringUtils.ByteArrayToString(seqCode.m_startChars, -1); }
            set 
            {
                // A non-empty value is copied and zero terminated; the bytes after the terminator
                // are not cleared.
                if (value != "")
                {
                    byte[] convMsg = StringUtils.StringToByteArray(value);

                    if (convMsg.Length > MAX_START_CHARS)
                        throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "StartChars Too Long.");

                    convMsg.CopyTo(seqCode.m_startChars, 0);

                    // The terminator sits at index convMsg.Length, at most 32, so it stays inside
                    // the 33-byte array.
                    seqCode.m_startChars[convMsg.Length] = 0;
                }
                else
                   Array.Clear(seqCode.m_startChars, 0, 33); 
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SequenceModeStruct
    {
        public int structSize;

        /// <summary>
        /// The mask is sent with the struct on writes; its meaning is decided by the native side.
        /// </summary>
        public SequenceMode.BitMask m_mask;
        public SequenceMode.SeqModes m_seqMode;
        public int m_nNumBarcodes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SequenceMode.MAX_NUM_SEQUENCE_BARCODES)]
        public SequenceBarcodeStruct[] m_seqBarcodes;

        public SequenceModeStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(SequenceModeStruct));

            m_mask = SequenceMode.BitMask.ALL;
            m_seqMode = SequenceMode.SeqModes.SEQ_MODE_DISABLED;
            m_nNumBarcodes = 0;

            // Every entry gets its own start-character array so the copy helpers never see a null
            // array.
            m_seqBarcodes = new SequenceBarcodeStruct[SequenceMode.MAX_NUM_SEQUENCE_BARCODES];

            for (int i = 0; i < SequenceMode.MAX_NUM_SEQUENCE_BARCODES; i++)
            {
                m_seqBarcodes[i] = new SequenceBarcodeStruct(0);
            }
        }
    }

    /// <summary>
    /// Keeps a local list of up to 12 sequence barcodes, read from the imager on first use; changes
    /// stay local until WriteSequenceMode sends them.
    /// </summary>
    public class SequenceMode : ImagerUtils
    {
        public enum BitMask
        {
            SEQUENCE_MODE = 0x00000002,
            SEQUENCE_BARCODES = 0x00000001,
            ALL = 0x00000003
        }

        public enum SeqModes
        {
            SEQ_MODE_DISABLED,
            SEQ_MODE_ENABLED,
            SEQ_MODE_REQUIRED
        }

        /// <summary>
        /// The size of the native array; m_seqBarcodes is marshalled with this many entries.
        /// </summary>
        public const int MAX_NUM_SEQUENCE_BARCODES = 12;

        private bool m_bReadConfig;
        internal SequenceModeStruct m_seqModeStruct = new SequenceModeStruct(0);

        public SequenceMode()
        {
            m_bReadConfig = false;
        }

        /// <summary>
        /// Sets Sequence mode to defaults.
        /// </summary>
        /// <param name="bWriteToFlash">
        /// if TRUE the defaults are written to flash and thus will be saved in the imager.
        /// </param>
        public void SetToDefaults(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpSetConfigItemToDefaults(ConfigItem.CI_SEQUENCE, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Reads the sequence mode from the selected setup type from the connected imager.
        /// </summary>
        public void ReadSequenceMode(SetupType setupType)
        {
            // Clearing the flag discards local edits on the next read.
            m_bReadConfig = false;
            ImagerResult res = ReadSequenceModePrivate(setupType);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Writes the sequence mode to the connected imager.
        /// Submit sequence mode settings to the imager
        /// </summary>
        /// <param name="bWriteToFlash">if TRUE the configuration is also written to flash and will be saved on the imager.</param>
        public void WriteSequenceMode(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpWriteConfigItem(ConfigItem.CI_SEQUENCE, ref m_seqModeStruct, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Gets a pre-allocated SequenceBarcode and fills it with the sequence mode barcode information at the specified index.
        /// </summary>
        /// <param name="nIndex">The barcode index to change.</param>
        /// <param name="seqBarcode">The SequenceBarcode object retrieving sequence mode barcode information.</param>
        public void GetSequenceBarcode(int nIndex, ref SequenceBarcode seqBarcode)
        {
            ReadSequenceModePrivate(SetupType.ST_CURRENT);

            // Only slots below the current count are valid; the stored entries beyond it are not
            // returned.
            if (nIndex >= 0 && nIndex < m_seqModeStruct.m_nNumBarcodes)
                CopySequenceBarcodeStruct(ref seqBarcode.seqCode, ref m_seqModeStruct.m_seqBarcodes[nIndex]);
            else
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "nIndex Out Of Range.");
        }

        /// <summary>
        /// Sets a sequence mode barcode at the specified index.
        /// </summary>
        /// <param name="seqBarcode">SequenceBarcode object containing sequence mode barcode information.</param>
        /// <param name="nIndex">Index to set barcode.</param>
        /// <remarks>
        /// This method will insert a sequence mode barcode at the specified index. 
        /// If the specified index is equal to the number of sequence barcodes, this method
        /// performs the equivalent of an AddBarcode operation.
        /// </remarks>
        public void SetSequenceBarcode(SequenceBarcode seqBarcode, int nIndex)
        {
            ReadSequenceModePrivate(SetupType.ST_CURRENT);

            // An index equal to the count fills the next free slot and raises the count, as
            // AddSequenceBarcode does.
            if (nIndex >= 0 && nIndex <= m_seqModeStruct.m_nNumBarcodes && nIndex < MAX_NUM_SEQUENCE_BARCODES)
            {
                CopySequenceBarcodeStruct(ref m_seqModeStruct.m_seqBarcodes[nIndex], ref seqBarcode.seqCode);
                if (nIndex == m_seqModeStruct.m_nNumBarcodes)
                    m_seqModeStruct.m_nNumBarcodes++;
            }
            else
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "nIndex Out Of Range.");
        }

        /// <summary>
        /// Adds a sequence mode barcode to the collection.
        /// </summary>
        /// <param name="seqBarcode">SequenceBarcode object containing sequence mode barcode information</param>
        public void AddSequenceBarcode(SequenceBarcode seqBarcode)
        {
            ReadSequenceModePrivate(SetupType.ST_CURRENT);

            // The count goes up after the copy into the old last-plus-one slot; a full list of 12
            // throws.
            if (m_seqModeStruct.m_nNumBarcodes < MAX_NUM_SEQUENCE_BARCODES)
            {
                CopySequenceBarcodeStruct(ref m_seqModeStruct.m_seqBarcodes[m_seqModeStruct.m_nNumBarcodes++], 
                    ref seqBarcode.seqCode);
            }
            else
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "Maximum Number Of Barcodes Reached.");
        }

        /// <summary>
        /// Removes the sequence mode barcode from the collection at the specified index
        /// </summary>
        /// <param name="nIndex">Barcode index to remove.</param>
        public void RemoveSequenceBarcode(int nIndex)
        {
            ReadSequenceModePrivate(SetupType.ST_CURRENT);

            if (nIndex >= 0 && nIndex < m_seqModeStruct.m_nNumBarcodes)
            {
                // Always true once the outer check passed, so the shift runs for every valid
                // index.
                if (nIndex <= m_seqModeStruct.m_nNumBarcodes - 1)
                {
                    // The count drops first, then each later entry moves down one slot; for 3
                    // entries, removing index 0 copies 1 to 0 and 2 to 1.
                    for (--m_seqModeStruct.m_nNumBarcodes; nIndex < m_seqModeStruct.m_nNumBarcodes; nIndex++)
                    { 
                        CopySequenceBarcodeStruct(ref m_seqModeStruct.m_seqBarcodes[nIndex],
                            ref m_seqModeStruct.m_seqBarcodes[nIndex + 1]);
                    }
                }

                // The old last slot, now past the count, is reset so no stale data remains there.
                ClearSequenceBarcode(m_seqModeStruct.m_nNumBarcodes);
            }
            else
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "nIndex Out Of Range.");
        }

        /// <summary>
        /// Inserts a sequence mode barcode at the specified index.
        /// </summary>
        /// <param name="seqBarcode">SequenceBarcode object containing sequence mode barcode information.</param>
        /// <param name="nIndex">Barcode index to set</param>
        /// <remarks>
        /// This method will insert a sequence mode barcode at the specified index. 
        /// </remarks>
        public void InsertSequenceBarcode(SequenceBarcode seqBarcode, int nIndex)
        {
            ReadSequenceModePrivate(SetupType.ST_CURRENT);

            // An index equal to the count is rejected here; AddSequenceBarcode appends to the end.
            // A full list has no slot to move the last entry into.
            if (nIndex >= 0 && nIndex < m_seqModeStruct.m_nNumBarcodes && m_seqModeStruct.m_nNumBarcodes < MAX_NUM_SEQUENCE_BARCODES)
            {
                // Entries move up from the end so none is overwritten before it is copied.
                for (int i = m_seqModeStruct.m_nNumBarcodes; i > nIndex; i--)
                {
                    CopySequenceBarcodeStruct(ref m_seqModeStruct.m_seqBarcodes[i],
                       ref m_seqModeStruct.m_seqBarcodes[i - 1]);
                }

                CopySequenceBarcodeStruct(ref m_seqModeStruct.m_seqBarcodes[nIndex],
                    ref seqBarcode.seqCode);

                m_seqModeStruct.m_nNumBarcodes++;
            }
            else
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "nIndex Out Of Range.");
        }

        /// <summary>
        /// Resets a slot to match-all values; only the first 32 bytes are zeroed, so the terminator
        /// byte keeps its value.
        /// </summary>
        private void ClearSequenceBarcode(int nIndex)
        {
            m_seqModeStruct.m_seqBarcodes[nIndex].m_nLength = SequenceBarcode.MATCH_ALL_LENGTH;
            m_seqModeStruct.m_seqBarcodes[nIndex].m_symID = SymID.SYM_ALL;

            for (int c = 0; c < SequenceBarcode.MAX_START_CHARS; c++)
            {
                m_seqModeStruct.m_seqBarcodes[nIndex].m_startChars[c] = 0;
            }
        }

        /// <summary>
        /// The start-character array is copied element by element so the two structs never share
        /// one array.
        /// </summary>
        private void CopySequenceBarcodeStruct(ref SequenceBarcodeStruct dest, ref SequenceBarcodeStruct src)
        {
            dest.m_nLength = src.m_nLength;
            dest.m_symID = src.m_symID;          
            Array.Copy(src.m_startChars, dest.m_startChars, SequenceBarcode.MAX_START_CHARS);        
        }

        /// <summary>
        /// To retrieve and set the bit mask of the sequence mode settings.
        /// </summary>
        public BitMask mask
        {
            // The mask getter does not read the device, unlike SeqMode.
            get { return m_seqModeStruct.m_mask;  }
            set { m_seqModeStruct.m_mask = value; }
        }

        /// <summary>
        /// To retrieve and set the sequence mode of the decoder.
        /// </summary>
        public SeqModes SeqMode
        {
            get
            {
                // Returns the cached value once read, including any local change made before
                // writing.
                ReadSequenceModePrivate(SetupType.ST_CURRENT);
                return m_seqModeStruct.m_seqMode;
            }
            set { ReadSequenceModePrivate(SetupType.ST_CURRENT); m_seqModeStruct.m_seqMode = value; }
        }

        /// <summary>
        /// To retrieve the Number of barcode in a sequence list.
        /// </summary>
        public int NumberOfBarcodes
        {
            get
            {
                ReadSequenceModePrivate(SetupType.ST_CURRENT);
                return m_seqModeStruct.m_nNumBarcodes;
            }
        }

        /// <summary>
        /// Errors are returned, not thrown; callers other than ReadSequenceMode ignore the result.
        /// </summary>
        private ImagerResult ReadSequenceModePrivate(SetupType setupType)
        {
            ImagerResult res = ImagerResult.RESULT_SUCCESS;

            if (ImagerSdk.nConnectCount > 0 && (m_bReadConfig == false))
            {
                res = DecodeDefs.hhpReadConfigItem(setupType, ConfigItem.CI_SEQUENCE, ref m_seqModeStruct);

                // On any other failure the flag stays clear, so every access tries the read again.
                if (res == ImagerResult.RESULT_SUCCESS ||
                    res == ImagerResult.RESULT_ERR_UNSUPPORTED_ENGINE)
                    m_bReadConfig = true;
            }

            return res;
        }
    }
}
