namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Resolves and manages the platform Common Encryption Key (CEK) —
/// an AES-256 key (32 raw bytes) held in memory once resolved.
/// </summary>
public interface ICekManager
{
    /// <summary>
    /// Resolves the CEK and hydrates the in-memory cache. Must be called
    /// once at startup, before the CEK is requested.
    /// </summary>
    Task InitialiseAsync(CancellationToken ct = default);

    /// <summary>
    /// Returns the current active CEK bytes. The returned buffer must not be
    /// retained past the calling operation — callers that need the key again
    /// re-call <see cref="GetCek"/> each time.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Called before <see cref="InitialiseAsync"/> has completed.
    /// </exception>
    byte[] GetCek();

    /// <summary>
    /// Reports whether <see cref="InitialiseAsync"/> has
    /// successfully completed and the CEK is hydrated in memory.
    /// </summary>
    bool IsInitialised { get; }

    /// <summary>
    /// Rotates the CEK: generates new key material, persists it, replaces the
    /// in-memory copy, and zeros the previous one.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Called before <see cref="InitialiseAsync"/> has completed.
    /// </exception>
    Task RotateCekAsync(CancellationToken ct = default);

    /// <summary>
    /// Zeros the in-memory CEK buffer. Called during process shutdown.
    /// Idempotent: calling it more than once must not throw.
    /// </summary>
    void ZeroCek();
}
