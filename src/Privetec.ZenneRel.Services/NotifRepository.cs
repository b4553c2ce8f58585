/*
 * Stores and reads notification channels, subscriptions and delivery logs for one tenant at a time
 * through Entity Framework Core. Each public method opens its own tenant-scoped context from the
 * factory, does one query or one save, and disposes the context before returning. As a result, no
 * entity stays tracked between calls, and callers must pass the tenant id every time.
 * Subscriptions reference a channel, and alert matching joins the two so that only active
 * subscriptions on active channels come back.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// EF Core-backed implementation of <see cref="INotifRepository"/>.
/// </summary>
public sealed class NotifRepository : INotifRepository
{
    /// <summary>
    /// The factory is the only state the repository holds; every context it hands out is owned and
    /// disposed by the method that asked for it.
    /// </summary>
    private readonly TenantDbContextFactory _factory;

    public NotifRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    // ------------------------------------------------------------------ channel

    public async Task<NotifChannel> CreateChannelAsync(
        NotifChannel channel, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.NotifChannels.Add(channel);
        await db.SaveChangesAsync(ct);
        // Returns the same instance that was passed in, so any keys the database generates during
        // SaveChanges are visible on it.
        return channel;
    }

    public async Task<NotifChannel?> GetChannelAsync(
        Guid channelId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.NotifChannels
            .FirstOrDefaultAsync(c => c.Id == channelId, ct);
    }

    public async Task<NotifChannel?> GetChannelByNameAsync(
        string name, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.NotifChannels
            .FirstOrDefaultAsync(c => c.ChannelName == name, ct);
    }

    public async Task<IReadOnlyList<NotifChannel>> ListChannelsAsync(
        string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Names give a stable page order, and the page size is clamped to 1..100: pageSize 0 with
        // offset 20 returns only the 21st row, while pageSize 500 returns at most 100 rows.
        return await db.NotifChannels
            .OrderBy(c => c.ChannelName)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task UpdateChannelTestResultAsync(
        Guid channelId, DateTime testedAt, string result, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var entity = await db.NotifChannels.FirstOrDefaultAsync(c => c.Id == channelId, ct);
        // An unknown id is a silent no-op rather than an error, so the caller cannot tell whether
        // anything was updated.
        if (entity is null) return;
        entity.LastTestAt = testedAt;
        entity.LastTestResult = result;
        // UpdatedAt takes the current UTC clock, not testedAt, so the two can differ.
        entity.UpdatedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }

    public async Task DeleteChannelAsync(
        Guid channelId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var entity = await db.NotifChannels.FirstOrDefaultAsync(c => c.Id == channelId, ct);
        // Deleting a missing channel likewise does nothing and does not throw.
        if (entity is null) return;
        db.NotifChannels.Remove(entity);
        await db.SaveChangesAsync(ct);
    }

    // ------------------------------------------------------------------ subscription

    public async Task<NotifSubscription> CreateSubscriptionAsync(
        NotifSubscription subscription, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.NotifSubscriptions.Add(subscription);
        await db.SaveChangesAsync(ct);
        return subscription;
    }

    public async Task<IReadOnlyList<NotifSubscription>> ListSubscriptionsByChannelAsync(
        Guid channelId, string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Uses the same 1..100 page clamp as channels, ordered by alert type within the one
        // channel.
        return await db.NotifSubscriptions
            .Where(s => s.ChannelId == channelId)
            .OrderBy(s => s.AlertType)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    /// <summary>
    /// A subscription matches when its alert type equals alertType or is "*", and the incoming
    /// severity ranks at or above its MinSeverity, with case ignored. For example, "Warning" is
    /// rank 2, so it matches a MinSeverity of "info" (rank 1) but not "critical" (rank 3). A name
    /// outside the list ranks -1.
    /// </summary>
    public async Task<IReadOnlyList<NotifSubscription>> GetActiveSubscriptionsForAlertAsync(
        string alertType, string severity, string tenantId, CancellationToken ct)
    {
        // Severity ordering for comparison: debug < info < warning < critical
        var severityRank = Array.IndexOf(SeverityOrder, severity.ToLowerInvariant());

        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // The type and active filters run in SQL, with the channel loaded alongside each
        // subscription. The severity test runs afterwards in memory because its ranks come from a
        // local array.
        var candidates = await db.NotifSubscriptions
            .Include(s => s.Channel)
            .Where(s =>
                s.IsActive &&
                (s.AlertType == alertType || s.AlertType == "*") &&
                s.Channel != null &&
                s.Channel.IsActive)
            .ToListAsync(ct);

        // Filter in memory for severity rank comparison
        return candidates.Where(s =>
        {
            var subRank = Array.IndexOf(SeverityOrder, s.MinSeverity.ToLowerInvariant());
            return severityRank >= subRank;
        }).ToList();
    }

    // ------------------------------------------------------------------ delivery log

    public async Task AddDeliveryLogAsync(
        NotifDeliveryLog log, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.NotifDeliveryLogs.Add(log);
        await db.SaveChangesAsync(ct);
    }

    // ------------------------------------------------------------------ helpers

    private static readonly string[] SeverityOrder = ["debug", "info", "warning", "critical"];
}
