/*
 * Points an Entity Framework Core options builder at SQL Server or PostgreSQL, chosen by a
 * case-insensitive database type name. Both providers get three connection retries with at most
 * five seconds between them, and any other name throws UnsupportedDatabaseTypeException. It also
 * builds the shortened connection-string preview that both it and TenantConnectionResolver write
 * to debug logs in place of the full string.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Infrastructure;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Data;

public sealed class DatabaseProviderFactory
{
    private readonly ILogger<DatabaseProviderFactory> _logger;

    public DatabaseProviderFactory(ILogger<DatabaseProviderFactory> logger)
    {
        _logger = logger;
    }

    public DbContextOptionsBuilder ConfigureProvider(
        DbContextOptionsBuilder builder,
        string connectionString,
        string dbType)
    {
        var safe = SafeConnectionString(connectionString);

        // dbType must not be null, because it is lowered before matching, so "MSSQL" and
        // "PostgreSql" match too.
        switch (dbType.ToLowerInvariant())
        {
            case "mssql":
                _logger.LogDebug("Configuring MSSQL provider. Connection: {ConnectionString}", safe);
                builder.UseSqlServer(connectionString, options =>
                {
                    options.EnableRetryOnFailure(maxRetryCount: 3,
                        maxRetryDelay: TimeSpan.FromSeconds(5),
                        errorNumbersToAdd: null);
                });
                break;
            case "postgresql":
                _logger.LogDebug("Configuring PostgreSQL provider. Connection: {ConnectionString}", safe);
                builder.UseNpgsql(connectionString, options =>
                {
                    options.EnableRetryOnFailure(maxRetryCount: 3,
                        maxRetryDelay: TimeSpan.FromSeconds(5),
                        errorCodesToAdd: null);
                });
                break;
            case "mysql":
                throw new UnsupportedDatabaseTypeException("mysql");
            default:
                throw new UnsupportedDatabaseTypeException(dbType);
        }

        return builder;
    }

    public static string SafeConnectionString(string connectionString)
    {
        if (string.IsNullOrEmpty(connectionString))
            return "(empty)";
        var len = Math.Min(connectionString.Length, 20);
        // Keeps at most the first 20 characters, so a 12-character string comes back whole plus
        // "***" and a 50-character one comes back as its first 20 plus "***".
        return connectionString[..len] + "***";
    }
}
