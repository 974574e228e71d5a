using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// A captured image held in managed memory, so it stays valid after the native buffer is
    /// reused by the next capture.
    /// </summary>
    public class ImageData
    {
        public enum FileFormat
        {
            FF_RAW_GRAY = 0
        }

        int m_nWidth;
        int m_nHeight;
        byte[] m_uchBuffer;

        public ImageData()
        {
        }

        public int imgWidth
        {
            get { return m_nWidth; }
        }

        public int imgHeight
        {
            get { return m_nHeight; }
        }

        /// <summary>
        /// One byte per pixel, rows packed at imgWidth bytes; null until an image is copied in.
        /// </summary>
        public byte[] buffer
        {
            get { return m_uchBuffer; }
        }

        internal void SetFromImageStruct(ImageDataStruct imgStruct)
        {
            m_nWidth = imgStruct.m_imgWidth;
            m_nHeight = imgStruct.m_imgHeight;
            m_uchBuffer = new byte[imgStruct.m_bytesReturned];
            Marshal.Copy(imgStruct.m_bufferPtr, m_uchBuffer, 0, imgStruct.m_bytesReturned);
        }
    }
}
