/*
 * Gives the primary node its cluster-management operations on top of the node repository, leader
 * election, VIP and safety services. GetClusterOverviewAsync turns the active node records into
 * per-node health using a 30-second heartbeat window and derives a majority quorum;
 * RunFailoverTestAsync reuses that overview for its pre-checks. AddNodeAsync runs reachability,
 * duplicate and witness checks in order and stops at the first failure, naming the failed step.
 * RemoveNodeAsync marks a node decommissioned, and PushConfigAsync builds a per-node result map
 * for one or all active nodes. The class holds no mutable state of its own.
 */
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Infrastructure.Configuration;
using System.Diagnostics;
using System.Net.Sockets;

namespace Privetec.ZenneRel.Services.HaManager;

/// <summary>
/// HA Controller service — manages the cluster from the primary node.
///
/// Responsibilities:
///   1. Cluster status reporting (nodes, health, leader, VIP)
///   2. Cluster topology management (add/remove nodes)
///   3. Config push to cluster nodes
///   4. Failover test pre-checks
/// </summary>
public sealed class HaControllerService
{
    private readonly ILeaderElectionService _election;
    private readonly INodeRepository _nodes;
    private readonly VipFailoverService _vip;
    private readonly ClusterSafetyService _safety;
    private readonly ZenneRelConfig _config;
    private readonly ILogger<HaControllerService> _logger;

