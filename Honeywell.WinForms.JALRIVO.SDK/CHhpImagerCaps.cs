using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct ImagerCapsStruct
    {
        public int structSize;
        
        public int m_fullImgWidth;
        public int m_fullImgHeight;
        public BitsPerPixel m_bitsPerPixel;
        public DecoderType m_decoderType;
        public ImagerHardwareType m_imagerType;

        /// <summary>
        /// The argument is ignored; it exists because a struct cannot declare a parameterless
        /// constructor.
        /// </summary>
        public ImagerCapsStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(ImagerCapsStruct));

            // These are placeholders until the imager is read: ImgMax full resolution.
            m_fullImgWidth = ImgMax.x;
            m_fullImgHeight = ImgMax.y;
            m_bitsPerPixel = BitsPerPixel.BPP_8;
            m_decoderType = DecoderType.DT_1D_AND_2D_CODES;
            m_imagerType = ImagerHardwareType.HHP_UNKNOWN_IMAGER;
        }
    };

    /// <summary>
    /// Capabilities are read only, so there are no setters and no write method.
    /// </summary>
    public class ImagerCaps : ImagerUtils
    {
        //class members
        private bool m_bReadConfig;

        //class data members
        internal ImagerCapsStruct m_imgrCaps = new ImagerCapsStruct(0);

        public ImagerCaps()
        {
            m_bReadConfig = false;
        }

        /// <summary>
        /// Reads the read only Image capability settings from the connected imager.
        /// </summary>
        public void ReadImagerCapabilities()
        {
            // Clearing the flag makes the next read go to the device even if values are cached.
            m_bReadConfig = false;
            ReadImagerCaps();
        }

        /// <summary>
        /// To retrieve the Full Image width.
        /// </summary>
        public int fullImgWidth
        {
            get 
            {
                ReadImagerCaps();
                return m_imgrCaps.m_fullImgWidth; 
            }
        }

        /// <summary>
        /// To retrieve the Full Image height.
        /// </summary>
        public int fullImgHeight
        {
            get
            {
                ReadImagerCaps();
                return m_imgrCaps.m_fullImgHeight;            
            }
        }

        /// <summary>
        /// To retrieve the ibitmap bits.
        /// </summary>
        public BitsPerPixel bits
        {
            get
            {
                ReadImagerCaps();
                return m_imgrCaps.m_bitsPerPixel;            
            }
        }

        /// <summary>
        /// To retrieve the bardcode types imager supports.
        /// </summary>
        public DecoderType decType
        {
            get
            {
                ReadImagerCaps();
                return m_imgrCaps.m_decoderType;            
            }
        }

        /// <summary>
        /// To retrieve the Imager hardware Type.
        /// </summary>
        public ImagerHardwareType imagerType
        {
            get
            {
                ReadImagerCaps();
                return m_imgrCaps.m_imagerType;            
            }
        }

        private void ReadImagerCaps()
        {
            // Without a connection the defaults from the struct constructor are returned.
            if (ImagerSdk.nConnectCount > 0 && (m_bReadConfig == false))
            {
                ImagerResult res = DecodeDefs.hhpReadImagerCapabilities(ref m_imgrCaps);

                // Unlike the configuration readers, every failure result, including unsupported,
                // throws here.
                if (res != ImagerResult.RESULT_SUCCESS)
                    throw new ImagerException(res);

                m_bReadConfig = true;
            }
        }
    }
}
