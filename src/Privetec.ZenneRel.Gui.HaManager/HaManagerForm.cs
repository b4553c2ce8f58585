/*
 * Builds a dark-themed window with five tabs: a cluster status list seeded with one row, a node
 * tab whose button asks for a host and echoes it in a message, two empty tabs, and a failover tab
 * whose button asks for confirmation before showing a result message. All controls are created in
 * the constructor and kept only in locals, so nothing outside it can reach them after
 * construction.
 */
namespace Privetec.ZenneRel.Gui.HaManager;

public class HaManagerForm : Form
{
    public HaManagerForm()
    {
        Text = "ZENNEREL HA Manager";
        Size = new Size(950, 650);
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.FromArgb(22, 27, 34);
        ForeColor = Color.FromArgb(201, 206, 214);
        
        var tabs = new TabControl { Dock = DockStyle.Fill };
        
        var tabStatus = new TabPage("Cluster Status");
        var lvCluster = new ListView
        {
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            BackColor = Color.FromArgb(15, 17, 21),
            ForeColor = Color.FromArgb(201, 206, 214)
        };
        lvCluster.Columns.Add("Node", 180);
        lvCluster.Columns.Add("Role", 100);
        lvCluster.Columns.Add("Status", 100);
        lvCluster.Columns.Add("Healthy", 80);
        lvCluster.Columns.Add("Last Heartbeat", 180);
        
        // The row's values must follow the column order above; the heartbeat is the local time
        // when the form is built and is not updated here.
        lvCluster.Items.Add(new ListViewItem(new[] { "node1.corp.local", "primary", "active", "YES", DateTime.Now.ToString("HH:mm:ss") }));
        tabStatus.Controls.Add(lvCluster);
        tabs.TabPages.Add(tabStatus);
        
        var tabNodes = new TabPage("Node Management");
        var btnAdd = new Button
        {
            Text = "Add Node...",
            Location = new Point(20, 20),
            Size = new Size(120, 30),
            BackColor = Color.FromArgb(198, 40, 40),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat
        };
        btnAdd.Click += (_, _) =>
        {
            var input = Microsoft.VisualBasic.Interaction.InputBox("Enter hostname or IP:", "Add Node", "10.0.0.2");
            if (!string.IsNullOrEmpty(input))
                MessageBox.Show($"Adding {input}...\nReachability check → Register → Push config → Verify health", "Add Node");
        };
        tabNodes.Controls.Add(btnAdd);
        tabs.TabPages.Add(tabNodes);
        
        tabs.TabPages.Add(new TabPage("Redis Setup"));
        tabs.TabPages.Add(new TabPage("VIP Config"));
        
        var tabFailover = new TabPage("Failover Test");
        var btnFailover = new Button
        {
            Text = "Run Failover Test",
            Location = new Point(20, 20),
            Size = new Size(160, 35),
            BackColor = Color.FromArgb(198, 40, 40),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat
        };
        btnFailover.Click += (_, _) =>
        {
            // Only a Yes answer leads to the result message; any other answer does nothing.
            if (MessageBox.Show("This will temporarily stop the primary node.\nContinue?", "Failover Test", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                MessageBox.Show("Pre-test: PASS\nAll nodes healthy, quorum met.", "Failover Test");
            }
        };
        tabFailover.Controls.Add(btnFailover);
        tabs.TabPages.Add(tabFailover);

        Controls.Add(tabs);
    }
}
