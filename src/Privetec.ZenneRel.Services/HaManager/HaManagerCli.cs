/*
 * Drives cluster management from the console, either as a numbered menu loop or as a single named
 * command with pre-parsed arguments. Both paths share the private command methods, which prompt on
 * stdin where needed and hand the work to HaControllerService for cluster status, adding and
 * removing nodes, pushing config and the failover test. Results are printed back as text; for node
 * addition and removal, the scriptable path prints shorter messages than the interactive one.
 */
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Services.HaManager;

namespace Privetec.ZenneRel.Services.HaManager;

/// <summary>
/// Interactive and scriptable CLI for managing the ZENNEREL cluster.
/// Runs on the primary node. Changes push to all standby nodes.
///
/// Interactive mode (no arguments): menu-driven
/// Scriptable mode (arguments): for automation
///
/// Usage:
///   zennerel-ha-manager                          → interactive menu
///   zennerel-ha-manager status                   → show cluster status
///   zennerel-ha-manager add-node --host X        → add a node
///   zennerel-ha-manager remove-node --name X     → remove a node
///   zennerel-ha-manager failover-test            → run failover test
/// </summary>
public sealed class HaManagerCli
{
    /// <summary>
    /// The controller is the target of every cluster operation invoked from this class.
    /// </summary>
    private readonly HaControllerService _controller;
    private readonly HaAgentService _agent;
    private readonly ILogger<HaManagerCli> _logger;

    public HaManagerCli(
        HaControllerService controller,
        HaAgentService agent,
        ILogger<HaManagerCli> logger)
    {
        _controller = controller;
        _agent = agent;
        _logger = logger;
    }

    /// <summary>Runs the interactive menu-driven interface.</summary>
    public async Task RunInteractiveAsync(CancellationToken ct)
    {
        Console.WriteLine();
        Console.WriteLine("╔══════════════════════════════════════╗");
        Console.WriteLine("║       ZENNEREL HA Manager v1.0        ║");
        Console.WriteLine("╚══════════════════════════════════════╝");
        Console.WriteLine();

        // The loop exits on cancellation, checked before each menu is shown, or when the user
        // enters "0". Any other unmatched input prints "Invalid selection." and shows the menu
        // again.
        while (!ct.IsCancellationRequested)
        {
            Console.WriteLine("Commands:");
            Console.WriteLine("  1) Cluster Status");
            Console.WriteLine("  2) Add Node");
            Console.WriteLine("  3) Remove Node");
            Console.WriteLine("  4) Push Config");
            Console.WriteLine("  5) Failover Test");
            Console.WriteLine("  6) VIP Configuration");
            Console.WriteLine("  7) Redis Configuration");
            Console.WriteLine("  8) Node Maintenance Mode");
            Console.WriteLine("  0) Exit");
            Console.Write("\nSelect: ");

            var choice = Console.ReadLine()?.Trim();
            Console.WriteLine();

            switch (choice)
            {
                case "1": await ShowClusterStatusAsync(ct); break;
                case "2": await AddNodeInteractiveAsync(ct); break;
                case "3": await RemoveNodeInteractiveAsync(ct); break;
                case "4": await PushConfigInteractiveAsync(ct); break;
                case "5": await FailoverTestAsync(ct); break;
                case "6": await ConfigureVipAsync(ct); break;
                case "7": await ConfigureRedisAsync(ct); break;
                case "8": await MaintenanceModeAsync(ct); break;
                case "0": return;
                default: Console.WriteLine("Invalid selection."); break;
            }

            Console.WriteLine();
        }
    }

    /// <summary>Runs a single command from command-line arguments.</summary>
    public async Task RunCommandAsync(
        string command,
        Dictionary<string, string> args,
        CancellationToken ct)
    {
        // Command names are matched exactly and case-sensitively. Only these four are recognised,
        // so config push and the other menu-only actions cannot be reached here.
        switch (command)
        {
            case "status":
                await ShowClusterStatusAsync(ct);
                break;

            case "add-node":
                // A missing host is passed on as an empty string, and a missing or non-numeric
                // port becomes 7100. The role is not restricted to the values that the interactive
                // path allows.
                var host = args.GetValueOrDefault("host", "");
                var port = int.TryParse(args.GetValueOrDefault("port", "7100"), out var p) ? p : 7100;
                var role = args.GetValueOrDefault("role", "standby");
                var result = await _controller.AddNodeAsync(host, port, role, ct);
                Console.WriteLine(result.Success
                    ? $"Node '{host}' added as {role}."
                    : $"Failed: {result.Error}");
                break;

            case "remove-node":
                var nodeName = args.GetValueOrDefault("name", "");
                var removed = await _controller.RemoveNodeAsync(nodeName, ct);
                // RemoveNodeAsync reports a bool, and false is shown as "Node not found."
                Console.WriteLine(removed ? $"Node '{nodeName}' removed." : "Node not found.");
                break;

            case "failover-test":
                await FailoverTestAsync(ct);
                break;

            default:
                Console.WriteLine($"Unknown command: {command}");
                break;
        }
    }

