using Microsoft.IdentityModel.Tokens;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Resolves and manages the platform <b>JWT signing</b> RSA key pair that signs
/// the platform's JWTs, and exposes the keys used to validate them.
/// </summary>
public interface IJwtSigningKeyManager
{
    /// <summary>
    /// Resolves the platform JWT signing key pair. Run once at startup, before
    /// any service that mints or validates a JWT starts.
    /// </summary>
    Task InitialiseAsync(CancellationToken ct = default);

    /// <summary>
    /// Returns the <b>current</b> RSA signing key — the one every newly-minted
    /// JWT is signed with.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Called before <see cref="InitialiseAsync"/> has hydrated the signing key.
    /// </exception>
    RsaSecurityKey GetCurrentSigningKey();

    /// <summary>
    /// Returns <b>every</b> key that currently participates in JWT signature
    /// <b>validation</b>: the current signing key plus any previously rotated
    /// key still accepted.
    /// </summary>
    IEnumerable<SecurityKey> GetValidationKeys();

    /// <summary>
    /// Rotates the platform JWT signing pair: generates and persists a fresh pair
    /// and keeps the previous one available for validation through
    /// <see cref="GetValidationKeys"/>.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Called before <see cref="InitialiseAsync"/> has completed.
    /// </exception>
    Task RotateSigningKeyAsync(CancellationToken ct = default);
}
