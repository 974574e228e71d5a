using System;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    public class StringUtils
    {
        public StringUtils() { }

        /// <summary>
        /// A negative length means the string ends at the first zero byte or at the end of the
        /// array. Bytes are decoded as ASCII.
        /// </summary>
        public static string ByteArrayToString(byte[] uchStr, int nLen)
        {
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            if (nLen < 0)
            {
                for (nLen = 0; nLen < uchStr.Length && uchStr[nLen] != 0; ++nLen)
                { }
            }

            return new string(enc.GetChars(uchStr, 0, nLen));
        }

        /// <summary>
        /// Encodes as UTF-8, not ASCII, so non-ASCII characters take several bytes. A null string
        /// throws.
        /// </summary>
        public static byte[] StringToByteArray(string strTmp)
        {
            return System.Text.Encoding.UTF8.GetBytes(strTmp.ToCharArray());
        }

        /// <summary>
        /// Copies into a fixed-size array that is marshalled to the native side, so the array is
        /// kept (never replaced) and the bytes after the text are cleared. Text that does not fit
        /// is cut.
        /// </summary>
        internal static void StringToFixedArray(string strTmp, byte[] uchDest)
        {
            byte[] uchSrc = StringToByteArray(strTmp);

            Array.Clear(uchDest, 0, uchDest.Length);
            Array.Copy(uchSrc, uchDest, Math.Min(uchSrc.Length, uchDest.Length));
        }
    }

}
