using System.ComponentModel;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.SDK;

namespace Honeywell.WinForms.JALRIVO.SymbologyComponent
{
    /// <summary>
    /// The one class of this part a caller uses: the two settings forms are not meant to be set up
    /// by hand, since OCR needs its own form and settings object and the others need SetSymbologyId.
    /// </summary>
    [DefaultProperty("symId")]
    [Description("Dialog component that reads and changes one symbology's settings on the imager: its flags and length range, or the OCR settings.")]
    [Category("Hand Held Imager")]
    public class SymbologyDialog : Component
    {
        #region "  private data members"

        /// <summary>
        /// One configuration object for every dialog shown, so each symbology keeps one settings
        /// object as SymbolFromId promises.
        /// </summary>
        private SymbologyConfig symCfg = new SymbologyConfig();
        private SymID m_symId = SymID.SYM_CODE_128;
        private bool bPlaySound;
        private bool bImagerBeep;

        #endregion

        #region "  constructors  "

        public SymbologyDialog()
        {
        }

        public SymbologyDialog(IContainer container)
        {
            container.Add(this);
        }

        #endregion

        #region "  public methods  "

        /// <summary>
        /// Shows the settings of symId, read from the connected imager. The sound settings are
        /// passed on before the first read, because that read already plays its tone.
        /// </summary>
        public DialogResult ShowDialog()
        {
            if (m_symId == SymID.SYM_OCR)
            {
                using (OcrSettingsDlg dlg = new OcrSettingsDlg())
                {
                    dlg.SymOcr = (SymCodeOCR)symCfg.SymbolFromId(SymID.SYM_OCR);
                    dlg.HostPlaySounds = bPlaySound;
                    dlg.ImagerPlaySounds = bImagerBeep;
                    return dlg.ShowDialog();
                }
            }
            using (FlagsRangeCfg dlg = new FlagsRangeCfg())
            {
                dlg.symConfig = symCfg;
                dlg.HostPlaySounds = bPlaySound;
                dlg.ImagerPlaySounds = bImagerBeep;
                dlg.SetSymbologyId(m_symId);
                return dlg.ShowDialog();
            }
        }

        #endregion

        #region "  public properties  "

        [Description("Symbology whose settings the dialog shows."), Category("Symbology Dialog"), Browsable(true)]
        public SymID symId
        {
            get { return m_symId; }
            set { m_symId = value; }
        }

        [Description("Plays a tone on the host after each read or change."), Category("Symbology Dialog"), Browsable(true)]
        public bool HostPlaySounds
        {
            get { return bPlaySound; }
            set { bPlaySound = value; }
        }

        [Description("Beeps the imager after each read or change."), Category("Symbology Dialog"), Browsable(true)]
        public bool ImagerPlaySounds
        {
            get { return bImagerBeep; }
            set { bImagerBeep = value; }
        }

        #endregion
    }
}
