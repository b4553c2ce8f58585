namespace Privetec.ZenneRel.Gui.Setup;

internal static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread for the file and folder
    /// dialogs of the wizard's pages.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        Application.Run(new SetupWizardForm());
    }
}
