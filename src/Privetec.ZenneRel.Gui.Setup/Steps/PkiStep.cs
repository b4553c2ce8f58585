/*
 * Chooses between generating self-signed TLS material locally and pointing at an existing external
 * CA, and records the outcome on the wizard as a mode string plus CA path, thumbprint and service
 * certificate base path. Both radio buttons have this panel as parent, so WinForms keeps them
 * mutually exclusive. The external radio's CheckedChanged shows or hides the input panel. In
 * self-signed mode, Validate generates certificates, installs the CA and writes the caller
 * allowlist before filling the wizard fields; in external mode it only requires the three fields
 * to be non-blank.
 */
namespace Privetec.ZenneRel.Gui.Setup.Steps;

internal sealed class PkiStep : Panel, IWizardStepPanel
{
    private readonly SetupWizardForm _wizard;
    private readonly RadioButton _rbSelfSigned;
    private readonly RadioButton _rbExternal;
    private readonly Panel _externalPanel;
    private readonly TextBox _txtCaCert;
    private readonly TextBox _txtThumbprint;
    private readonly TextBox _txtCertBase;
    private readonly Label _lblStatus;

    public PkiStep(SetupWizardForm wizard)
    {
        _wizard = wizard;
        BackColor = Theme.BgDark;
        var y = 10;

        var lbl = Theme.StyleLabel(new Label
        {
            Text = "ZENNEREL requires TLS certificates for internal service communication.\n" +
                   "Choose how to set up certificates:",
            Location = new Point(0, y), Size = new Size(520, 40)
        });
        Controls.Add(lbl);
        y += 50;

        _rbSelfSigned = new RadioButton
        {
            Text = "Generate self-signed certificates (recommended)",
            ForeColor = Theme.FgPrimary, Font = Theme.Bold,
            Location = new Point(0, y), AutoSize = true, Checked = true
        };
        Controls.Add(_rbSelfSigned);
        y += 25;

        var desc1 = Theme.StyleLabel(new Label
        {
            Text = "Generates a Root CA and 12 service certificates automatically.\n" +
                   "Suitable for most deployments. Replace with enterprise CA certs later if needed.",
            Location = new Point(20, y), Size = new Size(480, 35)
        }, dim: true);
        Controls.Add(desc1);
        y += 45;

        _rbExternal = new RadioButton
        {
            Text = "Provide external CA certificates",
            ForeColor = Theme.FgPrimary, Font = Theme.Regular,
            Location = new Point(0, y), AutoSize = true
        };
        // The handler refers to _externalPanel, which is assigned further down; this works because
        // it only runs on a later user click, after the constructor has finished.
        _rbExternal.CheckedChanged += (_, _) => _externalPanel.Visible = _rbExternal.Checked;
        Controls.Add(_rbExternal);
        y += 30;

        // External CA panel
        _externalPanel = new Panel
        {
            Location = new Point(20, y), Size = new Size(500, 120),
            BackColor = Theme.BgDark, Visible = false
        };

        // ey is the vertical offset inside the external panel, separate from the outer y; three
        // rows at 35-pixel steps fit within the panel's 120-pixel height.
        var ey = 0;
        _externalPanel.Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "CA Certificate (.pem):", Location = new Point(0, ey + 3), Size = new Size(150, 20)
        }));
        _txtCaCert = Theme.StyleTextBox(new TextBox { Location = new Point(155, ey), Size = new Size(280, 25) });
        var btnBrowseCa = Theme.StyleButton(new Button { Text = "...", Location = new Point(440, ey), Size = new Size(35, 25) });
        btnBrowseCa.Click += (_, _) => BrowseFile(_txtCaCert, "PEM files (*.pem)|*.pem|All files (*.*)|*.*");
        _externalPanel.Controls.AddRange(new Control[] { _txtCaCert, btnBrowseCa });
        ey += 35;

        _externalPanel.Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "CA Thumbprint (SHA-256):", Location = new Point(0, ey + 3), Size = new Size(150, 20)
        }));
        _txtThumbprint = Theme.StyleTextBox(new TextBox { Location = new Point(155, ey), Size = new Size(320, 25) });
        _externalPanel.Controls.Add(_txtThumbprint);
        ey += 35;

        _externalPanel.Controls.Add(Theme.StyleLabel(new Label
        {
            Text = "Service certs base path:", Location = new Point(0, ey + 3), Size = new Size(150, 20)
        }));
        _txtCertBase = Theme.StyleTextBox(new TextBox { Location = new Point(155, ey), Size = new Size(280, 25) });
        var btnBrowseCert = Theme.StyleButton(new Button { Text = "...", Location = new Point(440, ey), Size = new Size(35, 25) });
        btnBrowseCert.Click += (_, _) => BrowseFolder(_txtCertBase);
        _externalPanel.Controls.AddRange(new Control[] { _txtCertBase, btnBrowseCert });

        Controls.Add(_externalPanel);
        // Moves past the 120-pixel external panel plus a 10-pixel gap whether or not the panel is
        // visible, so the status label keeps a fixed position.
        y += 130;

        _lblStatus = new Label
        {
            Location = new Point(0, y), Size = new Size(520, 25), ForeColor = Theme.FgMuted
        };
        Controls.Add(_lblStatus);
    }

    /// <summary>
    /// Writes the chosen file path into the target box only when the dialog returns OK; cancelling
    /// leaves the existing text as it was.
    /// </summary>
    private void BrowseFile(TextBox target, string filter)
    {
        using var dlg = new OpenFileDialog { Filter = filter };
        if (dlg.ShowDialog() == DialogResult.OK) target.Text = dlg.FileName;
    }

    /// <summary>
    /// Same pattern as BrowseFile, but for folders: the target is overwritten only when the dialog
    /// returns OK.
    /// </summary>
    private void BrowseFolder(TextBox target)
    {
        using var dlg = new FolderBrowserDialog();
        if (dlg.ShowDialog() == DialogResult.OK) target.Text = dlg.SelectedPath;
    }

    public bool Validate()
    {
        if (_rbSelfSigned.Checked)
        {
            _lblStatus.Text = "Generating self-signed certificates...";
            _lblStatus.ForeColor = Theme.FgMuted;
            // Repaints the status text before certificate generation, which runs synchronously on
            // the UI thread.
            Application.DoEvents();

            try
            {
                // Certificates go under the machine-wide ProgramData folder, for example
                // C:\ProgramData\Privetec\ZENNEREL\certs, not under the user profile.
                var certDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Privetec", "ZENNEREL", "certs");

                // The lowercased machine name goes to both the certificate generator and the
                // allowlist writer, so both outputs are keyed on the same host name string.
                var machineName = Environment.MachineName.ToLowerInvariant();

                var certResult = Infrastructure.Mtls.SelfSignedCertificateGenerator.Generate(
                    machineName, certDir);

                // Install CA cert in trust store
                Infrastructure.Mtls.TrustStoreInstaller.InstallCaCert(certResult.CaCertPath);

                // Generate callerallowlist.json
                var configDir = Path.GetDirectoryName(_wizard.GetConfigPath()) ?? ".";
                // The allowlist is written next to the configuration file; if GetDirectoryName
                // returns null, the relative directory "." is used instead.
                Infrastructure.Mtls.CallerAllowlistGenerator.WriteToFile(
                    machineName,
                    Path.Combine(configDir, "callerallowlist.json"));

                // Wizard fields are written only after generation, trust installation and
                // allowlist writing have all succeeded. If any of them throws, the catch returns
                // false with these fields unchanged, though whatever the earlier calls already did
                // is not undone here.
                _wizard.PkiMode = "selfsigned";
                _wizard.CaCertPath = certResult.CaCertPath;
                _wizard.CaThumbprint = certResult.CaThumbprint;
                _wizard.ServiceCertBasePath = certResult.ServiceCertBasePath;

                // Shows only the first 16 characters of the thumbprint, followed by an ellipsis,
                // to fit the label.
                _lblStatus.Text = $"Certificates generated. Thumbprint: {certResult.CaThumbprint[..16]}...";
                _lblStatus.ForeColor = Theme.Success;
                return true;
            }
            catch (Exception ex)
            {
                _lblStatus.Text = $"Failed: {ex.Message}";
                _lblStatus.ForeColor = Theme.Error;
                MessageBox.Show($"Certificate generation failed:\n\n{ex.Message}", "Error",
                    MessageBoxButtons.OK);
                return false;
            }
        }

        // External CA mode — validate all fields are filled
        if (string.IsNullOrWhiteSpace(_txtCaCert.Text) ||
            string.IsNullOrWhiteSpace(_txtThumbprint.Text) ||
            string.IsNullOrWhiteSpace(_txtCertBase.Text))
        {
            MessageBox.Show("All external CA fields are required.", "Validation", MessageBoxButtons.OK);
            return false;
        }

        // External mode stores the three values exactly as typed, untrimmed and without checking
        // that the paths exist or that the thumbprint is well formed, under the mode string
        // "stepca".
        _wizard.PkiMode = "stepca";
        _wizard.CaCertPath = _txtCaCert.Text;
        _wizard.CaThumbprint = _txtThumbprint.Text;
        _wizard.ServiceCertBasePath = _txtCertBase.Text;
        return true;
    }
}