    // ─── Commands ────────────────────────────────────────────────────────

    private async Task ShowClusterStatusAsync(CancellationToken ct)
    {
        var status = await _controller.GetClusterOverviewAsync(ct);

        Console.WriteLine($"  Cluster: {status.HealthyNodes}/{status.TotalNodes} nodes healthy");
        Console.WriteLine($"  Quorum:  {(status.QuorumMet ? "YES" : "NO")}");
        Console.WriteLine($"  Leader:  {status.CurrentLeader ?? "none"}");
        Console.WriteLine($"  VIP:     {status.VirtualIp ?? "not configured"} ({(status.VipHeld ? "held" : "released")})");
        Console.WriteLine($"  Mode:    {(status.IsReadOnly ? "READ-ONLY (safe mode)" : "Normal")}");
        Console.WriteLine($"  In-flight requests: {status.PendingRequests}");
        Console.WriteLine($"  Replicated sessions: {status.ReplicatedSessions}");
        Console.WriteLine();

        // Node table
        Console.WriteLine($"  {"NODE",-20} {"ROLE",-10} {"STATUS",-10} {"HEALTHY",-10} {"LAST HEARTBEAT",-20}");
        Console.WriteLine("  " + new string('─', 75));

        foreach (var node in status.Nodes)
        {
            // A null heartbeat prints "never". Otherwise only the time of day is shown, with no
            // date.
            var heartbeat = node.LastHeartbeat?.ToString("HH:mm:ss") ?? "never";
            // The row whose IsThisNode flag is set gets a trailing arrow.
            var marker = node.IsThisNode ? " ←" : "";
            Console.WriteLine($"  {node.NodeName,-20} {node.Role,-10} {node.Status,-10} {(node.IsHealthy ? "YES" : "NO"),-10} {heartbeat,-20}{marker}");
        }
    }

    private async Task AddNodeInteractiveAsync(CancellationToken ct)
    {
        Console.Write("  Hostname or IP: ");
        var host = Console.ReadLine()?.Trim() ?? "";
        if (string.IsNullOrEmpty(host)) { Console.WriteLine("  Cancelled."); return; }

        Console.Write("  gRPC port [7100]: ");
        var portStr = Console.ReadLine()?.Trim();
        // A blank or non-numeric reply falls back to 7100; any integer that parses is used as
        // given.
        var port = int.TryParse(portStr, out var p) ? p : 7100;

        Console.Write("  Role (standby/witness) [standby]: ");
        // A blank reply is "", not null, so it falls to the check below and becomes "standby". The
        // comparison is case-sensitive, so "Witness" also becomes "standby". "dr" is accepted even
        // though the prompt does not list it.
        var role = Console.ReadLine()?.Trim() ?? "standby";
        if (role != "standby" && role != "witness" && role != "dr") role = "standby";

        Console.WriteLine($"\n  Adding {host}:{port} as {role}...");
        var result = await _controller.AddNodeAsync(host, port, role, ct);

        if (result.Success)
            Console.WriteLine($"  Node added. ID: {result.NodeId}");
        else
            Console.WriteLine($"  Failed at step '{result.Step}': {result.Error}");
    }

    private async Task RemoveNodeInteractiveAsync(CancellationToken ct)
    {
        Console.Write("  Node name to remove: ");
        var name = Console.ReadLine()?.Trim() ?? "";
        if (string.IsNullOrEmpty(name)) { Console.WriteLine("  Cancelled."); return; }

        Console.Write($"  Confirm removal of '{name}'? (yes/no): ");
        // Only "yes", after trimming and lowercasing, goes ahead; "y" or a blank reply cancels.
        var confirm = Console.ReadLine()?.Trim().ToLower();
        if (confirm != "yes") { Console.WriteLine("  Cancelled."); return; }

        var removed = await _controller.RemoveNodeAsync(name, ct);
        Console.WriteLine(removed ? "  Node removed." : "  Node not found.");
    }

