/*
 * Stores and looks up license token rows, opening a new GlobalDbContext for each call so that no
 * context is shared between operations. Tenants are matched by comparing the stored tenant Guid,
 * as text, with the given id string.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// EF Core implementation of <see cref="ILicenseRepository"/>.
/// </summary>
public sealed class LicenseRepository : ILicenseRepository
{
    private readonly IDbContextFactory<GlobalDbContext> _factory;

    public LicenseRepository(IDbContextFactory<GlobalDbContext> factory)
        => _factory = factory;

    public async Task<SysLicenseToken?> GetActiveLicenseAsync(string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        // Only tokens assigned to a tenant and flagged SignatureValid qualify; if several match,
        // the first one the query returns is used.
        return await db.SysLicenseTokens
            .FirstOrDefaultAsync(t => t.AssignedToTenantId != null
                && t.AssignedToTenantId.ToString() == tenantId
                && t.SignatureValid, ct);
    }

    public async Task<SysLicenseToken?> GetByFingerprintAsync(string fingerprint, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        return await db.SysLicenseTokens
            .FirstOrDefaultAsync(t => t.TokenFingerprint == fingerprint, ct);
    }

    public async Task<Guid> CreateLicenseTokenAsync(SysLicenseToken token, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        db.SysLicenseTokens.Add(token);
        await db.SaveChangesAsync(ct);
        // Id is read after saving, so it includes any value assigned during the save.
        return token.Id;
    }

    public async Task<bool> AssignToTenantAsync(Guid licenseTokenId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        var token = await db.SysLicenseTokens
            .FirstOrDefaultAsync(t => t.Id == licenseTokenId, ct);

        // Returns false only when no token has that Id.
        if (token is null) return false;

        // A tenantId that is not a Guid leaves the assignment unchanged, but UpdatedAt is still
        // updated and true is returned.
        if (Guid.TryParse(tenantId, out var tenantGuid))
            token.AssignedToTenantId = tenantGuid;

        token.UpdatedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
        return true;
    }

    public async Task<int> GetCurrentCountAsync(string tenantId, string resourceType, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);

        return 0;
    }
}
