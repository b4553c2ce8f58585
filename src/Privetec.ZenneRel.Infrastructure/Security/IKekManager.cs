using System.Threading;
using System.Threading.Tasks;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Manages per-tenant Key Encryption Key (KEK) material — one AES-256 key
/// per tenant, kept in memory keyed by tenant id and persisted through the
/// configured key store.
/// </summary>
public interface IKekManager
{
    /// <summary>
    /// Returns the active KEK for the tenant, creating, persisting and
    /// caching one if none exists yet.
    /// </summary>
    /// <param name="tenantId">The tenant whose KEK is requested.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>The tenant's raw KEK bytes.</returns>
    Task<byte[]> GetOrCreateKekAsync(string tenantId, CancellationToken ct = default);

    /// <summary>
    /// Returns the tenant's active KEK without creating one.
    /// </summary>
    /// <param name="tenantId">The tenant whose KEK is requested.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>The tenant's raw KEK bytes.</returns>
    Task<byte[]> GetKekAsync(string tenantId, CancellationToken ct = default);

    /// <summary>
    /// Rotates the tenant's KEK: generates fresh material, persists it,
    /// replaces the in-memory copy, and zeros the previous one.
    /// </summary>
    /// <param name="tenantId">The tenant whose KEK is rotated.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>The new raw KEK bytes.</returns>
    Task<byte[]> RotateKekAsync(string tenantId, CancellationToken ct = default);

    /// <summary>
    /// Deletes the tenant's persisted KEK (offboarding).
    /// </summary>
    /// <param name="tenantId">The tenant whose KEK is deleted.</param>
    /// <param name="ct">Cancellation token.</param>
    Task DeleteKekAsync(string tenantId, CancellationToken ct = default);

    /// <summary>
    /// Zeros every in-memory per-tenant KEK byte array. Called during process
    /// shutdown. Idempotent.
    /// </summary>
    void ZeroAllKeks();
}
