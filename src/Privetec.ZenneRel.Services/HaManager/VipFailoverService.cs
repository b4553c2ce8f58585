using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;
using System.Diagnostics;

namespace Privetec.ZenneRel.Services.HaManager;

/// <summary>
/// Moves the cluster's virtual IP with leadership: while this node is the elected leader it holds
/// <see cref="ClusterConfig.VirtualIp"/> on <see cref="ClusterConfig.VipInterface"/>, and it
/// releases the address when leadership is lost or the service stops. The address is added and
/// removed with iproute2's <c>ip addr</c>; with no VirtualIp configured the service does nothing.
/// </summary>
public sealed class VipFailoverService : BackgroundService
{
    private readonly ILeaderElectionService _election;
    private readonly ClusterConfig _config;
    private readonly ILogger<VipFailoverService> _logger;
    private volatile bool _held;

    public VipFailoverService(
        ILeaderElectionService election,
        ClusterConfig config,
        ILogger<VipFailoverService> logger)
    {
        _election = election;
        _config = config;
        _logger = logger;
    }

    /// <summary>True while this node has the virtual IP on its interface.</summary>
    public bool IsVipHeld => _held;

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (string.IsNullOrEmpty(_config.VirtualIp)) return;

        // Follows leadership at the election's renewal interval.
        while (!stoppingToken.IsCancellationRequested)
        {
            if (_election.IsLeader && !_held)
                _held = await RunIpAsync("add");
            else if (!_election.IsLeader && _held)
                _held = !await RunIpAsync("del");

            try { await Task.Delay(TimeSpan.FromSeconds(_config.LeaderRenewalIntervalSeconds), stoppingToken); }
            catch (OperationCanceledException) { break; }
        }

        if (_held)
            _held = !await RunIpAsync("del");
    }

    /// <summary>Runs <c>ip addr add|del VIP/32 dev IFACE</c>; true when it exits with 0.</summary>
    private async Task<bool> RunIpAsync(string action)
    {
        try
        {
            var psi = new ProcessStartInfo("ip") { RedirectStandardError = true };
            foreach (var arg in new[] { "addr", action, $"{_config.VirtualIp}/32", "dev", _config.VipInterface })
                psi.ArgumentList.Add(arg);
            using var process = Process.Start(psi)!;
            var error = await process.StandardError.ReadToEndAsync();
            await process.WaitForExitAsync();
            if (process.ExitCode == 0)
            {
                _logger.LogInformation("VIP {Vip} {Action} on {Interface}.", _config.VirtualIp,
                    action == "add" ? "taken" : "released", _config.VipInterface);
                return true;
            }
            _logger.LogWarning("ip addr {Action} {Vip} on {Interface} failed: {Error}",
                action, _config.VirtualIp, _config.VipInterface, error.Trim());
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "ip addr {Action} {Vip} could not run.", action, _config.VirtualIp);
        }
        return false;
    }
}
