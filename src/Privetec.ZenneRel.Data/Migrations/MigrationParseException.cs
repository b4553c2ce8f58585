// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Migrations/MigrationParseException.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-02
// Layer   : L5 Data & Schema
// -----------------------------------------------------------------------------
// Exception types thrown by the migration engine when a migration file
// fails structural validation, or when a POST_VALIDATE gate returns an
// unexpected value (triggering auto-rollback).
// =============================================================================

namespace Privetec.ZenneRel.Data.Migrations;

/// <summary>
/// Thrown when a migration file cannot be parsed due to missing or invalid header fields.
/// </summary>
public sealed class MigrationParseException : Exception
{
    public string Filename { get; }

    /// <summary>
    /// The file name is kept separately so callers can report the failing file without parsing the
    /// message.
    /// </summary>
    public MigrationParseException(string filename, string reason)
        : base($"Failed to parse migration file '{filename}': {reason}")
    {
        Filename = filename;
    }
}

/// <summary>
/// Thrown when a migration file's stored checksum does not match its current content.
/// This indicates the migration file was modified after it was applied to the database —
/// a serious integrity violation.
/// </summary>
public sealed class MigrationChecksumMismatchException : Exception
{
    public string MigrationId { get; }
    public string StoredChecksum { get; }
    public string ComputedChecksum { get; }

    /// <summary>
    /// Both checksums are kept on the exception for diagnostics; they are not repeated beyond the
    /// message.
    /// </summary>
    public MigrationChecksumMismatchException(
        string migrationId,
        string storedChecksum,
        string computedChecksum)
        : base($"Checksum mismatch for migration '{migrationId}'. " +
               $"Stored: {storedChecksum}, " +
               $"Computed from file: {computedChecksum}. " +
               $"The migration file may have been modified after application. " +
               $"Investigate before proceeding.")
    {
        MigrationId       = migrationId;
        StoredChecksum    = storedChecksum;
        ComputedChecksum  = computedChecksum;
    }
}

/// <summary>
/// Thrown when a migration's POST_VALIDATE gate returns an unexpected result value,
/// indicating the migration did not apply cleanly. The migration has been auto-rolled back.
/// </summary>
public sealed class MigrationValidationException : Exception
{
    public string MigrationId { get; }
    public int ExpectedResult { get; }
    public int ActualResult { get; }

    /// <summary>
    /// By the time this is raised, ApplySingleMigrationAsync has already run the DOWN block and
    /// removed the tracking row.
    /// </summary>
    public MigrationValidationException(
        string migrationId,
        int expectedResult,
        int actualResult)
        : base($"POST_VALIDATE failed for migration '{migrationId}'. " +
               $"Expected: {expectedResult}, Actual: {actualResult}. " +
               $"The migration has been rolled back automatically.")
    {
        MigrationId    = migrationId;
        ExpectedResult = expectedResult;
        ActualResult   = actualResult;
    }
}

/// <summary>
/// Thrown when a migration requires a minimum app version that is not satisfied by the
/// currently running application.
/// </summary>
public sealed class MigrationVersionRequirementException : Exception
{
    public string MigrationId { get; }
    public string MinAppVersion { get; }
    public string RunningVersion { get; }

    /// <summary>
    /// Version strings are kept as given; the check that raises this compares them with
    /// System.Version parsing.
    /// </summary>
    public MigrationVersionRequirementException(
        string migrationId,
        string minAppVersion,
        string runningVersion)
        : base($"Migration '{migrationId}' requires minimum app version " +
               $"'{minAppVersion}', but running version is '{runningVersion}'. " +
               $"Upgrade ZENNEREL before applying this migration.")
    {
        MigrationId    = migrationId;
        MinAppVersion  = minAppVersion;
        RunningVersion = runningVersion;
    }
}
