namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// A global-scope schema migration that has been applied (sys_schema_migrations); MigrationEngine
/// writes and reads these rows.
/// </summary>
public sealed class SysSchemaMigration : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    public string MigrationId { get; set; } = string.Empty;

    public string MigrationVersion { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    /// <summary>"sha256:" and the hex digest of the trimmed UP block.</summary>
    public string ChecksumUp { get; set; } = string.Empty;

    public DateTime AppliedAt { get; set; }

    public string AppliedByVersion { get; set; } = string.Empty;

    public int ExecutionMs { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
