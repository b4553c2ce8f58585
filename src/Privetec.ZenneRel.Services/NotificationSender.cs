using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Sends a notice meant for one user through the notification channels: an alert of type
/// metadata["action"] (else "user_notification") whose body names the user, delivered to the
/// channels subscribed to it. Sent keys are kept in the distributed cache for a day.
/// </summary>
public sealed class NotificationSender(
    INotifDispatcher dispatcher,
    IUserRepository users,
    IDistributedCacheProvider cache,
    NodeConfig nodeConfig,
    ILogger<NotificationSender> logger) : INotificationSender
{
    private static readonly TimeSpan SentKeyTtl = TimeSpan.FromDays(1);

    public async Task SendToUserAsync(
        Guid userId,
        string tenantId,
        string title,
        string body,
        string urgency,
        Dictionary<string, string>? metadata = null,
        CancellationToken ct = default)
    {
        var user = await users.GetUserByIdAsync(userId, tenantId, ct);
        var alertType = metadata is not null && metadata.TryGetValue("action", out var action) ? action : "user_notification";
        // Urgency "high" has no rank among the subscription severities; it is sent as "warning".
        var severity = urgency switch
        {
            "critical" => "critical",
            "high" => "warning",
            _ => "info",
        };
        var text = $"{body}\n\nUser: {user?.Username ?? "(unknown)"} ({userId})";
        if (metadata is { Count: > 0 })
            text += "\n" + string.Join(", ", metadata.Select(kv => $"{kv.Key}={kv.Value}"));

        dispatcher.SendAlert(tenantId, alertType, severity, title, text, nodeConfig.NodeName);
        logger.LogDebug("Notice {AlertType} queued for user {UserId}.", alertType, userId);
    }

    public async Task<bool> WasAlreadySentAsync(string notificationKey, string tenantId, CancellationToken ct) =>
        await cache.GetAsync(SentKey(notificationKey, tenantId), ct) is not null;

    public Task MarkSentAsync(string notificationKey, string tenantId, CancellationToken ct) =>
        cache.SetAsync(SentKey(notificationKey, tenantId), DateTime.UtcNow.ToString("O"), SentKeyTtl, ct);

    private static string SentKey(string notificationKey, string tenantId) => $"zennerel:notif:sent:{tenantId}:{notificationKey}";
}
