/*
 * Declares tenant-scoped persistence for access grants. It covers creating and updating a grant,
 * looking one up by id or by the request item it came from, and listing grants with paging, by
 * user, resource or status, by active state, or by expiry.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IAccessRepository
{
    Task CreateGrantAsync(AccessGrant grant, string tenantId, CancellationToken ct);
    Task<AccessGrant?> GetGrantAsync(Guid grantId, string tenantId, CancellationToken ct);
    Task<AccessGrant?> GetGrantByRequestItemIdAsync(Guid requestItemId, string tenantId, CancellationToken ct);
    /// <summary>
    /// Returns grants that are still active but already past expiry.
    /// </summary>
    Task<IReadOnlyList<AccessGrant>> GetExpiredActiveGrantsAsync(string tenantId, CancellationToken ct);
    Task<IReadOnlyList<AccessGrant>> ListGrantsAsync(string tenantId, Guid? userId, Guid? resourceId, string? statusFilter, int pageSize, int offset, CancellationToken ct);
    Task UpdateGrantAsync(AccessGrant grant, string tenantId, CancellationToken ct);

    Task<IReadOnlyList<AccessGrant>> GetActiveGrantsAsync(string tenantId, int pageSize, int offset, CancellationToken ct);
    /// <summary>
    /// Unlike GetExpiredActiveGrantsAsync, this takes an explicit UTC cutoff from the caller.
    /// </summary>
    Task<IReadOnlyList<AccessGrant>> GetGrantsExpiringBeforeAsync(string tenantId, DateTime expiresBeforeUtc, CancellationToken ct);
}
