namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// The first getter or setter reads the current setup from the imager; values are then cached
    /// until ReadConfig is called again, as SerialPortConfig does. The mask tells a write which
    /// fields to send.
    /// </summary>
    public class BeeperConfig : ImagerUtils
    {
        [System.Flags]
        public enum BitMask
        {
            SHORT_BEEP = 0x00000001,
            MENU_CMD_BEEP = 0x00000002,
            BEEP_VOLUME = 0x00000004,
            BEEPS_ON_DECODE = 0x00000008,
            GOOD_READ_FREQ = 0x00000010,
            BEEPS_ON_ERROR = 0x00000020,
            ERROR_FREQ = 0x00000040,
            ALL = 0x0000007F
        }

        internal BeeperConfigStruct m_beeper = new BeeperConfigStruct(0);
        private bool m_bReadConfig;

        public BeeperConfig()
        {
        }

        /// <summary>
        /// Reads the beeper settings from the selected setup type from the imager.
        /// </summary>
        public void ReadConfig(SetupType setupType)
        {
            m_bReadConfig = false;
            ReadConfigPrivate(setupType);
        }

        /// <summary>
        /// Writes the fields marked in mask to the current setup on the imager.
        /// </summary>
        public void WriteConfig(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpWriteConfigItem(ConfigItem.CI_BEEPER, ref m_beeper, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        public void SetToDefaults(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpSetConfigItemToDefaults(ConfigItem.CI_BEEPER, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        public BitMask mask
        {
            get { return m_beeper.m_mask; }
            set { m_beeper.m_mask = value; }
        }

        public bool shortBeep
        {
            get { ReadConfigPrivate(SetupType.ST_CURRENT); return m_beeper.m_shortBeep == CBool.True; }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_beeper.m_shortBeep = value ? CBool.True : CBool.False; }
        }

        public bool menuCmdBeep
        {
            get { ReadConfigPrivate(SetupType.ST_CURRENT); return m_beeper.m_menuCmdBeep == CBool.True; }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_beeper.m_menuCmdBeep = value ? CBool.True : CBool.False; }
        }

        public BeeperVolume beepVolume
        {
            get { ReadConfigPrivate(SetupType.ST_CURRENT); return m_beeper.m_beepVolume; }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_beeper.m_beepVolume = value; }
        }

        public int beepsOnDecode
        {
            get { ReadConfigPrivate(SetupType.ST_CURRENT); return m_beeper.m_beepsOnDecode; }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_beeper.m_beepsOnDecode = value; }
        }

        public int goodReadFreq
        {
            get { ReadConfigPrivate(SetupType.ST_CURRENT); return m_beeper.m_goodReadFreq; }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_beeper.m_goodReadFreq = value; }
        }

        public int beepsOnError
        {
            get { ReadConfigPrivate(SetupType.ST_CURRENT); return m_beeper.m_beepsOnError; }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_beeper.m_beepsOnError = value; }
        }

        public int errorFreq
        {
            get { ReadConfigPrivate(SetupType.ST_CURRENT); return m_beeper.m_errorFreq; }
            set { ReadConfigPrivate(SetupType.ST_CURRENT); m_beeper.m_errorFreq = value; }
        }

        private void ReadConfigPrivate(SetupType setupType)
        {
            // Without a connection nothing is read and the getters return the struct defaults.
            if ((ImagerSdk.nConnectCount > 0) && (m_bReadConfig == false))
            {
                ImagerResult res = DecodeDefs.hhpReadConfigItem(setupType, ConfigItem.CI_BEEPER, ref m_beeper);

                if (res != ImagerResult.RESULT_SUCCESS &&
                    res != ImagerResult.RESULT_ERR_UNSUPPORTED)
                    throw new ImagerException(res);

                m_bReadConfig = true;
            }
        }
    }
}
