namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// An immutable record of a single BG account operation. Provides a complete audit trail of
/// every activation, deactivation, FIDO2 assertion, and cluster failover involving any BG account.
/// Records are never updated after creation.
/// </summary>
public sealed class BgEvent : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// Type of BG account operation: 'auth_method_success' (successful break-glass login),
    /// 'auth_method_failure' (failed break-glass attempt),
    /// 'disabled' (account was deactivated), or custom types via plugins.
    /// </summary>
    public string EventType { get; set; } = string.Empty;

    /// <summary>Foreign key to the BG account this event relates to. CASCADE-deleted if account is removed.</summary>
    public Guid BgAccountId { get; set; }

    /// <summary>
    /// Source IP address of the operator performing the action (IPv4 or IPv6),
    /// or NULL if the action was system-initiated (e.g., automatic expiry, failover recovery).
    /// </summary>
    public string? SourceIp { get; set; }

    /// <summary>
    /// Whether FIDO2 assertion was verified before the activation,
    /// or NULL if the action did not involve FIDO2 (e.g., automatic failover recovery or manual deactivation).
    /// </summary>
    public bool? Fido2AssertionVerified { get; set; }

    /// <summary>
    /// Short-lived session token issued to the operator upon successful FIDO2 assertion + activation,
    /// or NULL if the operation did not result in an active session (e.g., deactivation or failed FIDO2 attempt).
    /// </summary>
    public string? SessionToken { get; set; }

    /// <summary>
    /// Expiry timestamp of the active session, or NULL if no session was issued (e.g., deactivation operation, FIDO2 failure).
    /// </summary>
    public DateTime? SessionExpiresAt { get; set; }

    /// <summary>
    /// Authenticator user or admin who triggered this event (e.g., admin initiating FIDO2 enrollment or reviewing audit),
    /// or NULL if the event was system-initiated or triggered by an unauthenticated external entity.
    /// </summary>
    public Guid? TriggeredByUserId { get; set; }

    /// <summary>
    /// Optional free-form notes or error details relevant to the event.
    /// </summary>
    public string? Notes { get; set; }

    /// <summary>
    /// Timestamp when the event occurred.
    /// </summary>
    public DateTime OccurredAt { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <summary>Navigation to the <see cref="BgAccount"/> this event relates to. Populated only when navigation properties are loaded explicitly on break-glass account queries.</summary>
    public BgAccount? BgAccount { get; set; }
}
