using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Filled by hhpGetAsyncResult for a text message event; the layout must match the native
    /// struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct TextMessageStruct
    {
        public int structSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DecodeData.MAX_MESSAGE_LENGTH)]
        public byte[] m_message;
        public int m_length;

        public TextMessageStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(TextMessageStruct));
            m_message = new byte[DecodeData.MAX_MESSAGE_LENGTH];
            m_length = 0;
        }
    };
}
