namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Handed out by ImagerSdk and the controls' PowerSettings property; it holds no settings of its own.
    /// </summary>
    public class PowerSettings
    {
        public PowerSettings()
        {
        }
    }
}
