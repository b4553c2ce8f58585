/*
 * Declares a tenant-scoped outbox. Messages are enqueued, fetched in pending batches, and marked
 * processing, completed or failed.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IOutboxRepository
{
    Task EnqueueAsync(OutboxMessage message, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<OutboxMessage>> GetPendingAsync(string tenantId, int batchSize, CancellationToken ct);
    Task MarkProcessingAsync(Guid id, string tenantId, CancellationToken ct);
    Task MarkCompletedAsync(Guid id, string tenantId, CancellationToken ct);
    /// <summary>
    /// A failure records the error text and an optional next retry time.
    /// </summary>
    Task MarkFailedAsync(Guid id, string tenantId, string error, DateTime? nextRetryAt, CancellationToken ct);
}
