using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Filled by the native capture and by hhpGetAsyncResult, so the layout must match the native
    /// decode message struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct DecodeMessageStruct
    {
        public int structSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DecodeData.MAX_MESSAGE_LENGTH)]
        public byte[] m_message;
        public int m_length;
        public byte m_codeId;
        public byte m_aimId;
        public byte m_aimModifier;

        public DecodeMessageStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(DecodeMessageStruct));
            m_message = new byte[DecodeData.MAX_MESSAGE_LENGTH];
            m_length = 0;
            m_codeId = 0;
            m_aimId = 0;
            m_aimModifier = 0;
        }
    };

    public class DecodeData
    {
        public const int MAX_MESSAGE_LENGTH = 4096;

        internal DecodeMessageStruct m_raw = new DecodeMessageStruct(0);

        public DecodeData()
        {
        }

        /// <summary>
        /// The first length bytes as text. Setting it also sets length, as in TextMessage, so the
        /// getter reads the new text.
        /// </summary>
        public string message
        {
            get { return StringUtils.ByteArrayToString(m_raw.m_message, m_raw.m_length); }
            set
            {
                byte[] uchMsg = StringUtils.StringToByteArray(value);
                rawMessage = uchMsg;
                m_raw.m_length = Math.Min(uchMsg.Length, MAX_MESSAGE_LENGTH);
            }
        }

        /// <summary>
        /// The first length bytes, for data that is not text. Setting it does not change length.
        /// </summary>
        public byte[] rawMessage
        {
            get
            {
                byte[] uchMsg = new byte[m_raw.m_length];
                Array.Copy(m_raw.m_message, uchMsg, m_raw.m_length);
                return uchMsg;
            }
            set
            {
                Array.Clear(m_raw.m_message, 0, MAX_MESSAGE_LENGTH);
                Array.Copy(value, m_raw.m_message, Math.Min(value.Length, MAX_MESSAGE_LENGTH));
            }
        }

        /// <summary>
        /// Code ID character of the symbol.
        /// </summary>
        public SymChar symLetter
        {
            get { return (SymChar)m_raw.m_codeId; }
            set { m_raw.m_codeId = (byte)value; }
        }

        /// <summary>
        /// AIM modifier character of the symbol.
        /// </summary>
        public char symModifier
        {
            get { return (char)m_raw.m_aimModifier; }
            set { m_raw.m_aimModifier = (byte)value; }
        }

        /// <summary>
        /// AIM identifier character of the symbol.
        /// </summary>
        public AimChar codeID
        {
            get { return (AimChar)m_raw.m_aimId; }
            set { m_raw.m_aimId = (byte)value; }
        }

        public int length
        {
            get { return m_raw.m_length; }
            set { m_raw.m_length = value; }
        }
    }
}
