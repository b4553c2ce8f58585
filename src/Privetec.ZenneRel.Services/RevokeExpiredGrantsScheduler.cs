using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Periodically enqueues work to the outbox to revoke expired privilege grants.
/// </summary>
/// <remarks>
/// Every interval, while this instance is the elected leader, one
/// <see cref="OutboxMessage"/> of type <c>revoke_expired_grant</c> is written
/// for each active tenant. The actual revocation is done by the component that
/// processes the outbox.
/// </remarks>
public sealed class RevokeExpiredGrantsScheduler : BackgroundService
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(60);

    private readonly IOutboxRepository _outbox;
    private readonly ITenantProvider _tenant;
    private readonly ILeaderElectionService _election;
    private readonly ILogger<RevokeExpiredGrantsScheduler> _logger;

    public RevokeExpiredGrantsScheduler(
        IOutboxRepository outbox,
        ITenantProvider tenant,
        ILeaderElectionService election,
        ILogger<RevokeExpiredGrantsScheduler> logger)
    {
        _outbox = outbox;
        _tenant = tenant;
        _election = election;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("RevokeExpiredGrantsScheduler started (outbox mode).");

        while (!stoppingToken.IsCancellationRequested)
        {
            // The delay comes first, so the first enqueue happens one interval after start, and
            // cancellation during the wait ends the loop by throwing.
            await Task.Delay(Interval, stoppingToken).ConfigureAwait(false);

            // Non-leaders skip the work so several instances do not enqueue duplicates in the same
            // minute.
            if (!_election.IsLeader) continue;

            try
            {
                var ids = await _tenant.GetActiveTenantIdsAsync(stoppingToken);

                foreach (var tid in ids)
                {
                    // One outbox message per tenant.
                    var msg = new OutboxMessage
                    {
                        Id          = Guid.NewGuid(),
                        MessageType = "revoke_expired_grant",
                        PayloadJson = "{}",
                        Status      = "pending",
                        MaxRetries  = 3,
                        CreatedAt   = DateTime.UtcNow,
                        UpdatedAt   = DateTime.UtcNow,
                    };

                    await _outbox.EnqueueAsync(msg, tid, stoppingToken);
                }
            }
            catch (OperationCanceledException) { break; }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RevokeExpiredGrantsScheduler failed to enqueue.");
            }
        }

        _logger.LogInformation("RevokeExpiredGrantsScheduler stopped.");
    }
}
