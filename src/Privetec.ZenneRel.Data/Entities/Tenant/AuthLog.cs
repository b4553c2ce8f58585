namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Events from the authentication server. Partitioned by month via pg_partman. Write-once / read-many.
/// Events are not approval-chain or access-grant events specifically — those live in <see cref="AuditLog"/>.
/// </summary>
public sealed class AuthLog : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// Timestamp of the authentication event. Partition range is based on this column.
    /// </summary>
    public DateTime OccurredAt { get; set; }

    /// <summary>
    /// Type of authentication event: e.g. 'login', 'logout', 'failed_login', 'mfa_challenge', 'token_refresh', 'fido_assert'.
    /// </summary>
    public string EventType { get; set; } = string.Empty;

    /// <summary>
    /// Authenticating user's UUID. NULL on failed_login attempts before the username is resolved.
    /// Real FK constraint, not LEFT JOIN: auth events outlive sessions, so strict referential integrity is required.
    /// </summary>
    public Guid? UserId { get; set; }

    /// <summary>
    /// Username entered at the login screen before resolution, if the user was not resolved. TDE-encrypted at storage; never write plaintext PII directly.
    /// </summary>
    public string? UsernameAttempted { get; set; }

    /// <summary>
    /// Client IP address; discriminator for brute-force and geo-anomaly detection.
    /// </summary>
    public string? IpAddress { get; set; }

    /// <summary>
    /// MFA method involved in this event, if any (e.g. 'totp', 'fido2'). NULL for passwordless-only flows.
    /// </summary>
    public string? MfaMethodType { get; set; }

    /// <summary>
    /// UUIDv4 of the auth session produced by this event (sess_auth.id type). NULL for failed_login (no session created). Real FK; optional free-text Detail for operator notes.
    /// </summary>
    public Guid? SessionId { get; set; }

    /// <summary>
    /// Optional free-text detail. No PII — reason codes only.
    /// </summary>
    public string? Detail { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
