namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Represents an access request ticket submitted by a user. A request is an umbrella record
/// that can contain multiple line items (<see cref="WfRequestItem"/>) requesting access to
/// different resources. The request transitions through workflow statuses (draft → submitted → approved/denied/expired)
/// and generates approvals and grants for each line item. The request itself is never modified;
/// only its status field is updated as workflow progresses.
/// </summary>
public sealed class WfRequest : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// Unique workflow number assigned at creation (e.g., REQ00000001). Used for ticketing and audit correlation.
    /// </summary>
    public string RequestNumber { get; set; } = string.Empty;

    /// <summary>
    /// User identifier of the requestor. FK constraint prevents orphaned requests.
    /// </summary>
    public Guid RequestorId { get; set; }

    /// <summary>
    /// Current workflow status. Valid values: 'draft' (created but not yet submitted), 'submitted' (submitted and awaiting approval decision), 'approved' (all line items approved and grants issued), 'denied' (rejected by an authenticator; terminal), 'expired' (approval or access window elapsed; terminal).
    /// </summary>
    public string Status { get; set; } = "draft";


    /// <summary>
    /// Plain-language explanation provided by the requestor of why access is needed; visible to approvers in the AUTHENTICATOR dashboard. May be empty string.
    /// </summary>
    public string? Justification { get; set; }

    // ----- Plain columns -----

    /// <summary>
    /// Optional ServiceNow change-management ticket reference number. When provided, can trigger automatic approval bypass in certain policy configurations. NULL otherwise.
    /// </summary>
    public string? ItsmTicketRef { get; set; }

    /// <summary>
    /// Maximum duration in minutes that each line item's grant may remain valid. Per-item assignments override this; if individual items request shorter durations, they use their own value.
    /// </summary>
    public int RequestedDurationMinutes { get; set; }

    /// <summary>
    /// Optional future date/time at which the access window should begin. NULL indicates immediate start upon grant activation. Useful for scheduled maintenance window access.
    /// </summary>
    public DateTime? RequestedStartAt { get; set; }

    /// <summary>
    /// Timestamp when the request was submitted for approval review. NULL if still in draft. Automatically set when status transitions from draft to submitted.
    /// </summary>
    public DateTime? SubmittedAt { get; set; }

    /// <summary>
    /// Timestamp when all line items reached a terminal status (approved, denied, or expired). NULL until the last approver decision is recorded. Set by the workflow engine after processing final approval for the last line item.
    /// </summary>
    public DateTime? DecisionAt { get; set; }

    /// <summary>
    /// Timestamp when grants generated from this request will automatically expire, regardless of session activity. NULL if no grants have been issued yet. Calculated as RequestedStartAt (or DecisionAt if start window immediate) + RequestedDurationMinutes.
    /// </summary>
    public DateTime? ExpiresAt { get; set; }

    /// <summary>
    /// Risk score (0-100) computed by RagEvaluationService; 0 on RAG failure,
    /// score ≥ 75 permits dual-consent bypass. Null until RAG has evaluated this request.
    /// </summary>
    public short? RagRiskScore { get; set; }

    /// <summary>
    /// Full AI rationale (max 2000 chars) from RagEvaluationService for audit and UI display.
    /// Null until RAG has evaluated this request.
    /// </summary>
    public string? RagSummary { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    // Navigation
    /// <summary>Navigation to the <see cref="PamUser"/> that submitted this request. Populated by the data layer for review and audit.</summary>
    public PamUser? Requestor { get; set; }
}
