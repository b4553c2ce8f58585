namespace Privetec.ZenneRel.Infrastructure.Security.Backends;

/// <summary>
/// A persistence backend for the platform CEK. Backends accept only plain
/// configuration values and move opaque bytes.
/// </summary>
public interface ICekKeyStoreBackend
{
    /// <summary>Loads the persisted CEK material, or <c>null</c> if this
    /// backend has nothing stored.</summary>
    Task<byte[]?> TryLoadAsync(CancellationToken ct);

    /// <summary>Persists the CEK material (overwriting any prior copy).</summary>
    Task SaveAsync(byte[] rawCekBytes, CancellationToken ct);

    /// <summary>Deletes any persisted CEK material, best-effort. Missing
    /// artifacts are not an error.</summary>
    Task DeleteAsync(CancellationToken ct);
}
