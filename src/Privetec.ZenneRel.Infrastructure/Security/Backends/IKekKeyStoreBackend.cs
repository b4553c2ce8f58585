namespace Privetec.ZenneRel.Infrastructure.Security.Backends;

/// <summary>
/// A per-tenant persistence backend for KEK material — the per-tenant
/// counterpart of <see cref="ICekKeyStoreBackend"/>. Each call is addressed
/// by the <c>tenantId</c> it is given.
/// </summary>
public interface IKekKeyStoreBackend
{
    /// <summary>Loads the stored material for <paramref name="tenantId"/>,
    /// or <c>null</c> if this backend holds nothing for it.</summary>
    Task<byte[]?> TryLoadAsync(string tenantId, CancellationToken ct);

    /// <summary>Persists the material for
    /// <paramref name="tenantId"/> (overwriting any prior copy).</summary>
    Task SaveAsync(string tenantId, byte[] rawKekBytes, CancellationToken ct);

    /// <summary>Deletes the stored material for
    /// <paramref name="tenantId"/>, best-effort. Missing artifacts are not an
    /// error.</summary>
    Task DeleteAsync(string tenantId, CancellationToken ct);
}
