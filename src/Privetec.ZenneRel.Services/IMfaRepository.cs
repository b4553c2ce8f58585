/*
 * Manages a user's MFA methods per tenant: create, look up, list active or verified methods, mark
 * verified, soft-delete, and stamp last use.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IMfaRepository
{
    Task CreateMfaMethodAsync(PamMfaMethod method, string tenantId, CancellationToken ct);
    /// <summary>
    /// Takes the owning user's id along with the method id, so a lookup is scoped to that user's
    /// methods.
    /// </summary>
    Task<PamMfaMethod?> GetMfaMethodAsync(Guid methodId, Guid userId, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<PamMfaMethod>> GetActiveMfaMethodsAsync(Guid userId, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<PamMfaMethod>> GetVerifiedMfaMethodsAsync(Guid userId, string tenantId, CancellationToken ct);
    /// <summary>
    /// The bool result reports whether a method was marked; SoftDeleteAsync reports its result the
    /// same way.
    /// </summary>
    Task<bool> MarkVerifiedAsync(Guid methodId, string tenantId, CancellationToken ct);
    Task<bool> SoftDeleteAsync(Guid methodId, Guid userId, string tenantId, CancellationToken ct);
    Task UpdateLastUsedAsync(Guid methodId, string tenantId, CancellationToken ct);
}
