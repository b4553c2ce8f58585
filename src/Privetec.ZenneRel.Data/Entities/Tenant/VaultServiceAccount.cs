namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Links a vault credential entry to its owning service account metadata.
/// Separates core vault storage from AD-specific directory information,
/// allowing the core DLL to remain directory-protocol agnostic.
/// One-to-one with <see cref="VaultEntry"/> where <c>entry_type = 'service_account'</c>.
/// </summary>
public sealed class VaultServiceAccount : IHasTimestamps
{
    /// <summary>Primary key (UUID v4).</summary>
    public Guid Id { get; set; }

    /// <summary>
    /// FK to the vault entry storing the credential metadata. Unique per service account.
    /// Links this service account record to its encrypted credential in the vault.
    /// </summary>
    public Guid VaultEntryId { get; set; }

    /// <summary>
    /// Navigation to the underlying vault entry. Required reference; not null.
    /// </summary>
    public VaultEntry? VaultEntry { get; set; }

    /// <summary>Role of this account (e.g. 'SPN Account', 'GMSA', 'LAPS'). Unencrypted operational metadata. Management string sourced from v3.0.0 seed.</summary>
    public string AccountRole { get; set; } = string.Empty;

    /// <summary>
    /// Type of directory this account lives in (e.g. 'LDAP', 'Entra').
    /// Free-form string set by the module or tenant operator.
    /// </summary>
    public string DirectoryType { get; set; } = string.Empty;

    /// <summary>
    /// Distinguished name or object ID of the service account in the directory.
    /// Stored in plaintext (non-sensitive identifier). May be extremely long (unbounded).
    /// </summary>
    public string DirectoryIdentifier { get; set; } = string.Empty;

    /// <summary>Timestamp of the most recent credential validation test. Null if never tested.</summary>
    public DateTime? LastVerifiedAt { get; set; }

    /// <summary>Outcome of the last credential test ('pass', 'fail', 'error'). Null if never tested.</summary>
    public string? LastVerificationResult { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
