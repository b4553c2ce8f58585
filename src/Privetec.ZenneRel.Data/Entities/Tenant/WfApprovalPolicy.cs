namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Policy governing when and how access requests for specific resources require approvals.
/// A policy applies either to a resource tier (bulk rules) or to a specific resource group
/// (scoped override). One or more policy rules (<see cref="WfApprovalPolicyRule"/>) attached
/// to this policy specify who is authorized to act as approvers.
/// </summary>
public sealed class WfApprovalPolicy : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// Human-readable name for this policy (e.g., "Tier 1 Server SSH", "Database Group - SQL Admins Only"). Must be unique per tenant.
    /// </summary>
    public string PolicyName { get; set; } = string.Empty;

    /// <summary>
    /// Number of approvals required before access is granted. Default 1. If 0 and AutoApprove is true, access is auto-approved upon submission.
    /// </summary>
    public int RequiredApprovals { get; set; } = 1;

    /// <summary>
    /// Timeout in minutes after which a pending approval request expires (transitions to status 'expired'). Default 480 (8 hours).
    /// </summary>
    public int ApprovalTimeoutMinutes { get; set; } = 480;

    /// <summary>
    /// When false, the policy is disabled and not evaluated for incoming requests. Default true.
    /// </summary>
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// Enforces a clipboard control policy for user sessions bound under this profile. Valid values: 'allow_all' (no restrictions), 'block_all' (denies all clipboard ops in SSH/RDP), 'block_paste' (allows copy/export but denies paste/inbound). Applied by session controller in gRPC proxy layer and recorded in audit events.
    /// </summary>
    public string ClipboardPolicy { get; set; } = "allow_all";

    /// <summary>
    /// Governs whether file transfers (upload/download via file-manager endpoint) are permitted for sessions bound under this profile. Valid values: 'allow_all' (transfers allowed both directions), 'block_all' (denies all transfers), 'download_only' (permits only downloads from resource, blocks uploads). Enforced by file-manager service and audit logging.
    /// </summary>
    public string FileTransferPolicy { get; set; } = "allow_all";

    /// <summary>
    /// Upper bound on concurrent active sessions that a single user may hold under this approval profile. Requests that would exceed this limit are queued or denied. Default 3.
    /// </summary>
    public int MaxConcurrentSessionsPerUser { get; set; } = 3;


    /// <summary>
    /// When true, all sessions bound under this approval profile are recorded in the recording filestore regardless of per-session resource settings. Enforced by session layer. Default false.
    /// </summary>
    public bool ForceSessionRecording { get; set; }

    /// <summary>
    /// When true, the policy engine evaluates child time windows (<see cref="WfPolicyTimeWindow"/>) during approval and session binding: access is denied outside defined windows. Default false.
    /// </summary>
    public bool TimeWindowsEnabled { get; set; } = false;

    /// <summary>
    /// Timezone in which child policy time windows are defined, expressed as an IANA timezone identifier (e.g. "America/New_York", "UTC", "Europe/London", "Australia/Perth"). Each time window record inherits this timezone context — windows are defined by HH:MM start/end times in this timezone. Default "UTC".
    /// </summary>
    public string TimeWindowTimezone { get; set; } = "UTC";

    /// <summary>
    /// Controls what the policy engine does when an access request arrives outside a defined time window. Only evaluated when TimeWindowsEnabled is true. Valid values: 'block' (deny the request immediately), 'queue_learning' (accept into a learning queue for admin review; no active session). Default 'block'.
    /// </summary>
    public string OutOfWindowBehaviour { get; set; } = "block";

    /// <summary>
    /// Resource criticality tier (see <see cref="ResResource.CriticalityTier"/>) to which this policy applies. NULL when the policy is not tier-scoped.
    /// </summary>
    public short? AppliesToTier { get; set; }

    /// <summary>
    /// Optional FK to <see cref="ResResourceGroup"/>: if this policy is scoped to a specific resource group, the policy is evaluated first when a request arrives. NULL means use tier-based selection. CASCADE DELETE on group removal.
    /// </summary>
    public Guid? AppliesToResourceGroupId { get; set; }

    /// <summary>
    /// When true, policy engine auto-approves matching requests without accumulating approvals, provided policy evaluation succeeds and any configured time-window or RAG constraints permit. Audit log captures auto-approval event. Default false.
    /// </summary>
    public bool AutoApprove { get; set; } = false;

    /// <summary>
    /// Optional timeout in minutes after which pending approval transitions to 'expired' (distinct from ApprovalTimeoutMinutes). If set to NULL, expiry is controlled solely by ApprovalTimeoutMinutes. If set, indicates escalation window; workflow engine may take certain action (e.g., notify compliance) upon escalation. Default NULL.
    /// </summary>
    public int? EscalationAfterMinutes { get; set; }

    /// <summary>
    /// UUIDv4 of the user or service account that created this policy. Used for attribution and removal by resource owner or administrator.
    /// </summary>
    public Guid CreatedBy { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
