namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Represents a single approval decision by an authenticator on a request item.
/// One record per approver per line item accumulates until the approval stage is
/// complete. Once the required approvals are met, the grant is issued.
/// </summary>
public sealed class WfApproval : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// FK to <see cref="WfRequest"/>: the request to which this approval decision belongs.
    /// CASCADE DELETE on parent request.
    /// </summary>
    public Guid RequestId { get; set; }

    /// <summary>
    /// FK to <see cref="WfRequestItem"/>: the specific line item being decided. CASCADE DELETE on either parent.
    /// </summary>
    public Guid? RequestItemId { get; set; }

    /// <summary>
    /// Approver's decision on this line item: 'approved' (access granted; a grant is created) or 'rejected' (access denied).
    /// </summary>
    public string Decision { get; set; } = string.Empty;

    /// <summary>
    /// Stage number in the approval chain. Legacy stage value preserved for compatibility; not actively used in current policy logic. Default 1.
    /// </summary>
    public short ApprovalStage { get; set; } = 1;

    /// <summary>
    /// UUIDv4 of the user/service account who made this decision. FK to the global Users table.
    /// </summary>
    public Guid ApproverId { get; set; }


    /// <summary>
    /// Optional approver rationale or comments for the decision. Free-form text; recorded for audit purposes. May be empty string.
    /// </summary>
    public string? Comments { get; set; }

    /// <summary>
    /// If this approval permits the request, the approver may override the duration. NULL to accept the original requested duration. Useful for accepting a shorter window (e.g., change window ends at 6 PM but request asked until midnight) or extending for routine maintenance.
    /// </summary>
    public int? DurationOverrideMinutes { get; set; }

    /// <summary>
    /// Timestamp when this specific approval decision was recorded. Used to enforce decision-order constraints and for audit trails.
    /// </summary>
    public DateTime DecidedAt { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    // Navigation
    /// <summary>Navigation to the parent <see cref="WfRequest"/>. Populated by the data layer for approval and history views.</summary>
    public WfRequest? Request { get; set; }
    /// <summary>Navigation to the specific <see cref="WfRequestItem"/> decided upon. Null for placeholder approval rows. Populated by the data layer.</summary>
    public WfRequestItem? RequestItem { get; set; }
    /// <summary>Navigation to the <see cref="PamUser"/> who recorded this decision. Populated by the data layer.</summary>
    public PamUser? Approver { get; set; }
}
