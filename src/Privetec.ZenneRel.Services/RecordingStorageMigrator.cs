/*
 * Moves recording files from one base directory to another for every active tenant, copying each
 * file, checking its SHA-256 against the stored checksum when one exists, and then pointing the
 * recording's FilePath in the tenant database at the new copy. MigrateAsync loops over tenants and
 * hands each to MigrateTenantAsync, which adds to one shared MigrationResult;
 * PopulateSharedStorageAsync is a preset that migrates from the resolved local base path to the
 * configured shared path. Dry-run mode only logs and counts, and source files are removed only
 * when deleteAfterCopy is set and the database update has succeeded.
 */
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Service for migrating recording files between storage locations.
/// 
/// Usage from maintenance script or admin API:
///   await migrator.PopulateSharedStorageAsync(dryRun: false);
///   await migrator.MigrateAsync("/old/path", "/new/path");
/// 
/// Safety: dry-run by default, checksum verification after copy,
/// never deletes source files without explicit opt-in.
/// </summary>
public sealed class RecordingStorageMigrator
{
    private readonly ISessionRepository _sessions;
    private readonly ITenantProvider _tenants;
    /// <summary>
    /// Read only by PopulateSharedStorageAsync to find the local and shared base paths.
    /// </summary>
    private readonly RecordingsConfig _config;
    private readonly ILogger<RecordingStorageMigrator> _logger;

