using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct EngineInfoStruct
    {
        public int structSize;

        /// <summary>
        /// The fixed sizes must match the native struct; strings are read as bytes and decoded
        /// separately.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_engId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] m_serialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] m_customSerialNumber;
        public int m_aimerX;
        public int m_aimerY;
        public int m_laserPower;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] m_firmwareChecksum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] m_firmwareRev;
        public int m_ledColorMode;
        public int m_ledColor;
        public int m_pwmFreq;
        public int m_primaryLedCurrent;
        public int m_primaryLedMaxCurrent;
        public int m_secondaryLedCurrent;
        public int m_secondaryLedMaxCurrent;
        public int m_aimerCurrent;
        public int m_aimerMaxCurrent;
        public int m_pixelClockFreq;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] m_registerChecksum;

        /// <summary>
        /// Every array is allocated at its SizeConst length so marshalling does not fail on a null
        /// or short array.
        /// </summary>
        public EngineInfoStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(EngineInfoStruct));

            m_engId = new byte[4];
            m_serialNumber = new byte[16];
            m_customSerialNumber = new byte[16];            
            m_aimerX = 0;     
            m_aimerY = 0;   
            m_laserPower = 0;
            m_firmwareChecksum = new byte[8];
            m_firmwareRev = new byte[32];
            m_ledColorMode = 0;        
            m_ledColor = 0;    
            m_pwmFreq = 0;
            m_primaryLedCurrent = 0;
            m_primaryLedMaxCurrent = 0;
            m_secondaryLedCurrent = 0;
            m_secondaryLedMaxCurrent = 0;
            m_aimerCurrent = 0;
            m_aimerMaxCurrent = 0;
            m_pixelClockFreq = 0;
            m_registerChecksum = new byte[8];
            
        }
    };

    public class EngineInfo : ImagerUtils
    {
        private bool m_bReadConfig;

        /// <summary>
        /// Kept between calls so the property getters share a single device read.
        /// </summary>
        internal EngineInfoStruct m_engineStruct = new EngineInfoStruct(0);

        public EngineInfo()
        {
            m_bReadConfig = false;
        }

        /// <summary>
        /// Reads the read only engine info from the connected imager.
        /// </summary>
        public void ReadEngineInfo()
        {
            // Forces the next access to query the imager again instead of using cached values.
            m_bReadConfig = false;
            ReadInfoPrivate();
        }

        /// <summary>
        /// To retrieve the imaging engine type. 
        /// </summary>
        public string EngineId
        {
            get 
            { 
                ReadInfoPrivate();
                // A length of -1 makes ByteArrayToString decide the end of the text itself rather
                // than from a given count.
                return StringUtils.ByteArrayToString(m_engineStruct.m_engId, -1);
            }
        }

        /// <summary>
        /// To retrieve the serial Number.
        /// </summary>
        public string SerialNumber
        {
            get
            { 
                ReadInfoPrivate();
                return StringUtils.ByteArrayToString(m_engineStruct.m_serialNumber, -1);
            }
        }

        /// <summary>
        /// To retrieve the Custom Serial Number 
        /// </summary>
        public string CustomSerialNumber
        {
            get
            { 
                ReadInfoPrivate();
                return StringUtils.ByteArrayToString(m_engineStruct.m_customSerialNumber, -1);
            }
        }

        /// <summary>
        /// To retrieve the Aimer X
        /// </summary>
        public int AimerX
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_aimerX; 
            }
        }
        /// <summary>
        /// To retrieve the Aimer Y
        /// </summary>
        public int AimerY
        {
            get
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_aimerY; 
            }
        }
        /// <summary>
        /// To retrieve the Laser Power
        /// </summary>
        public int LaserPower
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_laserPower; 
            }
        }

        /// <summary>
        /// To retrieve the Firmware Checksum
        /// </summary>
        public string FirmwareChecksum
        {
            get 
            { 
                ReadInfoPrivate();
                return StringUtils.ByteArrayToString(m_engineStruct.m_firmwareChecksum, -1);
            }
        }

        /// <summary>
        /// To retrieve the Firmware Revision
        /// </summary>
        public string FirmwareRevision
        {
            get 
            { 
                ReadInfoPrivate();
                return StringUtils.ByteArrayToString(m_engineStruct.m_firmwareRev, -1);
            }
        }

        /// <summary>
        /// To retrieve the Led Color Mode
        /// </summary>
        public int LedColorMode
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_ledColorMode; 
            }
        }    

        /// <summary>
        /// To retrieve the Current Illumination Type
        /// </summary>
        public IlluminationType illuminatType
        {
            get
            { 
                ReadInfoPrivate();
                // The raw integer is cast without a range check, so an unknown value from the
                // device becomes an unnamed enum value.
                return (IlluminationType)m_engineStruct.m_ledColor; 
            }
        }

        /// <summary>
        /// To retrieve the PWM Frequency
        /// </summary>
        public int PwmFrequency
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_pwmFreq; 
            }
        }
        
        /// <summary>
        /// To retrieve the  Primary LED Current; range 0-15.
        /// </summary>
        public int PrimaryLedCurrent
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_primaryLedCurrent; 
            }
        }       

        /// <summary>
        /// To retrieve the The Maximum Primary LED Current
        /// </summary>
        public int PrimaryLedMaxCurrent
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_primaryLedMaxCurrent; 
            }
        }

        /// <summary>
        /// To retrieve the Secondary LED Current; range 0-15.
        /// </summary>
        public int SecondaryLedCurrent
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_secondaryLedCurrent; 
            }
        }
        /// <summary>
        /// To retrieve the Maximum Secondary LED Current
        /// </summary>
        public int SecondaryLedMaxCurrent
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_secondaryLedMaxCurrent; 
            }
        }

        /// <summary>
        /// To retrieve the Aimer LED Current
        /// </summary>
        public int AimerCurrent
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_aimerCurrent; 
            }
        }

        /// <summary>
        /// To retrieve the Maximum Aimer LED Current
        /// </summary>
        public int AimerMaxCurrent
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_aimerMaxCurrent; 
            }
        }

        /// <summary>
        /// To retrieve the Imager Pixel Clock Frequency
        /// </summary>
        public int PixelClockFreq
        {
            get 
            { 
                ReadInfoPrivate();
                return m_engineStruct.m_pixelClockFreq; 
            }
        }

        /// <summary>
        /// To retrieve the Register Checksum
        /// </summary>
        public string RegisterChecksum
        {
            get 
            { 
                ReadInfoPrivate();
                return StringUtils.ByteArrayToString(m_engineStruct.m_registerChecksum, -1);
            }
        }

        private void ReadInfoPrivate()
        {
            ImagerResult res = ImagerResult.RESULT_SUCCESS;

            // Without a connection the getters return zeros and empty strings from the
            // constructor.
            if ((ImagerSdk.nConnectCount > 0) && (m_bReadConfig == false))
            {
                res = DecodeDefs.hhpReadEngineInfo(ref m_engineStruct);

                // An engine that reports this result still counts as read; the fields keep their
                // zero defaults.
                if (res != ImagerResult.RESULT_SUCCESS &&
                    res != ImagerResult.RESULT_ERR_UNSUPPORTED_ENGINE)
                    throw new ImagerException(res);

                // The flag is set only after a successful or tolerated read; a thrown error leaves
                // it clear for a retry.
                m_bReadConfig = true;
            }
        }
    }
}
