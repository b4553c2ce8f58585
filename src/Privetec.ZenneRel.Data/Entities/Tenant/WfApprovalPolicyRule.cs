namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Defines a single authenticator role for an access policy. A policy may have multiple
/// rules (e.g., "one admin approver" AND "one data-center-operator approver") to implement
/// multi-level approval chains. Exactly one of ApproverUserId or ApproverRoleId must be populated.
/// </summary>
public sealed class WfApprovalPolicyRule : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// FK to <see cref="WfApprovalPolicy"/>: indicates this rule belongs to which policy. CASCADE DELETE on policy removal.
    /// </summary>
    public Guid PolicyId { get; set; }

    /// <summary>
    /// Approval stage number for multi-level/multi-stage approval workflows. All rules of stage N must be satisfied before stage N+1 rules are evaluated. Default 1.
    /// </summary>
    public short Stage { get; set; } = 1;

    /// <summary>
    /// Indicates whether this rule single specifies a USER (AUTHENTICATOR user) or ROLE (group of users with a certain role). Exactly one of ApproverUserId or ApproverRoleId must be populated; this column determines which is checked. Valid values: 'user' or 'role'.
    /// </summary>
    public string ApproverType { get; set; } = string.Empty;

    /// <summary>
    /// Optional UUIDv4 of a specific authenticator user permitted to approve. Must be populated if ApproverType = 'user'; must be NULL otherwise. Exactly one of ApproverUserId or ApproverRoleId must be non-NULL.
    /// </summary>
    public Guid? ApproverUserId { get; set; }

    /// <summary>
    /// Optional FK to <see cref="PamRole"/>: any user with this role is permitted to approve. Must be populated if ApproverType = 'role'; must be NULL otherwise. Role-based approval supports flexible team structures and delegates approval authority to a role pool. NULL if no role designated.
    /// </summary>
    public Guid? ApproverRoleId { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    // Navigation
    /// <summary>Navigation to the parent <see cref="WfApprovalPolicy"/>. Populated by the data layer for policy evaluation.</summary>
    public WfApprovalPolicy? Policy { get; set; }
    /// <summary>Navigation to the approver <see cref="PamUser"/> for user-typed rules. Null when <c>ApproverType = "role"</c>. Populated by the data layer.</summary>
    public PamUser? ApproverUser { get; set; }
    /// <summary>Navigation to the approver <see cref="PamRole"/> for role-typed rules. Null when <c>ApproverType = "user"</c>. Populated by the data layer.</summary>
    public PamRole? ApproverRole { get; set; }
}
