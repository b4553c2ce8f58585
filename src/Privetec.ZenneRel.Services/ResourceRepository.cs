/*
 * Reads and writes a tenant's REST-profile resources through a fresh tenant database context per
 * call, treating rows with a DeletedAt value as gone. Every lookup and list filters out
 * soft-deleted rows, updates and soft deletes first load the live row and report false when it is
 * missing, and the retirement queries find resources by creator or by failing or outdated health
 * checks.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// EF-backed REST-profile resource repository (per-tenant).
/// </summary>
public sealed class ResourceRepository : IResourceRepository
{
    private readonly TenantDbContextFactory _factory;

    public ResourceRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    /// <summary>
    /// Loads the linked credential profile with the resource; a soft-deleted resource returns null
    /// just like an unknown id.
    /// </summary>
    public async Task<ResResource?> GetResourceAsync(Guid resourceId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.ResResources
            .Include(r => r.CredentialProfile)
            .FirstOrDefaultAsync(r => r.Id == resourceId && r.DeletedAt == null, ct);
    }

    public async Task<IReadOnlyList<ResResource>> ListResourcesAsync(
        string tenantId, string? moduleIdFilter, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var query = db.ResResources.Where(r => r.DeletedAt == null);

        // A null or empty module filter lists resources of every module.
        if (!string.IsNullOrEmpty(moduleIdFilter))
        {
            query = query.Where(r => r.ModuleId == moduleIdFilter);
        }

        // Sorting by DisplayName gives offset paging a defined order; pageSize is clamped to 1–100
        // while offset is used as given.
        return await query
            .OrderBy(r => r.DisplayName)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task<Guid> CreateResourceAsync(ResResource resource, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.ResResources.Add(resource);
        await db.SaveChangesAsync(ct);
        // The Id is read from the entity after SaveChangesAsync has run.
        return resource.Id;
    }

    public async Task<bool> UpdateResourceAsync(ResResource resource, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var existing = await db.ResResources
            .FirstOrDefaultAsync(r => r.Id == resource.Id && r.DeletedAt == null, ct);

        if (existing is null) return false;

        // Only these fields are copied from the incoming object; ModuleId, CreatedBy, the
        // credential profile and the other columns keep their stored values.
        existing.DisplayName = resource.DisplayName;
        existing.IsActive = resource.IsActive;
        existing.MetadataJson = resource.MetadataJson;
        existing.TagsJson = resource.TagsJson;
        existing.HealthStatus = resource.HealthStatus;
        existing.LastHealthCheck = resource.LastHealthCheck;
        existing.UpdatedAt = DateTime.UtcNow;

        await db.SaveChangesAsync(ct);
        return true;
    }

    // ── RCM retirement support ───────────────────────────────────────────────

    public async Task<IReadOnlyList<ResResource>> ListResourcesByAdminAsync(Guid adminUserId, string tenantId, int pageSize,
        int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Returns resources whose CreatedBy equals the given admin id, excluding soft-deleted
        // ones, paged the same way as ListResourcesAsync.
        return await db.ResResources
            .Where(r => r.DeletedAt == null && r.CreatedBy == adminUserId)
            .OrderBy(r => r.DisplayName)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<ResResource>> ListStaleResourcesAsync(string tenantId, int staleDays, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Example: staleDays 30 sets cutoff to thirty days before now; a resource last checked 31
        // days ago qualifies, one checked 29 days ago does not, and one never checked qualifies
        // only if its status is "unreachable". The result is not paged.
        var cutoff = DateTime.UtcNow.AddDays(-staleDays);
        // Stale = has not responded in >= staleDays. Unreachable resources are
        // always stale regardless of age (they've been failing checks).
        return await db.ResResources
            .Where(r => r.DeletedAt == null
                     && (r.HealthStatus == "unreachable" ||
                         (r.LastHealthCheck != null && r.LastHealthCheck < cutoff)))
            .OrderBy(r => r.DisplayName)
            .ToListAsync(ct);
    }

    public async Task<bool> SoftDeleteResourceAsync(Guid resourceId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        var existing = await db.ResResources
            .FirstOrDefaultAsync(r => r.Id == resourceId && r.DeletedAt == null, ct);

        // Returns false for an unknown or already deleted id, so a repeated call keeps the first
        // DeletedAt.
        if (existing is null) return false;

        existing.DeletedAt = DateTime.UtcNow;
        existing.UpdatedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
        return true;
    }
}