    private async Task PushConfigInteractiveAsync(CancellationToken ct)
    {
        Console.Write("  Config section (e.g., 'cluster', 'redis'): ");
        var section = Console.ReadLine()?.Trim() ?? "";
        Console.Write("  Config JSON: ");
        // A blank reply stays "" rather than "{}", because ?? replaces only null. Neither the
        // section nor the JSON is checked before the push.
        var configJson = Console.ReadLine()?.Trim() ?? "{}";
        Console.Write("  Target node (blank for all): ");
        var target = Console.ReadLine()?.Trim();
        // A blank target becomes null, which the prompt describes as all nodes. One (node, result)
        // pair per node is then printed.
        if (string.IsNullOrEmpty(target)) target = null;
        Console.Write("  Restart after push? (yes/no) [no]: ");
        var restartStr = Console.ReadLine()?.Trim().ToLower();
        var restart = restartStr == "yes";

        var results = await _controller.PushConfigAsync(section, configJson, target, restart, ct);
        foreach (var (node, result) in results)
        {
            Console.WriteLine($"  {node}: {(result.Success ? "OK" : $"FAILED — {result.Error}")}");
        }
    }

    private async Task FailoverTestAsync(CancellationToken ct)
    {
        Console.WriteLine("  Running failover test...");
        Console.WriteLine("  WARNING: This will temporarily stop the primary node.");
        Console.Write("  Continue? (yes/no): ");
        // The same strict "yes" confirmation guards the test, since the prompt warns that it stops
        // the primary.
        var confirm = Console.ReadLine()?.Trim().ToLower();
        if (confirm != "yes") { Console.WriteLine("  Cancelled."); return; }

        var result = await _controller.RunFailoverTestAsync(ct);

        Console.WriteLine($"\n  Result: {(result.Passed ? "PASS" : "FAIL")}");
        Console.WriteLine($"  Summary: {result.Summary}");
        // The failover time is printed only when it is positive. The pre-test checks are listed
        // after the summary.
        if (result.FailoverTimeMs > 0)
            Console.WriteLine($"  Failover time: {result.FailoverTimeMs}ms");

        foreach (var check in result.PreTestChecks)
        {
            Console.WriteLine($"  [{(check.Passed ? "PASS" : "FAIL")}] {check.Name}: {check.Detail}");
        }
    }

    private Task ConfigureVipAsync(CancellationToken ct)
    {
        Console.Write("  Virtual IP address (e.g., 192.168.1.100): ");
        var vip = Console.ReadLine()?.Trim() ?? "";
        Console.Write("  Network interface [eth0]: ");
        var iface = Console.ReadLine()?.Trim() ?? "eth0";
        // ReadLine returns "" for a blank line, so ?? alone would not apply the default; this line
        // supplies "eth0".
        if (string.IsNullOrEmpty(iface)) iface = "eth0";

        Console.WriteLine($"  VIP {vip} on interface {iface} — push to all nodes.");
        return Task.CompletedTask;
    }

    private Task ConfigureRedisAsync(CancellationToken ct)
    {
        Console.Write("  Redis host: ");
        var host = Console.ReadLine()?.Trim() ?? "";
        Console.Write("  Redis port [6379]: ");
        var port = Console.ReadLine()?.Trim() ?? "6379";
        Console.Write("  Redis password (blank for none): ");
        // The password is read but is not included in the line echoed below.
        var password = Console.ReadLine()?.Trim();

        Console.WriteLine($"  Redis {host}:{port} — push to all nodes.");
        return Task.CompletedTask;
    }

    private Task MaintenanceModeAsync(CancellationToken ct)
    {
        Console.Write("  Node name: ");
        var node = Console.ReadLine()?.Trim() ?? "";
        Console.Write("  Action (enter/exit): ");
        var action = Console.ReadLine()?.Trim() ?? "";

        // The action is echoed exactly as typed and is not checked against "enter" or "exit".
        Console.WriteLine($"  {action} maintenance mode on '{node}'.");
        return Task.CompletedTask;
    }
}
