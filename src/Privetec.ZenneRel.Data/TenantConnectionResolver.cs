/*
 * Finds the database connection string for a tenant by reading the encoded string from the
 * tenant's sys_tenants row that is not soft-deleted, through a fresh GlobalDbContext. When there
 * is no row or the column is empty, it falls back to the configured global connection string. The
 * result is then decoded by prefix: ENC:PLAINTEXT: values lose the marker, ENC:AES256GCM: values
 * are decrypted through EncryptedConfigValueParser, and anything else is returned unchanged.
 * Lookup errors are logged and rethrown, and each resolved string is logged only as a shortened
 * preview.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Data;

public sealed class TenantConnectionResolver
{
    private const string PlaintextPrefix = "ENC:PLAINTEXT:";
    private const string AesPrefix       = "ENC:AES256GCM:";

    private readonly ZenneRelConfig _config;
    private readonly IDbContextFactory<GlobalDbContext> _globalFactory;
    private readonly EncryptedConfigValueParser? _configParser;
    private readonly ILogger<TenantConnectionResolver> _logger;

    // configParser is optional; it is only needed for encrypted connection strings.
    public TenantConnectionResolver(
        ZenneRelConfig config,
        IDbContextFactory<GlobalDbContext> globalFactory,
        ILogger<TenantConnectionResolver> logger,
        EncryptedConfigValueParser? configParser = null)
    {
        _config = config;
        _globalFactory = globalFactory;
        _logger = logger;
        _configParser = configParser;
    }

    public async Task<string> GetConnectionStringAsync(
        string tenantId,
        CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(tenantId))
            throw new ArgumentException("tenantId must not be null or empty.", nameof(tenantId));

        string? raw = null;

        // The constructor does not check globalFactory, so with none given the lookup is skipped
        // and only the global string is used.
        if (_globalFactory is not null)
        {
            try
            {
                // Each call opens and disposes its own context, so the resolver holds no database
                // state between calls.
                await using GlobalDbContext globalDb = await _globalFactory.CreateDbContextAsync(ct);
                // tenantId is matched against ShortCode, and only the encoded column is selected.
                var tenant = await globalDb.SysTenants
                    .Where(t => t.ShortCode == tenantId && t.DeletedAt == null)
                    .Select(t => new { t.DbConnectionStringEnc })
                    .FirstOrDefaultAsync(ct);

                if (tenant is not null && !string.IsNullOrEmpty(tenant.DbConnectionStringEnc))
                    raw = tenant.DbConnectionStringEnc;
            }
            catch (Exception ex)
            {
                // The tenant may have its own database, so a failed or cancelled lookup
                // is surfaced rather than routed to the global connection string.
                _logger.LogWarning(ex,
                    "TenantConnectionResolver could not query sys_tenants for tenant {TenantId}.",
                    tenantId);
                throw;
            }
        }

        // A missing tenant row ends up here with the global string.
        var connectionString = raw
            ?? _config.Database.GlobalConnectionString;

        if (string.IsNullOrWhiteSpace(connectionString))
        {
            throw new InvalidOperationException(
                $"Could not resolve a database connection string for tenant '{tenantId}'. " +
                $"Ensure the tenant exists in sys_tenants or that " +
                $"database.globalConnectionString is set in zennerel.config.");
        }

        // The global fallback also goes through decoding, so it too may carry either prefix.
        return DecodeConnectionString(connectionString, tenantId);
    }

    // ── Helpers ───────────────────────────────────────────────────────────────

    private string DecodeConnectionString(string raw, string tenantId)
    {
        if (raw.StartsWith(PlaintextPrefix, StringComparison.Ordinal))
        {
            var plain = raw[PlaintextPrefix.Length..];
            _logger.LogDebug(
                "Resolved plaintext connection string for tenant {TenantId}: {Preview}",
                tenantId, DatabaseProviderFactory.SafeConnectionString(plain));
            return plain;
        }

        if (raw.StartsWith(AesPrefix, StringComparison.Ordinal))
        {
            if (_configParser is null)
                throw new InvalidOperationException(
                    $"Tenant '{tenantId}' has an AES-256-GCM-encrypted connection string " +
                    $"but no {nameof(EncryptedConfigValueParser)} is configured. " +
                    $"Ensure the CEK is initialised in the OS key store.");

            // The parser receives the whole value, prefix included, plus a per-tenant name such as
            // "tenant.acme.connection_string" for tenant "acme".
            var variable = $"tenant.{tenantId}.connection_string";
            var decrypted = _configParser.Parse(raw, variable);
            _logger.LogDebug(
                "Resolved AES-256-GCM-encrypted connection string for tenant {TenantId}: {Preview}",
                tenantId, DatabaseProviderFactory.SafeConnectionString(decrypted));
            return decrypted;
        }

        _logger.LogDebug(
            "Resolved connection string for tenant {TenantId}: {Preview}",
            tenantId, DatabaseProviderFactory.SafeConnectionString(raw));
        // A value with neither prefix is treated as a plain connection string, and because the
        // checks are ordinal this includes a prefix written in another letter case.
        return raw;
    }
}
