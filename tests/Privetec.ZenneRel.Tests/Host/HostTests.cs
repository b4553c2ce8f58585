/*
 * Runs against the shared running server, which is started once per test class. It checks the HTTP
 * ping, the gRPC health service and the state the first-start preflight left in the global
 * database. It also declares the "ProcessEnvironment" collection. Every test class that changes
 * process-wide environment variables joins that collection, so those classes never run in
 * parallel. The gRPC tests register and heartbeat nodes, and they adjust heartbeat times directly
 * in the database to drive the quorum calculation.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Host;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Host;

/// <summary>Tests that set process-wide environment variables (ZENNEREL_CONFIG_PATH) run one at a time.</summary>
[CollectionDefinition("ProcessEnvironment", DisableParallelization = true)]
public sealed class ProcessEnvironmentCollection;

[Collection("ProcessEnvironment")]
public sealed class HostTests(RunningServer server) : IClassFixture<RunningServer>
{
    [Fact]
    public async Task Server_runs_its_preflight_then_answers_the_ping_and_a_grpc_health_call()
    {
        using var http = new HttpClient();
        var ping = await http.GetFromJsonAsync<JsonElement>($"{RunningServer.BaseUrl}/system/health/ping");
        Assert.Equal("ok", ping.GetProperty("status").GetString());

        // The health service listens at the fixture's gRPC port base plus 7.
        using var channel = GrpcChannel.ForAddress($"http://127.0.0.1:{server.GrpcPortBase + 7}");
        var health = new HealthService.HealthServiceClient(channel);
        GetClusterStateResponse state;
        var deadline = DateTime.UtcNow.AddSeconds(10);
        // The call runs at least once. It repeats every 200 ms until the server's own node has
        // registered or ten seconds pass, and `state` keeps the last response either way.
        while ((state = await health.GetClusterStateAsync(new GetClusterStateRequest())).Nodes.Count == 0 && DateTime.UtcNow < deadline)
            await Task.Delay(200);
        Assert.Contains(state.Nodes, n => n.NodeName == "node-p");

        // A second start applies nothing, and the seeded admin holds the administrator roles.
        var again = await HostBootstrapper.RunPreflightAsync([]);
        Assert.True(again.IsSuccess, again.FailureMessage);
        Assert.Equal("20260101000100_core_global_schema", again.SchemaVersion);
        await using var db = await server.Db.Global.CreateDbContextAsync();
        // Exactly two migration rows show that the second preflight applied nothing new.
        Assert.Equal(2, await db.SysSchemaMigrations.CountAsync());
        Assert.Equal("active", (await db.SysTenants.SingleAsync(t => t.ShortCode == "default")).Status);
        // The column is aliased "Value" because EF Core's SqlQueryRaw for a scalar type reads a
        // column of that name.
        var roles = await db.Database.SqlQueryRaw<string>(
            "SELECT r.role_code AS \"Value\" FROM pam_user_roles ur JOIN pam_users u ON u.id = ur.user_id JOIN pam_roles r ON r.id = ur.role_id WHERE u.username = 'admin'")
            .ToListAsync();
        // Sorting the roles makes the comparison independent of the order the join returns rows
        // in.
        Assert.Equal(["admin", "audit_reviewer", "msp_admin", "pam_admin", "security_admin"], roles.Order());
    }

    [Fact]
    public async Task Cluster_state_lists_a_registered_standby_whose_heartbeat_restores_quorum()
    {
        using var channel = GrpcChannel.ForAddress($"http://127.0.0.1:{server.GrpcPortBase + 7}");
        var health = new HealthService.HealthServiceClient(channel);
        var standbyId = (await health.RegisterNodeAsync(new RegisterNodeRequest { NodeName = "node-s", Hostname = "node-s.local", GrpcPort = 7001 })).NodeId;
        await using var db = await server.Db.Global.CreateDbContextAsync();
        // A standby last heard from a minute ago: one healthy node of two is no quorum.
        var minuteAgo = DateTime.UtcNow.AddMinutes(-1);
        // ExecuteUpdate writes straight to the table, so the heartbeat time is backdated without
        // loading the entity.
        await db.SysNodes.Where(n => n.NodeName == "node-s").ExecuteUpdateAsync(s => s.SetProperty(n => n.LastHeartbeatAt, minuteAgo));

        var state = await health.GetClusterStateAsync(new GetClusterStateRequest());
        var primaryId = (await db.SysNodes.SingleAsync(n => n.NodeName == "node-p")).Id.ToString();
        // With node-s stale, only node-p counts as healthy, and one of two nodes is no quorum.
        Assert.Equal((primaryId, false), (state.PrimaryNodeId, state.QuorumAchieved));
        // Ordering by name puts node-p before node-s, so the primary and the standby are compared
        // in a fixed order.
        Assert.Equal([(primaryId, NodeRole.Primary), (standbyId, NodeRole.Standby)], state.Nodes.OrderBy(n => n.NodeName).Select(n => (n.NodeId, n.NodeRole)));

        var beat = await health.SendHeartbeatAsync(new HeartbeatRequest { NodeId = standbyId });
        Assert.Equal((ZenneRelStatus.Ok, NodeRole.Standby, false), (beat.Status, beat.YourRole, beat.MaintenanceMode));
        // AsNoTracking reads the stored row, not any instance the context already tracks. The new
        // heartbeat must be more than 30 seconds later than the backdated value.
        Assert.True((await db.SysNodes.AsNoTracking().SingleAsync(n => n.NodeName == "node-s")).LastHeartbeatAt > minuteAgo.AddSeconds(30));
        Assert.True((await health.GetClusterStateAsync(new GetClusterStateRequest())).QuorumAchieved);
        // An id that no node was registered under answers NotFound in the status field instead of
        // failing the call.
        Assert.Equal(ZenneRelStatus.NotFound, (await health.SendHeartbeatAsync(new HeartbeatRequest { NodeId = Guid.NewGuid().ToString() })).Status);
    }
}
