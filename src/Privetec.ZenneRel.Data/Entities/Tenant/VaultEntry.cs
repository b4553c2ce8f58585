namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A named credential in the tenant's vault. Holds the encrypted ciphertext for a service account,
/// local admin, or API key — never stores plaintext credentials.
///
/// Credential plaintext lifecycle:
/// 1. Encrypted immediately at entry creation/rotation using an AES-256-GCM DEK.
/// 2. Plaintext zeroed from memory after encryption.
/// 3. Client never sees plaintext; proxy injects it directly into the session stream.
/// 4. Credential resolution happens exactly once per session, then zeroed within 30 seconds.
/// </summary>
public sealed class VaultEntry : IHasTimestamps, IHasSoftDelete
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    // ----- Encrypted columns -----
    /// <summary>
    /// Encrypted credential ciphertext. Encrypted at the application layer using an AES-256-GCM DEK
    /// before every write to <c>CredentialEnc</c>. Decrypted on demand inside
    /// <c>ICredentialResolutionService</c>; the plaintext is zeroed from memory within 30 seconds
    /// of resolution and never written to any log or output.
    ///
    /// Shadow property — <c>PamDbContext</c> intercepts writes and transparently encrypts, and
    /// intercepts reads and transparently decrypts. Never decrypt this field outside
    /// <c>CredentialResolutionService</c>.
    /// </summary>
    [Encrypted("AES-256-GCM")]
    public string CredentialEnc { get; set; } = string.Empty;


    // ----- Plain columns -----
    /// <summary>
    /// Stable key for this vault entry within the tenant. Format: lowercase alphanumeric with
    /// underscores (e.g. <c>"sql_svc_prod"</c>, <c>"replication_service_scm"</c>).
    /// Used by modules to reference credentials without embedding resource GUIDs.
    /// Unique per tenant.
    /// </summary>
    public string EntryName { get; set; } = string.Empty;

    /// <summary>
    /// Discriminator for how this credential is used. One of: <c>service_account</c>,
    /// <c>local_admin</c>, <c>api_key</c>, <c>break_glass</c>. Drives rotation and audit behaviour.
    /// </summary>
    public string EntryType { get; set; } = string.Empty;

    /// <summary>
    /// Optional resource this credential belongs to. <c>null</c> when the credential is not bound
    /// to a single resource.
    /// </summary>
    public Guid? ResourceId { get; set; }

    /// <summary>
    /// Human-readable credential identifier as returned by the target system (e.g. AD username,
    /// SSH user, or SQL login name). Stored in plaintext for display; the password is encrypted.
    /// </summary>
    public string? Username { get; set; }

    /// <summary>
    /// Masked approximation of the credential for display purposes only (e.g. <c>"SQL_****"</c>).
    /// Standalone, non-sensitive string stored unencrypted; indicates credential presence without
    /// exposing the plaintext. Not derived from the encrypted value.
    /// </summary>
    public string CredentialMasked { get; set; } = string.Empty;

    /// <summary>
    /// How this credential should be rotated. One of: <c>"manual"</c> (operator-triggered only),
    /// <c>"scheduled"</c> (recurring schedule from <c>NextRotationAt</c>),
    /// <c>"on_demand"</c> (rotate immediately when requested). Default is <c>"manual"</c>.
    /// </summary>
    public string RotationPolicy { get; set; } = "manual";

    /// <summary>
    /// Timestamp of the most recent successful rotation. <c>null</c> if never rotated.
    /// </summary>
    public DateTime? LastRotatedAt { get; set; }

    /// <summary>
    /// For <c>RotationPolicy = "scheduled"</c> entries, the computed timestamp of the next
    /// scheduled rotation. Updated by the <c>CredentialRotationService</c> housekeeping job.
    /// Job-owned field — not user-set.
    /// </summary>
    public DateTime? NextRotationAt { get; set; }

    /// <summary>
    /// Consecutive rotation failure count. Reset to 0 on successful rotation; incremented on
    /// each failed attempt. After a threshold (e.g. 3 consecutive failures), a CRITICAL alert
    /// is raised. Default 0. Stored as <c>INT NOT NULL DEFAULT 0</c>.
    /// </summary>
    public int RotationFailureCount { get; set; }

    /// <summary>
    /// Most recent rotation failure detail string. <c>null</c> when no rotation has failed.
    /// Populated on each rotation attempt failure; helps operators diagnose provisioning issues.
    /// </summary>
    public string? LastRotationError { get; set; }

    /// <summary>
    /// Total number of times this credential has been checked out (retrieved for a session).
    /// Incremented atomically on each credential resolution. Default 0.
    /// </summary>
    public int CheckoutCount { get; set; }

    /// <summary>
    /// Timestamp of the most recent credential checkout. <c>null</c> if never checked out.
    /// </summary>
    public DateTime? LastCheckoutAt { get; set; }

    /// <summary>
    /// Operator notes about this credential (e.g. purpose, associated service, rotation reason).
    /// Freeform text stored unencrypted. <c>null</c> if no notes recorded.
    /// </summary>
    public string? Notes { get; set; }

    /// <summary>
    /// FK to the <see cref="VaultDekStore"/> row whose DEK was used to encrypt the
    /// current <c>CredentialEnc</c> value. Every entry is encrypted with exactly one DEK;
    /// many entries may share a DEK. Enables per-DEK key-rotation jobs (re-wrap batch) and
    /// FK-enforced referential integrity. DEK is read/decrypt from <see cref="VaultDekStore"/>
    /// at resolution time.
    /// </summary>
    public Guid DekId { get; set; }

    // Navigation to the DEK that encrypted this entry's credential.
    // Populated by the credential encryption/rotation path. Not always loaded by default.
    /// <summary>Navigation to the <see cref="VaultDekStore"/> row that wraps this entry's DEK.
    /// Loaded explicitly by rotation jobs and the admin vault dashboard; not auto-populated by every query.</summary>
    public VaultDekStore? Dek { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <inheritdoc />
    public DateTime? DeletedAt { get; set; }
}
