/*
 * Stores and reads a user's MFA method rows in that tenant's own database. Each call opens a new
 * context from the factory and disposes it before returning, so calls share no tracked state and
 * need no particular order. Reads skip rows whose DeletedAt is set. Writes load the tracked row,
 * stamp a UTC time on it and save.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Per-tenant MFA methods (pam_mfa_methods). A method is active until soft-deleted and verified
/// once VerifiedAt is set; lookups by method also check the owning user.
/// </summary>
public sealed class MfaRepository : IMfaRepository
{
    private readonly TenantDbContextFactory _factory;

    public MfaRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    public async Task CreateMfaMethodAsync(PamMfaMethod method, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.PamMfaMethods.Add(method);
        await db.SaveChangesAsync(ct);
    }

    public async Task<PamMfaMethod?> GetMfaMethodAsync(Guid methodId, Guid userId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Returns null when the id is unknown, when the method belongs to another user, and when
        // it is soft-deleted, so callers cannot tell these cases apart.
        return await db.PamMfaMethods.FirstOrDefaultAsync(
            m => m.Id == methodId && m.UserId == userId && m.DeletedAt == null, ct);
    }

    public async Task<IReadOnlyList<PamMfaMethod>> GetActiveMfaMethodsAsync(Guid userId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Primary methods come first, because true sorts above false in descending order, then the
        // oldest first. For example, a primary method added later still comes before an older
        // non-primary one.
        return await db.PamMfaMethods
            .Where(m => m.UserId == userId && m.DeletedAt == null)
            .OrderByDescending(m => m.IsPrimary).ThenBy(m => m.CreatedAt)
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<PamMfaMethod>> GetVerifiedMfaMethodsAsync(Guid userId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Uses the same ordering as the active list but keeps only rows with VerifiedAt set, so a
        // new method stays out of this list until MarkVerifiedAsync stamps it.
        return await db.PamMfaMethods
            .Where(m => m.UserId == userId && m.DeletedAt == null && m.VerifiedAt != null)
            .OrderByDescending(m => m.IsPrimary).ThenBy(m => m.CreatedAt)
            .ToListAsync(ct);
    }

    /// <summary>False when the method does not exist or is deleted.</summary>
    public async Task<bool> MarkVerifiedAsync(Guid methodId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Matches on the id alone, with no user check. Calling it again on a method that is
        // already verified overwrites VerifiedAt with the newer time.
        var method = await db.PamMfaMethods.FirstOrDefaultAsync(m => m.Id == methodId && m.DeletedAt == null, ct);
        if (method is null) return false;
        method.VerifiedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
        return true;
    }

    /// <summary>False when the user has no such active method.</summary>
    public async Task<bool> SoftDeleteAsync(Guid methodId, Guid userId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var method = await db.PamMfaMethods.FirstOrDefaultAsync(
            m => m.Id == methodId && m.UserId == userId && m.DeletedAt == null, ct);
        if (method is null) return false;
        // The row is kept in the table; setting DeletedAt is what hides it from every lookup here
        // except UpdateLastUsedAsync.
        method.DeletedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
        return true;
    }

    public async Task UpdateLastUsedAsync(Guid methodId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Filters neither by user nor by DeletedAt, and an unknown id returns quietly with nothing
        // saved.
        var method = await db.PamMfaMethods.FirstOrDefaultAsync(m => m.Id == methodId, ct);
        if (method is null) return;
        method.LastUsedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }
}
