using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Layout and field order must match the native timeout struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	internal struct SdkTimeoutsStruct
	{
		public int structSize;

        /// <summary>
        /// Tells the native side which timeout fields to use, with bit values given by BitMask.
        /// </summary>
        public SdkTimeouts.BitMask m_mask;
        public int m_connectTimeout;
		public int m_configTimeout;

		public SdkTimeoutsStruct(int n)
		{
			structSize = Marshal.SizeOf(typeof(SdkTimeoutsStruct));

            m_mask = SdkTimeouts.BitMask.ALL;
			// Zeros stay in place until a read succeeds or the caller sets values.
			m_connectTimeout = 0;
			m_configTimeout = 0;
		}
	};

    /// <summary>
    /// Timeouts are read from the SDK on the first getter or setter and cached; setters change only
    /// the local copy until WriteConfig.
    /// </summary>
    public class SdkTimeouts
    {
        public enum BitMask
        {
            CONNECTION_TIMEOUT = 0x00000001,
            CONFIGURATION_TIMEOUT = 0x00000002,
            ALL = 0x00000003
        }

        private bool m_bReadConfig;
        internal SdkTimeoutsStruct m_sdkTimeouts = new SdkTimeoutsStruct(0);

        public SdkTimeouts()
        {
            m_bReadConfig = false;
        }

        /// <summary>
        /// Reads read only SDK timeouts from the connected imager.
        /// </summary>
        public void ReadConfig()
        {
            // Forces a fresh read from the SDK on the next access.
            m_bReadConfig = false;
            ReadConfigPrivate();
        }

        /// <summary>
        /// Writes the SDK  timeouts to the current  or active setup on the Imager. 
        /// </summary>
        /// <param name="bWriteToFlash">
        /// if TRUE the configuration is also written to flash and will be saved on the imager.
        /// </param>        
        public void WriteConfig(bool bWriteToFlash)
        {
            // bWriteToFlash is not passed on; these timeouts are set through a separate call.
            ImagerResult res = DecodeDefs.jalrivoSetSdkTimeouts(ref m_sdkTimeouts);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// To retrieve and set imager connection timeout.
        /// </summary>
        public int ConnectionTimeout
        {
            get 
            {
                ReadConfigPrivate();
                return m_sdkTimeouts.m_connectTimeout;
            }
            set { ReadConfigPrivate(); m_sdkTimeouts.m_connectTimeout = value; }
        }

        /// <summary>
        /// To retrieve and set command response timeout.
        /// </summary>
        public int ConfigTimeout
        {
            get 
            {
                ReadConfigPrivate();
                return m_sdkTimeouts.m_configTimeout; 
            }
            set { ReadConfigPrivate(); m_sdkTimeouts.m_configTimeout = value; }
        }

        private void ReadConfigPrivate()
        {
            ImagerResult res = ImagerResult.RESULT_SUCCESS;

            // Without a connection no read happens and the cached or default values are returned.
            if ((ImagerSdk.nConnectCount > 0) && (m_bReadConfig == false))
            {
                res = DecodeDefs.jalrivoGetSdkTimeouts(ref m_sdkTimeouts);

                // An unsupported result is accepted and the defaults are kept as though read.
                if (res != ImagerResult.RESULT_SUCCESS &&
                    res != ImagerResult.RESULT_ERR_UNSUPPORTED)
                    throw new ImagerException(res);

                m_bReadConfig = true;
            }
        }
    }    
}
