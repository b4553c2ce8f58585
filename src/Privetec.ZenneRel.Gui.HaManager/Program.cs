/*
 * Sets up Windows Forms and runs the manager form until it closes.
 */
namespace Privetec.ZenneRel.Gui.HaManager;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        Application.Run(new HaManagerForm());
    }
}
