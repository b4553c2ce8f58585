/*
 * Runs MigrationEngine against a real PostgreSQL database supplied by the PgDatabase class
 * fixture. One test covers applying both scopes, rerunning, checksum validation, rollback and
 * re-apply. The other checks that the migrated schema holds every column the two EF Core models
 * map. Both tests apply migrations to the same database, so whichever runs second relies on an
 * apply of already-applied migrations doing nothing.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Migrations;

namespace Privetec.ZenneRel.Tests.Data;

public sealed class MigrationTests(PgDatabase pg) : IClassFixture<PgDatabase>
{
    /// <summary>
    /// Configures the provider through DatabaseProviderFactory.ConfigureProvider with the
    /// 'postgresql' type, so the provider selection is exercised too, not just UseNpgsql.
    /// </summary>
    private GlobalDbContext Connect()
    {
        var options = new DbContextOptionsBuilder<GlobalDbContext>();
        new DatabaseProviderFactory(NullLogger<DatabaseProviderFactory>.Instance).ConfigureProvider(options, pg.ConnectionString, "postgresql");
        return new GlobalDbContext(options.Options);
    }

    private static MigrationEngine Engine() => new(new MigrationDiscovery(), NullLogger<MigrationEngine>.Instance);

    /// <summary>
    /// EF Core's SqlQueryRaw over a scalar type reads a column named Value, which is why every
    /// query passed here aliases its count AS "Value".
    /// </summary>
    private async Task<long> CountAsync(GlobalDbContext db, string sql) =>
        await db.Database.SqlQueryRaw<long>(sql).SingleAsync();

    [Fact]
    public async Task Both_scopes_apply_record_rerun_validate_and_roll_back_on_postgresql()
    {
        await using var db = Connect();
        var engine = Engine();

        await engine.ApplyPendingMigrationsAsync(db, "global", "postgresql");
        await engine.ApplyPendingMigrationsAsync(db, "tenant", "postgresql");

        var global = await engine.GetStatusAsync(db, "global");
        var tenant = await engine.GetStatusAsync(db, "tenant");
        Assert.Equal(2, global.Count);
        Assert.Equal(3, tenant.Count);
        Assert.All(global.Concat(tenant), s => Assert.True(s.IsApplied, s.MigrationId));
        // The tenant roles migration seeds five rows, matching the ExpectedResult of 5 that
        // MigrationFileTests reads from its POST_VALIDATE block.
        Assert.Equal(5, await CountAsync(db, "SELECT COUNT(*) AS \"Value\" FROM pam_roles"));

        // A second run finds nothing pending and leaves the records as they are.
        await engine.ApplyPendingMigrationsAsync(db, "global", "postgresql");
        await engine.ApplyPendingMigrationsAsync(db, "tenant", "postgresql");
        // Global and tenant migrations are recorded in separate tables, sys_schema_migrations and
        // schema_migrations, even though both scopes live in this one database.
        Assert.Equal(2, await CountAsync(db, "SELECT COUNT(*) AS \"Value\" FROM sys_schema_migrations"));
        Assert.Equal(3, await CountAsync(db, "SELECT COUNT(*) AS \"Value\" FROM schema_migrations"));

        await engine.ValidateAppliedMigrationsAsync(db, "tenant");
        // Overwriting the stored checksum of one applied row makes validation, which passed just
        // above, throw with that migration's id in its message.
        await db.Database.ExecuteSqlRawAsync(
            "UPDATE schema_migrations SET checksum_up = 'sha256:00' WHERE migration_id = '20260101000200_core_tenant_roles'");
        var mismatch = await Assert.ThrowsAsync<MigrationChecksumMismatchException>(() => engine.ValidateAppliedMigrationsAsync(db, "tenant"));
        Assert.Contains("20260101000200_core_tenant_roles", mismatch.Message);

        // Rolling back to the schema migration runs the roles migration's DOWN block only.
        await engine.RollbackToVersionAsync(db, "20260101000100_core_tenant_schema", "tenant", "postgresql");
        Assert.Equal(0, await CountAsync(db, "SELECT COUNT(*) AS \"Value\" FROM pam_roles"));
        // GetStatusAsync still lists the roles migration, now marked not applied, which is why the
        // next apply treats it as pending.
        Assert.False((await engine.GetStatusAsync(db, "tenant")).Single(s => s.MigrationId == "20260101000200_core_tenant_roles").IsApplied);

        // Re-applying brings it back.
        await engine.ApplyPendingMigrationsAsync(db, "tenant", "postgresql");
        Assert.Equal(5, await CountAsync(db, "SELECT COUNT(*) AS \"Value\" FROM pam_roles"));
    }

    [Fact]
    public async Task Migrations_create_every_table_and_column_both_contexts_map()
    {
        await using var db = Connect();
        var engine = Engine();
        await engine.ApplyPendingMigrationsAsync(db, "global", "postgresql");
        await engine.ApplyPendingMigrationsAsync(db, "tenant", "postgresql");
        await using var tenantDb = new TenantDbContext(new DbContextOptionsBuilder<TenantDbContext>().UseNpgsql(pg.ConnectionString).Options);

        var columns = (await db.Database.SqlQueryRaw<string>(
                "SELECT table_name || '.' || column_name AS \"Value\" FROM information_schema.columns WHERE table_schema = 'public'")
            .ToListAsync()).ToHashSet();
        var mapped = db.Model.GetEntityTypes().Concat(tenantDb.Model.GetEntityTypes())
            .SelectMany(e => e.GetProperties().Select(p => $"{e.GetTableName()}.{p.GetColumnName()}"))
            .ToList();

        // The global and tenant models map 45 distinct tables between them. The next assert
        // requires every mapped table.column to exist in the public schema, while extra database
        // columns are allowed.
        Assert.Equal(45, mapped.Select(c => c.Split('.')[0]).Distinct().Count());
        Assert.Empty(mapped.Where(c => !columns.Contains(c)));
    }
}
