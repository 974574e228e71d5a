namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Handed out by ImagerSdk and the controls' DecoderConfig property; it holds no settings of its own.
    /// </summary>
    public class DecoderConfig
    {
        public DecoderConfig()
        {
        }
    }
}
