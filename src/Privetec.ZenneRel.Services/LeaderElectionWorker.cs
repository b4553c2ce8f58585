/*
 * Runs for the life of the host and calls TryAcquireOrRenewAsync every three seconds until
 * stopping is requested, then releases the lock. A failed cycle is logged and retried on the next
 * tick rather than stopping the worker. Only cancellation ends the loop.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Renews the leader-election lock every 3 seconds.
/// With a 10-second TTL this gives a generous renewal window even under
/// transient network hiccups or GC pauses.
/// Releases the lock cleanly on shutdown so a peer can take over immediately.
/// </summary>
public sealed class LeaderElectionWorker : BackgroundService
{
    private static readonly TimeSpan RenewalInterval = TimeSpan.FromSeconds(3);

    private readonly ILeaderElectionService _election;
    private readonly ILogger<LeaderElectionWorker> _logger;

    public LeaderElectionWorker(
        ILeaderElectionService          election,
        ILogger<LeaderElectionWorker>   logger)
    {
        _election = election;
        _logger   = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("LeaderElectionWorker started.");

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await _election.TryAcquireOrRenewAsync(stoppingToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation ends the loop. Any other exception is only logged, so a single
                // cache failure does not stop renewals.
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "LeaderElectionWorker: lock cycle failed.");
            }

            try
            {
                await Task.Delay(RenewalInterval, stoppingToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }

        // Release lock cleanly on graceful shutdown
        try
        {
            // CancellationToken.None is used because stoppingToken is normally already cancelled
            // by this point, and passing it would abort the release.
            await _election.ReleaseAsync(CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "LeaderElectionWorker: failed to release lock on shutdown.");
        }

        _logger.LogInformation("LeaderElectionWorker stopped.");
    }
}
