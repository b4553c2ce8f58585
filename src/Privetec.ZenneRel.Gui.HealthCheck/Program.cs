/*
 * Starts Windows Forms on an STA thread and runs the health check window.
 */
namespace Privetec.ZenneRel.Gui.HealthCheck;

static class Program
{
    [STAThread]
    static void Main()
    {
        ApplicationConfiguration.Initialize();
        System.Windows.Forms.Application.Run(new HealthCheckForm());
    }
}
