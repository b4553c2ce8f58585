/*
 * Runs a once-a-minute loop that, on the elected leader only, fetches each active tenant's grants
 * expiring within the next 31 minutes and warns each grant's user as the grant reaches the 30, 15
 * and 5 minute marks. ExecuteAsync handles timing, leadership and failures.
 * CheckExpiringGrantsAsync matches each grant to a threshold and skips any grant-threshold key
 * already marked as sent. SendExpiryNotification turns the threshold into urgency, wording and
 * metadata.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Background service that checks for approaching grant expirations
/// and dispatches tiered notifications (30min, 15min, 5min warnings)
/// through the notification sender per §10.10.
/// </summary>
public sealed class GrantExpiryNotificationService(
    IAccessRepository grants,
    ISessionRepository sessions,
    INotificationSender notifications,
    IAuditWriter audit,
    ITenantProvider tenants,
    ILeaderElectionService election,
    ILogger<GrantExpiryNotificationService> logger) : BackgroundService
{
    /// <summary>Check interval — every 60 seconds so each one-minute threshold window is hit.</summary>
    private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Notification thresholds in minutes remaining.
    /// 30min = info/gentle, 15min = high, 5min = critical.
    /// </summary>
    private static readonly int[] NotificationThresholds = [30, 15, 5];

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // The wait comes before the work, so the first pass runs one interval after start.
                // Cancellation during the wait leaves the loop quietly.
                await Task.Delay(CheckInterval, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }

            // Non-leaders keep ticking but skip the work, so only the leader sends warnings. A
            // node that becomes leader starts sending at its next tick.
            if (!election.IsLeader) continue;

            // A failed pass is logged and the next interval tries again.
            try
            {
                var tenantIds = await tenants.GetActiveTenantIdsAsync(stoppingToken);
                foreach (var tenantId in tenantIds)
                {
                    await CheckExpiringGrantsAsync(tenantId, stoppingToken);
                }
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
            catch (Exception ex)
            {
                // The filter above only breaks on shutdown, so any other cancellation is logged
                // here. An exception from one tenant also skips the remaining tenants until the
                // next tick.
                logger.LogError(ex, "Grant expiry check failed.");
            }
        }
    }

    /// <summary>Queries grants with impending expiration and sends notifications.</summary>
    private async Task CheckExpiringGrantsAsync(string tenantId, CancellationToken ct)
    {
        // Max() + 1 gives 31 minutes, so a grant with 30.9 minutes left is still fetched and
        // truncates to 30.
        var lookAhead = DateTime.UtcNow.AddMinutes(NotificationThresholds.Max() + 1);
        var expiring = await grants.GetGrantsExpiringBeforeAsync(tenantId, lookAhead, ct);

        foreach (var grant in expiring)
        {
            // The cast truncates toward zero. For example, 15.8 minutes gives 15, which matches
            // the 15 threshold, while 14.9 gives 14, which matches none. A grant 0.4 minutes past
            // expiry gives 0, passes the check below and matches no threshold.
            var minutesRemaining = (int)(grant.ExpiresAt - DateTime.UtcNow).TotalMinutes;
            if (minutesRemaining < 0) continue;

            foreach (var threshold in NotificationThresholds)
            {
                // Only fire within a tight window around the threshold to avoid double-firing.
                if (minutesRemaining <= threshold && minutesRemaining > (threshold - 1))
                {
                    // The key joins the grant id and the threshold, so each tier of one grant is
                    // deduplicated separately within the tenant.
                    var notifKey = $"grant_expiry_{grant.Id}_{threshold}min";
                    if (await notifications.WasAlreadySentAsync(notifKey, tenantId, ct))
                        continue;

                    await SendExpiryNotification(grant, threshold, tenantId, ct);
                    // The key is marked only after the send returns. If the send throws, the key
                    // stays unmarked, and a later tick in the same one-minute window sends again.
                    await notifications.MarkSentAsync(notifKey, tenantId, ct);

                    logger.LogInformation(
                        "Grant {GrantId} expiry notification sent ({Threshold}min warning) to user {UserId}.",
                        grant.Id, threshold, grant.UserId);
                }
            }
        }
    }

    /// <summary>Dispatches a grant expiry warning to the grant's user.</summary>
    private async Task SendExpiryNotification(AccessGrant grant, int minutesRemaining,
        string tenantId, CancellationToken ct)
    {
        // This receives the threshold, not the exact time left, so 5 maps to critical, 15 to high
        // and 30 to info. Any other value would get the 30-minute wording.
        var severity = minutesRemaining switch
        {
            <= 5 => "critical",
            <= 15 => "high",
            _ => "info"
        };

        var subject = minutesRemaining switch
        {
            <= 5 => $"Access expires in 5 minutes — save your work",
            <= 15 => $"Access expires in 15 minutes — request an extension?",
            _ => $"Access expires in 30 minutes"
        };

        // The expiry time is printed as HH:mm and labelled UTC, matching the DateTime.UtcNow
        // comparisons above.
        var body = minutesRemaining switch
        {
            <= 5 => $"Your access grant expires at {grant.ExpiresAt:HH:mm} UTC. " +
                $"Save any open work and close your session. Active sessions will be terminated when the grant expires.",
            <= 15 => $"Your access grant expires at {grant.ExpiresAt:HH:mm} UTC. " +
                $"If you need more time, request an extension now. Extensions may require approval.",
            _ => $"Your access grant expires at {grant.ExpiresAt:HH:mm} UTC. " +
                $"You can request an extension from the portal if you need more time."
        };

        // The "minutesRemaining" metadata carries the threshold, and "canExtend" is "true" for
        // every grant.
        await notifications.SendToUserAsync(
            userId: grant.UserId,
            tenantId: tenantId,
            title: subject,
            body: body,
            urgency: severity,
            metadata: new Dictionary<string, string>
            {
                ["grantId"] = grant.Id.ToString(),
                ["action"] = "grant_expiry_warning",
                ["minutesRemaining"] = minutesRemaining.ToString(),
                ["canExtend"] = "true"
            },
            ct);
    }
}
