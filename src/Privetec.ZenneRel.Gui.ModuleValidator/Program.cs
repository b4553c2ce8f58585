/*
 * Starts the WinForms application and runs the validator form until it closes.
 */
namespace Privetec.ZenneRel.Gui.ModuleValidator;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        Application.Run(new ModuleValidatorForm());
    }
}