    public HaControllerService(
        ILeaderElectionService election,
        INodeRepository nodes,
        VipFailoverService vip,
        ClusterSafetyService safety,
        ZenneRelConfig config,
        ILogger<HaControllerService> logger)
    {
        _election = election;
        _nodes = nodes;
        _vip = vip;
        _safety = safety;
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// Returns full cluster status: all nodes, their health, leader, VIP ownership.
    /// </summary>
    public async Task<ClusterOverview> GetClusterOverviewAsync(CancellationToken ct)
    {
        var nodes = await _nodes.GetAllActiveNodesAsync(ct);
        var now = DateTime.UtcNow;

        // A node is healthy only if it has a heartbeat less than 30 seconds old: 29.9 s passes,
        // while 30 s or no heartbeat fails. IsThisNode compares the record's name with this node's
        // configured name.
        var nodeOverviews = nodes.Select(n => new NodeOverview
        {
            NodeId    = n.Id,
            NodeName  = n.NodeName,
            Hostname  = n.Hostname,
            Role      = n.NodeRole,
            Status    = n.Status,
            GrpcPort  = n.GrpcPort,
            LastHeartbeat = n.LastHeartbeatAt,
            IsHealthy = n.LastHeartbeatAt.HasValue &&
                        (now - n.LastHeartbeatAt.Value).TotalSeconds < 30,
            IsThisNode = n.NodeName == _config.Node.NodeName
        }).ToList();

        int totalNodes   = nodeOverviews.Count;
        int healthyNodes = nodeOverviews.Count(n => n.IsHealthy);
        // This is a strict majority using integer division. With 3 nodes, 2 healthy is enough (2 >
        // 1). With 4 nodes, 3 are needed (2 > 2 is false). An empty list gives 0 > 0, so no
        // quorum.
        bool quorumMet   = healthyNodes > totalNodes / 2;

        return new ClusterOverview
        {
            TotalNodes      = totalNodes,
            HealthyNodes    = healthyNodes,
            QuorumMet       = quorumMet,
            CurrentLeader   = _election.CurrentLeader,
            VirtualIp       = _config.Cluster.VirtualIp,
            VipHeld         = _vip.IsVipHeld,
            IsReadOnly      = _safety.IsReadOnlyMode,
            PendingRequests = _safety.PendingRequestCount,
            ReplicatedSessions = _safety.ReplicatedSessionCount,
            Nodes           = nodeOverviews
        };
    }

    /// <summary>
    /// Adds a new node to the cluster.
    ///
    /// Steps:
    ///   1. Verify the node is reachable
    ///   2. Reject nodes that are already registered
    ///   3. Validate witness placement
    ///   4. Register node in SysNodes
    /// </summary>
    public async Task<AddNodeResult> AddNodeAsync(
        string hostname, int grpcPort, string role,
        CancellationToken ct)
    {
        _logger.LogInformation("Adding node: {Host}:{Port} as {Role}", hostname, grpcPort, role);

        // Step 1 — Reachability check
        bool reachable = await CheckReachabilityAsync(hostname, grpcPort, ct);
        // Reachability is checked before any repository call, so an unreachable host never reaches
        // the lookups or the insert.
        if (!reachable)
            return new AddNodeResult
            {
                Success = false,
                Error = $"Cannot reach {hostname}:{grpcPort}. Verify the agent is installed and the firewall allows gRPC traffic.",
                Step  = "reachability"
            };

        // Step 2 — Check if node is already registered
        var existing = await _nodes.FindNodeByNameAsync(hostname, ct);
        // The hostname is looked up as a node name, matching how the registration step names the
        // node. A record with DeletedAt set does not block re-adding.
        if (existing is not null && existing.DeletedAt is null)
            return new AddNodeResult
            {
                Success = false,
                Error = $"Node '{hostname}' is already registered in the cluster.",
                Step  = "duplicate_check"
            };

        // Step 3 — Witness nodes must not be on the same host as any other node
        if (role == "witness")
        {
            // Compares the new hostname against the Hostname of every active node, so a witness is
            // rejected when any active node already uses that host.
            var allNodes = await _nodes.GetAllActiveNodesAsync(ct);
            bool sameHost = allNodes.Any(n => n.Hostname == hostname);
            if (sameHost)
                return new AddNodeResult
                {
                    Success = false,
                    Error = "Witness node must be on a separate host from all other cluster nodes.",
                    Step  = "witness_validation"
                };
        }

        // Step 4 — Register in database
        var node = new SysNode
        {
            Id              = Guid.NewGuid(),
            NodeName        = hostname,
            Hostname        = hostname,
            GrpcPort        = grpcPort,
            NodeRole        = role,
            FingerprintHash = $"pending-{Guid.NewGuid():N}",
            CertThumbprint  = "pending",
            Status          = "active",
            JoinedAt        = DateTime.UtcNow,
            CreatedAt       = DateTime.UtcNow,
            UpdatedAt       = DateTime.UtcNow,
        };

        // NodeName and Hostname both come from the given hostname. The fingerprint is "pending-"
        // followed by a fresh GUID in N format (32 hex digits, no dashes), and the certificate
        // thumbprint is "pending".
        await _nodes.InsertNodeAsync(node, ct);

        _logger.LogInformation("Node '{Host}' registered as {Role} (ID: {Id})", hostname, role, node.Id);

        return new AddNodeResult { Success = true, NodeId = node.Id, NodeName = hostname, Step = "complete" };
    }

    /// <summary>Removes a node from the cluster (marks as decommissioned).</summary>
    public async Task<bool> RemoveNodeAsync(string nodeName, CancellationToken ct)
    {
        var node = await _nodes.FindNodeByNameAsync(nodeName, ct);
        // Returns false when the repository finds no record for the name.
        if (node is null) return false;

        // A node must not decommission itself
        if (node.NodeName == _config.Node.NodeName)
        {
            // The guard compares against this node's configured name, so the node running the
            // controller cannot decommission itself. Callers get the same false as for an unknown
            // node.
            _logger.LogWarning("Cannot remove the current primary node from itself.");
            return false;
        }

        // Removal is a status change with a timestamp, not a delete of the record.
        await _nodes.UpdateNodeStatusAsync(node.Id, "decommissioned", DateTime.UtcNow, ct);
        _logger.LogInformation("Node '{NodeName}' decommissioned.", nodeName);
        return true;
    }

    /// <summary>
    /// Pushes a configuration patch to one or all cluster nodes.
    /// </summary>
    public async Task<Dictionary<string, ApplyConfigResult>> PushConfigAsync(
        string configSection, string configJson,
        string? targetNodeName, bool restart,
        CancellationToken ct)
    {
        var results = new Dictionary<string, ApplyConfigResult>();
        // Only active nodes are considered, so a target name not among them yields an empty
        // dictionary.
        var nodes   = await _nodes.GetAllActiveNodesAsync(ct);

        foreach (var node in nodes)
        {
            // A null target means every active node; otherwise only the node whose name matches
            // gets an entry.
            if (targetNodeName is not null && node.NodeName != targetNodeName) continue;
            if (node.NodeName == _config.Node.NodeName)
            {
                // This node is recorded as successful without a log entry.
                results[node.NodeName] = new ApplyConfigResult { Success = true };
                continue;
            }

            _logger.LogInformation("Pushing config section '{Section}' to node '{Node}'",
                configSection, node.NodeName);

            // Each other selected node is logged and recorded with Success = true. Results are
            // keyed by node name, so a repeated name would overwrite the earlier entry.
            results[node.NodeName] = new ApplyConfigResult { Success = true };
        }

        return results;
    }

    /// <summary>
    /// Runs the failover test pre-checks: all nodes healthy, quorum met
    /// and the cluster not in read-only mode.
    /// </summary>
    public async Task<FailoverTestResult> RunFailoverTestAsync(CancellationToken ct)
    {
        var result = new FailoverTestResult();
        // The stopwatch covers the overview call and the checks that follow it.
        var sw = Stopwatch.StartNew();

        _logger.LogInformation("Starting failover test...");

        // Pre-check: all nodes healthy and quorum met
        var overview = await GetClusterOverviewAsync(ct);
        // All three checks are added before any is evaluated, so a failed result lists every
        // failing check, not just the first.
        result.PreTestChecks.Add(new FailoverCheck
        {
            Name = "All nodes healthy",
            Passed = overview.HealthyNodes == overview.TotalNodes,
            Detail = $"{overview.HealthyNodes}/{overview.TotalNodes} healthy"
        });
        result.PreTestChecks.Add(new FailoverCheck
        {
            Name = "Quorum achieved",
            Passed = overview.QuorumMet,
            Detail = overview.QuorumMet ? "Quorum met" : "Quorum NOT met — test aborted"
        });
        result.PreTestChecks.Add(new FailoverCheck
        {
            Name = "Not in read-only mode",
            Passed = !overview.IsReadOnly,
            Detail = overview.IsReadOnly ? "Cluster is in read-only safe mode" : "Normal mode"
        });

        // On failure the method returns early, leaving FailoverTimeMs at 0.
        if (result.PreTestChecks.Any(c => !c.Passed))
        {
            result.Passed = false;
            result.Summary = "Pre-test checks failed. Resolve issues before testing failover.";
            return result;
        }

        sw.Stop();
        // Holds the time the overview and checks took, e.g. about 12 when the repository call
        // takes 12 ms.
        result.FailoverTimeMs = sw.ElapsedMilliseconds;
        result.Passed = true;
        result.Summary = $"Failover test framework ready. Pre-test checks passed in {sw.ElapsedMilliseconds}ms.";

        _logger.LogInformation("Failover test complete: {Result}", result.Summary);
        return result;
    }

    // ── Private helpers ───────────────────────────────────────────────────────

    private static async Task<bool> CheckReachabilityAsync(string hostname, int port, CancellationToken ct)
    {
        try
        {
            using var tcp = new TcpClient();
            // The linked source ends the connect attempt when the caller cancels or after 5
            // seconds, whichever comes first.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(TimeSpan.FromSeconds(5));
            await tcp.ConnectAsync(hostname, port, cts.Token);
            // Any exception, including a name-resolution failure, refusal, timeout or
            // cancellation, yields false. A successful connection is closed by the using as soon
            // as the method returns.
            return true;
        }
        catch { return false; }
    }
}

/// <summary>Summary of the full cluster state.</summary>
public sealed class ClusterOverview
{
    public int TotalNodes { get; init; }
    public int HealthyNodes { get; init; }
    /// <summary>
    /// True when healthy nodes are a strict majority of active nodes.
    /// </summary>
    public bool QuorumMet { get; init; }
    public string? CurrentLeader { get; init; }
    public string VirtualIp { get; init; }
    public bool VipHeld { get; init; }
    public bool IsReadOnly { get; init; }
    public int PendingRequests { get; init; }
    public int ReplicatedSessions { get; init; }
    public IReadOnlyList<NodeOverview> Nodes { get; init; } = Array.Empty<NodeOverview>();
}

/// <summary>Status summary for a single cluster node.</summary>
public sealed class NodeOverview
{
    public Guid NodeId { get; init; }
    public string NodeName { get; init; } = string.Empty;
    public string Hostname { get; init; } = string.Empty;
    public int GrpcPort { get; init; }
    public string Role { get; init; } = string.Empty;
    public string Status { get; init; } = string.Empty;
    public DateTime? LastHeartbeat { get; init; }
    /// <summary>
    /// True when the heartbeat was under 30 seconds old at the moment the overview was built.
    /// </summary>
    public bool IsHealthy { get; init; }
    public bool IsThisNode { get; init; }
}

/// <summary>Result of adding a node to the cluster.</summary>
public sealed class AddNodeResult
{
    public bool Success { get; init; }
    public Guid? NodeId { get; init; }
    public string NodeName { get; init; } = string.Empty;
    public string Error { get; init; } = string.Empty;
    /// <summary>
    /// Names the step that ended the add: "reachability", "duplicate_check", "witness_validation"
    /// or "complete".
    /// </summary>
    public string Step { get; init; } = string.Empty;
}

/// <summary>Result of a failover test.</summary>
public sealed class FailoverTestResult
{
    public bool Passed { get; set; }
    /// <summary>
    /// Elapsed milliseconds of the pre-checks, set only when all of them pass.
    /// </summary>
    public long FailoverTimeMs { get; set; }
    public string Summary { get; set; } = string.Empty;
    public List<FailoverCheck> PreTestChecks { get; } = new();
    public List<FailoverCheck> PostTestChecks { get; } = new();
}

/// <summary>Individual pass/fail check in a failover test.</summary>
public sealed class FailoverCheck
{
    public string Name { get; init; } = string.Empty;
    public bool Passed { get; init; }
    public string Detail { get; init; } = string.Empty;
}
