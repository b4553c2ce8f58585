// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Migrations/MigrationStatus.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-01
// Layer   : L5 Data & Schema
// =============================================================================

namespace Privetec.ZenneRel.Data.Migrations;

/// <summary>
/// Status record for a single migration file, returned by
/// <see cref="MigrationEngine.GetStatusAsync"/>.
/// </summary>
public sealed class MigrationStatus
{
    /// <summary>Unique migration identifier, e.g. "001_initial".</summary>
    public string MigrationId { get; init; } = string.Empty;

    /// <summary>Human-readable description from the file header.</summary>
    public string Description { get; init; } = string.Empty;

    /// <summary>Scope: "global" or "tenant".</summary>
    public string Scope { get; init; } = string.Empty;

    /// <summary>True if this migration has been applied to the database.</summary>
    public bool IsApplied { get; init; }

    /// <summary>When the migration was applied to the database. Null if pending.</summary>
    public DateTime? AppliedAt { get; init; }

    /// <summary>App version that applied this migration. Null if pending.</summary>
    public string? AppliedByVersion { get; init; }

    /// <summary>
    /// True if the stored checksum matches the current file content.
    /// False indicates the file was modified after application — a serious integrity concern.
    /// </summary>
    public bool ChecksumValid { get; init; } = true;
}
