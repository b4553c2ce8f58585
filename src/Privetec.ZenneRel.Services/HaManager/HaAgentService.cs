/*
 * Runs a hosted loop that builds a health report for this node every 10 seconds and logs it at
 * debug level. Separately, ApplyConfigAsync patches one section of the node's JSON config file.
 * CollectNodeStatusAsync combines the node's repository record, the leader-election flag, process
 * memory, process start time and free disk space into a NodeStatusReport. ApplyConfigAsync reads
 * the whole file, replaces the addressed section in memory and writes the file back. It reports
 * the outcome as an ApplyConfigResult instead of throwing.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Infrastructure.Configuration;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Privetec.ZenneRel.Services.HaManager;

/// <summary>
/// High-Availability agent that runs on every node (primary + standby).
///
/// Collects node health on a fixed interval and applies configuration
/// sections pushed by the HA controller.
/// </summary>
public sealed class HaAgentService : BackgroundService
{
    private readonly ILeaderElectionService _election;
    private readonly INodeRepository _nodes;
    private readonly ZenneRelConfig _config;
    private readonly ILogger<HaAgentService> _logger;

    public HaAgentService(
        ILeaderElectionService election,
        INodeRepository nodes,
        ZenneRelConfig config,
        ILogger<HaAgentService> logger)
    {
        _election = election;
        _nodes = nodes;
        _config = config;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("HA Agent started on node '{Node}'", _config.Node.NodeName);

        while (!stoppingToken.IsCancellationRequested)
        {
            // The delay comes before the first report, so the first status is collected about 10
            // seconds after start. Cancelling during the wait ends the loop through the break
            // instead of letting the exception escape.
            try { await Task.Delay(TimeSpan.FromSeconds(10), stoppingToken); }
            catch (OperationCanceledException) { break; }

            // ReportNodeStatusAsync catches its own failures, so one bad collection does not stop
            // the loop.
            await ReportNodeStatusAsync(stoppingToken);
        }
    }

    private async Task ReportNodeStatusAsync(CancellationToken ct)
    {
        try
        {
            var status = await CollectNodeStatusAsync(ct);
            _logger.LogDebug("Node status: role={Role}, disk={DiskFree}MB, uptime={Uptime}",
                status.Role, status.DiskFreeMb, status.UptimeSeconds);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to collect node status");
        }
    }

    /// <summary>Gathers health metrics from this node for the HA controller.</summary>
    public async Task<NodeStatusReport> CollectNodeStatusAsync(CancellationToken ct)
    {
        // A null result, meaning no record under this node's name, is allowed; the report then
        // falls back to role "standby" and port 7100.
        var node = await _nodes.FindNodeByNameAsync(_config.Node.NodeName, ct);
        var process = Process.GetCurrentProcess();

        // Disk free on root volume
        long diskFreeMb = 0;
        try
        {
            // On Windows the drive is the root of the system directory, with "C:\" if no root can
            // be derived; elsewhere it is "/". Any failure here leaves diskFreeMb at 0 rather than
            // failing the whole report.
            var driveInfo = new System.IO.DriveInfo(
                OperatingSystem.IsWindows() ? System.IO.Path.GetPathRoot(Environment.SystemDirectory) ?? "C:\\" : "/");
            // Converts bytes to whole megabytes by integer division, e.g. 5,368,709,120 /
            // 1,048,576 = 5120.
            diskFreeMb = driveInfo.AvailableFreeSpace / (1024 * 1024);
        }
        catch { }

        // Role prefers the live election flag over the stored role, so a leader reports "primary"
        // whatever its record says. Uptime is truncated to whole seconds, measured from the
        // process start converted to UTC.
        return new NodeStatusReport
        {
            NodeName = _config.Node.NodeName,
            Hostname = Environment.MachineName,
            Role = _election.IsLeader ? "primary" : (node?.NodeRole ?? "standby"),
            Status = "active",
            IsLeader = _election.IsLeader,
            DiskFreeMb = diskFreeMb,
            MemoryUsedMb = process.WorkingSet64 / (1024 * 1024),
            UptimeSeconds = (long)(DateTime.UtcNow - process.StartTime.ToUniversalTime()).TotalSeconds,
            ServiceRunning = true,
            GrpcPort = node?.GrpcPort ?? 7100,
            LastHeartbeat = DateTime.UtcNow
        };
    }

    /// <summary>
    /// Applies a configuration section pushed from the primary's HA controller
    /// by patching the local config file.
    /// </summary>
    public async Task<ApplyConfigResult> ApplyConfigAsync(
        string configSectionPath, string configJson, bool restart, CancellationToken ct)
    {
        _logger.LogInformation("Config push received: section={Section}, restart={Restart}",
            configSectionPath, restart);

        try
        {
            // The file path is fixed per platform, and a missing file is reported as a failure
            // without creating one.
            var configPath = OperatingSystem.IsWindows()
                ? @"C:\ProgramData\Privetec\ZENNEREL\zennerel.config"
                : "/etc/zennerel/zennerel.config";

            if (!File.Exists(configPath))
                return new ApplyConfigResult { Success = false, Error = "Config file not found." };

            var json = await File.ReadAllTextAsync(configPath, ct);
            // Parse or AsObject throws if the file is not a JSON object; the catch below turns
            // that into a failed result.
            var root = JsonNode.Parse(json)!.AsObject();

            // Navigate to the section: "Pam.Server" → config["Pam"]["Server"]
            var parts = configSectionPath.Split('.');
            var current = root;
            // Walks every segment except the last, creating empty objects for missing ones. For
            // example, "Pam.Server" ensures root["Pam"] exists, while a single segment like "Pam"
            // skips the loop and targets root directly. An existing segment whose value is not an
            // object makes AsObject throw.
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!current.ContainsKey(parts[i]))
                    current[parts[i]] = new JsonObject();
                current = current[parts[i]]!.AsObject();
            }

            // Apply the patch at the target section
            current[parts[^1]] = JsonNode.Parse(configJson);

            // Write back
            var options = new JsonSerializerOptions { WriteIndented = true };
            // Rewrites the whole file with indentation; other sections survive only because they
            // remain in the parsed tree.
            await File.WriteAllTextAsync(configPath, root.ToJsonString(options), ct);

            _logger.LogInformation("Config section '{Section}' updated successfully.", configSectionPath);

            if (restart)
                _logger.LogInformation("Service restart requested by controller.");

            return new ApplyConfigResult { Success = true };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to apply config push for section '{Section}'", configSectionPath);
            // Errors come back as data carrying the exception message, so the caller gets a result
            // for every push instead of an exception.
            return new ApplyConfigResult { Success = false, Error = ex.Message };
        }
    }
}

/// <summary>Health metrics from a cluster node.</summary>
public sealed class NodeStatusReport
{
    public string NodeName { get; init; } = string.Empty;
    public string Hostname { get; init; } = string.Empty;
    public string Role { get; init; } = "unknown";
    public string Status { get; init; } = "unknown";
    public bool IsLeader { get; init; }
    public long DiskFreeMb { get; init; }
    public long MemoryUsedMb { get; init; }
    public long UptimeSeconds { get; init; }
    public bool ServiceRunning { get; init; }
    public int GrpcPort { get; init; }
    public DateTime LastHeartbeat { get; init; }
}

/// <summary>Result of a config push operation.</summary>
public sealed class ApplyConfigResult
{
    public bool Success { get; init; }
    public string Error { get; init; } = string.Empty;
}
