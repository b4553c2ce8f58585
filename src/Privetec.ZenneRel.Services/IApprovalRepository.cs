/*
 * Declares tenant-scoped storage for approval workflows. It covers active policies for a
 * criticality tier and their rules, recording approvals, counting and listing approvals per
 * request, and paging pending requests.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IApprovalRepository
{
    Task<IReadOnlyList<WfApprovalPolicy>> GetActivePoliciesAsync(short criticalityTier, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<WfApprovalPolicyRule>> GetPolicyRulesAsync(Guid policyId, string tenantId, CancellationToken ct);
    Task CreateApprovalAsync(WfApproval approval, string tenantId, CancellationToken ct);
    /// <summary>
    /// Returns only the number of approvals recorded as approved for a request, as a lighter query
    /// than loading the full list.
    /// </summary>
    Task<int> GetApprovedCountAsync(Guid requestId, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<WfApproval>> GetApprovalsForRequestAsync(Guid requestId, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<WfRequest>> GetPendingRequestsAsync(string tenantId, int pageSize, int offset, CancellationToken ct);
}
