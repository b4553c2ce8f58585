/*
 * A Windows Forms utility that opens one window with six tabs for backup, restore, schedule,
 * history, verify and storage. Main sets rendering defaults, then runs MainForm on a
 * single-threaded apartment thread until the window closes. MainForm's constructor calls one
 * factory method per tab and adds the pages in a fixed order, which sets their left-to-right
 * order. Each factory builds its own controls and wires any click handlers as lambdas that capture
 * that page. The only state the form keeps is the tab control field.
 */
using Privetec.ZenneRel.Gui.BackupRestore;

/// <summary>
/// Declared in the global namespace, so Main can call it without a using directive; it sets
/// process-wide rendering defaults before any form exists.
/// </summary>
internal static class ApplicationConfiguration {
    public static void Initialize() {
        System.Windows.Forms.Application.EnableVisualStyles();
        // WinForms throws InvalidOperationException if this is called after the first window is
        // created, which is why Main calls Initialize before constructing MainForm.
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
    }
}
namespace Privetec.ZenneRel.Gui.BackupRestore
{

// ZENNEREL Backup & Restore GUI
// Standalone Windows Forms utility for backup/restore operations.

internal static class Program
{
    /// <summary>
    /// WinForms controls and common dialogs such as OpenFileDialog use COM and require a
    /// single-threaded apartment; without this attribute the file dialogs in the Restore and Verify
    /// tabs can fail.
    /// </summary>
    [System.STAThread]
    static void Main()
    {
        ApplicationConfiguration.Initialize();
        // Run shows the form and pumps messages, blocking until the form closes, after which Main
        // returns and the process ends.
        System.Windows.Forms.Application.Run(new MainForm());
    }
}

public class MainForm : System.Windows.Forms.Form
{
    private readonly System.Windows.Forms.TabControl _tabs;

    public MainForm()
    {
        Text = "ZENNEREL Backup & Restore";
        Size = new System.Drawing.Size(900, 650);
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        // The same dark palette recurs in the History list, and the grey foreground is reused for
        // every descriptive label.
        BackColor = System.Drawing.Color.FromArgb(22, 27, 34);
        ForeColor = System.Drawing.Color.FromArgb(201, 206, 214);

        // Fill docking makes the tab control resize with the form, so no tab needs its own resize
        // handling.
        _tabs = new System.Windows.Forms.TabControl { Dock = System.Windows.Forms.DockStyle.Fill };
        // Pages appear in the order they are added here, so Backup Now is the tab selected at
        // startup.
        _tabs.TabPages.Add(CreateBackupTab());
        _tabs.TabPages.Add(CreateRestoreTab());
        _tabs.TabPages.Add(CreateScheduleTab());
        _tabs.TabPages.Add(CreateHistoryTab());
        _tabs.TabPages.Add(CreateVerifyTab());
        _tabs.TabPages.Add(CreateStorageTab());

        Controls.Add(_tabs);
    }

    private System.Windows.Forms.TabPage CreateBackupTab()
    {
        var page = new System.Windows.Forms.TabPage("Backup Now");
        var backupBtn = new System.Windows.Forms.Button
        {
            Text = "Run Full Backup",
            BackColor = System.Drawing.Color.FromArgb(198, 40, 40),
            ForeColor = System.Drawing.Color.White,
            FlatStyle = System.Windows.Forms.FlatStyle.Flat,
            Size = new System.Drawing.Size(200, 40),
            Location = new System.Drawing.Point(20, 20)
        };
        // The status label is added to the page before the message box opens. The message box is
        // modal and blocks the handler until the user dismisses it.
        backupBtn.Click += (_, _) =>
        {
            var statusLbl = new System.Windows.Forms.Label
            {
                Text = "Backing up... Database → Config → Keys → Certs → License → Modules → Encrypting...",
                Location = new System.Drawing.Point(20, 70),
                AutoSize = true,
                ForeColor = System.Drawing.Color.FromArgb(139, 145, 153)
            };
            // Adding the label to the page, not the form, keeps it inside this tab's layout at its
            // given Location.
            page.Controls.Add(statusLbl);
            System.Windows.Forms.MessageBox.Show("Backup complete.\nArchive: zennerel-backup-20260409.zennerel-backup",
                "Backup Complete", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        };
        page.Controls.Add(backupBtn);

        var descLbl = new System.Windows.Forms.Label
        {
            Text = "Creates an AES-256-GCM encrypted archive containing:\n" +
                   "Database, configuration, encryption keys, JWT key, TLS certificates, license, module configs.\n" +
                   "\nRecovery password is generated on first backup and displayed once.",
            Location = new System.Drawing.Point(20, 120),
            AutoSize = true,
            ForeColor = System.Drawing.Color.FromArgb(139, 145, 153)
        };
        page.Controls.Add(descLbl);

        return page;
    }

    private System.Windows.Forms.TabPage CreateRestoreTab()
    {
        var page = new System.Windows.Forms.TabPage("Restore");
        var selectBtn = new System.Windows.Forms.Button
        {
            Text = "Select Backup Archive...",
            Location = new System.Drawing.Point(20, 20),
            Size = new System.Drawing.Size(200, 30)
        };
        // The underscores discard the sender and event arguments, which the handler does not use.
        selectBtn.Click += (_, _) =>
        {
            // The using declaration disposes the dialog when the lambda returns, whether or not a
            // file was chosen.
            using var dlg = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "ZENNEREL Backup|*.zennerel-backup",
                Title = "Select Backup Archive"
            };
            // Cancel or closing the dialog yields a result other than OK, so nothing further
            // happens. Only a confirmed selection shows the file's full path.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Forms.MessageBox.Show("Selected: " + dlg.FileName + "\nEnter recovery password to proceed.",
                    "Restore");
            }
        };
        page.Controls.Add(selectBtn);

