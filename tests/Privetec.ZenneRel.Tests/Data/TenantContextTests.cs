using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Data.Migrations;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Tests.Data;

public sealed class TenantContextTests(PgDatabase pg) : IClassFixture<PgDatabase>, IAsyncLifetime
{
    private ZenneRelConfig _config = null!;
    private PooledDbContextFactory<GlobalDbContext> _global = null!;

    public async Task InitializeAsync()
    {
        _config = new ZenneRelConfig { Database = { DbType = "postgresql", GlobalConnectionString = "ENC:PLAINTEXT:" + pg.ConnectionString } };
        _global = new PooledDbContextFactory<GlobalDbContext>(
            new DbContextOptionsBuilder<GlobalDbContext>().UseNpgsql(pg.ConnectionString).Options);
        await using var db = await _global.CreateDbContextAsync();
        var engine = new MigrationEngine(new MigrationDiscovery(), NullLogger<MigrationEngine>.Instance);
        await engine.ApplyPendingMigrationsAsync(db, "global", "postgresql");
        await engine.ApplyPendingMigrationsAsync(db, "tenant", "postgresql");
    }

    public Task DisposeAsync() => Task.CompletedTask;

    private TenantConnectionResolver Resolver() => new(_config, _global, NullLogger<TenantConnectionResolver>.Instance);

    private TenantDbContextFactory Factory() => new(Resolver(),
        new DatabaseProviderFactory(NullLogger<DatabaseProviderFactory>.Instance), _config);

    [Fact]
    public async Task Saved_entities_are_stamped_on_insert_and_update()
    {
        var before = DateTime.UtcNow.AddSeconds(-1);
        await using (var db = await Factory().CreateDbContextForTenantAsync("default"))
        {
            Assert.Equal("default", db.TenantId);
            db.PamUsers.Add(new PamUser { Username = "alice", DisplayName = "Alice", CreatedAt = DateTime.MinValue });
            await db.SaveChangesAsync();
        }

        PamUser saved;
        await using (var db = await Factory().CreateDbContextForTenantAsync("default"))
        {
            saved = await db.PamUsers.SingleAsync(u => u.Username == "alice");
            Assert.True(saved.CreatedAt >= before);
            Assert.Equal(saved.CreatedAt, saved.UpdatedAt);

            await Task.Delay(20);
            saved.DisplayName = "Alice B";
            saved.CreatedAt = DateTime.UtcNow.AddYears(-1);
            await db.SaveChangesAsync();
        }

        await using (var db = await Factory().CreateDbContextForTenantAsync("default"))
        {
            var updated = await db.PamUsers.SingleAsync(u => u.Username == "alice");
            Assert.Equal("Alice B", updated.DisplayName);
            Assert.True(updated.UpdatedAt > updated.CreatedAt);
            Assert.Equal(saved.UpdatedAt, updated.UpdatedAt, TimeSpan.FromMilliseconds(1));
        }
    }

    [Fact]
    public async Task Resolver_uses_the_tenants_own_string_else_the_global_one_and_strips_the_plaintext_prefix()
    {
        await using (var db = await _global.CreateDbContextAsync())
        {
            db.SysTenants.Add(new SysTenant
            {
                ShortCode = "acme", DisplayName = "Acme", Status = "active",
                DbConnectionStringEnc = "ENC:PLAINTEXT:Host=acme-db;Database=acme",
            });
            db.SysTenants.Add(new SysTenant
            {
                ShortCode = "gone", DisplayName = "Gone", Status = "active", DeletedAt = DateTime.UtcNow,
                DbConnectionStringEnc = "ENC:PLAINTEXT:Host=gone-db",
            });
            await db.SaveChangesAsync();
        }

        var resolver = Resolver();
        Assert.Equal("Host=acme-db;Database=acme", await resolver.GetConnectionStringAsync("acme"));
        Assert.Equal(pg.ConnectionString, await resolver.GetConnectionStringAsync("gone"));
        Assert.Equal(pg.ConnectionString, await resolver.GetConnectionStringAsync("unknown"));
        await Assert.ThrowsAsync<ArgumentException>(() => resolver.GetConnectionStringAsync(" "));
    }
}
