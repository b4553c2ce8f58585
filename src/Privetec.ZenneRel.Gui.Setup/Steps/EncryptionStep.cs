/*
 * Shows a single opt-in checkbox, checked by default, for encrypting the stored connection string.
 * Its state is handed to the shared wizard form when the step is validated. The explanatory labels
 * are static, and nothing in this step performs any encryption itself.
 */
namespace Privetec.ZenneRel.Gui.Setup.Steps;

internal sealed class EncryptionStep : Panel, IWizardStepPanel
{
    private readonly SetupWizardForm _wizard;
    private readonly CheckBox _chkEncrypt;

    public EncryptionStep(SetupWizardForm wizard)
    {
        _wizard = wizard;
        BackColor = Theme.BgDark;

        var lbl = Theme.StyleLabel(new Label
        {
            Text = "The database connection string contains credentials.\n" +
                   "It is recommended to encrypt it at rest in the configuration file.",
            Location = new Point(0, 10), Size = new Size(520, 40)
        });
        Controls.Add(lbl);

        _chkEncrypt = new CheckBox
        {
            Text = "Encrypt connection string (recommended)",
            ForeColor = Theme.FgPrimary, Font = Theme.Bold,
            Location = new Point(0, 65), AutoSize = true,
            Checked = true
        };
        Controls.Add(_chkEncrypt);

        var explain = Theme.StyleLabel(new Label
        {
            Text = "Uses the Column Encryption Key (CEK) to encrypt the connection string.\n" +
                   "The key is stored securely in the platform key store (DPAPI on Windows).",
            Location = new Point(20, 95), Size = new Size(480, 35)
        }, dim: true);
        Controls.Add(explain);
    }

    public bool Validate()
    {
        // Copies the checkbox into the wizard's EncryptConnection flag on every validation, so the
        // state seen when leaving the page is the one kept; the step never blocks navigation
        // because it always returns true.
        _wizard.EncryptConnection = _chkEncrypt.Checked;
        return true;
    }
}
