using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>Repository abstraction for managed resources (RES_RESOURCE).</summary>
public interface IResourceRepository
{
    /// <summary>Fetch a single resource by id within the tenant database.</summary>
    Task<ResResource?> GetResourceAsync(Guid resourceId, string tenantId, CancellationToken ct);

    /// <summary>List resources, optionally filtered by module id, with pagination.</summary>
    Task<IReadOnlyList<ResResource>> ListResourcesAsync(
        string tenantId, string? moduleIdFilter, int pageSize, int offset, CancellationToken ct);

    /// <summary>Create a new resource record.</summary>
    Task<Guid> CreateResourceAsync(ResResource resource, string tenantId, CancellationToken ct);

    /// <summary>Update an existing resource.</summary>
    Task<bool> UpdateResourceAsync(ResResource resource, string tenantId, CancellationToken ct);

    /// <summary>Soft-delete a resource (set is_deleted = 1).</summary>
    Task<bool> SoftDeleteResourceAsync(Guid resourceId, string tenantId, CancellationToken ct);

    /// <summary>List resources for which the requested actor is a resource admin, with pagination.</summary>
    Task<IReadOnlyList<ResResource>> ListResourcesByAdminAsync(
        Guid adminUserId, string tenantId, int pageSize, int offset, CancellationToken ct);

    /// <summary>List stale resources (not used in more than N days), for optimization suggestions.</summary>
    Task<IReadOnlyList<ResResource>> ListStaleResourcesAsync(
        string tenantId, int staleDays, CancellationToken ct);

    /// <summary>List resources without a module filter, with pagination.</summary>
    public Task<IReadOnlyList<ResResource>> ListResourcesAsync(
        string tenantId, int pageSize, int offset, CancellationToken ct)
        => ListResourcesAsync(tenantId, null, pageSize, offset, ct);
}
