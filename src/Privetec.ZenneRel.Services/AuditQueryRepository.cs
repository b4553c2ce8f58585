/*
 * Reads a tenant's audit, authentication and security log tables through a database context that
 * the factory opens for that tenant on each call. The three query methods stack optional filters
 * on an IQueryable, count the matches, then fetch one page ordered newest first. Streaming returns
 * filtered audit entries oldest first and keeps its context open until enumeration ends. The
 * category summary counts recent audit entries per stored category string, and numeric categories
 * are mapped to those strings before filtering.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public sealed class AuditQueryRepository: IAuditQueryRepository
{
    /// <summary>
    /// Every method creates and disposes its own context from this factory, so no context is shared
    /// between calls.
    /// </summary>
    private readonly Privetec.ZenneRel.Data.TenantDbContextFactory _factory;

    public AuditQueryRepository(TenantDbContextFactory factory) => _factory = factory;

    public async Task<(IReadOnlyList<AuditLog> Items, int TotalCount)> QueryAuditLogAsync(
        string   tenantId,
        int?     category,
        string?  actorId,
        string?  resourceId,
        DateTime? fromTime,
        DateTime? toTime,
        int pageSize, int offset,
        CancellationToken ct)
    {
        await using TenantDbContext db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        IQueryable<AuditLog> query = db.AuditLogs.AsQueryable();

        // Null, zero or negative categories add no filter. A number outside the enum maps to
        // "unspecified", so a category of 99 matches only rows stored as "unspecified".
        if(category is > 0)
        {
            string cat = CategoryToString(category.Value);
            query = query.Where(e => e.Category == cat);
        }
        // An actorId that is not a valid Guid adds no filter, so the results are not narrowed by
        // actor.
        if(!string.IsNullOrEmpty(actorId) && Guid.TryParse(actorId, out Guid aid))
            query = query.Where(e => e.ActorId == aid);
        if(!string.IsNullOrEmpty(resourceId) && Guid.TryParse(resourceId, out Guid rid))
            query = query.Where(e => e.ResourceId == rid);
        // Both time bounds are inclusive, and each applies on its own when only one is given.
        if(fromTime.HasValue) query = query.Where(e => e.OccurredAt >= fromTime.Value);
        if(toTime.HasValue) query = query.Where(e => e.OccurredAt <= toTime.Value);

        // The count runs on the filtered query before ordering and paging, so TotalCount covers
        // every match. With 450 matches and a pageSize of 500, Take gets 200 and TotalCount is
        // 450.
        int total = await query.CountAsync(ct);
        // A pageSize of zero or less becomes 1. The offset is passed to Skip unchanged.
        List<AuditLog> items = await query.OrderByDescending(e => e.OccurredAt)
                                          .Skip(offset).Take(Math.Clamp(pageSize, 1, 200))
                                          .ToListAsync(ct);
        return (items, total);
    }

    public async Task<(IReadOnlyList<AuthLog> Items, int TotalCount)> QueryAuthLogAsync(
        string   tenantId,
        string?  userId,
        string?  ipAddress,
        DateTime? fromTime,
        DateTime? toTime,
        int pageSize, int offset,
        CancellationToken ct)
    {
        await using TenantDbContext db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        IQueryable<AuthLog> query = db.AuthLogs.AsQueryable();

        // As with actors, a userId that does not parse as a Guid leaves the query unfiltered by
        // user.
        if(!string.IsNullOrEmpty(userId) && Guid.TryParse(userId, out Guid uid))
            query = query.Where(e => e.UserId == uid);
        // The IP address is compared by exact string equality, with no normalisation of its
        // format.
        if(!string.IsNullOrEmpty(ipAddress))
            query = query.Where(e => e.IpAddress == ipAddress);
        if(fromTime.HasValue) query = query.Where(e => e.OccurredAt >= fromTime.Value);
        if(toTime.HasValue) query = query.Where(e => e.OccurredAt <= toTime.Value);

        int total = await query.CountAsync(ct);
        List<AuthLog> items = await query.OrderByDescending(e => e.OccurredAt)
                                          .Skip(offset).Take(Math.Clamp(pageSize, 1, 200))
                                          .ToListAsync(ct);
        return (items, total);
    }

    public async Task<(IReadOnlyList<SecurityLog> Items, int TotalCount)> QuerySecurityLogAsync(
        string   tenantId,
        string?  severity,
        DateTime? fromTime,
        DateTime? toTime,
        int pageSize, int offset,
        CancellationToken ct)
    {
        await using TenantDbContext db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        IQueryable<SecurityLog> query = db.SecurityLogs.AsQueryable();

        // Severity must match the stored string exactly.
        if(!string.IsNullOrEmpty(severity))
            query = query.Where(e => e.Severity == severity);
        if(fromTime.HasValue) query = query.Where(e => e.OccurredAt >= fromTime.Value);
        if(toTime.HasValue) query = query.Where(e => e.OccurredAt <= toTime.Value);

        int total = await query.CountAsync(ct);
        List<SecurityLog> items = await query.OrderByDescending(e => e.OccurredAt)
                                              .Skip(offset).Take(Math.Clamp(pageSize, 1, 200))
                                              .ToListAsync(ct);
        return (items, total);
    }

    public async IAsyncEnumerable<AuditLog> StreamAuditLogAsync(
        string    tenantId,
        DateTime? fromTime,
        DateTime? toTime,
        [EnumeratorCancellation] CancellationToken ct)
    {
        // Inside an async iterator the context is disposed only when the consumer finishes or
        // disposes the enumerator, so it stays open while rows are read.
        await using TenantDbContext db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        IQueryable<AuditLog> query = db.AuditLogs.AsQueryable();
        if(fromTime.HasValue) query = query.Where(e => e.OccurredAt >= fromTime.Value);
        if(toTime.HasValue) query = query.Where(e => e.OccurredAt <= toTime.Value);

        // Rows are ordered ascending with no paging. The token reaches both the query and the
        // iterator through EnumeratorCancellation and WithCancellation.
        await foreach(AuditLog log in query.OrderBy(e => e.OccurredAt).AsAsyncEnumerable().WithCancellation(ct))
            yield return log;
    }

    public async Task<IReadOnlyDictionary<string, int>> GetRecentCountsByCategoryAsync(
        string tenantId, int days, CancellationToken ct)
    {
        await using TenantDbContext db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // This window filters on CreatedAt, not OccurredAt. With days = 7, since is the current
        // UTC time minus seven days.
        var since = DateTime.UtcNow.AddDays(-days);
        var rows = await db.AuditLogs
            .Where(a => a.CreatedAt >= since)
            .GroupBy(a => a.Category)
            .Select(g => new { Category = g.Key, Count = g.Count() })
            .ToListAsync(ct);

        // GroupBy yields one row per distinct category, so the keys are unique. Categories with no
        // recent rows are absent rather than zero.
        return rows.ToDictionary(r => r.Category, r => r.Count);
    }

    // --------------------------------------------------------------- Helpers -

    private static string CategoryToString(int value) => (Privetec.ZenneRel.V1.AuditCategory)value switch
    {
        Privetec.ZenneRel.V1.AuditCategory.AccessRequest        => "access_request",
        Privetec.ZenneRel.V1.AuditCategory.AccessGrant          => "access_grant",
        Privetec.ZenneRel.V1.AuditCategory.AccessRevoke         => "access_revoke",
        Privetec.ZenneRel.V1.AuditCategory.Approval             => "approval",
        Privetec.ZenneRel.V1.AuditCategory.ResourceMgmt         => "resource_mgmt",
        Privetec.ZenneRel.V1.AuditCategory.UserMgmt             => "user_mgmt",
        Privetec.ZenneRel.V1.AuditCategory.RoleChange           => "role_change",
        Privetec.ZenneRel.V1.AuditCategory.CredentialRotation   => "credential_rotation",
        Privetec.ZenneRel.V1.AuditCategory.ModuleAction         => "module_action",
        _                                                    => "unspecified"
    };
}
