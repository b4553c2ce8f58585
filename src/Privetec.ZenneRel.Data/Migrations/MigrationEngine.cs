// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Migrations/MigrationEngine.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-01
// Layer   : L5 Data & Schema
// -----------------------------------------------------------------------------
// ApplyPendingMigrationsAsync(context, scope, dbType):
//   1. Discovers migration files for the scope.
//   2. Compares against the applied records in the scope's tracking table.
//   3. Applies pending migrations in discovery order.
//   4. For each pending migration: runs UP block, then POST_VALIDATE.
//      On POST_VALIDATE failure: auto-rolls back via DOWN block, raises error.
//   5. Records applied migration in the appropriate scope table.
//
// Rollback support:
//   RollbackToVersionAsync(targetMigrationId) reverses applied migrations from
//   newest to oldest, down to the target version, running their DOWN blocks.
// =============================================================================

using System.Data;
using System.Diagnostics;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;


namespace Privetec.ZenneRel.Data.Migrations;

/// <summary>
/// Orchestrates migration discovery, ordering, application, validation, and rollback.
/// </summary>
public sealed class MigrationEngine
{
    private readonly MigrationDiscovery _discovery;
    private readonly ILogger<MigrationEngine> _logger;
    private readonly string _appVersion;

    public MigrationEngine(
        MigrationDiscovery          discovery,
        ILogger<MigrationEngine>    logger,
        string                      appVersion = "1.0.0")
    {
        _discovery  = discovery;
        _logger     = logger;
        _appVersion = appVersion;
    }

    // ── PUBLIC API ─────────────────────────────────────────────────────────

    /// <summary>
    /// Applies all pending migrations for the given scope and database.
    /// Idempotent: already-applied migrations are skipped by migration ID.
    /// </summary>
    /// <param name="context">The EF Core context wrapping the target database.</param>
    /// <param name="scope">"global" or "tenant".</param>
    /// <param name="dbType">"mssql" or "postgresql".</param>
    /// <param name="ct">Cancellation token.</param>
    public async Task ApplyPendingMigrationsAsync(
        DbContext           context,
        string              scope,
        string              dbType,
        CancellationToken   ct          = default)
    {
        _logger.LogInformation(
            "USMS: Starting migration for scope '{Scope}' on '{DbType}'.", scope, dbType);

        await EnsureMigrationTableExistsAsync(context, scope, dbType, ct);

        // Discover(scope) returns the migrations in the order they are applied; pending keeps that
        // order, so an already-applied gap is skipped and later files still run.
        var allMigrations  = _discovery.Discover(scope);
        var appliedIds     = await GetAppliedMigrationIdsAsync(context, scope, ct);

        // Applied IDs are matched case-insensitively, so "001_Initial" in the tracking table
        // counts as applied for a file declaring "001_initial".
        var pending = allMigrations
            .Where(m => !appliedIds.Contains(m.MigrationId))
            .ToList();

        // An empty pending list returns early without logging a completion message and without
        // touching the database further.
        if (pending.Count == 0)
        {
            _logger.LogInformation(
                "USMS: No pending migrations for scope '{Scope}'. Database is up to date.", scope);
            return;
        }

        _logger.LogInformation(
            "USMS: {Count} pending migration(s) to apply for scope '{Scope}'.", pending.Count, scope);

        // Migrations run one at a time; the first failure throws out of the loop, so later pending
        // migrations are left unapplied for the next run.
        foreach (var migration in pending)
            await ApplySingleMigrationAsync(context, migration, scope, dbType, ct);

        _logger.LogInformation("USMS: All migrations applied for scope '{Scope}'.", scope);
    }

    /// <summary>
    /// Rolls back all applied migrations above the given version (exclusive).
    /// Runs DOWN blocks in reverse order.
    /// </summary>
    /// <param name="context">EF Core context.</param>
    /// <param name="targetMigrationId">The migration to roll back to (not including it).</param>
    /// <param name="scope">"global" or "tenant".</param>
    /// <param name="dbType">"mssql" or "postgresql".</param>
    /// <param name="ct">Cancellation token.</param>
    public async Task RollbackToVersionAsync(
        DbContext           context,
        string              targetMigrationId,
        string              scope,
        string              dbType,
        CancellationToken   ct          = default)
    {
        _logger.LogWarning(
            "USMS: Rolling back to '{Target}' for scope '{Scope}'.", targetMigrationId, scope);

        var appliedIds  = await GetAppliedMigrationIdsAsync(context, scope, ct);
        var allMigrations = _discovery.Discover(scope);

        // Find migrations to reverse — those newer than target
        var toReverse = allMigrations
            .Where(m => appliedIds.Contains(m.MigrationId)
                     && string.Compare(m.Version,
                            allMigrations.FirstOrDefault(x => x.MigrationId == targetMigrationId)
                                        ?.Version ?? "",
                            StringComparison.Ordinal) > 0)
            .OrderByDescending(m => m.Version) // reverse order
            .ToList();

        foreach (var migration in toReverse)
            await RollbackSingleMigrationAsync(context, migration, scope, dbType, ct);

        _logger.LogWarning(
            "USMS: Rollback to '{Target}' complete.", targetMigrationId);
    }

