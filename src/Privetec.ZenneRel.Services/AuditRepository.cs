/*
 * Writes audit, auth and security log entries into one tenant's database: each call opens its own
 * context for that tenant, adds one entry, saves it and returns the entry's Id.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public sealed class AuditRepository : IAuditRepository
{
    /// <summary>
    /// Only shared state; contexts are made per call, so no tracked entities carry over between
    /// writes.
    /// </summary>
    private readonly TenantDbContextFactory _factory;

    public AuditRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    public async Task<Guid> AddAuditLogAsync(AuditLog entry, string tenantId, CancellationToken ct)
    {
        // await using disposes the context on return, also when saving throws or is cancelled.
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        await db.AuditLogs.AddAsync(entry, ct);
        await db.SaveChangesAsync(ct);
        // Read after saving, so it includes any value set while adding or saving.
        return entry.Id;
    }

    public async Task<Guid> AddAuthLogAsync(AuthLog entry, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        await db.AuthLogs.AddAsync(entry, ct);
        await db.SaveChangesAsync(ct);
        return entry.Id;
    }

    public async Task<Guid> AddSecurityLogAsync(SecurityLog entry, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        await db.SecurityLogs.AddAsync(entry, ct);
        await db.SaveChangesAsync(ct);
        return entry.Id;
    }
}
