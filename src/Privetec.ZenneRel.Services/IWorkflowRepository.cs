using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Repository abstraction for JIT access requests, approvals,
/// and request item management (§17.3–17.4).
/// All methods operate against the TENANT_{ShortCode} database.
/// </summary>
public interface IWorkflowRepository
{
    /// <summary>Create a new request with its items atomically.</summary>
    Task<Guid> CreateRequestAsync(WfRequest request, IReadOnlyList<WfRequestItem> items, string tenantId, CancellationToken ct);

    /// <summary>Fetch a request by id with no items attached.</summary>
    Task<WfRequest?> GetRequestAsync(Guid requestId, string tenantId, CancellationToken ct);

    /// <summary>Fetch a request by id with items attached.</summary>
    Task<WfRequest?> GetRequestWithItemsAsync(Guid requestId, string tenantId, CancellationToken ct);

    /// <summary>List requests with optional filters and pagination.</summary>
    Task<IReadOnlyList<WfRequest>> ListRequestsAsync(
        string tenantId, string? statusFilter, Guid? requestorId,
        int pageSize, int offset, CancellationToken ct);

    /// <summary>Update the top-level request status.</summary>
    Task UpdateRequestStatusAsync(Guid requestId, string status, DateTime? decisionAt, string tenantId, CancellationToken ct);

    /// <summary>Fetch a single request item by id.</summary>
    Task<WfRequestItem?> GetRequestItemAsync(Guid itemId, string tenantId, CancellationToken ct);

    /// <summary>Update an individual request item (partial approval tracking).</summary>
    Task UpdateRequestItemAsync(WfRequestItem item, string tenantId, CancellationToken ct);

    /// <summary>Fetch all items belonging to a request.</summary>
    Task<IReadOnlyList<WfRequestItem>> GetRequestItemsAsync(Guid requestId, string tenantId, CancellationToken ct);

    /// <summary>List pending requests (for approver dashboard).</summary>
    Task<IReadOnlyList<WfRequest>> ListPendingRequestsAsync(string tenantId, int limit, CancellationToken ct);

    /// <summary>Create a new request without items.</summary>
    public Task<Guid> CreateRequestAsync(WfRequest request, string tenantId, CancellationToken ct)
        => CreateRequestAsync(request, Array.Empty<WfRequestItem>(), tenantId, ct);
}
