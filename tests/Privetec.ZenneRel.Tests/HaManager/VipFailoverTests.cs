/*
 * Checks that the service holding the virtual IP adds the address while this node leads and
 * removes it when the lead is lost or the service stops. The test runs as root and creates a
 * network namespace with a veth pair in it. A shell shim named `ip` is put first on PATH, so every
 * `ip` call the service makes runs inside that namespace. Leadership is switched by calling the
 * election service directly. The address list of veth0 is then polled, because the VIP service
 * reacts on its own loop rather than within the call.
 */
using System.Diagnostics;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.HaManager;

namespace Privetec.ZenneRel.Tests.HaManager;

/// <summary>VipFailoverService in a network namespace of the test's own (a veth pair inside it, as
/// root): the `ip` that the service finds on PATH runs iproute2 in that namespace.</summary>
[Collection("ProcessEnvironment")]
public sealed class VipFailoverTests
{
    /// <summary>
    /// Takes the first iproute2 binary that exists. If none of these paths exists, First throws and
    /// the class's type initialiser fails before any test runs.
    /// </summary>
    private static readonly string IpPath = new[] { "/usr/sbin/ip", "/sbin/ip", "/usr/bin/ip", "/bin/ip" }.First(File.Exists);

    /// <summary>
    /// Runs the real binary with each argument passed separately, so no shell quoting is involved.
    /// It asserts a zero exit code and returns stdout. Stderr is not captured.
    /// </summary>
    private static string Ip(params string[] args)
    {
        var psi = new ProcessStartInfo(IpPath) { RedirectStandardOutput = true };
        args.ToList().ForEach(psi.ArgumentList.Add);
        using var p = Process.Start(psi)!;
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, $"ip {string.Join(' ', args)} failed");
        return output;
    }

    /// <summary>
    /// Polls up to 100 times, 100 ms apart, which is about ten seconds. It then asserts the
    /// condition once more, so a timeout fails with that final check.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    [Fact]
    public async Task Vip_is_held_while_leading_and_released_on_losing_the_lead_and_on_stop()
    {
        // The process id in the namespace name keeps test runs in separate processes from
        // colliding.
        var ns = $"zr-vip-{Environment.ProcessId}";
        var dir = Directory.CreateTempSubdirectory("zennerel-ip-").FullName;
        var path = Environment.GetEnvironmentVariable("PATH");
        Ip("netns", "add", ns);
        try
        {
            Ip("-n", ns, "link", "add", "veth0", "type", "veth", "peer", "name", "veth1");
            // The shim prepends `-n <namespace>` and forwards all arguments unchanged. The
            // service's plain `ip addr ...` calls therefore act on the test namespace and not on
            // the host.
            File.WriteAllText(Path.Combine(dir, "ip"), $"#!/bin/sh\nexec {IpPath} -n {ns} \"$@\"\n");
            File.SetUnixFileMode(Path.Combine(dir, "ip"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // Prepending the shim's directory makes it win the PATH lookup. PATH is process-wide,
            // which is why the class joins the collection that runs its tests one at a time.
            Environment.SetEnvironmentVariable("PATH", $"{dir}:{path}");
            string Addresses() => Ip("-n", ns, "-4", "addr", "show", "dev", "veth0");

            var election = new LeaderElectionService(new InMemoryCacheProvider(), new NodeConfig(), NullLogger<LeaderElectionService>.Instance);
            var vip = new VipFailoverService(election,
                new ClusterConfig { VirtualIp = "10.203.14.100", VipInterface = "veth0", LeaderRenewalIntervalSeconds = 1 },
                NullLogger<VipFailoverService>.Instance);
            // Without leadership the service must not claim the address, even after running for a
            // while.
            await vip.StartAsync(default);
            await Task.Delay(300);
            Assert.False(vip.IsVipHeld);

            // Gaining the lead through the election is the only trigger. The VIP then appears on
            // veth0 as a single-host /32 address.
            await election.TryAcquireOrRenewAsync(default);
            await Until(() => vip.IsVipHeld);
            Assert.Contains("inet 10.203.14.100/32", Addresses());

            await election.ReleaseAsync(default);
            await Until(() => !vip.IsVipHeld);
            Assert.DoesNotContain("10.203.14.100", Addresses());

            await election.TryAcquireOrRenewAsync(default);
            await Until(() => vip.IsVipHeld);
            // Stopping while still leading must drop both the held flag and the address itself.
            await vip.StopAsync(default);
            Assert.False(vip.IsVipHeld);
            Assert.DoesNotContain("10.203.14.100", Addresses());
        }
        finally
        {
            // PATH is restored first, so later `Ip` calls and other tests use the real binary.
            // Deleting the namespace also removes the veth pair created inside it.
            Environment.SetEnvironmentVariable("PATH", path);
            Ip("netns", "del", ns);
            Directory.Delete(dir, recursive: true);
        }
    }
}
