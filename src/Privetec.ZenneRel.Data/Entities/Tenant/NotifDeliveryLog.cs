namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A record of a single notification delivery attempt to an external channel.
/// Used by the platform to track delivery status, support retry logic, identify
/// delivery failures, and provide audit trail for notification delivery. Each
/// alert dispatch generates one or more delivery log entries per matching
/// subscription.
/// </summary>
public sealed class NotifDeliveryLog : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>Foreign key to the notification channel this delivery was sent to. References the channel by ID.</summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    /// The alert type that triggered this delivery: 'grant_created', 'grant_expired', 'grant_revoked', 'session_start',
    /// 'session_end', 'session_termination', 'failed_login', 'mfa_failure', 'account_lockout', 'password_expiry',
    /// 'node_join', 'node_leave', 'node_failover', 'module_install', 'module_update', 'module_disable',
    /// 'disk_space_low', 'cpu_high', 'memory_high', 'connectivity_failure', 'health_check_failed', 'rag_summary_posted',
    /// or a custom plugin-defined type.
    /// </summary>
    public string AlertType { get; set; } = string.Empty;

    /// <summary>
    /// Severity level of the triggering alert: 'debug' (verbose), 'info' (informational), 'warning' (warning), 'error' (error), 'critical' (alert).
    /// </summary>
    public string AlertSeverity { get; set; } = string.Empty;

    /// <summary>
    /// First 500 characters of the alert payload (title/message) for quick operator review or log inspection.
    /// </summary>
    public string? PayloadSummary { get; set; }

    /// <summary>
    /// Outcome of the delivery: 'delivered' (successful HTTP post with 2xx response), 'failed' (at least one retry attempt failed),
    /// or 'skipped' (channel was disabled at time of delivery attempt).
    /// </summary>
    public string Result { get; set; } = string.Empty;

    /// <summary>
    /// HTTP status code received from the external system. Codes 200-299 indicate success; 4xx/5xx indicate various failures.
    /// NULL if the delivery attempt did not reach the external system (e.g., timeout, connection error, or channel disabled).
    /// </summary>
    public int? HttpStatus { get; set; }

    /// <summary>
    /// Detailed error message or failure reason. Populated for failed deliveries or HTTP error responses to facilitate
    /// troubleshooting. NULL for successful deliveries.
    /// </summary>
    public string? ErrorDetail { get; set; }

    /// <summary>
    /// Timestamp of the delivery attempt for this log entry. Set when the delivery was initiated.
    /// </summary>
    public DateTime AttemptedAt { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <summary>Navigation to the <see cref="NotifChannel"/> this delivery attempt was sent to. Populated only when navigation properties are loaded explicitly on delivery log queries.</summary>
    public NotifChannel? Channel { get; set; }
}
