/*
 * Reads and writes access grant rows in a per-tenant database. Every method opens a new context
 * from the factory for the given tenant and disposes it on return, so no tracked state carries
 * between calls and returned grants are detached. Active and expired queries compare the status
 * against the string "active" and use ExpiresAt as the cutoff. The two paged list methods use Skip
 * and Take with a clamped page size, and updates copy chosen fields onto a freshly loaded row.
 */
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Microsoft.EntityFrameworkCore;

namespace Privetec.ZenneRel.Services;

public sealed class AccessRepository : IAccessRepository
{
    private readonly TenantDbContextFactory _factory;

    public AccessRepository(TenantDbContextFactory factory) => _factory = factory;

    public async Task CreateGrantAsync(AccessGrant grant, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // SaveChangesAsync runs before the context is disposed, so the insert is committed by the
        // time the task completes.
        db.AccessGrants.Add(grant);
        await db.SaveChangesAsync(ct);
    }

    public async Task<AccessGrant?> GetGrantAsync(Guid grantId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Resource and User are loaded eagerly because the context is gone after return, so they
        // must be loaded here. Returns null when no grant with this id exists for the tenant.
        return await db.AccessGrants
            .Include(g => g.Resource)
            .Include(g => g.User)
            .FirstOrDefaultAsync(g => g.Id == grantId, ct);
    }

    public async Task<AccessGrant?> GetGrantByRequestItemIdAsync(Guid requestItemId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Unlike GetGrantAsync, no navigations are included. If several grants share the request
        // item, no ordering decides which one is returned.
        return await db.AccessGrants
            .FirstOrDefaultAsync(g => g.RequestItemId == requestItemId, ct);
    }

    public async Task<IReadOnlyList<AccessGrant>> GetExpiredActiveGrantsAsync(string tenantId, CancellationToken ct)
    {
        // The time is read once, so every row is compared against the same UTC instant. The test
        // is <=, so a grant expiring exactly now counts as expired.
        var now = DateTime.UtcNow;
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.AccessGrants
            .Where(g => g.Status == "active" && g.ExpiresAt <= now)
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<AccessGrant>> ListGrantsAsync(
        string tenantId,
        Guid? userId,
        Guid? resourceId,
        string? statusFilter,
        int pageSize,
        int offset,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var query = db.AccessGrants
            .Include(g => g.Resource)
            .Include(g => g.User)
            .AsQueryable();

        // Each filter applies only when given. A null id, or a null or empty status, leaves that
        // field unfiltered.
        if (userId.HasValue)
            query = query.Where(g => g.UserId == userId.Value);
        if (resourceId.HasValue)
            query = query.Where(g => g.ResourceId == resourceId.Value);
        if (!string.IsNullOrEmpty(statusFilter))
            query = query.Where(g => g.Status == statusFilter);

        // Results come newest first. pageSize is clamped to 1..100, so 0 returns one row and 500
        // returns 100; offset is used as given.
        return await query
            .OrderByDescending(g => g.CreatedAt)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task UpdateGrantAsync(AccessGrant grant, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // The caller's object is never attached. Only the fields below are copied, so changes to
        // fields such as ExpiresAt or UserId are dropped. If no row matches, nothing is saved and
        // no error is raised.
        var existing = await db.AccessGrants.FirstOrDefaultAsync(g => g.Id == grant.Id, ct);
        if (existing is not null)
        {
            existing.Status = grant.Status;
            existing.GrantedAt = grant.GrantedAt;
            existing.RevokedAt = grant.RevokedAt;
            existing.RevokedBy = grant.RevokedBy;
            existing.RevokeReason = grant.RevokeReason;
            existing.ProvisioningActionLog = grant.ProvisioningActionLog;
            existing.ProvisionAttempts = grant.ProvisionAttempts;
            existing.LastProvisionError = grant.LastProvisionError;
            existing.RevokeAttempts = grant.RevokeAttempts;
            existing.LastRevokeError = grant.LastRevokeError;
            existing.UpdatedAt = DateTime.UtcNow;
            await db.SaveChangesAsync(ct);
        }
    }

    public async Task<IReadOnlyList<AccessGrant>> GetActiveGrantsAsync(string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Results come oldest first, with up to 1000 rows per page.
        return await db.AccessGrants
            .Where(g => g.Status == "active")
            .OrderBy(g => g.CreatedAt)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 1000))
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<AccessGrant>> GetGrantsExpiringBeforeAsync(
        string tenantId,
        DateTime expiresBeforeUtc,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Uses the same active and expiry test as GetExpiredActiveGrantsAsync, but with a
        // caller-chosen cutoff. Results are unpaged and ordered by soonest expiry.
        return await db.AccessGrants
            .Where(g => g.Status == "active" && g.ExpiresAt <= expiresBeforeUtc)
            .OrderBy(g => g.ExpiresAt)
            .ToListAsync(ct);
    }
}
