using System.Text.Json;
using Privetec.ZenneRel.Gui.Setup.Steps;

namespace Privetec.ZenneRel.Gui.Setup;

/// <summary>
/// The GUI first-run wizard. It shows the steps one at a time, moves on only when the shown step
/// validates, keeps what the steps collect and writes the config file before the finish page.
/// </summary>
public class SetupWizardForm : Form
{
    private readonly (string Title, Panel Page)[] _steps;
    private readonly Label _lblTitle;
    private readonly Panel _content;
    private readonly Button _btnBack;
    private readonly Button _btnNext;
    private readonly Button _btnCancel;
    private int _index;

    public string PkiMode { get; set; } = "selfsigned";
    public string CaCertPath { get; set; } = "";
    public string CaThumbprint { get; set; } = "";
    public string ServiceCertBasePath { get; set; } = "";
    public bool EncryptConnection { get; set; } = true;
    public string LicensePath { get; set; } = "";
    public bool ApplyMigrations { get; set; } = true;
    public List<string> SelectedModules { get; set; } = new();

    public SetupWizardForm()
    {
        Text = "ZENNEREL Setup Wizard";
        ClientSize = new Size(600, 450);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Theme.BgDark;
        ForeColor = Theme.FgPrimary;

        _lblTitle = new Label
        {
            Font = Theme.Header, ForeColor = Theme.FgPrimary,
            Location = new(30, 20), Size = new(540, 30)
        };
        Controls.Add(_lblTitle);

        _content = new Panel { Location = new(30, 65), Size = new(540, 320), BackColor = Theme.BgDark };
        Controls.Add(_content);

        _btnBack = Theme.StyleButton(new Button { Text = "< Back", Location = new(300, 400), Size = new(85, 30) });
        _btnNext = Theme.StyleButton(new Button { Text = "Next >", Location = new(395, 400), Size = new(85, 30) }, primary: true);
        _btnCancel = Theme.StyleButton(new Button { Text = "Cancel", Location = new(490, 400), Size = new(80, 30) });
        _btnBack.Click += (_, _) => ShowStep(_index - 1);
        _btnNext.Click += (_, _) => GoNext();
        _btnCancel.Click += (_, _) => Close();
        Controls.AddRange(new Control[] { _btnBack, _btnNext, _btnCancel });

        // The steps in the console wizard's order; the database and admin steps have no page here.
        _steps = new (string, Panel)[]
        {
            ("PKI / Certificate Setup", new PkiStep(this)),
            ("Connection String Encryption", new EncryptionStep(this)),
            ("License", new LicenseStep(this)),
            ("Database Migrations", new MigrationStep(this)),
            ("Module Selection", new ModuleStep(this)),
            ("Setup Complete", new FinishStep(this)),
        };
        foreach (var (_, page) in _steps) page.Dock = DockStyle.Fill;
        ShowStep(0);
    }

    /// <summary>
    /// The same fixed, machine-wide location as the console wizard's: under ProgramData on Windows
    /// and /etc elsewhere.
    /// </summary>
    public string GetConfigPath()
    {
        if (OperatingSystem.IsWindows())
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Privetec", "ZENNEREL", "zennerel.config");
        }
        return "/etc/zennerel/zennerel.config";
    }

    private void ShowStep(int index)
    {
        _index = index;
        var (title, page) = _steps[index];
        _content.Controls.Clear();
        _content.Controls.Add(page);
        _lblTitle.Text = $"Step {index + 1} of {_steps.Length}: {title}";

        // The config is written when the finish page is reached, so there is no way back from it.
        var last = index == _steps.Length - 1;
        _btnBack.Enabled = index > 0 && !last;
        _btnCancel.Enabled = !last;
        _btnNext.Text = last ? "Finish" : "Next >";

        if (page is FinishStep finish) finish.OnShow();
    }

    private void GoNext()
    {
        if (!((IWizardStepPanel)_steps[_index].Page).Validate()) return;
        if (_index == _steps.Length - 1)
        {
            Close();
            return;
        }
        if (_index == _steps.Length - 2 && !WriteConfig()) return;
        ShowStep(_index + 1);
    }

    /// <summary>
    /// Writes what the pages collected in the console wizard's file format and key names; the
    /// database and setup sections, which no page collects, are left out. Replaces an existing
    /// file. Returns false, after an error box, when the file cannot be written (its folder must
    /// exist).
    /// </summary>
    private bool WriteConfig()
    {
        var config = new
        {
            node = new { nodeName = Environment.MachineName.ToLowerInvariant(), grpcPortBase = 7001 },
            pki = new { pkiMode = PkiMode, caCertPath = CaCertPath, intermediateThumbprint = CaThumbprint, serviceCertBasePath = ServiceCertBasePath },
            session = new { timeoutMinutes = 60, cookieName = "zennerel" },
            rateLimit = new { enabled = false, redisConnection = "localhost:6379" },
            lvs = new { hostedEndpoint = "https://lvs.privetec.net/v1/validate", timeoutSeconds = 7, offlineMode = false },
            logging = new { providerType = "auto", minLevel = "Information", structured = true },
        };

        try
        {
            var json = JsonSerializer.Serialize(config, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(GetConfigPath(), json);
            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Show($"The configuration could not be saved to {GetConfigPath()}:\n\n{ex.Message}", "Error",
                MessageBoxButtons.OK);
            return false;
        }
    }
}
