namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Stores wrapped Data Encryption Keys used to encrypt credentials and other sensitive fields.
/// DEKs are themselves encrypted at rest using the Master Key managed by Privetec Token.
///
/// When a credential is rotated, a new DEK is created and the old one is marked as rotated/old.
/// Old DEKs should be retained for approximately 90 days post-rotation to allow decryption of
/// audit records and reconciliation, after which they may be purged via housekeeping.
/// </summary>
public sealed class VaultDekStore : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    // ----- Encrypted columns -----

    /// <summary>
    /// The base64-encoded DEK, itself encrypted with the Privetec.Token Master Key.
    /// Decrypted on demand by <c>IDekCache</c>. Never logged; never serialised to API output.
    /// </summary>
    [Encrypted("AES-256-GCM")]
    public string DekEnc { get; set; } = string.Empty;

    // ----- Plain columns -----

    /// <summary>
    /// Monotonically increasing version number; incremented on DEK rotation. Used by
    /// <c>IMasterKeyRotationService</c> to detect and migrate records encrypted under old DEKs.
    /// </summary>
    public int DekVersion { get; set; } = 1;

    /// <summary>
    /// Encryption algorithm identifier. Currently always <c>"AES-256-GCM"</c>.
    /// Stored to support future algorithm migrations without blind decryption of old records.
    /// </summary>
    public string Algorithm { get; set; } = "AES-256-GCM";

    /// <summary>
    /// Timestamp of when this DEK was created/generated. Set once at creation; does not update.
    /// </summary>
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Timestamp of the last record update, typically due to rotation marking. Managed by
    /// <see cref="PamDbContext"/>; never set manually. Use this to identify recently rotated DEKs.
    /// </summary>
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Set to the time of DEK replacement/rotation. Once set, this DEK is retained only for
    /// decryption of historical audit records. Subsequent housekeeping purges deprecated DEKs.
    /// </summary>
    public DateTime? RotatedAt { get; set; }

    /// <summary>
    /// Set to the time this DEK was marked as deprecated. After a rotation window closes
    /// (typically 90 days), the DEK is no longer used for encryption and becomes eligible for purge.
    /// </summary>
    public DateTime? DeprecatedAt { get; set; }
}
