/*
 * Builds a migrated PostgreSQL database for a test class. InitializeAsync starts the PgDatabase
 * and derives a config and the global and tenant context factories from its connection string. It
 * then applies the global scope, followed by the tenant scope, through a single global context.
 * Tests that share this fixture share the database and any rows earlier tests left in it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Migrations;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Tests.Data;

/// <summary>
/// A fresh PostgreSQL database with both migration scopes applied, and the config and context
/// factories the server builds over it (one database for global and tenant tables).
/// </summary>
public sealed class MigratedDatabase : IAsyncLifetime
{
    private readonly PgDatabase _pg = new();

    public string ConnectionString => _pg.ConnectionString;
    public ZenneRelConfig Config { get; private set; } = null!;
    public IDbContextFactory<GlobalDbContext> Global { get; private set; } = null!;
    public TenantDbContextFactory Tenant { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        await _pg.InitializeAsync();
        // Config has to exist before the tenant factory is built, since both the resolver and the
        // factory take it. The prefixed string is the global fallback the resolver hands back with
        // the prefix stripped, which TenantContextTests compares to ConnectionString.
        Config = new ZenneRelConfig { Database = { DbType = "postgresql", GlobalConnectionString = "ENC:PLAINTEXT:" + ConnectionString } };
        Global = new PooledDbContextFactory<GlobalDbContext>(
            new DbContextOptionsBuilder<GlobalDbContext>().UseNpgsql(ConnectionString).Options);
        Tenant = new TenantDbContextFactory(
            new TenantConnectionResolver(Config, Global, NullLogger<TenantConnectionResolver>.Instance),
            new DatabaseProviderFactory(NullLogger<DatabaseProviderFactory>.Instance), Config);

        await using var db = await Global.CreateDbContextAsync();
        var engine = new MigrationEngine(new MigrationDiscovery(), NullLogger<MigrationEngine>.Instance);
        await engine.ApplyPendingMigrationsAsync(db, "global", "postgresql");
        await engine.ApplyPendingMigrationsAsync(db, "tenant", "postgresql");
    }

    public Task DisposeAsync() => _pg.DisposeAsync();
}
