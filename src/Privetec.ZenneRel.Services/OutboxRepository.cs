using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// The per-tenant transactional outbox (outbox_messages). A message is "pending" until the outbox
/// processor takes it ("processing"), then "completed", or "failed" once its retries are used up.
/// </summary>
public sealed class OutboxRepository : IOutboxRepository
{
    private readonly TenantDbContextFactory _factory;

    public OutboxRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    public async Task EnqueueAsync(OutboxMessage message, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.OutboxMessages.Add(message);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>Pending messages whose retry time has come, oldest first.</summary>
    public async Task<IReadOnlyList<OutboxMessage>> GetPendingAsync(string tenantId, int batchSize, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var now = DateTime.UtcNow;
        return await db.OutboxMessages
            .Where(m => m.Status == "pending" && (m.NextRetryAt == null || m.NextRetryAt <= now))
            .OrderBy(m => m.CreatedAt)
            .Take(Math.Clamp(batchSize, 1, 500))
            .ToListAsync(ct);
    }

    public Task MarkProcessingAsync(Guid id, string tenantId, CancellationToken ct) =>
        UpdateAsync(id, tenantId, m => m.Status = "processing", ct);

    public Task MarkCompletedAsync(Guid id, string tenantId, CancellationToken ct) =>
        UpdateAsync(id, tenantId, m => m.Status = "completed", ct);

    /// <summary>
    /// Counts the failure; with a retry time the message goes back to "pending" for then, without
    /// one (or once MaxRetries failures are reached) it stays "failed".
    /// </summary>
    public Task MarkFailedAsync(Guid id, string tenantId, string error, DateTime? nextRetryAt, CancellationToken ct) =>
        UpdateAsync(id, tenantId, m =>
        {
            m.RetryCount++;
            m.LastError = error;
            var retry = nextRetryAt is not null && m.RetryCount < m.MaxRetries;
            m.Status = retry ? "pending" : "failed";
            m.NextRetryAt = retry ? nextRetryAt : null;
        }, ct);

    private async Task UpdateAsync(Guid id, string tenantId, Action<OutboxMessage> change, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var message = await db.OutboxMessages.FirstOrDefaultAsync(m => m.Id == id, ct);
        // An unknown id is ignored.
        if (message is null) return;
        change(message);
        await db.SaveChangesAsync(ct);
    }
}