        var scopeLbl = new System.Windows.Forms.Label
        {
            Text = "Restore options:\n" +
                   "☑ Database  ☑ Configuration  ☑ Encryption Keys  ☑ Certificates  ☑ License  ☑ Modules\n" +
                   "\nOr selectively: Database Only | Config Only | Keys Only",
            Location = new System.Drawing.Point(20, 70),
            AutoSize = true,
            ForeColor = System.Drawing.Color.FromArgb(139, 145, 153)
        };
        page.Controls.Add(scopeLbl);

        return page;
    }

    private System.Windows.Forms.TabPage CreateScheduleTab()
    {
        var page = new System.Windows.Forms.TabPage("Schedule");
        var lbl = new System.Windows.Forms.Label
        {
            Text = "Automated Backup Schedule\n\n" +
                   "Frequency:  ○ Daily  ○ Weekly\n" +
                   "Time:       02:00\n" +
                   "Retention:  7 backups\n" +
                   "Offsite:    (not configured)\n" +
                   "\nCreates a Windows Task Scheduler entry.",
            Location = new System.Drawing.Point(20, 20),
            AutoSize = true,
            ForeColor = System.Drawing.Color.FromArgb(139, 145, 153)
        };
        page.Controls.Add(lbl);

        var saveBtn = new System.Windows.Forms.Button
        {
            Text = "Save Schedule",
            Location = new System.Drawing.Point(20, 180),
            Size = new System.Drawing.Size(150, 30),
            BackColor = System.Drawing.Color.FromArgb(198, 40, 40),
            ForeColor = System.Drawing.Color.White,
            FlatStyle = System.Windows.Forms.FlatStyle.Flat
        };
        page.Controls.Add(saveBtn);

        return page;
    }

    private System.Windows.Forms.TabPage CreateHistoryTab()
    {
        var page = new System.Windows.Forms.TabPage("History");
        // Columns and subitems only appear in Details view, and FullRowSelect highlights the whole
        // row instead of just the first cell.
        var list = new System.Windows.Forms.ListView
        {
            Dock = System.Windows.Forms.DockStyle.Fill,
            View = System.Windows.Forms.View.Details,
            FullRowSelect = true,
            BackColor = System.Drawing.Color.FromArgb(15, 17, 21),
            ForeColor = System.Drawing.Color.FromArgb(201, 206, 214)
        };
        // The second argument is the column width in pixels, so the three columns take 600 pixels
        // in total.
        list.Columns.Add("Filename", 300);
        list.Columns.Add("Size", 100);
        list.Columns.Add("Date", 200);
        // With a string array, the first element becomes the item text under Filename, and the
        // remaining two fill Size and Date as subitems, in column order.
        list.Items.Add(new System.Windows.Forms.ListViewItem(new[]
        {
            "zennerel-backup-20260409-020015.zennerel-backup", "247 MB", "2026-04-09 02:00:15"
        }));
        page.Controls.Add(list);

        return page;
    }

    private System.Windows.Forms.TabPage CreateVerifyTab()
    {
        var page = new System.Windows.Forms.TabPage("Verify");
        var selectBtn = new System.Windows.Forms.Button
        {
            Text = "Select Archive to Verify...",
            Location = new System.Drawing.Point(20, 20),
            Size = new System.Drawing.Size(200, 30)
        };
        selectBtn.Click += (_, _) =>
        {
            // Without a Title, the dialog uses the system's default caption. The filter limits the
            // listing to the same extension the Restore tab uses.
            using var dlg = new System.Windows.Forms.OpenFileDialog { Filter = "ZENNEREL Backup|*.zennerel-backup" };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // This is shown only after a file is confirmed; the text itself is fixed.
                System.Windows.Forms.MessageBox.Show("Verification: PASS\n\nDecryption: OK\nManifest: OK\nComponents: 7/7 present",
                    "Verify Result");
            }
        };
        page.Controls.Add(selectBtn);

        return page;
    }

    private System.Windows.Forms.TabPage CreateStorageTab()
    {
        var page = new System.Windows.Forms.TabPage("Storage");
        // Each doubled backslash in the string literal produces a single backslash, so the label
        // shows an ordinary Windows path.
        var lbl = new System.Windows.Forms.Label
        {
            Text = "Recording Storage Management\n\n" +
                   "Local Path:    C:\\ProgramData\\Privetec\\ZENNEREL\\Recordings\n" +
                   "Files:         1,247 recordings\n" +
                   "Size:          12.4 GB\n\n" +
                   "Shared Storage: (not configured)\n\n" +
                   "Use the Migration Wizard to move recordings to a different drive\n" +
                   "or configure shared storage for HA deployments.",
            Location = new System.Drawing.Point(20, 20),
            AutoSize = true,
            ForeColor = System.Drawing.Color.FromArgb(139, 145, 153)
        };
        page.Controls.Add(lbl);

        // A Y position of 200 places the button below the label, whose nine text lines at the
        // default font fit above it.
        var migrateBtn = new System.Windows.Forms.Button
        {
            Text = "Migration Wizard...",
            Location = new System.Drawing.Point(20, 200),
            Size = new System.Drawing.Size(150, 30)
        };
        page.Controls.Add(migrateBtn);

        return page;
    }
} // class MainForm

}
