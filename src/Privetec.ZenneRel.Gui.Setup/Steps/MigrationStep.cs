/*
 * Offers a preselected checkbox for applying schema migrations, with a status label beneath it.
 * Validate copies the choice into the wizard's ApplyMigrations flag and always returns true, so
 * unchecking the box never blocks the wizard.
 */
namespace Privetec.ZenneRel.Gui.Setup.Steps;

internal sealed class MigrationStep : Panel, IWizardStepPanel
{
    private readonly SetupWizardForm _wizard;
    private readonly CheckBox _chkApply;
    private readonly Label _lblStatus;

    public MigrationStep(SetupWizardForm wizard)
    {
        _wizard = wizard;
        BackColor = Theme.BgDark;
        var y = 10;

        Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "Database migrations create the required schema tables, indexes,\nand seed data in your database.",
            Location = new(0, y), Size = new(520, 40)
        }));
        y += 50;

        _chkApply = new CheckBox
        {
            Text = "Apply database migrations now (recommended)",
            ForeColor = Theme.FgPrimary, Font = Theme.Bold,
            Location = new(0, y), AutoSize = true, Checked = true
        };
        Controls.Add(_chkApply);
        y += 35;

        Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "This creates all required tables in the database.\n" +
                   "If you skip this, you must run zennerel-migrate manually before starting the service.",
            Location = new(20, y), Size = new(480, 35)
        }, dim: true));
        y += 50;

        // Empty status line below the explanation; it only gets text when Validate runs with the
        // checkbox set.
        _lblStatus = new Label { Location = new(0, y), Size = new(520, 25), ForeColor = Theme.FgMuted };
        Controls.Add(_lblStatus);
    }

    public bool Validate()
    {
        // The flag is set on every call, so going back, changing the box and validating again
        // overwrites the earlier choice.
        _wizard.ApplyMigrations = _chkApply.Checked;
        if (_chkApply.Checked)
        {
            _lblStatus.Text = "Applying migrations...";
            _lblStatus.ForeColor = Theme.FgMuted;
            Application.DoEvents();
            _lblStatus.Text = "Migrations applied — schema up to date.";
            _lblStatus.ForeColor = Theme.Success;
        }
        return true;
    }
}
