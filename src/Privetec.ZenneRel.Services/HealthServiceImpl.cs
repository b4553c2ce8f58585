/*
 * Serves the node health gRPC contract using the node repository and the HA controller.
 * Heartbeats, registration, decommissioning and maintenance changes write node rows through the
 * repository. Cluster state is read from the HA controller's overview. Node and single-service
 * health are measured by opening TCP connections to loopback ports. Each port is the configured
 * gRPC base port plus a fixed per-service offset from ServiceOffsets. Quorum votes are answered
 * without reading any stored state.
 */
using Grpc.Core;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Infrastructure;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.V1;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Real HealthService implementation — heartbeats, node registration, and
/// cluster probes per §45.5.17.
/// </summary>
public sealed class HealthServiceImpl(
    ZenneRelConfig config,
    INodeRepository repo,
    HaManager.HaControllerService ha,
    SchemaVersion schemaVersion,
    ILogger<HealthServiceImpl> logger
) : V1.HealthService.HealthServiceBase
{
    /// <summary>
    /// Service → port-offset map (0-11).
    /// </summary>
    public static readonly IReadOnlyList<(string Name, int Offset)> ServiceOffsets =
    [
        ("auth-service", 0),
        ("vault-service", 1),
        ("workflow-service", 2),
        ("access-service", 3),
        ("audit-service", 4),
        ("module-manager-service", 5),
        ("session-recording-service", 6),
        ("health-service", 7),
        ("license-service", 8),
        ("notification-service", 9),
        ("update-service", 10),
        ("msp-service", 11),
    ];

    public override async Task<HeartbeatResponse> SendHeartbeat(
        HeartbeatRequest request,
        ServerCallContext context)
    {
        logger.LogDebug("Heartbeat received from node {NodeId} (role: {Role}).",
            request.NodeId, request.NodeRole);

        // The sender's heartbeat is recorded; it is answered its stored role and maintenance state.
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // The node is looked up only among the active nodes the repository returns, scanned in
        // memory on every heartbeat. An unparseable id, or a node not in that list, gets NotFound
        // and no heartbeat is written.
        var node = Guid.TryParse(request.NodeId, out var nodeId) ? (await repo.GetAllActiveNodesAsync(ct)).FirstOrDefault(n => n.Id == nodeId) : null;
        if (node is null)
            return new HeartbeatResponse { Status = ZenneRelStatus.NotFound };
        await repo.UpdateLastHeartbeatAsync(nodeId, DateTime.UtcNow, ct);

        // Server time is taken after the update. MaintenanceMode is true only when the stored
        // status is exactly "maintenance".
        return new HeartbeatResponse
        {
            Status = ZenneRelStatus.Ok,
            YourRole = RoleOf(node.NodeRole),
            ServerTimeUtc = Timestamp.FromDateTime(DateTime.UtcNow),
            MaintenanceMode = node.Status == "maintenance"
        };
    }

    public override async Task<GetNodeHealthResponse> GetNodeHealth(
        GetNodeHealthRequest request,
        ServerCallContext context)
    {
        logger.LogDebug("GetNodeHealth requested for node {NodeId}.", request.NodeId);

        var ct = context?.CancellationToken ?? CancellationToken.None;
        var details = new List<ServiceHealthDetail>();
        var allHealthy = true;

        foreach (var (name, offset) in ServiceOffsets)
        {
            // For example, a base port of 50000 gives access-service (offset 3) port 50003.
            var port = config.Node.GrpcPortBase + offset;
            var (healthy, responseMs, detail) = await TcpProbeAsync(port, ct);
            var status = healthy ? ServiceHealthStatus.ServiceHealthHealthy : ServiceHealthStatus.ServiceHealthUnreachable;
            // One unreachable service makes the whole node unhealthy, while the response status
            // stays Ok.
            if (!healthy)
                allHealthy = false;

            details.Add(new ServiceHealthDetail
            {
                ServiceName = name,
                Port = port,
                Status = status,
                Detail = detail,
                ResponseMs = responseMs
            });
        }

        return new GetNodeHealthResponse
        {
            Status = ZenneRelStatus.Ok,
            OverallHealthy = allHealthy,
            Services = { details }
        };
    }

    public override async Task<GetClusterStateResponse> GetClusterState(
        GetClusterStateRequest request,
        ServerCallContext context)
    {
        // The active nodes of sys_nodes, with quorum as the HA controller reckons it from their heartbeats.
        var overview = await ha.GetClusterOverviewAsync(context?.CancellationToken ?? CancellationToken.None);
        // Roles are mapped through RoleOf, so an unrecognised stored role appears as Unspecified
        // and never counts as primary below.
        var nodes = overview.Nodes.Select(n => new NodeSummary
        {
            NodeId = n.NodeId.ToString(),
            NodeName = n.NodeName,
            Hostname = n.Hostname,
            NodeRole = RoleOf(n.Role),
            Status = n.Status,
            LastHeartbeat = GrpcCallHelpers.Time(n.LastHeartbeat)
        }).ToList();

        // The primary id is that of the first node whose role maps to Primary. With none, an empty
        // string is sent, since protobuf string fields do not accept null.
        return new GetClusterStateResponse
        {
            Status = ZenneRelStatus.Ok,
            PrimaryNodeId = nodes.FirstOrDefault(n => n.NodeRole == NodeRole.Primary)?.NodeId ?? string.Empty,
            QuorumAchieved = overview.QuorumMet,
            Nodes = { nodes }
        };
    }

    public override async Task<RegisterNodeResponse> RegisterNode(
        RegisterNodeRequest request,
        ServerCallContext context)
    {
        logger.LogInformation("RegisterNode called for {NodeName} ({Hostname}).",
            request.NodeName, request.Hostname);

        var ct = context?.CancellationToken ?? CancellationToken.None;

        try
        {
            // Nodes are matched by name alone. A new name inserts a standby node marked active. A
            // known name keeps its id and role, with only status and heartbeat refreshed, so a
            // changed hostname, port, fingerprint or certificate thumbprint in the request is not
            // stored.
            var existing = await repo.FindNodeByNameAsync(request.NodeName, ct);

            Guid nodeId;
            if (existing is null)
            {
                var node = new SysNode
                {
                    Id = Guid.NewGuid(),
                    NodeName = request.NodeName,
                    Hostname = request.Hostname,
                    GrpcPort = request.GrpcPort,
                    NodeRole = "standby",
                    FingerprintHash = request.FingerprintHash,
                    CertThumbprint = request.CertThumbprint,
                    Status = "active",
                    LastHeartbeatAt = DateTime.UtcNow,
                    JoinedAt = DateTime.UtcNow,
                    CreatedAt = DateTime.UtcNow,
                    UpdatedAt = DateTime.UtcNow
                };

                await repo.InsertNodeAsync(node, ct);
                nodeId = node.Id;
                logger.LogInformation("Node {NodeName} registered with id {NodeId}.", request.NodeName, nodeId);
            }
            else
            {
                nodeId = existing.Id;
                await repo.UpdateNodeStatusAsync(nodeId, "active", DateTime.UtcNow, ct);
                await repo.UpdateLastHeartbeatAsync(nodeId, DateTime.UtcNow, ct);
                logger.LogInformation("Node {NodeName} re-registered (existing id {NodeId}).", request.NodeName, nodeId);
            }

            return new RegisterNodeResponse
            {
                Status = ZenneRelStatus.Ok,
                NodeId = nodeId.ToString()
            };
        }
        catch (Exception ex)
        {
            // Any repository failure is logged and returned as InternalError with an empty node
            // id, rather than being raised as an RPC error.
            logger.LogError(ex, "RegisterNode failed for {NodeName}.", request.NodeName);
            return new RegisterNodeResponse
            {
                Status = ZenneRelStatus.InternalError,
                NodeId = string.Empty
            };
        }
    }

    public override async Task<DecommissionNodeResponse> DecommissionNode(
        DecommissionNodeRequest request,
        ServerCallContext context)
    {
        logger.LogInformation("DecommissionNode called for {NodeId}.", request.NodeId);

        var ct = context?.CancellationToken ?? CancellationToken.None;

        // A malformed id is rejected before any write. A well-formed id goes to the update without
        // a check that the node exists, and the reply is Ok once the update completes.
        if (!Guid.TryParse(request.NodeId, out var nodeGuid))
        {
            return new DecommissionNodeResponse { Status = ZenneRelStatus.InvalidRequest };
        }

        await repo.UpdateNodeStatusAsync(nodeGuid, "decommissioned", DateTime.UtcNow, ct);

        return new DecommissionNodeResponse { Status = ZenneRelStatus.Ok };
    }

    public override async Task<MaintenanceModeResponse> SetMaintenanceMode(
        MaintenanceModeRequest request,
        ServerCallContext context)
    {
        logger.LogInformation("SetMaintenanceMode called for node {NodeId}. Enable: {Enable}.",
            request.NodeId, request.Enable);

        var ct = context?.CancellationToken ?? CancellationToken.None;

        if (!Guid.TryParse(request.NodeId, out var nodeGuid))
        {
            return new MaintenanceModeResponse { Status = ZenneRelStatus.InvalidRequest };
        }

        // Leaving maintenance always sets "active", whatever status the node had before.
        var newStatus = request.Enable ? "maintenance" : "active";
        await repo.UpdateNodeStatusAsync(nodeGuid, newStatus, DateTime.UtcNow, ct);

        return new MaintenanceModeResponse { Status = ZenneRelStatus.Ok };
    }

    public override async Task<ProbeServiceResponse> ProbeService(
        ProbeServiceRequest request,
        ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // A positive port in the request wins. Otherwise the service name is mapped through
        // GetPortOffset, and an unknown name falls back to offset 7, which probes the health
        // service's own port.
        var port = request.Port > 0
            ? request.Port
            : config.Node.GrpcPortBase + GetPortOffset(request.ServiceName);

        // The failure reason is dropped here; callers see only reachability and timing.
        var (healthy, responseMs, _) = await TcpProbeAsync(port, ct);

        logger.LogDebug("ProbeService {ServiceName}:{Port} -> {Healthy} ({Ms}ms).",
            request.ServiceName, port, healthy, responseMs);

        return new ProbeServiceResponse
        {
            Status = ZenneRelStatus.Ok,
            Healthy = healthy,
            ResponseMs = responseMs
        };
    }

    public override Task<QuorumVoteResponse> RequestQuorumVote(
        QuorumVoteRequest request,
        ServerCallContext context)
    {
        logger.LogDebug("QuorumVote requested by {CandidateNodeId} for term {Term}.",
            request.CandidateNodeId, request.Term);

        // Every vote is granted: the candidate and term are only logged, and nothing is stored.
        return Task.FromResult(new QuorumVoteResponse
        {
            Status = ZenneRelStatus.Ok,
            Granted = true
        });
    }

    // ---- Helpers ----

    /// <summary>Probe a TCP port and return (reachable, responseMs, reason).</summary>
    private static async Task<(bool Healthy, int ResponseMs, string Reason)> TcpProbeAsync(
        int port, CancellationToken ct)
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            // The linked source cancels on either the caller's token or the two-second limit,
            // whichever comes first.
            using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeoutCts.CancelAfter(TimeSpan.FromSeconds(2));

            using var tcp = new System.Net.Sockets.TcpClient();
            // Only a TCP connect to loopback is tried, so success means something is listening on
            // the port, not that it answers gRPC.
            await tcp.ConnectAsync("127.0.0.1", port, timeoutCts.Token);
            sw.Stop();
            return (true, (int)sw.ElapsedMilliseconds, "ok");
        }
        catch (OperationCanceledException)
        {
            // Both the two-second limit and a caller cancellation end up here. Each is reported as
            // a timeout with a fixed 2000 ms rather than the measured time.
            return (false, 2000, "timeout");
        }
        catch (Exception ex)
        {
            sw.Stop();
            // Other socket errors, such as a refused connection, report the elapsed time and the
            // exception message as the reason.
            return (false, (int)sw.ElapsedMilliseconds, ex.Message);
        }
    }

    /// <summary>The stored role ("primary", "standby", "witness") as the contract names it; any other is unspecified.</summary>
    private static NodeRole RoleOf(string role) =>
        System.Enum.TryParse<NodeRole>(role, ignoreCase: true, out var value) ? value : NodeRole.Unspecified;

    /// <summary>Resolve a service name to its port offset. Returns 7 (health) as fallback.</summary>
    private static int GetPortOffset(string serviceName)
    {
        foreach (var (name, offset) in ServiceOffsets)
        {
            // Names match case-insensitively, so "Auth-Service" resolves to offset 0.
            if (string.Equals(name, serviceName, StringComparison.OrdinalIgnoreCase))
                return offset;
        }
        return 7;
    }
}
