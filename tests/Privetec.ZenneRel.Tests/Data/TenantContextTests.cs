/*
 * Exercises the tenant side over the migrated fixture database. It checks that contexts from
 * TenantDbContextFactory stamp CreatedAt and UpdatedAt on save. It also checks that
 * TenantConnectionResolver takes a tenant's own connection string from sys_tenants or falls back
 * to the global one. Rows inserted here stay in the database the class shares.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Data.Migrations;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Tests.Data;

public sealed class TenantContextTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>
{
    private TenantConnectionResolver Resolver() => new(db.Config, db.Global, NullLogger<TenantConnectionResolver>.Instance);

    private TenantDbContextFactory Factory() => db.Tenant;

    [Fact]
    public async Task Saved_entities_are_stamped_on_insert_and_update()
    {
        var before = DateTime.UtcNow.AddSeconds(-1);
        await using (var ctx = await Factory().CreateDbContextForTenantAsync("default"))
        {
            Assert.Equal("default", ctx.TenantId);
            // CreatedAt starts at DateTime.MinValue, so the assert after the reload can only pass
            // if the save overwrote it.
            ctx.PamUsers.Add(new PamUser { Username = "alice", DisplayName = "Alice", CreatedAt = DateTime.MinValue });
            await ctx.SaveChangesAsync();
        }

        PamUser saved;
        await using (var ctx = await Factory().CreateDbContextForTenantAsync("default"))
        {
            saved = await ctx.PamUsers.SingleAsync(u => u.Username == "alice");
            Assert.True(saved.CreatedAt >= before);
            // On insert, both stamps receive the same value.
            Assert.Equal(saved.CreatedAt, saved.UpdatedAt);

            // The short delay keeps the update stamp strictly later than the insert stamp.
            await Task.Delay(20);
            saved.DisplayName = "Alice B";
            saved.CreatedAt = DateTime.UtcNow.AddYears(-1);
            await ctx.SaveChangesAsync();
        }

        await using (var ctx = await Factory().CreateDbContextForTenantAsync("default"))
        {
            var updated = await ctx.PamUsers.SingleAsync(u => u.Username == "alice");
            Assert.Equal("Alice B", updated.DisplayName);
            Assert.True(updated.UpdatedAt > updated.CreatedAt);
            // This compares against saved.UpdatedAt, so the earlier save must have written its new
            // stamp back onto the tracked entity. The 1 ms tolerance covers PostgreSQL storing
            // timestamps at microsecond precision.
            Assert.Equal(saved.UpdatedAt, updated.UpdatedAt, TimeSpan.FromMilliseconds(1));
        }
    }

    [Fact]
    public async Task Resolver_uses_the_tenants_own_string_else_the_global_one_and_strips_the_plaintext_prefix()
    {
        await using (var global = await db.Global.CreateDbContextAsync())
        {
            global.SysTenants.Add(new SysTenant
            {
                ShortCode = "acme", DisplayName = "Acme", Status = "active",
                DbConnectionStringEnc = "ENC:PLAINTEXT:Host=acme-db;Database=acme",
            });
            // A tenant with DeletedAt set is treated like an unknown one: its own string is
            // ignored and the global string is returned.
            global.SysTenants.Add(new SysTenant
            {
                ShortCode = "gone", DisplayName = "Gone", Status = "active", DeletedAt = DateTime.UtcNow,
                DbConnectionStringEnc = "ENC:PLAINTEXT:Host=gone-db",
            });
            await global.SaveChangesAsync();
        }

        var resolver = Resolver();
        Assert.Equal("Host=acme-db;Database=acme", await resolver.GetConnectionStringAsync("acme"));
        Assert.Equal(db.ConnectionString, await resolver.GetConnectionStringAsync("gone"));
        Assert.Equal(db.ConnectionString, await resolver.GetConnectionStringAsync("unknown"));
        // A blank tenant id throws rather than falling back to the global string.
        await Assert.ThrowsAsync<ArgumentException>(() => resolver.GetConnectionStringAsync(" "));
        // A lookup that can't finish is not answered with the global string.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => resolver.GetConnectionStringAsync("acme", new CancellationToken(true)));
    }
}
