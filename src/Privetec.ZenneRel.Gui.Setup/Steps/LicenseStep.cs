/*
 * Lets the user pick a license file path or skip the import, with skipping preselected. Validate
 * writes the chosen path, or an empty string when skipped, into the wizard and always lets the
 * wizard proceed.
 */
namespace Privetec.ZenneRel.Gui.Setup.Steps;

internal sealed class LicenseStep : Panel, IWizardStepPanel
{
    private readonly SetupWizardForm _wizard;
    private readonly TextBox _txtLicensePath;
    private readonly CheckBox _chkSkip;

    public LicenseStep(SetupWizardForm wizard)
    {
        _wizard = wizard;
        BackColor = Theme.BgDark;
        var y = 10;

        Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "Import your ZENNEREL license file (.jwt).\nYou can also import a license later via the Web Portal.",
            Location = new(0, y), Size = new(520, 40)
        }));
        y += 50;

        Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "License File:", Location = new(0, y + 3), Size = new(100, 20)
        }));
        _txtLicensePath = Theme.StyleTextBox(new TextBox { Location = new(110, y), Size = new(340, 25) });
        var btnBrowse = Theme.StyleButton(new Button { Text = "Browse...", Location = new(460, y), Size = new(80, 25) });
        btnBrowse.Click += (_, _) =>
        {
            using var dlg = new OpenFileDialog
            {
                Filter = "JWT files (*.jwt)|*.jwt|License files (*.license)|*.license|All files (*.*)|*.*",
                Title = "Select License File",
            };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _txtLicensePath.Text = dlg.FileName;
                // Clearing the skip box keeps Validate from discarding the picked path. Browse is
                // only clickable once skip is already cleared, so this line normally changes
                // nothing.
                _chkSkip.Checked = false;
            }
        };
        Controls.Add(_txtLicensePath);
        Controls.Add(btnBrowse);
        y += 40;

        _chkSkip = new CheckBox
        {
            Text = "Skip — import license later via the Web Portal",
            ForeColor = Theme.FgPrimary, Location = new(0, y), AutoSize = true,
            Checked = true
        };
        _chkSkip.CheckedChanged += (_, _) =>
        {
            _txtLicensePath.Enabled = !_chkSkip.Checked;
            btnBrowse.Enabled = !_chkSkip.Checked;
        };
        // The handler above only reacts to later changes, so the disabled state that matches the
        // preselected skip box has to be set by hand here.
        _txtLicensePath.Enabled = false;
        btnBrowse.Enabled = false;
        Controls.Add(_chkSkip);
    }

    public bool Validate()
    {
        // An unchecked skip box with a blank text box also yields an empty string, the same value
        // as skipping; the path is trimmed but not checked for existence.
        _wizard.LicensePath = _chkSkip.Checked ? "" : _txtLicensePath.Text.Trim();
        return true;
    }
}
