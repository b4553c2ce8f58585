/*
 * Declares tenant-scoped storage for modules. It holds registry rows (lookup, paging, creation,
 * health, enable flag, soft delete), per-instance configuration, and an operation log.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IModuleRepository
{
    // Module registry
    Task<ModRegistry?> GetModuleAsync(string moduleId, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<ModRegistry>> ListModulesAsync(string tenantId, int pageSize, int offset, CancellationToken ct);
    Task<Guid> CreateModuleAsync(ModRegistry module, string tenantId, CancellationToken ct);
    Task UpdateHealthAsync(string moduleId, string healthStatus, string tenantId, CancellationToken ct);
    Task SetEnabledAsync(string moduleId, bool enabled, string tenantId, CancellationToken ct);
    Task SoftDeleteModuleAsync(string moduleId, string tenantId, CancellationToken ct);

    // Configuration
    Task<ModConfiguration?> GetConfigAsync(string moduleId, string tenantId, CancellationToken ct);
    /// <summary>
    /// This overload selects one named instance; the two-argument form takes no instance id.
    /// </summary>
    Task<ModConfiguration?> GetConfigAsync(string moduleId, string instanceId, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<ModConfiguration>> ListInstancesAsync(string moduleId, string tenantId, CancellationToken ct);
    /// <summary>
    /// Upsert means one call both creates and replaces a configuration row.
    /// </summary>
    Task UpsertConfigAsync(ModConfiguration config, string tenantId, CancellationToken ct);
    /// <summary>
    /// Lets callers test whether an instance exists without loading its configuration.
    /// </summary>
    Task<bool> InstanceExistsAsync(string moduleId, string instanceId, string tenantId, CancellationToken ct);

    // Operation log
    Task WriteLogAsync(ModOperationLog entry, string tenantId, CancellationToken ct);
}
