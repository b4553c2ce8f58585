using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Evaluates access-request policy in a fixed precedence order.
/// <para>
/// Evaluation order (first match wins):
/// </para>
/// <list type="number">
///   <item><description><b>user_role</b> — actor carries the <c>pam_admin</c> system role → auto-approve.</description></item>
///   <item><description><b>resource_criticality_tier</b> — tier-1 (critical) resource → requires-approval, with the first matching <c>WfApprovalPolicy</c> row if any.</description></item>
///   <item><description><b>duration_exceeds</b> — requested duration exceeds <see cref="DurationExceedsThresholdMinutes"/> → requires-approval, with the first matching policy if any.</description></item>
///   <item><description><b>always_approve</b> — a policy with <c>AutoApprove=true</c> → auto-approve; otherwise any policy entry → requires-approval; otherwise auto-approve if the resource is flagged <c>AllowAutoApprove</c>.</description></item>
/// </list>
/// <para>
/// Conservative fallback: when no branch resolves the request, it defaults to
/// <see cref="PolicyDecision.RequiresApproval"/> per the design decision to never
/// silently auto-approve an unconfigured resource.
/// </para>
/// </summary>
public sealed class PolicyEvaluationEngine(
    IApprovalRepository approvals,
    ILogger<PolicyEvaluationEngine> logger)
{
    /// <summary>
    /// Requests whose duration exceeds this threshold (in minutes) require
    /// approval even when no tier-specific policy row applies.
    /// Chosen as a conservative default: four hours is well above the typical
    /// least-privilege session and warrants explicit sign-off.
    /// </summary>
    public const int DurationExceedsThresholdMinutes = 240;

    /// <summary>
    /// Evaluates access-request policy for the given resource, duration, and actor context.
    /// </summary>
    public async Task<PolicyEvaluationResult> EvaluateAsync(
        ResResource resource,
        int durationMinutes,
        ActorContext actor,
        string? tenantId,
        CancellationToken ct)
    {
        // --- 1. user_role: pam_admin bypasses the queue ---
        if (actor.Roles.Contains("pam_admin"))
        {
            logger.LogDebug(
                "PolicyEval: auto_approve via user_role (pam_admin) for resource {ResourceId}",
                resource.Id);
            // Checked before every other branch, so an admin is auto-approved even for a tier-1
            // resource or a session over the duration threshold.
            return PolicyEvaluationResult.AutoApprove("user_role");
        }

        // --- 2. resource_criticality_tier: tier-1 (critical) always needs approval ---
        if (resource.CriticalityTier == 1)
        {
            logger.LogDebug(
                "PolicyEval: requires_approval via resource_criticality_tier for resource {ResourceId}",
                resource.Id);
            // Tier 1 requires approval whether or not a policy row exists; the lookup only decides
            // which policy and rules travel with the result.
            var criticalPolicies = await approvals.GetActivePoliciesAsync(resource.CriticalityTier, tenantId, ct);
            // The repository's ordering decides which policy applies when several are active for
            // the tier; only the first is used.
            var tierPolicy = criticalPolicies.FirstOrDefault();
            // With no policy, an empty rule list is passed instead of null, so callers of this
            // branch always get a list.
            var rules = tierPolicy is not null
                ? await approvals.GetPolicyRulesAsync(tierPolicy.Id, tenantId, ct)
                : (IReadOnlyList<WfApprovalPolicyRule>)Array.Empty<WfApprovalPolicyRule>();
            // The reason string is what callers see, so it must stay distinct from
            // "duration_exceeds" and "always_approve".
            return PolicyEvaluationResult.RequiresApproval("resource_criticality_tier", tierPolicy, rules);
        }

        // --- 3. duration_exceeds: long sessions need explicit sign-off ---
        if (durationMinutes > DurationExceedsThresholdMinutes)
        {
            logger.LogDebug(
                "PolicyEval: requires_approval via duration_exceeds ({Duration} min > {Threshold} min) for resource {ResourceId}",
                durationMinutes, DurationExceedsThresholdMinutes, resource.Id);
            // Runs only for tiers other than 1, and only when the duration is strictly greater
            // than the threshold: 241 minutes lands here, 240 falls through to step 4.
            var policies = await approvals.GetActivePoliciesAsync(resource.CriticalityTier, tenantId, ct);
            var policy = policies.FirstOrDefault();
            var rules = policy is not null
                ? await approvals.GetPolicyRulesAsync(policy.Id, tenantId, ct)
                : (IReadOnlyList<WfApprovalPolicyRule>)Array.Empty<WfApprovalPolicyRule>();
            // An AutoApprove policy for the tier is never consulted on this path, so long sessions
            // cannot be auto-approved by policy.
            return PolicyEvaluationResult.RequiresApproval("duration_exceeds", policy, rules);
        }

        // --- 4. always_approve / AllowAutoApprove: check all matching policies ---
        IReadOnlyList<WfApprovalPolicy> allPolicies =
            await approvals.GetActivePoliciesAsync(resource.CriticalityTier, tenantId, ct);

        // A policy with AutoApprove=true auto-approves.
        var autoPolicy = allPolicies.FirstOrDefault(p => p.AutoApprove);
        // Any AutoApprove policy in the list wins, even if a non-auto policy comes before it in
        // the repository's order.
        if (autoPolicy is not null)
        {
            logger.LogDebug(
                "PolicyEval: auto_approve via always_approve (policy {PolicyId}) for resource {ResourceId}",
                autoPolicy.Id, resource.Id);
            return PolicyEvaluationResult.AutoApprove("always_approve", autoPolicy);
        }

        // Any non-auto policy for this tier means approval is needed.
        var nonAutoPolicy = allPolicies.FirstOrDefault();
        if (nonAutoPolicy is not null)
        {
            var rules = await approvals.GetPolicyRulesAsync(nonAutoPolicy.Id, tenantId, ct);
            logger.LogDebug(
                "PolicyEval: requires_approval via non-auto policy {PolicyId} for resource {ResourceId}",
                nonAutoPolicy.Id, resource.Id);
            return PolicyEvaluationResult.RequiresApproval("always_approve", nonAutoPolicy, rules);
        }

        // Resource-level AllowAutoApprove flag auto-approves when no policy row applies.
        if (resource.AllowAutoApprove)
        {
            logger.LogDebug(
                "PolicyEval: auto_approve via always_approve (resource flag) for resource {ResourceId}",
                resource.Id);
            // Reached only when the tier has no active policy rows at all; a non-auto row above
            // takes precedence over this flag.
            return PolicyEvaluationResult.AutoApprove("always_approve");
        }

        // --- Conservative fallback: explicit approval required ---
        logger.LogDebug(
            "PolicyEval: requires_approval (no policy, conservative default) for resource {ResourceId}",
            resource.Id);
        // Unlike the tier-1 branch, both policy and rules are null here, so consumers must handle
        // a null rule list.
        return PolicyEvaluationResult.RequiresApproval("resource_criticality_tier", null, null);
    }
}
