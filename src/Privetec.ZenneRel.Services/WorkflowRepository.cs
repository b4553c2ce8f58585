/*
 * Stores and reads workflow requests and their items for one tenant at a time through EF Core.
 * Each method opens its own tenant context from the factory, runs one query or update and disposes
 * it, so the entities it returns are no longer tracked and calls share no state beyond the
 * factory. Creation writes a request and its items in one transaction. Updates load the current
 * row, copy selected fields, stamp UpdatedAt in UTC and save. List queries return newest
 * submissions first, with page sizes clamped to 1 through 100.
 */
namespace Privetec.ZenneRel.Services;

using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

public sealed class WorkflowRepository : IWorkflowRepository
{
    private readonly TenantDbContextFactory _factory;

    public WorkflowRepository(TenantDbContextFactory factory) => _factory = factory;

    public async Task<Guid> CreateRequestAsync(WfRequest request, IReadOnlyList<WfRequestItem> items, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // The provider retries on transient failures, so the transaction runs through its execution
        // strategy as one unit.
        return await db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var tx = await db.Database.BeginTransactionAsync(ct);

            db.WfRequests.Add(request);
            // The request is saved first so that its Id and row exist before any item points at
            // it; if a later step throws, the uncommitted transaction is rolled back when it is
            // disposed, so neither the request nor its items persist.
            await db.SaveChangesAsync(ct);

            foreach (var item in items)
            {
                // Any RequestId already on the item is overwritten. With an empty list the second
                // save writes nothing and the request alone is committed.
                item.RequestId = request.Id;
                db.WfRequestItems.Add(item);
            }
            await db.SaveChangesAsync(ct);
            await tx.CommitAsync(ct);
            return request.Id;
        });
    }

    public async Task<WfRequest?> GetRequestAsync(Guid requestId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.WfRequests.FirstOrDefaultAsync(r => r.Id == requestId, ct);
    }

    public async Task<WfRequest?> GetRequestWithItemsAsync(Guid requestId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.WfRequests.Include(r => r.Requestor).FirstOrDefaultAsync(r => r.Id == requestId, ct);
    }

    public async Task<IReadOnlyList<WfRequest>> ListRequestsAsync(string tenantId, string? statusFilter, Guid? requestorId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var q = db.WfRequests.AsQueryable();
        // A null or empty status means no status filter, and a null requestor means no requestor
        // filter.
        if (!string.IsNullOrEmpty(statusFilter)) q = q.Where(r => r.Status == statusFilter);
        if (requestorId.HasValue) q = q.Where(r => r.RequestorId == requestorId.Value);
        // Offset is applied before clamping, so pageSize 0 with offset 40 yields at most one row
        // after skipping 40, and pageSize 500 yields at most 100.
        return await q.OrderByDescending(r => r.SubmittedAt).Skip(offset).Take(Math.Clamp(pageSize, 1, 100)).ToListAsync(ct);
    }

    public async Task UpdateRequestStatusAsync(Guid requestId, string status, DateTime? decisionAt, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var req = await db.WfRequests.FirstOrDefaultAsync(r => r.Id == requestId, ct);
        // A missing id returns without error, so callers cannot tell an update from a no-op.
        if (req is null) return;
        req.Status = status;
        req.DecisionAt = decisionAt;
        req.UpdatedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }

    public async Task<WfRequestItem?> GetRequestItemAsync(Guid itemId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.WfRequestItems.Include(i => i.Resource).FirstOrDefaultAsync(i => i.Id == itemId, ct);
    }

    public async Task UpdateRequestItemAsync(WfRequestItem item, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var existing = await db.WfRequestItems.FirstOrDefaultAsync(i => i.Id == item.Id, ct);
        if (existing is null) return;
        // Only Status, GrantId and DenialReason are copied from the caller's item; its other
        // fields are ignored.
        existing.Status = item.Status;
        existing.GrantId = item.GrantId;
        existing.DenialReason = item.DenialReason;
        existing.UpdatedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<WfRequestItem>> GetRequestItemsAsync(Guid requestId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Items come back oldest first by creation time.
        return await db.WfRequestItems.Where(i => i.RequestId == requestId).OrderBy(i => i.CreatedAt).ToListAsync(ct);
    }

    public async Task<IReadOnlyList<WfRequest>> ListPendingRequestsAsync(string tenantId, int limit, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Matches the exact status string "pending", newest first, at most 100 rows.
        return await db.WfRequests.Where(r => r.Status == "pending").OrderByDescending(r => r.SubmittedAt).Take(Math.Clamp(limit, 1, 100)).ToListAsync(ct);
    }
}
