using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Every method opens its own short-lived tenant-scoped context, so calls share no tracked state.
/// </summary>
public sealed class ModuleRepository : IModuleRepository
{
    private readonly TenantDbContextFactory _factory;

    public ModuleRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    public async Task<ModRegistry?> GetModuleAsync(string moduleId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Soft-deleted modules are invisible to reads and to every update below.
        return await db.ModRegistries
            .FirstOrDefaultAsync(m => m.ModuleId == moduleId && m.DeletedAt == null, ct);
    }

    public async Task<IReadOnlyList<ModRegistry>> ListModulesAsync(string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Ordering by module id keeps offset paging stable between calls.
        return await db.ModRegistries
            .Where(m => m.DeletedAt == null)
            .OrderBy(m => m.ModuleId)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task<Guid> CreateModuleAsync(ModRegistry module, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.ModRegistries.Add(module);
        await db.SaveChangesAsync(ct);
        return module.Id;
    }

    public async Task UpdateHealthAsync(string moduleId, string healthStatus, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // An unknown or soft-deleted module is silently ignored rather than reported.
        var m = await db.ModRegistries.FirstOrDefaultAsync(m => m.ModuleId == moduleId && m.DeletedAt == null, ct);
        if (m != null)
        {
            m.LastHealthStatus = healthStatus;
            m.LastHealthCheckAt = DateTime.UtcNow;
            m.UpdatedAt = DateTime.UtcNow;
            await db.SaveChangesAsync(ct);
        }
    }

    public async Task SetEnabledAsync(string moduleId, bool enabled, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var m = await db.ModRegistries.FirstOrDefaultAsync(m => m.ModuleId == moduleId && m.DeletedAt == null, ct);
        if (m != null)
        {
            m.IsEnabled = enabled;
            m.UpdatedAt = DateTime.UtcNow;
            await db.SaveChangesAsync(ct);
        }
    }

    public async Task SoftDeleteModuleAsync(string moduleId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var m = await db.ModRegistries.FirstOrDefaultAsync(m => m.ModuleId == moduleId && m.DeletedAt == null, ct);
        if (m != null)
        {
            // Deletion also disables the module so no enabled record is left behind.
            m.DeletedAt = DateTime.UtcNow;
            m.IsEnabled = false;
            m.UpdatedAt = DateTime.UtcNow;
            await db.SaveChangesAsync(ct);
        }
    }

    public async Task<ModConfiguration?> GetConfigAsync(string moduleId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Matches on module id alone, so with several instances this returns whichever row the
        // database yields first.
        return await db.ModConfigurations
            .FirstOrDefaultAsync(c => c.ModuleId == moduleId, ct);
    }

    public async Task<ModConfiguration?> GetConfigAsync(string moduleId, string instanceId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Instance-scoped lookup; use this overload when a module has more than one configuration
        // row.
        return await db.ModConfigurations
            .FirstOrDefaultAsync(c => c.ModuleId == moduleId && c.InstanceId == instanceId, ct);
    }

    public async Task<IReadOnlyList<ModConfiguration>> ListInstancesAsync(string moduleId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.ModConfigurations
            .Where(c => c.ModuleId == moduleId)
            .OrderBy(c => c.InstanceName)
            .ToListAsync(ct);
    }

    public async Task<bool> InstanceExistsAsync(string moduleId, string instanceId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.ModConfigurations.AnyAsync(c => c.ModuleId == moduleId && c.InstanceId == instanceId, ct);
    }

    public async Task UpsertConfigAsync(ModConfiguration config, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // The existing row is matched by module id and instance id, so each instance keeps its own
        // row.
        var existing = await db.ModConfigurations
            .FirstOrDefaultAsync(c => c.ModuleId == config.ModuleId && c.InstanceId == config.InstanceId, ct);

        if (existing == null)
        {
            db.ModConfigurations.Add(config);
        }
        else
        {
            // Only these fields are copied; identity and instance fields on the incoming object
            // are not applied to an existing row.
            existing.ConfigJson = config.ConfigJson;
            existing.ConfigSecretsEnc = config.ConfigSecretsEnc;
            existing.IsValid = config.IsValid;
            existing.LastValidatedAt = config.LastValidatedAt;
            existing.UpdatedAt = DateTime.UtcNow;
        }
        await db.SaveChangesAsync(ct);
    }

    public async Task WriteLogAsync(ModOperationLog entry, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.ModOperationLogs.Add(entry);
        await db.SaveChangesAsync(ct);
    }
}
