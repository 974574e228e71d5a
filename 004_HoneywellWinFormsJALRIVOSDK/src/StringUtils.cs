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

            char[] tempCharArray = new char[nLen];
            tempCharArray = enc.GetChars(uchStr, 0, nLen);
            return new string(tempCharArray);
        }

        /// <summary>
        /// Encodes as UTF-8, not ASCII, so non-ASCII characters take several bytes. A null string
        /// throws.
        /// </summary>
        public static byte[] StringToByteArray(string strTmp)
        {
            System.Text.Encoding encUnicode = System.Text.Encoding.UTF8;
            return encUnicode.GetBytes(strTmp.ToCharArray());
        }
    }

}
