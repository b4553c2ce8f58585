/*
 * Presents four module checkboxes, with only the first one preselected, and on validation turns
 * the checked ones into a list of short lowercase ids stored on the wizard. Connection details are
 * left to the web portal, so this step collects only the selection and never rejects it.
 */
namespace Privetec.ZenneRel.Gui.Setup.Steps;

internal sealed class ModuleStep : Panel, IWizardStepPanel
{
    private readonly SetupWizardForm _wizard;
    private readonly CheckBox _chkAd;
    private readonly CheckBox _chkEntra;
    private readonly CheckBox _chkSsh;
    private readonly CheckBox _chkDatabase;

    public ModuleStep(SetupWizardForm wizard)
    {
        _wizard = wizard;
        BackColor = Theme.BgDark;
        // y advances 30 pixels between checkboxes and 40 before the closing note, which leaves a
        // little extra space after the last module.
        var y = 10;

        Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "Select which modules to enable. You can configure module\nconnection details later via the Web Portal.",
            Location = new(0, y), Size = new(520, 40)
        }));
        y += 50;

        _chkAd = new CheckBox
        {
            Text = "Active Directory (LDAP/LDAPS)",
            ForeColor = Theme.FgPrimary, Font = Theme.Regular,
            Location = new(0, y), AutoSize = true, Checked = true
        };
        Controls.Add(_chkAd);
        y += 30;

        _chkEntra = new CheckBox
        {
            Text = "Entra ID (Azure AD)",
            ForeColor = Theme.FgPrimary, Font = Theme.Regular,
            Location = new(0, y), AutoSize = true
        };
        Controls.Add(_chkEntra);
        y += 30;

        _chkSsh = new CheckBox
        {
            Text = "SSH Key Manager",
            ForeColor = Theme.FgPrimary, Font = Theme.Regular,
            Location = new(0, y), AutoSize = true
        };
        Controls.Add(_chkSsh);
        y += 30;

        _chkDatabase = new CheckBox
        {
            Text = "Database Credentials (PostgreSQL/MSSQL)",
            ForeColor = Theme.FgPrimary, Font = Theme.Regular,
            Location = new(0, y), AutoSize = true
        };
        Controls.Add(_chkDatabase);
        y += 40;

        Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "Module connection details (AD server address, service accounts, etc.)\n" +
                   "are configured after setup via the Web Portal at http://localhost:7101.",
            Location = new(0, y), Size = new(520, 35)
        }, dim: true));
    }

    public bool Validate()
    {
        // A fresh list is built on each call and replaces the wizard's SelectedModules, in
        // checkbox order; for example, with the first and third boxes checked the result is ["ad",
        // "ssh"], and with none checked it is an empty list rather than null.
        var modules = new List<string>();
        if (_chkAd.Checked) modules.Add("ad");
        if (_chkEntra.Checked) modules.Add("entraid");
        if (_chkSsh.Checked) modules.Add("ssh");
        if (_chkDatabase.Checked) modules.Add("database");
        _wizard.SelectedModules = modules;
        return true;
    }
}
