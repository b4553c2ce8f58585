/*
 * Hosted loop that runs CredentialRotationService.RunCycleAsync every 15 minutes after a
 * one-minute start delay, but only while this node is leader. A non-leader sleeps a full interval
 * before checking again. Cancelling stoppingToken during any delay or cycle ends the loop. Other
 * exceptions from a cycle are logged and the loop carries on.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services;

public sealed class CredentialRotationScheduler : BackgroundService
{
    private static readonly TimeSpan InitialDelay = TimeSpan.FromMinutes(1);
    private static readonly TimeSpan CycleInterval = TimeSpan.FromMinutes(15);

    private readonly CredentialRotationService _rotationService;
    private readonly ILeaderElectionService _election;
    private readonly ILogger<CredentialRotationScheduler> _logger;

    public CredentialRotationScheduler(
        CredentialRotationService rotationService,
        ILeaderElectionService election,
        ILogger<CredentialRotationScheduler> logger)
    {
        _rotationService = rotationService;
        _election = election;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation(
            "CredentialRotationScheduler started. Initial delay: {InitialDelay}. Cycle interval: {CycleInterval}.",
            InitialDelay, CycleInterval);

        try
        {
            // Cancelled during the initial delay: returns without writing the stopped log.
            await Task.Delay(InitialDelay, stoppingToken);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        while (!stoppingToken.IsCancellationRequested)
        {
            // Leadership is re-checked every iteration; a node that becomes leader mid-wait starts
            // rotating up to 15 minutes later.
            if (!_election.IsLeader)
            {
                try
                {
                    await Task.Delay(CycleInterval, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                continue;
            }

            try
            {
                _logger.LogDebug("Rotation cycle starting.");
                // Any OperationCanceledException from the cycle, whatever token raised it, ends
                // the loop.
                await _rotationService.RunCycleAsync(stoppingToken);
                _logger.LogDebug("Rotation cycle complete.");
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so one failing cycle does not stop the service; the
                // next attempt follows the interval below.
                _logger.LogError(ex, "Unhandled exception in rotation cycle.");
            }

            try
            {
                // The interval counts from the end of the cycle, so with a 2-minute cycle, starts
                // are 17 minutes apart.
                await Task.Delay(CycleInterval, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }

        _logger.LogInformation("CredentialRotationScheduler stopped.");
    }
}
