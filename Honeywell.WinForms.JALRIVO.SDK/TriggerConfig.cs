namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Handed out by ImagerSdk and the controls' TriggerConfig property; it holds no settings of its own.
    /// </summary>
    public class TriggerConfig
    {
        public TriggerConfig()
        {
        }
    }
}
