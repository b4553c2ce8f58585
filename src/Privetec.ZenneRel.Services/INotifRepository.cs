/*
 * Declares tenant-scoped storage for notification channels, subscriptions to those channels, and
 * delivery logs.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface INotifRepository
{
    /// <summary>
    /// Create methods return the channel or subscription object.
    /// </summary>
    Task<NotifChannel> CreateChannelAsync(NotifChannel channel, string tenantId, CancellationToken ct);
    Task<NotifChannel?> GetChannelAsync(Guid channelId, string tenantId, CancellationToken ct);
    Task<NotifChannel?> GetChannelByNameAsync(string name, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<NotifChannel>> ListChannelsAsync(string tenantId, int pageSize, int offset, CancellationToken ct);
    /// <summary>
    /// Stores the time and result text of the latest channel test.
    /// </summary>
    Task UpdateChannelTestResultAsync(Guid channelId, DateTime testedAt, string result, string tenantId, CancellationToken ct);
    Task DeleteChannelAsync(Guid channelId, string tenantId, CancellationToken ct);

    Task<NotifSubscription> CreateSubscriptionAsync(NotifSubscription subscription, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<NotifSubscription>> ListSubscriptionsByChannelAsync(Guid channelId, string tenantId, int pageSize, int offset, CancellationToken ct);
    /// <summary>
    /// Selects the active subscriptions for a given alert type and severity.
    /// </summary>
    Task<IReadOnlyList<NotifSubscription>> GetActiveSubscriptionsForAlertAsync(string alertType, string severity, string tenantId, CancellationToken ct);

    Task AddDeliveryLogAsync(NotifDeliveryLog log, string tenantId, CancellationToken ct);
}
