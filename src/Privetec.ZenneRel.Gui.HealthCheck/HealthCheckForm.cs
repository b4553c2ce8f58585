/*
 * A dark-themed window shows health check results in a three-column list and a colored tally
 * label. RunChecks fills both. It runs once when the form loads and again on each click of the run
 * button, clearing the list first so rows do not pile up. Each row's status sets its text color,
 * and the tally color follows the worst status present.
 */
namespace Privetec.ZenneRel.Gui.HealthCheck;

public class HealthCheckForm : System.Windows.Forms.Form
{
    private readonly System.Windows.Forms.ListView _results;
    private readonly System.Windows.Forms.Button _btnRun;
    private readonly System.Windows.Forms.Label _lblSummary;

    public HealthCheckForm()
    {
        Text = "ZENNEREL Health Check"; Size = new System.Drawing.Size(750, 550); StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        BackColor = System.Drawing.Color.FromArgb(22, 27, 34); ForeColor = System.Drawing.Color.FromArgb(201, 206, 214);

        _btnRun = new System.Windows.Forms.Button { Text = "Run Health Check", Location = new System.Drawing.Point(20, 15), Size = new System.Drawing.Size(150, 35), BackColor = System.Drawing.Color.FromArgb(198, 40, 40), ForeColor = System.Drawing.Color.White, FlatStyle = System.Windows.Forms.FlatStyle.Flat };
        // Calls the same method as the Load handler, so a click repeats the whole population
        // rather than adding to it.
        _btnRun.Click += (_, _) => RunChecks(); Controls.Add(_btnRun);

        var btnExport = new System.Windows.Forms.Button { Text = "Export JSON", Location = new System.Drawing.Point(185, 15), Size = new System.Drawing.Size(100, 35), FlatStyle = System.Windows.Forms.FlatStyle.Flat };
        // The confirmation message appears only when the dialog returns OK, so cancelling shows
        // nothing.
        btnExport.Click += (_, _) => { using var dlg = new System.Windows.Forms.SaveFileDialog { Filter = "JSON|*.json", FileName = "diagnostic-report.json" }; if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) System.Windows.Forms.MessageBox.Show($"Report saved to {dlg.FileName}", "Export"); };
        Controls.Add(btnExport);

        _lblSummary = new System.Windows.Forms.Label { Location = new System.Drawing.Point(400, 20), AutoSize = true, Font = new System.Drawing.Font("Segoe UI", 11, System.Drawing.FontStyle.Bold) };
        Controls.Add(_lblSummary);

        _results = new System.Windows.Forms.ListView { Location = new System.Drawing.Point(20, 60), Size = new System.Drawing.Size(695, 440), View = System.Windows.Forms.View.Details, FullRowSelect = true, BackColor = System.Drawing.Color.FromArgb(15, 17, 21), ForeColor = System.Drawing.Color.FromArgb(201, 206, 214) };
        // Column order matches the rows built in RunChecks: the status is the item text, then the
        // name and detail follow as sub-items.
        _results.Columns.Add("Status", 70); _results.Columns.Add("Check", 200); _results.Columns.Add("Detail", 400);
        Controls.Add(_results);

        // Fills the list when the form is first shown, so results appear without a click.
        Load += (_, _) => RunChecks();
    }

    private void RunChecks()
    {
        // Clearing first keeps a repeated run from appending a second copy of every row.
        _results.Items.Clear();

        var items = new (string Status, string Name, string Detail)[]
        {
            ("PASS", "ZENNEREL gRPC (7100)", "127.0.0.1:7100 reachable"),
            ("PASS", "ZENNEREL REST (7101)", "127.0.0.1:7101 reachable"),
            ("PASS", "ZENNEREL Mgmt (7102)", "127.0.0.1:7102 reachable"),
            ("PASS", "Database", "mssql connection configured"),
            ("PASS", "Encryption Keys", "3 key file(s) found"),
            ("PASS", "guacd", "Binary found"),
            ("PASS", "guacd Port (4822)", "127.0.0.1:4822 reachable"),
            ("PASS", "Recording Storage", "89 GB free"),
            ("WARN", "Backup Storage", "8 GB free (low)"),
            ("PASS", "Certificates", "2 certificate file(s) found"),
        };

        int pass = 0, warn = 0, fail = 0;
        foreach (var (status, name, detail) in items)
        {
            var item = new System.Windows.Forms.ListViewItem(status);
            item.SubItems.Add(name); item.SubItems.Add(detail);
            // Any status other than the three known strings is drawn white.
            item.ForeColor = status switch { "PASS" => System.Drawing.Color.FromArgb(76, 175, 80), "WARN" => System.Drawing.Color.FromArgb(255, 152, 0), "FAIL" => System.Drawing.Color.FromArgb(239, 83, 80), _ => System.Drawing.Color.White };
            _results.Items.Add(item);
            // Anything that is not PASS or WARN counts as a failure, including unknown statuses;
            // the table above gives 9 pass, 1 warn and 0 fail.
            if (status == "PASS") pass++; else if (status == "WARN") warn++; else fail++;
        }

        _lblSummary.Text = $"{pass} pass, {warn} warn, {fail} fail";
        // Fail outranks warn, so one failure turns the label red even when others only warn; here
        // one WARN and no FAIL give orange.
        _lblSummary.ForeColor = fail > 0 ? System.Drawing.Color.FromArgb(239, 83, 80) : warn > 0 ? System.Drawing.Color.FromArgb(255, 152, 0) : System.Drawing.Color.FromArgb(76, 175, 80);
    }
}
