/*
 * Builds the closing wizard page, which shows the config path read from the wizard and two action
 * buttons. OnShow queries the service controller and, when the query output reports a running
 * state, disables the start button up front. The start button runs sc.exe synchronously on the UI
 * thread and reports the result in a label beside it. Validate returns true unconditionally, so
 * this page never holds the wizard back.
 */
using System.Diagnostics;

namespace Privetec.ZenneRel.Gui.Setup.Steps;

/// <summary>
/// Last wizard page: offers to start the ZenneRel Windows service through sc.exe and to open the local
/// web portal.
/// </summary>
internal sealed class FinishStep : Panel, IWizardStepPanel
{
    private readonly SetupWizardForm _wizard;
    private readonly Label _lblServiceStatus;
    private readonly Button _btnStartService;
    private readonly Button _btnOpenPortal;

    public FinishStep(SetupWizardForm wizard)
    {
        _wizard = wizard;
        BackColor = Theme.BgDark;
        // Running vertical offset for stacking controls; each block advances it by a fixed 40 or
        // 50 pixels, and the start button and its status label share one row.
        var y = 10;

        var lbl = new Label
        {
            Text = "ZENNEREL has been configured successfully.",
            Font = Theme.Header, ForeColor = Theme.Success,
            Location = new Point(0, y), AutoSize = true
        };
        Controls.Add(lbl);
        y += 40;

        var pathLbl = Theme.StyleLabel(new Label
        {
            Text = $"Configuration saved to:\n{wizard.GetConfigPath()}",
            Location = new Point(0, y), Size = new Size(520, 35)
        });
        Controls.Add(pathLbl);
        y += 50;

        // Start Service button
        _btnStartService = Theme.StyleButton(new Button
        {
            Text = "Start ZENNEREL Service",
            Location = new Point(0, y), Size = new Size(200, 35)
        }, primary: true);
        _btnStartService.Click += (_, _) => StartService();
        Controls.Add(_btnStartService);

        // Sits to the right of the start button at the same y, nudged down 8 pixels to line up
        // with the button text; it stays empty until OnShow or StartService writes to it.
        _lblServiceStatus = new Label
        {
            Location = new Point(210, y + 8), Size = new Size(300, 25),
            ForeColor = Theme.FgMuted
        };
        Controls.Add(_lblServiceStatus);
        y += 50;

        // Open Web Portal button
        _btnOpenPortal = Theme.StyleButton(new Button
        {
            Text = "Open Web Portal",
            Location = new Point(0, y), Size = new Size(200, 35)
        });
        _btnOpenPortal.Click += (_, _) =>
        {
            // UseShellExecute hands the URL to the shell so the default browser opens it; any
            // failure to launch is swallowed and the click simply does nothing.
            try { Process.Start(new ProcessStartInfo { FileName = "http://localhost:7101", UseShellExecute = true }); }
            catch { /* ignore */ }
        };
        Controls.Add(_btnOpenPortal);
        y += 50;

        var nextSteps = Theme.StyleLabel(new Label
        {
            Text = "Next steps:\n" +
                   "  1. Import your license via the Web Portal (if not done above)\n" +
                   "  2. Configure module connections (AD server, service accounts)\n" +
                   "  3. Add resources and test access workflows",
            Location = new Point(0, y), Size = new Size(520, 80)
        }, dim: true);
        Controls.Add(nextSteps);
    }

    private void StartService()
    {
        _lblServiceStatus.Text = "Starting...";
        _lblServiceStatus.ForeColor = Theme.FgMuted;
        // Pumps pending messages so the "Starting..." text repaints before the blocking process
        // wait below freezes the UI.
        Application.DoEvents();

        try
        {
            var psi = new ProcessStartInfo
            {
                FileName = "sc.exe",
                Arguments = "start ZenneRel",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            var proc = Process.Start(psi);
            // Waits at most 30 seconds; if sc.exe is still running after that, reading ExitCode on
            // the next line throws and the catch block reports the failure.
            proc?.WaitForExit(30000);

            // A null process makes proc?.ExitCode null, which is not equal to 0, so that case
            // falls into the else branch and shows "Unknown error"; any nonzero exit shows the
            // trimmed standard error of sc.exe.
            if (proc?.ExitCode == 0)
            {
                _lblServiceStatus.Text = "Service started";
                _lblServiceStatus.ForeColor = Theme.Success;
                _btnStartService.Enabled = false;
            }
            else
            {
                var stderr = proc?.StandardError.ReadToEnd() ?? "Unknown error";
                _lblServiceStatus.Text = $"Failed: {stderr.Trim()}";
                _lblServiceStatus.ForeColor = Theme.Error;
            }
        }
        catch (Exception ex)
        {
            _lblServiceStatus.Text = $"Failed: {ex.Message}";
            _lblServiceStatus.ForeColor = Theme.Error;
        }
    }

    public bool Validate() => true;

    public void OnShow()
    {
        // Check if service is already running
        try
        {
            var proc = Process.Start(new ProcessStartInfo
            {
                FileName = "sc.exe", Arguments = "query ZenneRel",
                RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true,
            });
            proc?.WaitForExit(5000);
            // Only standard output is redirected for the query, and a plain substring test for
            // RUNNING decides the outcome; any other state leaves the label and button untouched.
            var output = proc?.StandardOutput.ReadToEnd() ?? "";
            if (output.Contains("RUNNING"))
            {
                _lblServiceStatus.Text = "Service already running";
                _lblServiceStatus.ForeColor = Theme.Success;
                _btnStartService.Enabled = false;
            }
        }
        catch { /* ignore — service may not be registered */ }
    }
}