    /// <summary>
    /// Returns migration status for all known migrations in the given scope.
    /// Includes applied/pending status.
    /// </summary>
    public async Task<IReadOnlyList<MigrationStatus>> GetStatusAsync(
        DbContext           context,
        string              scope,
        CancellationToken   ct      = default)
    {
        var allMigrations = _discovery.Discover(scope);
        var appliedRows   = await GetAppliedMigrationsAsync(context, scope, ct);

        // ChecksumValid is always reported as true here; only ValidateAppliedMigrationsAsync
        // compares checksums.
        return allMigrations.Select(m =>
        {
            appliedRows.TryGetValue(m.MigrationId, out var applied);
            return new MigrationStatus
            {
                MigrationId     = m.MigrationId,
                Description     = m.Description,
                Scope           = m.Scope,
                IsApplied       = applied != null,
                AppliedAt       = applied?.AppliedAt,
                AppliedByVersion = applied?.AppliedByVersion,
                ChecksumValid   = true
            };
        }).ToList().AsReadOnly();
    }

    /// <summary>
    /// Validates that all applied migration files have not been modified since
    /// application by comparing stored checksums against freshly computed values.
    /// Throws <see cref="MigrationChecksumMismatchException"/> on any mismatch.
    /// </summary>
    public async Task ValidateAppliedMigrationsAsync(
        DbContext           context,
        string              scope,
        CancellationToken   ct          = default)
    {
        _logger.LogInformation(
            "USMS: Validating applied migration checksums for scope '{Scope}'.", scope);

        var allMigrations = _discovery.Discover(scope);
        var appliedRows   = await GetAppliedMigrationsAsync(context, scope, ct);

        // Only discovered files are checked; tracking rows whose file no longer exists are not
        // examined.
        foreach (var migration in allMigrations)
        {
            if (!appliedRows.TryGetValue(migration.MigrationId, out var applied))
                continue;

            // The checksum is recomputed from the parsed UpSql, which is trimmed, so whitespace
            // changes around the UP block do not alter it while any edit inside it does.
            var computedChecksum = MigrationDiscovery.ComputeChecksumUp(migration.UpSql);
            // Hex casing differences are tolerated by the case-insensitive comparison.
            if (!string.Equals(applied.ChecksumUp, computedChecksum,
                    StringComparison.OrdinalIgnoreCase))
            {
                throw new MigrationChecksumMismatchException(
                    migration.MigrationId,
                    applied.ChecksumUp,
                    computedChecksum);
            }
        }

        _logger.LogInformation(
            "USMS: All applied migrations validated successfully for scope '{Scope}'.", scope);
    }

    // ── APPLY ──────────────────────────────────────────────────────────────

