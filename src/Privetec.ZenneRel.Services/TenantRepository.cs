using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// The tenant registry (sys_tenants in the global database). Each method opens its own short-lived
/// context from the factory.
/// </summary>
public sealed class TenantRepository : ITenantRepository
{
    private readonly IDbContextFactory<GlobalDbContext> _factory;

    public TenantRepository(IDbContextFactory<GlobalDbContext> factory)
    {
        _factory = factory;
    }

    /// <summary>Soft-deleted tenants are treated as absent.</summary>
    public async Task<SysTenant?> GetByShortCodeAsync(string shortCode, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        return await db.SysTenants.FirstOrDefaultAsync(t => t.ShortCode == shortCode && t.DeletedAt == null, ct);
    }

    public async Task<SysTenant?> GetByIdAsync(Guid id, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        return await db.SysTenants.FirstOrDefaultAsync(t => t.Id == id && t.DeletedAt == null, ct);
    }

    /// <summary>Tenants in status "active", by short code; pageSize is clamped to 1..100.</summary>
    public async Task<IReadOnlyList<SysTenant>> ListActiveAsync(int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        return await ActiveTenants(db)
            .OrderBy(t => t.ShortCode)
            .Skip(Math.Max(offset, 0))
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<string>> GetActiveShortCodesAsync(CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        return await ActiveTenants(db).OrderBy(t => t.ShortCode).Select(t => t.ShortCode).ToListAsync(ct);
    }

    public async Task<SysTenant> CreateAsync(SysTenant tenant, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        db.SysTenants.Add(tenant);
        await db.SaveChangesAsync(ct);
        return tenant;
    }

    /// <summary>An unknown id is ignored.</summary>
    public async Task UpdateStatusAsync(Guid id, string status, string? suspensionReason, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        var tenant = await db.SysTenants.FirstOrDefaultAsync(t => t.Id == id && t.DeletedAt == null, ct);
        if (tenant is null) return;
        tenant.Status = status;
        tenant.SuspensionReason = suspensionReason;
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Copies the descriptive fields only; the status goes through <see cref="UpdateStatusAsync"/>,
    /// so a caller holding an older copy of the row does not undo a status change.
    /// </summary>
    public async Task UpdateAsync(SysTenant tenant, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        var existing = await db.SysTenants.FirstOrDefaultAsync(t => t.Id == tenant.Id && t.DeletedAt == null, ct);
        if (existing is null) return;
        existing.DisplayName = tenant.DisplayName;
        existing.ContactEmail = tenant.ContactEmail;
        await db.SaveChangesAsync(ct);
    }

    private static IQueryable<SysTenant> ActiveTenants(GlobalDbContext db) =>
        db.SysTenants.Where(t => t.Status == "active" && t.DeletedAt == null);
}