    public RecordingStorageMigrator(
        ISessionRepository sessions,
        ITenantProvider tenants,
        RecordingsConfig config,
        ILogger<RecordingStorageMigrator> logger)
    {
        _sessions = sessions;
        _tenants = tenants;
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// Migrate recording paths from one base path to another.
    /// Iterates all tenants, copies files, updates FilePath in the DB.
    /// </summary>
    /// <param name="fromBasePath">Old base path (replaced prefix)</param>
    /// <param name="toBasePath">New base path (replacement prefix)</param>
    /// <param name="deleteAfterCopy">Delete source files after successful copy (default: false)</param>
    /// <param name="dryRun">Log what would happen without making changes (default: true)</param>
    /// <param name="ct">Cancellation token</param>
    public async Task<MigrationResult> MigrateAsync(
        string fromBasePath,
        string toBasePath,
        bool deleteAfterCopy = false,
        bool dryRun = true,
        CancellationToken ct = default)
    {
        var result = new MigrationResult();

        _logger.LogInformation(
            "Recording migration {Mode}: {From} → {To} (delete old: {Delete})",
            dryRun ? "DRY RUN" : "LIVE", fromBasePath, toBasePath, deleteAfterCopy);

        // The target root is created only in live mode, so a dry run leaves the file system
        // untouched.
        if (!dryRun && !Directory.Exists(toBasePath))
        {
            Directory.CreateDirectory(toBasePath);
            _logger.LogInformation("Created target directory: {Path}", toBasePath);
        }

        var tenantIds = await _tenants.GetActiveTenantIdsAsync(ct);

        // Tenants are processed one after another and all add to the same result object, so the
        // final totals cover the whole run.
        foreach (var tenantId in tenantIds)
        {
            await MigrateTenantAsync(tenantId, fromBasePath, toBasePath,
                deleteAfterCopy, dryRun, result, ct);
        }

        _logger.LogInformation(
            "Recording migration complete. Scanned: {Scanned}, Migrated: {Migrated}, Skipped: {Skipped}, Errors: {Errors}, Deleted: {Deleted}",
            result.Scanned, result.Migrated, result.Skipped, result.Errors, result.Deleted);

        return result;
    }

    /// <summary>
    /// Populate shared storage from local storage.
    /// Migrates all recordings from local to shared path.
    /// </summary>
    public async Task<MigrationResult> PopulateSharedStorageAsync(
        bool dryRun = true,
        CancellationToken ct = default)
    {
        // Without a shared path the call returns Errors = 1, which makes Success false without
        // scanning anything.
        if (!_config.HasSharedStorage)
        {
            _logger.LogWarning("Shared storage is not configured.");
            return new MigrationResult { Errors = 1 };
        }

        return await MigrateAsync(
            _config.ResolvedBasePath,
            _config.SharedStoragePath!,
            deleteAfterCopy: false,
            dryRun: dryRun,
            ct: ct);
    }

    private async Task MigrateTenantAsync(string tenantId, string fromBase, string toBase,
        bool deleteAfterCopy, bool dryRun, MigrationResult result, CancellationToken ct)
    {
        // The prefix is tested again below, case-insensitively, because the relative path under
        // the new base depends on it.
        var recordings = await _sessions.ListRecordingsByPathPrefixAsync(tenantId, fromBase, ct);

        foreach (var recording in recordings)
        {
            result.Scanned++;

            // Recordings still in the "recording" status are left in place and counted as Skipped,
            // not as Errors.
            if (recording.Status == "recording")
            {
                _logger.LogDebug("Skipping in-progress recording: {Id}", recording.Id);
                result.Skipped++;
                continue;
            }

            // Example: fromBase "/old" and FilePath "/old/t1/a.webm" give "t1/a.webm", then
            // newPath "/new/t1/a.webm" for toBase "/new"; a path outside fromBase keeps only its
            // file name, so its subfolders are dropped in the target.
            var relativePath = recording.FilePath.StartsWith(fromBase, StringComparison.OrdinalIgnoreCase)
                ? recording.FilePath[fromBase.Length..].TrimStart(Path.DirectorySeparatorChar, '/')
                : Path.GetFileName(recording.FilePath);

            var newPath = Path.Combine(toBase, relativePath);

            // A recording already at its target path counts as Skipped, which keeps a repeated run
            // from copying a file onto itself.
            if (recording.FilePath.Equals(newPath, StringComparison.OrdinalIgnoreCase))
            {
                result.Skipped++;
                continue;
            }

            // Dry runs count every candidate as Migrated without checking that the source file
            // exists, so a dry-run total can exceed what a live run achieves.
            if (dryRun)
            {
                _logger.LogInformation("[DRY RUN] Would migrate: {Old} → {New}",
                    recording.FilePath, newPath);
                result.Migrated++;
                continue;
            }

            if (!File.Exists(recording.FilePath))
            {
                _logger.LogWarning("Source file not found: {Path} (recording {Id})",
                    recording.FilePath, recording.Id);
                result.Errors++;
                continue;
            }

            try
            {
                var dir = Path.GetDirectoryName(newPath);
                if (dir != null && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                // overwrite: true replaces any file already present at the target path.
                File.Copy(recording.FilePath, newPath, overwrite: true);

                // Verification runs only when a checksum is stored; the hex strings are compared
                // ordinally, so a stored value differing only in letter case counts as a mismatch
                // and the copy is deleted.
                if (!string.IsNullOrEmpty(recording.FileChecksum))
                {
                    var newChecksum = await ComputeChecksumAsync(newPath, ct);
                    if (newChecksum != recording.FileChecksum)
                    {
                        _logger.LogError(
                            "Checksum mismatch after copy: {Old} → {New}. Expected {Expected}, got {Actual}. File NOT migrated.",
                            recording.FilePath, newPath, recording.FileChecksum, newChecksum);
                        File.Delete(newPath);
                        result.Errors++;
                        continue;
                    }
                }

                var oldPath = recording.FilePath;
                // FilePath is switched and saved before any deletion, so the source is removed
                // only once the database points at the new copy.
                recording.FilePath = newPath;
                await _sessions.UpdateRecordingAsync(recording, tenantId, ct);
                result.Migrated++;

                _logger.LogInformation("Migrated: {Old} → {New}", oldPath, newPath);

                // Deletion happens only after a successful update; Deleted counts removed source
                // files separately from Migrated.
                if (deleteAfterCopy)
                {
                    File.Delete(oldPath);
                    result.Deleted++;
                    _logger.LogDebug("Deleted old file: {Path}", oldPath);
                }
            }
            catch (Exception ex)
            {
                // Any exception from directory creation, copy, checksum, update or deletion is
                // logged and counted as an error for this recording only, and the loop continues
                // with the next one.
                _logger.LogError(ex, "Failed to migrate recording {Id}: {Path}",
                    recording.Id, recording.FilePath);
                result.Errors++;
            }
        }
    }

    private static async Task<string> ComputeChecksumAsync(string path, CancellationToken ct)
    {
        // Streams the whole file through SHA-256 and returns 64 lowercase hex characters, the form
        // compared against FileChecksum.
        using var sha = SHA256.Create();
        await using var stream = File.OpenRead(path);
        var hash = await sha.ComputeHashAsync(stream, ct);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}

/// <summary>Result of a migration operation.</summary>
public sealed class MigrationResult
{
    public int Scanned { get; set; }
    public int Migrated { get; set; }
    public int Skipped { get; set; }
    public int Errors { get; set; }
    public int Deleted { get; set; }
    /// <summary>
    /// Success depends only on Errors; skipped recordings and dry-run counts do not affect it.
    /// </summary>
    public bool Success => Errors == 0;
}