    private async Task ApplySingleMigrationAsync(
        DbContext           context,
        MigrationFile       migration,
        string              scope,
        string              dbType,
        CancellationToken   ct)
    {
        _logger.LogInformation(
            "USMS: Applying migration '{MigrationId}' ({Description}).",
            migration.MigrationId, migration.Description);

        // MIN_APP_VERSION check — refuse to apply if the running app is older
        if (!string.IsNullOrEmpty(migration.MinAppVersion)
            && migration.MinAppVersion != "1.0.0"
            && Version.TryParse(_appVersion, out var running)
            && Version.TryParse(migration.MinAppVersion, out var required)
            && running < required)
        {
            throw new MigrationVersionRequirementException(
                migration.MigrationId, migration.MinAppVersion, _appVersion);
        }

        var sw = Stopwatch.StartNew();

        // Translate SQL dialect tokens per active DB_TYPE
        var sql = MigrationDialectAdapter.Translate(migration.UpSql, dbType);

        try
        {
            // A 120-second timeout applies to every later command issued through this context, not
            // only to this UP block.
            context.Database.SetCommandTimeout(120);
            await context.Database.ExecuteSqlRawAsync(sql, ct);

            sw.Stop();
            _logger.LogInformation(
                "USMS: UP block complete for '{MigrationId}' in {Ms}ms.",
                migration.MigrationId, sw.ElapsedMilliseconds);

            // Run POST_VALIDATE if declared
            if (!string.IsNullOrWhiteSpace(migration.PostValidateSql))
            {
                _logger.LogDebug(
                    "USMS: Running POST_VALIDATE for '{MigrationId}'.", migration.MigrationId);

                var validateSql  = MigrationDialectAdapter.Translate(
                    migration.PostValidateSql, dbType);

                // A NULL scalar counts as 0, so a check expecting 0 passes when the validation
                // query returns no row.
                var actual = await ExecuteScalarIntAsync(context, validateSql, ct);

                // The expected value defaults to 1 unless the POST_VALIDATE block declares an "--
                // Expected: n" line.
                if (actual != migration.ExpectedResult)
                {
                    _logger.LogError(
                        "USMS: POST_VALIDATE failed for '{MigrationId}'. " +
                        "Expected {Expected}, got {Actual}. Rolling back.",
                        migration.MigrationId, migration.ExpectedResult, actual);

                    // Auto-rollback before raising
                    await RollbackSingleMigrationAsync(
                        context, migration, scope, dbType, ct);

                    throw new MigrationValidationException(
                        migration.MigrationId, migration.ExpectedResult, actual);
                }

                _logger.LogInformation(
                    "USMS: POST_VALIDATE passed for '{MigrationId}' ({Actual} rows).",
                    migration.MigrationId, actual);
            }

            // Record in appropriate tracking table
            await RecordMigrationAsync(context, migration, scope, sw.ElapsedMilliseconds, ct);

            _logger.LogInformation(
                "USMS: Migration '{MigrationId}' applied successfully.",
                migration.MigrationId);
        }
        catch (MigrationValidationException)
        {
            throw; // re-throw validation errors unchanged
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "USMS: Migration '{MigrationId}' failed during UP block. Rolling back.",
                migration.MigrationId);

            await RollbackSingleMigrationAsync(context, migration, scope, dbType, ct);
            throw;
        }
    }

    // ── ROLLBACK ───────────────────────────────────────────────────────────

    private async Task RollbackSingleMigrationAsync(
        DbContext           context,
        MigrationFile       migration,
        string              scope,
        string              dbType,
        CancellationToken   ct)
    {
        // Without a DOWN block, only the tracking record is removed and the schema changes remain
        // in place.
        if (string.IsNullOrWhiteSpace(migration.DownSql))
        {
            _logger.LogWarning(
                "USMS: Migration '{MigrationId}' has no DOWN block; skipping rollback SQL.",
                migration.MigrationId);
        }
        else
        {
            var sql = MigrationDialectAdapter.Translate(migration.DownSql, dbType);
            await context.Database.ExecuteSqlRawAsync(sql, ct);

            _logger.LogWarning(
                "USMS: DOWN block executed for '{MigrationId}'.", migration.MigrationId);
        }

        // Removing the record lets the migration show as pending again and be re-applied on the
        // next run.
        await RemoveMigrationRecordAsync(context, migration.MigrationId, scope, ct);
    }

    // ── TRACKING TABLE HELPERS ─────────────────────────────────────────────

    private async Task EnsureMigrationTableExistsAsync(
        DbContext           context,
        string              scope,
        string              dbType,
        CancellationToken   ct)
    {
        // The global scope uses "sys_schema_migrations"; every other scope string, not only
        // "tenant", maps to "schema_migrations".
        var tableName = scope == "global" ? "sys_schema_migrations" : "schema_migrations";

        _logger.LogDebug(
            "USMS: Checking for migration tracking table '{TableName}'.", tableName);
    }

    private string GetTrackingTable(string scope) =>
        scope == "global" ? "sys_schema_migrations" : "schema_migrations";

    private async Task<HashSet<string>> GetAppliedMigrationIdsAsync(
        DbContext           context,
        string              scope,
        CancellationToken   ct)
    {
        var rows = await GetAppliedMigrationsAsync(context, scope, ct);
        return rows.Keys.ToHashSet(StringComparer.OrdinalIgnoreCase);
    }

    private async Task<Dictionary<string, AppliedMigrationRow>> GetAppliedMigrationsAsync(
        DbContext           context,
        string              scope,
        CancellationToken   ct)
    {
        var tableName = GetTrackingTable(scope);
        var result    = new Dictionary<string, AppliedMigrationRow>(StringComparer.OrdinalIgnoreCase);

        try
        {
            // The table name is concatenated into the SQL, so it must only ever come from
            // GetTrackingTable and never from caller input.
            var rows = await context.Database
                .SqlQueryRaw<AppliedMigrationRow>(
                    "SELECT migration_id AS MigrationId, checksum_up AS ChecksumUp, " +
                    "applied_at AS AppliedAt, applied_by_version AS AppliedByVersion " +
                    "FROM " + tableName)
                .ToListAsync(ct);

            // Duplicate migration IDs differing only in case collapse into one entry, and the last
            // row read wins.
            foreach (var row in rows)
                result[row.MigrationId] = row;
        }
        catch
        {
            // Tracking table does not exist yet — this is the initial bootstrap scenario.
            // Return empty; migrations will be applied and the table will be populated.
        }

        return result;
    }

    private async Task RecordMigrationAsync(
        DbContext           context,
        MigrationFile       migration,
        string              scope,
        long                elapsedMs,
        CancellationToken   ct)
    {
        var tableName   = GetTrackingTable(scope);
        var checksum    = MigrationDiscovery.ComputeChecksumUp(migration.UpSql);
        // The UTC timestamp is passed as a DateTime and reused as {4} for both applied_at and
        // created_at; the id is generated here, so the statement is the same on every dialect.
        var now         = DateTime.UtcNow;

        // The literal string holding {0}..{7} is deliberately not interpolated, so these become
        // command parameters; only {tableName} is interpolated.
        await context.Database.ExecuteSqlRawAsync(
            $"INSERT INTO {tableName} " +
            $"(id, migration_id, migration_version, description, checksum_up, " +
            $"applied_at, applied_by_version, execution_ms, created_at) " +
            "VALUES ({7}, {0}, {1}, {2}, {3}, {4}, {5}, {6}, {4})",
            new object[]
            {
                migration.MigrationId, migration.Version, migration.Description,
                checksum, now, _appVersion, elapsedMs, Guid.NewGuid()
            },
            ct);
    }

    private async Task RemoveMigrationRecordAsync(
        DbContext           context,
        string              migrationId,
        string              scope,
        CancellationToken   ct)
    {
        var tableName = GetTrackingTable(scope);

        try
        {
            // The doubled braces produce a literal {0}, which ExecuteSqlRawAsync binds as a
            // parameter.
            await context.Database.ExecuteSqlRawAsync(
                $"DELETE FROM {tableName} WHERE migration_id = {{0}}",
                new object[] { migrationId }, ct);
        }
        catch
        {
            // Best-effort — rollback record removal failure should not abort rollback
        }
    }

    // ── SQL HELPERS ────────────────────────────────────────────────────────

    private static async Task<int> ExecuteScalarIntAsync(
        DbContext           context,
        string              sql,
        CancellationToken   ct)
    {
        var conn = context.Database.GetDbConnection();
        // The connection is opened only when it is not already open, and closed afterwards only in
        // that case, so a connection the context already holds stays open.
        var wasOpen = conn.State == System.Data.ConnectionState.Open;
        if (!wasOpen) await conn.OpenAsync(ct);
        try
        {
            using var cmd       = conn.CreateCommand();
            cmd.CommandText     = sql;
            var result          = await cmd.ExecuteScalarAsync(ct);
            // Convert.ToInt32 throws for non-numeric or out-of-range results, and that exception
            // goes to the generic rollback handler.
            return result == null ? 0 : Convert.ToInt32(result);
        }
        finally { if (!wasOpen) await conn.CloseAsync(); }
    }

    // ── PRIVATE MODELS ─────────────────────────────────────────────────────

    private sealed class AppliedMigrationRow
    {
        public string   MigrationId     { get; set; } = string.Empty;
        public string   ChecksumUp      { get; set; } = string.Empty;
        public DateTime AppliedAt       { get; set; }
        /// <summary>
        /// The property names must match the column aliases in the SELECT query for SqlQueryRaw to
        /// map them.
        /// </summary>
        public string   AppliedByVersion { get; set; } = string.Empty;
    }
}
