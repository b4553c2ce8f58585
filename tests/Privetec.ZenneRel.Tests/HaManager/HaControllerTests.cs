/*
 * Ha wires a HaControllerService over the fixture's node table, using an in-memory cache for
 * leader election. It also provides a helper that inserts an active primary node with a chosen
 * heartbeat. HaControllerTests checks the rules for adding nodes (reachable port, new name,
 * witness host) and for removing them. HaFailoverTests checks the three failover pre-checks.
 * Within a class, nodes inserted by one test stay visible to the next.
 */
using System.Net;
using System.Net.Sockets;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.HaManager;
using Privetec.ZenneRel.Tests.Data;

namespace Privetec.ZenneRel.Tests.HaManager;

/// <summary>HaControllerService over the node table in PostgreSQL: its add and remove rules and the
/// failover pre-checks (each class has a database of its own, so each sees only its own nodes).</summary>
public static class Ha
{
    /// <summary>
    /// One LeaderElectionService backs the VIP failover service and, unless one is passed in, the
    /// default ClusterSafetyService. Passing a safety service lets a test switch its mode from
    /// outside.
    /// </summary>
    public static HaControllerService Controller(MigratedDatabase db, ClusterSafetyService? safety = null)
    {
        var election = new LeaderElectionService(new InMemoryCacheProvider(), db.Config.Node, NullLogger<LeaderElectionService>.Instance);
        return new HaControllerService(election, new NodeRepository(db.Global),
            new VipFailoverService(election, db.Config.Cluster, NullLogger<VipFailoverService>.Instance),
            safety ?? new ClusterSafetyService(election, NullLogger<ClusterSafetyService>.Instance),
            db.Config, NullLogger<HaControllerService>.Instance);
    }

    /// <summary>
    /// Fresh Guid values give each node a distinct Id and fingerprint. A null heartbeat leaves
    /// LastHeartbeatAt unset.
    /// </summary>
    public static Task Insert(MigratedDatabase db, string name, string hostname, DateTime? heartbeat) =>
        new NodeRepository(db.Global).InsertNodeAsync(new SysNode
        {
            Id = Guid.NewGuid(), NodeName = name, Hostname = hostname, NodeRole = "primary", Status = "active",
            FingerprintHash = Guid.NewGuid().ToString("N"), CertThumbprint = "t", LastHeartbeatAt = heartbeat,
        }, default);
}

public sealed class HaControllerTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>
{
    [Fact]
    public async Task Add_node_needs_a_reachable_port_a_new_name_and_a_witness_on_its_own_host()
    {
        var controller = Ha.Controller(db);
        // Port 0 lets the OS pick a free port, giving the reachability check a real listening port
        // to hit.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var open = ((IPEndPoint)listener.LocalEndpoint).Port;
        try
        {
            // The hostname becomes the node's name, which is how FindNodeByNameAsync looks it up
            // below.
            var added = await controller.AddNodeAsync("127.0.0.1", open, "standby", default);
            Assert.True(added.Success, added.Error);
            var node = await new NodeRepository(db.Global).FindNodeByNameAsync("127.0.0.1", default);
            Assert.Equal((added.NodeId, "standby", open), (node!.Id, node.NodeRole, node.GrpcPort));

            Assert.Equal("duplicate_check", (await controller.AddNodeAsync("127.0.0.1", open, "standby", default)).Step);

            // node-b sits on localhost, so adding a witness there fails witness validation even
            // though the port is still open.
            await Ha.Insert(db, "node-b", "localhost", DateTime.UtcNow);
            var witness = await controller.AddNodeAsync("localhost", open, "witness", default);
            Assert.Equal((false, "witness_validation"), (witness.Success, witness.Step));
        }
        finally { listener.Stop(); }

        // Once the listener stops nothing listens on the port, so the add fails at reachability
        // and no node named localhost is stored.
        var closed = await controller.AddNodeAsync("localhost", open, "standby", default);
        Assert.Equal((false, "reachability"), (closed.Success, closed.Step));
        Assert.Null(await new NodeRepository(db.Global).FindNodeByNameAsync("localhost", default));
    }

    [Fact]
    public async Task Remove_node_decommissions_another_node_but_not_this_one_or_an_unknown_name()
    {
        var controller = Ha.Controller(db);
        // This row carries the configured NodeName, so it stands for the local node, which
        // RemoveNodeAsync refuses to remove.
        await Ha.Insert(db, db.Config.Node.NodeName, "host-self", DateTime.UtcNow);
        await Ha.Insert(db, "node-gone", "host-gone", DateTime.UtcNow);

        Assert.False(await controller.RemoveNodeAsync("no-such-node", default));
        Assert.False(await controller.RemoveNodeAsync(db.Config.Node.NodeName, default));
        Assert.True(await controller.RemoveNodeAsync("node-gone", default));

        var names = (await controller.GetClusterOverviewAsync(default)).Nodes.Select(n => n.NodeName).ToList();
        Assert.Contains(db.Config.Node.NodeName, names);
        Assert.DoesNotContain("node-gone", names);
        // Removal sets Status to decommissioned instead of deleting the row, and the cluster
        // overview leaves such nodes out.
        Assert.Equal("decommissioned", (await new NodeRepository(db.Global).FindNodeByNameAsync("node-gone", default))!.Status);
    }
}

public sealed class HaFailoverTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>
{
    [Fact]
    public async Task Failover_test_passes_only_with_every_node_healthy_quorum_and_normal_mode()
    {
        // This safety service runs on its own election service with a default NodeConfig. It is
        // created here so the test can put it into read-only mode.
        var safety = new ClusterSafetyService(new LeaderElectionService(new InMemoryCacheProvider(), new NodeConfig(), NullLogger<LeaderElectionService>.Instance),
            NullLogger<ClusterSafetyService>.Instance);
        var controller = Ha.Controller(db, safety);
        async Task<(bool, bool, bool, bool)> Run()
        {
            var r = await controller.RunFailoverTestAsync(default);
            // The three pre-checks, in order, are all nodes healthy, quorum, and normal (not
            // read-only) mode. Passed requires all three.
            return (r.Passed, r.PreTestChecks[0].Passed, r.PreTestChecks[1].Passed, r.PreTestChecks[2].Passed);
        }

        // No nodes: 0/0 are all healthy, but no quorum.
        Assert.Equal((false, true, false, true), await Run());

        await Ha.Insert(db, "node-1", "h1", DateTime.UtcNow);
        await Ha.Insert(db, "node-2", "h2", DateTime.UtcNow);
        Assert.Equal((true, true, true, true), await Run());

        // A heartbeat older than 30 s is unhealthy: 2 of 3 still make a quorum, 1 of 2 would not.
        await Ha.Insert(db, "node-3", "h3", DateTime.UtcNow.AddMinutes(-1));
        Assert.Equal((false, false, true, true), await Run());
        Assert.Equal("2/3 healthy", (await controller.RunFailoverTestAsync(default)).PreTestChecks[0].Detail);
        // Refreshing node-3's heartbeat makes all three nodes healthy again, so the read-only mode
        // set next is the only thing left to fail the run.
        await new NodeRepository(db.Global).UpdateLastHeartbeatAsync("node-3", default);

        safety.EnterReadOnlyMode("test");
        Assert.Equal((false, true, true, false), await Run());
    }
}
