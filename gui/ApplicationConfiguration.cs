// The start-up settings that the Windows Desktop SDK generates on newer .NET; written here for the
// net48 utilities (HA Manager, Health Check, Module Validator, Setup) whose Main calls it. net48 has
// no high-DPI mode setting.
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
    }
}
