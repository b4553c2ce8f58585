using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Data;

/// <summary>
/// Creates a <see cref="TenantDbContext"/> scoped to one tenant: the tenant's connection string
/// from <see cref="TenantConnectionResolver"/>, the provider of the configured database type from
/// <see cref="DatabaseProviderFactory"/>. Every call returns a new context that the caller disposes.
/// </summary>
public sealed class TenantDbContextFactory
{
    private readonly TenantConnectionResolver _resolver;
    private readonly DatabaseProviderFactory _providerFactory;
    private readonly ZenneRelConfig _config;

    public TenantDbContextFactory(
        TenantConnectionResolver resolver,
        DatabaseProviderFactory providerFactory,
        ZenneRelConfig config)
    {
        _resolver = resolver;
        _providerFactory = providerFactory;
        _config = config;
    }

    public async Task<TenantDbContext> CreateDbContextForTenantAsync(string tenantId, CancellationToken ct = default)
    {
        var connectionString = await _resolver.GetConnectionStringAsync(tenantId, ct);

        var options = new DbContextOptionsBuilder<TenantDbContext>();
        _providerFactory.ConfigureProvider(options, connectionString, _config.Database.DbType);

        var db = new TenantDbContext(options.Options);
        db.SetTenantId(tenantId);
        return db;
    }
}
