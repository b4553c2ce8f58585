namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// An individual line item within an access request, asking for access to one specific resource.
/// If a policy rule for a resource requires multiple approvals, multiple
/// <see cref="WfApproval"/> records accumulate against this item until all approvers
/// have decided. Once all approvals are complete, a grant is created and linked via <c>GrantId</c>.
/// </summary>
public sealed class WfRequestItem : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// FK to <see cref="WfRequest"/>: the parent request this item belongs to. CASCADE DELETE on parent.
    /// </summary>
    public Guid RequestId { get; set; }

    /// <summary>
    /// FK to <see cref="ResResource"/>: the infrastructure resource requested. Must be a valid, active resource in the pam_module_{id} schema. Restrict delete.
    /// </summary>
    public Guid ResourceId { get; set; }

    /// <summary>
    /// Status of this specific item within the parent request. Valid values: 'pending' (awaiting approval decisions), 'approved' (approved; grant created), 'denied' (rejected; request denied), 'expired' (timed out before decision). Mirrors PamRequest.Status for single-item requests.
    /// </summary>
    public string Status { get; set; } = "pending";


    /// <summary>
    /// The requested access duration in minutes. May be overridden by approvers (see WfApproval.DurationOverrideMinutes).
    /// </summary>
    public int DurationMinutes { get; set; }

    /// <summary>
    /// FK to <see cref="WfGrant"/> when this item transitions to approved status and a grant is
    /// issued. NULL until the approval chain is complete and the grant has been created.
    /// </summary>
    public Guid? GrantId { get; set; }

    /// <summary>
    /// Explanation provided when this item transitions to denied status. Stored in tenant schema for visibility across requests; NULL if no explanation was given.
    /// </summary>
    public string? DenialReason { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    // Navigation
    /// <summary>Navigation to the parent <see cref="WfRequest"/>. Populated by the data layer for workflow and audit views.</summary>
    public WfRequest? Request { get; set; }

    /// <summary>Navigation to the infrastructure <see cref="ResResource"/>. Populated by the data layer for workflow and audit views.</summary>
    public ResResource? Resource { get; set; }

}
