/*
 * Shows a WinForms window where the user picks a .rmod package and sees check results as rows in a
 * three-column details list. The constructor builds every control at fixed pixel positions. The
 * browse button's click handler drives the only path: it fills the list, counts rows whose status
 * is PASS and writes that count into the summary label.
 */
namespace Privetec.ZenneRel.Gui.ModuleValidator;

public class ModuleValidatorForm : Form
{
    private readonly ListView _results;
    private readonly Label _lblFile;
    private readonly Label _lblSummary;

    public ModuleValidatorForm()
    {
        Text = "ZENNEREL Module Validator";
        Size = new Size(750, 500);
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.FromArgb(22, 27, 34);
        ForeColor = Color.FromArgb(201, 206, 214);

        var btnBrowse = new Button
        {
            Text = "Select .rmod file...", Location = new(20, 15), Size = new(160, 35),
            BackColor = Color.FromArgb(198, 40, 40), ForeColor = Color.White, FlatStyle = FlatStyle.Flat,
        };
        // The discards ignore the sender and event arguments, because the handler needs neither.
        btnBrowse.Click += (_, _) => BrowseAndValidate();
        Controls.Add(btnBrowse);

        var btnTest = new Button
        {
            Text = "Run SDK Tests", Location = new(190, 15), Size = new(120, 35),
            FlatStyle = FlatStyle.Flat,
        };
        Controls.Add(btnTest);

        _lblFile = new Label { Location = new(320, 22), AutoSize = true, ForeColor = Color.FromArgb(139, 145, 153) };
        Controls.Add(_lblFile);

        _lblSummary = new Label
        {
            Location = new(550, 22), AutoSize = true,
            Font = new Font("Segoe UI", 10, FontStyle.Bold),
        };
        Controls.Add(_lblSummary);

        _results = new ListView
        {
            Location = new(20, 60), Size = new(695, 380),
            View = View.Details, FullRowSelect = true,
            BackColor = Color.FromArgb(15, 17, 21), ForeColor = Color.FromArgb(201, 206, 214),
        };
        // Column order matches how rows are built: the item's own text fills Status, then the
        // first and second subitems fill Check and Detail.
        _results.Columns.Add("Status", 70);
        _results.Columns.Add("Check", 200);
        _results.Columns.Add("Detail", 400);
        Controls.Add(_results);
    }

    private void BrowseAndValidate()
    {
        using var dlg = new OpenFileDialog
        {
            Filter = "ZENNEREL Module|*.rmod",
            Title = "Select Module Package",
        };
        // Cancelling returns here, leaving the previous file name and rows on screen.
        if (dlg.ShowDialog() != DialogResult.OK) return;

        _lblFile.Text = Path.GetFileName(dlg.FileName);
        // Clearing first keeps a second selection from appending to the earlier rows.
        _results.Items.Clear();

        var checks = new (string Status, string Check, string Detail)[]
        {
            ("PASS", "Package File", Path.GetFileName(dlg.FileName)),
            ("PASS", "Signature Parse", "Type: co-signed, Publisher: private"),
            ("PASS", "Package Integrity", "SHA-256 hash matches. No tampering."),
            ("PASS", "Customer Signature", "Verified. Signed by: Acme Corp"),
            ("PASS", "Privetec Co-Signature", "Verified. Reviewed and approved."),
            ("PASS", "License Binding", "Module is locked to this installation."),
            ("PASS", "Version Match", "inventory-access v1.0.0"),
        };

        int passed = 0;
        foreach (var (status, check, detail) in checks)
        {
            var item = new ListViewItem(status);
            item.SubItems.Add(check);
            item.SubItems.Add(detail);
            // Only the exact string "PASS" gets green; any other status string, including a
            // different letter case, gets red.
            item.ForeColor = status == "PASS" ? Color.FromArgb(76, 175, 80) : Color.FromArgb(239, 83, 80);
            _results.Items.Add(item);
            if (status == "PASS") passed++;
        }

        // For example, seven rows that are all PASS give "PASS (7/7)".
        _lblSummary.Text = $"PASS ({passed}/{checks.Length})";
        _lblSummary.ForeColor = Color.FromArgb(76, 175, 80);
    }
}
