using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct IQImageDataStruct
    {
        public int structSize;
  
        public int m_aspectRatio;
        public int m_xOffset;
        public int m_yOffset;
        public int m_width;
        public int m_height;
        public int m_maxWidth;
        public int m_maxHeight;
        public CBool m_sendBinary;

        public IQImageDataStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(IQImageDataStruct));

            // These starting values describe a small default region inside the full 1280 x 960
            // frame.
            m_aspectRatio = 1;
            m_xOffset = 2;
            m_yOffset = 44;
            m_width = 124;
            m_height = 58;
            m_maxWidth = ImgMax.x;
            m_maxHeight = ImgMax.y;
            m_sendBinary = CBool.True;
        }
    };

    public class IQImageData
    {
        internal IQImageDataStruct m_iqData = new IQImageDataStruct(0);

        public IQImageData()
        {
        }

        /// <summary>
        /// Retrieves and sets the Root2 of the image aspect ratio. 100 equals square. Reducing the
        /// image height by approximately one half an Aspect Ratio of 71 is reduced to a height
        /// equal to width. Lowering the aspect ratio will lower image format result time.
        /// /// </summary>
        public int aspectRatio
        {
            get { return m_iqData.m_aspectRatio; }
            set 
            {
                // The range 0 to 100 is inclusive, so 0 is accepted.
                if (value < 0 || value > 100)
                    throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "aspectRatio Of Range.");

                m_iqData.m_aspectRatio = value;
            }
        }

        /// <summary>
        /// Retrieves and sets the X offset of the position to start collecting the image. /// 
        /// </summary>
        public int xOffset
        {
            get { return m_iqData.m_xOffset; }
            // Offsets have no range check; they are not tested against width, height or the frame
            // size.
            set { m_iqData.m_xOffset = value; }
        }

        /// <summary>
        /// Retrieves and sets the Y offset of the position to start collecting the image. /// 
        /// </summary>
        public int yOffset
        {
            get { return m_iqData.m_yOffset; }
            set { m_iqData.m_yOffset = value; }
        }

        /// <summary>
        /// Retrieves and sets the width of the image. /// 
        /// </summary>
        public int width
        {
            get { return m_iqData.m_width; }
            set 
            {
                // Width must be from 1 to 1280; 0 is rejected, unlike maxWidth.
                if (value <= 0 || value > ImgMax.x)
                    throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "width Out Of Range.");

                m_iqData.m_width = value;
            }
        }

        /// <summary>
        /// Retrieves and sets the height of the image. /// 
        /// </summary> 
        public int height
        {
            get { return m_iqData.m_height; }
            set 
            {
                if (value <= 0 || value > ImgMax.y)
                    throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "Height Out Of Range.");

                m_iqData.m_height = value;
            }
        }

        /// <summary>
        /// Retrieves and sets the Image Max width. /// 
        /// </summary>
        public int maxWidth
        {
            get { return m_iqData.m_maxWidth; }
            set 
            {
                // maxWidth may be 0, and it is not checked against width.
                if (value < 0 || value > ImgMax.x)
                    throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "maxWidth Out Of Range.");

                m_iqData.m_maxWidth = value;
            }
        }

        /// <summary>
        /// Retrieves and sets the Image Max height. /// 
        /// </summary>
        public int maxHeight
        {
            get { return m_iqData.m_maxHeight; }
            set 
            {
                if (value < 0 || value > ImgMax.y)
                    throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "maxHeight Out Of Range.");

                m_iqData.m_maxHeight = value;
            }
        }

        public bool sendBinary
        {
            get
            {
                // Any value other than CBool.True counts as false.
                if (m_iqData.m_sendBinary == CBool.True)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    m_iqData.m_sendBinary = CBool.True;
                else
                    m_iqData.m_sendBinary = CBool.False;
            }
        }
    }
}
