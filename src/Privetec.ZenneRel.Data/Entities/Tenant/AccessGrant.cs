namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Represents an active, time-bounded authorisation for a specific user to access a specific
/// resource. Created by the approval workflow engine after a request item is approved. Grants
/// are the source of truth for an active session — the proxy gateway checks for a valid,
/// non-expired, non-revoked grant before allowing a session to connect to a service.
/// </summary>
public sealed class AccessGrant : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// FK to <see cref="WfRequestItem"/>: indicates this grant originated from a specific approved request item. Must reference a request item with status = 'approved'. CASCADE DELETE.
    /// </summary>
    public Guid RequestItemId { get; set; }

    /// <summary>
    /// UUIDv4 of the user in the global Users registry, indicating which user holds this grant. FK constraint prevents orphaned grants.
    /// </summary>
    public Guid UserId { get; set; }

    /// <summary>
    /// FK to <see cref="ResResource"/>: the resource that this grant authorizes access to. Core identifier in the grant relationship.
    /// </summary>
    public Guid ResourceId { get; set; }

    /// <summary>
    /// Current, active status of this grant: 'active' (grant validated, session binding complete — user can establish sessions while grant is not expired or revoked), 'expired' (grant passed ExpiresAt timestamp and is no longer usable), 'revoked' (grant explicitly revoked by a user with REVOKE_GRANT permission before expiry).
    /// </summary>
    public string Status { get; set; } = "pending_provisioning";


    /// <summary>
    /// Timestamp when the grant becomes active and is usable for session binding. Populated at provisioning success time. NULL while the grant is still in pending_provisioning state.
    /// </summary>
    public DateTime? GrantedAt { get; set; }

    /// <summary>
    /// Timestamp when the grant is no longer valid for new session bindings. Calculated as GrantedAt + DurationMinutes. Any new session connection after this time is rejected by the policy engine. May be extended by the user via apply-for-time-extension endpoint if approval flow permits.
    /// </summary>
    public DateTime ExpiresAt { get; set; }

    /// <summary>
    /// Timestamp when this grant was explicitly revoked. NULL if not revoked (may be expired). Once revoked, any new session binding is immediately rejected. Revoked users may have pending sessions terminated.
    /// </summary>
    public DateTime? RevokedAt { get; set; }

    /// <summary>
    /// UUIDv4 of the user who revoked this grant. NULL if grant is not revoked. References the global Users table (unprefixed). Used for audit trail and revocation authority enforcement.
    /// </summary>
    public Guid? RevokedBy { get; set; }

    /// <summary>
    /// Free-form explanation provided by the revoker indicating why this grant was revoked early. May be empty string if revocation reason not required by policy. Visible to admins for compliance audit.
    /// </summary>
    public string? RevokeReason { get; set; }


    /// <summary>
    /// JSON array of timestamped entries recording every write attempt (grant, revoke, expire) against the target system during this grant's lifecycle. Provides a complete audit log when provisioning is unreliable. Never truncated; appended on every action.
    /// </summary>
    public string? ProvisioningActionLog { get; set; }

    /// <summary>
    /// Cumulative count of provisioning write attempts (grant or revoke) against the target system. Used to track retry storms and identify systems with persistent agent-write failures. Incremented on each attempt, not reset on success.
    /// </summary>
    public int ProvisionAttempts { get; set; }

    /// <summary>
    /// Detail of the most recent provisioning failure, or NULL if the most recent provision attempt succeeded. Intended for operator diagnosis when a resource is consistently failing to accept grant/revoke writes.
    /// </summary>
    public string? LastProvisionError { get; set; }

    /// <summary>
    /// Cumulative count of revocation write attempts against the target system. Tracks how many times Vault has attempted to revoke this grant in the remote system (often due to retries after failures). Intended for operational monitoring.
    /// </summary>
    public int RevokeAttempts { get; set; }

    /// <summary>
    /// Detail of the most recent revocation failure, or NULL if the most recent revoke attempt succeeded. Intended for operator diagnosis when revocations are stalling and grants remain in the remote system after Vault considers them expired or revoked.
    /// </summary>
    public string? LastRevokeError { get; set; }

    // ----- Plain columns -----

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    // Navigation
    /// <summary>Navigation to the parent <see cref="WfRequestItem"/>. Populated by the data layer for grant lifecycle and provisioning queries.</summary>
    public WfRequestItem? RequestItem { get; set; }
    /// <summary>Navigation to the <see cref="PamUser"/> holding this grant. Populated by the data layer.</summary>
    public PamUser? User { get; set; }
    /// <summary>Navigation to the target <see cref="ResResource"/> for this grant. Populated by the data layer.</summary>
    public ResResource? Resource { get; set; }
}
