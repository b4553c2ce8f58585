/*
 * Manages license tokens: lookup by tenant or fingerprint, creation, assignment to a tenant with a
 * success flag, and current usage counts per resource type.
 */
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

public interface ILicenseRepository
{
    Task<SysLicenseToken?> GetActiveLicenseAsync(string tenantId, CancellationToken ct);
    Task<SysLicenseToken?> GetByFingerprintAsync(string fingerprint, CancellationToken ct);
    Task<Guid> CreateLicenseTokenAsync(SysLicenseToken token, CancellationToken ct);
    Task<bool> AssignToTenantAsync(Guid licenseTokenId, string tenantId, CancellationToken ct);
    /// <summary>
    /// Returns the number currently in use for the given resource type.
    /// </summary>
    Task<int> GetCurrentCountAsync(string tenantId, string resourceType, CancellationToken ct);
}
