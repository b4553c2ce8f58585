using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

/// <summary>Interface for tenant CRUD operations.</summary>
public interface ITenantRepository
{
    /// <summary>Get tenant by short code.</summary>
    Task<SysTenant?> GetByShortCodeAsync(string shortCode, CancellationToken ct);

    /// <summary>Get tenant by ID.</summary>
    Task<SysTenant?> GetByIdAsync(Guid id, CancellationToken ct);

    /// <summary>List active tenants with pagination.</summary>
    Task<IReadOnlyList<SysTenant>> ListActiveAsync(int pageSize, int offset, CancellationToken ct);

    /// <summary>List all active tenant short codes.</summary>
    Task<IReadOnlyList<string>> GetActiveShortCodesAsync(CancellationToken ct);

    /// <summary>Insert a new tenant record.</summary>
    Task<SysTenant> CreateAsync(SysTenant tenant, CancellationToken ct);

    /// <summary>Update tenant status.</summary>
    Task UpdateStatusAsync(Guid id, string status, string? suspensionReason, CancellationToken ct);

    /// <summary>Update tenant fields.</summary>
    Task UpdateAsync(SysTenant tenant, CancellationToken ct);
}
