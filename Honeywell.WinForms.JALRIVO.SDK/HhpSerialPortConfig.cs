using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Pack = 1 and the field order must match the native layout exactly, because structSize is
    /// sent with it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SerialPortConfigStruct
	{
		public int structSize;

		public eBaudRate m_baudRate;
        public eDataBits m_dataBits;
        public eParity m_parity;
        public eStopBits m_stopBits;
        public CBool m_autoBaud;

        /// <summary>
        /// The bool argument only makes a parameterized constructor possible; its value is ignored.
        /// </summary>
        public SerialPortConfigStruct(bool bTmp)
        {
            // The native side uses structSize to tell which layout it was given, so it is computed
            // from the marshalled size, not a constant.
            structSize = Marshal.SizeOf(typeof(SerialPortConfigStruct));

            m_baudRate = eBaudRate.SERIAL_BAUD_115200;
            m_dataBits = eDataBits.SERIAL_DATA_BITS_8;
            m_parity = eParity.SERIAL_PARITY_NONE;
            m_stopBits = eStopBits.SERIAL_ONE_STOPBITS;
            m_autoBaud = CBool.True;
        }
    }

    /// <summary>
    /// The first getter or setter reads the current setup from the imager, so a value set before
    /// any read is kept; later ones use the cached values until ReadConfig is called again.
    /// </summary>
    public class SerialPortConfig : ImagerUtils
    {
        internal SerialPortConfigStruct m_serialPort;
        /// <summary>
        /// Set after the first successful read so later getters do not overwrite values the caller
        /// has assigned but not yet written.
        /// </summary>
        private bool m_bReadConfig;

        public SerialPortConfig()
        {
            m_serialPort = new SerialPortConfigStruct(true);
        }

        /// <summary>
        /// Reads Serial Port from the selected setup type from Imager.
        /// </summary>
        /// <param name="setupType">setup type</param>
        public void ReadConfig(SetupType setupType)
        {
            // Clearing the flag forces a fresh read even if an earlier getter already loaded the
            // values.
            m_bReadConfig = false;

            ReadConfigPrivate(setupType);
        }

        /// <summary>
        /// Writes the Serial port Series  settings to the current  or active setup on the Imager. 
        /// </summary>
        /// <param name="bWriteToFlash">
        /// if TRUE the configuration is also written to flash and will be saved on the imager.
        /// </param>        
        public void WriteConfig(bool bWriteToFlash)
        {
            // Writes whatever is in the local struct, including defaults for any field never read
            // or set.
            ImagerResult res = DecodeDefs.hhpWriteConfigItem(ConfigItem.CI_SERIAL_PORT, ref m_serialPort, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Set Serial Port settings to defaults
        /// </summary>
        /// <param name="bWriteToFlash">
        /// if TRUE the defaults are written to flash and thus will be saved in the imager.
        /// </param>
        public void SetToDefaults(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpSetConfigItemToDefaults(ConfigItem.CI_SERIAL_PORT, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// To retrieve and to set the Baudrate Setting.
        /// </summary>
        public eBaudRate BaudRate
        {
            get
            {
                // Reads only once per ReadConfig; after that, changes made through setters are
                // returned unchanged.
                ReadConfigPrivate(SetupType.ST_CURRENT);
                return m_serialPort.m_baudRate;
            }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_serialPort.m_baudRate = value; }
        }

        /// <summary>
        /// To retrieve and to change databits settings.
        /// </summary>
        public eDataBits DataBits
        {
            get
            {
                ReadConfigPrivate(SetupType.ST_CURRENT);
                return m_serialPort.m_dataBits;
            }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_serialPort.m_dataBits = value; }
        }

        /// <summary>
        /// To retrieve and to change parity settings.
        /// </summary>
        public eParity Parity
        {
            get
            {
                ReadConfigPrivate(SetupType.ST_CURRENT);
                return m_serialPort.m_parity;
            }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_serialPort.m_parity = value; }
        }

        /// <summary>
        /// To retrieve and to change stop bits settings.
        /// </summary>
        public eStopBits StopBits
        {
            get
            {
                ReadConfigPrivate(SetupType.ST_CURRENT);
                return m_serialPort.m_stopBits;
            }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_serialPort.m_stopBits = value; }
        }

        /// <summary>
        /// To retrieve and change setting of auto baud setting.
        /// </summary>
        public bool AutoBaud
        {
            get
            {
                ReadConfigPrivate(SetupType.ST_CURRENT);
                // Any value other than CBool.True is reported as false.
                if (m_serialPort.m_autoBaud != CBool.True)
                    return false;
                else
                    return true;

            }
            set
            {
                ReadConfigPrivate(SetupType.ST_CURRENT);
                m_serialPort.m_autoBaud = value ? CBool.True : CBool.False;
            }
        }

        private void ReadConfigPrivate(SetupType setupType)
        {
            ImagerResult res = ImagerResult.RESULT_SUCCESS;

            // With no connection nothing is read and the getters return the constructor defaults.
            if ((ImagerSdk.nConnectCount > 0) && (m_bReadConfig == false))
            {
                res = DecodeDefs.hhpReadConfigItem(setupType, ConfigItem.CI_SERIAL_PORT, ref m_serialPort);

                // An unsupported item is not an error; the defaults are kept and marked as read.
                if (res != ImagerResult.RESULT_SUCCESS &&
                    res != ImagerResult.RESULT_ERR_UNSUPPORTED)
                    throw new ImagerException(res);

                // Not reached when an exception is thrown, so the next getter will try to read
                // again.
                m_bReadConfig = true;
            }
        }
    }    
}
