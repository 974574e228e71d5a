using System;
using System.Runtime.InteropServices;
using Honeywell.WinForms.JALRIVO.LowLevel;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct ImageDataStruct
    {
        public int structSize;

        /// <summary>
        /// Image buffer being passed to the library for image data.
        /// </summary>
        public IntPtr m_bufferPtr;

        /// <summary>
        /// The size of the buffer being pass.
        /// </summary>
        /// <remarks>
        /// The calling application must allocate enough memory for the specified image size when reading
        /// a raw format.
        /// The JPEG compression algorithm requires that the buffer size must be larger than the original
        /// image. Two times the buffer size required for raw data is recommended.
        /// </remarks>
        public int m_bufferSize;

        /// <summary>
        /// The format of the image data.
        /// </summary>
        public ImageData.FileFormat m_format;

        /// <summary>
        /// Quality factor: 1 to 100 (especially useful for ff.jpeg files).
        /// </summary>
        public int m_jpegQFactor;

        /// <summary>
        /// Total bytes returned from library to caller.
        /// </summary>
        public int m_bytesReturned;

        /// <summary>
        /// width of the returned image
        /// </summary>
        public int m_imgWidth;

        /// <summary>
        /// height of the returned image
        /// </summary>
        public int m_imgHeight;

        /// <summary>
        /// gain - Feedback from Imager, Currently not implemented.
        /// </summary>
        public int m_gain;

        /// <summary>
        /// exposure time - Feedback from Imager, Currently not implemented.
        /// </summary> 
        public int m_exposureTime;

        public ImageDataStruct(int nWidth, int nHeight)
        {
            // Both arguments are overwritten, so every buffer is sized for full resolution
            // whatever the caller passes.
            nWidth = ImgMax.x;
            nHeight = ImgMax.y;

            structSize = Marshal.SizeOf(typeof(ImageDataStruct));
            m_format = ImageData.FileFormat.FF_RAW_GRAY;
            m_jpegQFactor = 100;
            m_bytesReturned = 0;
            m_gain = 1;
            m_exposureTime = 1000;
            m_imgWidth = nWidth;
            m_imgHeight = nHeight;
            // One byte per pixel: 1280 * 960 = 1,228,800 bytes.
            m_bufferSize = nWidth * nHeight;
            

            // Adds one third for headroom: 1,228,800 * 4 / 3 = 1,638,400 bytes.
            byte[] buff = new byte[((m_bufferSize * 4) / 3)];

            // The native block is separate from the managed array; it must be released by the
            // owner of this struct.
            m_bufferPtr = Alloc.sysLocalAlloc(Alloc.LMEM_ZEROINIT, buff.Length);
            // The zero-filled array is copied into the block so the buffer starts cleared.
            Marshal.Copy(buff, 0, m_bufferPtr, buff.Length);
        }
    };
}
