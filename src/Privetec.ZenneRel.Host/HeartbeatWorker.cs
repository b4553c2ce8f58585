/*
 * Runs a hosted background loop that, after each interval, marks this node active with its current
 * election role and then stamps its last heartbeat through the node repository, keyed by the
 * configured node name. Failures are logged and the loop carries on, so one bad round never stops
 * later heartbeats.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;

namespace Privetec.ZenneRel.Host;

/// <summary>
/// Writes a heartbeat update for this node every 5 seconds,
/// recording its status and whether it is the primary or a standby.
/// </summary>
public sealed class HeartbeatWorker : BackgroundService
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

    private readonly ZenneRelConfig             _config;
    private readonly INodeRepository         _nodes;
    private readonly ILeaderElectionService  _election;
    private readonly ILogger<HeartbeatWorker> _logger;

    public HeartbeatWorker(
        ZenneRelConfig config,
        INodeRepository nodes,
        ILeaderElectionService election,
        ILogger<HeartbeatWorker> logger)
    {
        _config   = config;
        _nodes    = nodes;
        _election = election;
        _logger   = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation(
            "HeartbeatWorker started. Node: {NodeName}. Interval: {IntervalSeconds}s.",
            _config.Node.NodeName,
            Interval.TotalSeconds);

        while (!stoppingToken.IsCancellationRequested)
        {
            // A cancellation during the wait throws here and ends the loop without writing a final
            // heartbeat.
            try
            {
                // Wait one full interval before first heartbeat.
                await Task.Delay(Interval, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }

            try
            {
                // The role is read once so the status write and the log entry agree, even if
                // leadership changes during the round.
                var role = _election.IsLeader ? "primary" : "standby";
                await _nodes.UpdateNodeStatusAsync(_config.Node.NodeName, "active", role, stoppingToken);
                // If the status update throws, this call is skipped for that round, so the
                // heartbeat time is not refreshed.
                await _nodes.UpdateLastHeartbeatAsync(_config.Node.NodeName, stoppingToken);

                _logger.LogDebug(
                    "Heartbeat: {NodeName} role={Role} leader={Leader} UTC={UtcNow:O}.",
                    _config.Node.NodeName,
                    role,
                    _election.CurrentLeader,
                    DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                // A cancellation raised inside either update also lands here and is logged as a
                // warning before the loop condition stops the worker.
                _logger.LogWarning(
                    ex,
                    "HeartbeatWorker: failed to persist heartbeat for {NodeName}.",
                    _config.Node.NodeName);
            }
        }

        _logger.LogInformation(
            "HeartbeatWorker stopped. Node: {NodeName}.",
            _config.Node.NodeName);
    }
}
