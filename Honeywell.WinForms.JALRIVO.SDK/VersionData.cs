namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Handed out by ImagerSdk and the controls' VersionData property; it holds no settings of its own.
    /// </summary>
    public class VersionData
    {
        public VersionData()
        {
        }
    }
}
