using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>What <see cref="PolicyEvaluationEngine"/> decided for an access request.</summary>
public enum PolicyDecision
{
    AutoApprove,
    RequiresApproval
}

/// <summary>
/// The decision, the branch that made it (<see cref="Reason"/>: "user_role",
/// "resource_criticality_tier", "duration_exceeds" or "always_approve"), and the approval policy and
/// rules that travel with it, if any.
/// </summary>
public sealed class PolicyEvaluationResult
{
    public PolicyDecision Decision { get; init; }
    public string Reason { get; init; } = string.Empty;
    public WfApprovalPolicy? Policy { get; init; }
    public IReadOnlyList<WfApprovalPolicyRule>? Rules { get; init; }

    public static PolicyEvaluationResult AutoApprove(string reason, WfApprovalPolicy? policy = null) =>
        new() { Decision = PolicyDecision.AutoApprove, Reason = reason, Policy = policy };

    public static PolicyEvaluationResult RequiresApproval(
        string reason, WfApprovalPolicy? policy, IReadOnlyList<WfApprovalPolicyRule>? rules) =>
        new() { Decision = PolicyDecision.RequiresApproval, Reason = reason, Policy = policy, Rules = rules };
}
