namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A subscription binding a notification channel to a set of alert events and a minimum severity
/// rule. A single channel may have multiple subscriptions (e.g. a PagerDuty channel subscribed
/// to critical connectivity alerts, and a separate Slack channel subscribed to all security alerts).
/// </summary>
public sealed class NotifSubscription : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>Foreign key to the notification channel this subscription belongs to. CASCADE-deleted if channel is removed.</summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    /// Alert type to subscribe to: one of 'grant_created', 'grant_expired', 'grant_revoked', 'session_start',
    /// 'session_end', 'session_termination', 'failed_login', 'mfa_failure', 'account_lockout',
    /// 'password_expiry', 'node_join', 'node_leave', 'node_failover', 'module_install', 'module_update',
    /// 'module_disable', 'disk_space_low', 'cpu_high', 'memory_high', 'connectivity_failure', 'health_check_failed',
    /// 'rag_summary_posted', and custom plugin-defined types.
    /// </summary>
    public string AlertType { get; set; } = string.Empty;

    /// <summary>
    /// Minimum log severity level that triggers this subscription: 'debug', 'info', 'warning', 'error', 'critical'. Alerts below
    /// this severity are silently dropped by the notification dispatcher. Defaults to 'info' (suppress only debug-level events).
    /// </summary>
    public string MinSeverity { get; set; } = "info";

    /// <summary>
    /// Enables or disables this subscription without deleting it. Defaults to true (active). When false, the subscription is retained
    /// in the database for later reactivation but delivers no notifications.
    /// </summary>
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// UUID of the user who created this subscription.
    /// </summary>
    public Guid CreatedBy { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <summary>Navigation to the <see cref="NotifChannel"/> this subscription targets. Populated only when navigation properties are loaded explicitly on subscription queries.</summary>
    public NotifChannel? Channel { get; set; }
}
