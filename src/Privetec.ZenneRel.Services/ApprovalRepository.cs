/*
 * Reads and writes approval policies, their rules, decisions and pending requests in a tenant's
 * database. Every method opens a context for the given tenant through the factory and disposes it
 * when it finishes. Queries are turned into lists before the context closes, so callers never
 * receive a query that still depends on it.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Per-tenant approval policies, their rules, and the approvers' decisions.
/// </summary>
public sealed class ApprovalRepository : IApprovalRepository
{
    /// <summary>
    /// The same factory serves every tenant, and each call names the tenant it is working for.
    /// </summary>
    private readonly TenantDbContextFactory _factory;

    public ApprovalRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    /// <summary>Active policies for the tier, oldest first, so the first one created applies.</summary>
    public async Task<IReadOnlyList<WfApprovalPolicy>> GetActivePoliciesAsync(short criticalityTier, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.WfApprovalPolicies
            .Where(p => p.IsActive && p.AppliesToTier == criticalityTier)
            .OrderBy(p => p.CreatedAt)
            .ToListAsync(ct);
    }

    /// <summary>The policy's rules in stage order, each with its approver role (role codes are what callers hold).</summary>
    public async Task<IReadOnlyList<WfApprovalPolicyRule>> GetPolicyRulesAsync(Guid policyId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.WfApprovalPolicyRules
            .Include(r => r.ApproverRole)
            .Where(r => r.PolicyId == policyId)
            .OrderBy(r => r.Stage).ThenBy(r => r.CreatedAt)
            .ToListAsync(ct);
    }

    public async Task CreateApprovalAsync(WfApproval approval, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.WfApprovals.Add(approval);
        // Saves straight away, so a count taken right after includes this decision.
        await db.SaveChangesAsync(ct);
    }

    public async Task<int> GetApprovedCountAsync(Guid requestId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Only decisions equal to "approved" are counted, so rejections and any other decisions
        // add nothing.
        return await db.WfApprovals.CountAsync(a => a.RequestId == requestId && a.Decision == "approved", ct);
    }

    public async Task<IReadOnlyList<WfApproval>> GetApprovalsForRequestAsync(Guid requestId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Every decision on the request, in the order it was made.
        return await db.WfApprovals.Where(a => a.RequestId == requestId).OrderBy(a => a.DecidedAt).ToListAsync(ct);
    }

    /// <summary>Requests awaiting a decision ("pending"), oldest submitted first; pageSize is clamped to 1..100.</summary>
    public async Task<IReadOnlyList<WfRequest>> GetPendingRequestsAsync(string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.WfRequests
            .Where(r => r.Status == "pending")
            .OrderBy(r => r.SubmittedAt)
            .Skip(Math.Max(offset, 0))
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }
}
