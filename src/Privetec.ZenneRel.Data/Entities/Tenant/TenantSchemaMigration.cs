namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Tracks which schema migrations have been applied to a specific tenant database.
/// Each migration ID corresponds to a file in the tenant migration assembly (e.g.,
/// "20260617144852_CreateTenantSchemaMigrationsTable"). This table ensures idempotent
/// migration application — migrations are not re-run if their record already exists.
/// </summary>
public sealed class TenantSchemaMigration : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// Unique identifier (migration filename) of the migration that has been successfully applied to this tenant database.
    /// Typically follows .NET EF Core convention: timestamp_MigrationName (e.g., "20260617144852_CreateTenantSchemaMigrationsTable").
    /// </summary>
    public string MigrationId { get; set; } = string.Empty;

    /// <summary>
    /// Version of the ZENNEREL core application that defined this migration (format: "X.Y.Z"). Allows tracking which
    /// release or hotfix branch triggered the migration; used for multi-tenant deployments with deferred updates.
    /// </summary>
    public string MigrationVersion { get; set; } = string.Empty;

    /// <summary>
    /// Human-readable summary explaining the purpose of this migration (e.g., "Add vault credential rotation schedule"),
    /// extracted from the migration's metadata or filename prefix. Used for audit logging and operator visibility.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>SHA-256 hash of the migration's Up() method source code. Used to detect if a migration file has been modified after application.</summary>
    public string ChecksumUp { get; set; } = string.Empty;

    /// <summary>
    /// Timestamp (UTC) when this migration was successfully applied to this tenant database.
    /// </summary>
    public DateTime AppliedAt { get; set; }

    /// <summary>Wall-clock execution time of this migration in milliseconds, measured during the apply operation. May be zero if not captured.</summary>
    public int ExecutionMs { get; set; }

    /// <summary>ZENNEREL.Core assembly version (e.g. "1.0.0.0") that applied this migration.</summary>
    public string AppliedByVersion { get; set; } = string.Empty;

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
