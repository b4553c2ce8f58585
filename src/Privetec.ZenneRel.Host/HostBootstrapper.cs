using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Migrations;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Logging;
using Privetec.ZenneRel.Infrastructure.Mtls;
using Serilog;

namespace Privetec.ZenneRel.Host;

/// <summary>
/// Runs the ZENNEREL startup sequence before Kestrel begins accepting connections.
/// Steps must execute in this exact order; a failure at any step aborts startup
/// with the appropriate exit code.
///
/// Step 1 — Load configuration (config file + env var overrides)
/// Step 2 — Configure logging (Serilog)
/// Step 3 — Validate configuration
/// Step 4 — Load and validate mTLS certificates (self-signed ones are generated if missing)
/// Step 5 — Connect to Global DB and test connection
/// Step 6 — Apply pending USMS global migrations
/// Step 7 — Apply pending tenant migrations
/// Step 8 — Seed the default tenant and admin user when an admin password hash is configured
/// </summary>
public static class HostBootstrapper
{
    // ── Entry point ──────────────────────────────────────────────────────────

    /// <summary>
    /// Executes the full startup sequence without starting Kestrel.
    /// Returns a populated <see cref="BootstrapResult"/> on success,
    /// or a failed result with the correct exit code on any step failure.
    /// </summary>
    public static async Task<BootstrapResult> RunPreflightAsync(
        string[] args,
        CancellationToken ct = default)
    {
        // ── Step 0: Minimal diagnostic logger for pre-Serilog steps ──────────
        using var diagFactory = LoggerFactory.Create(b => b.AddConsole());
        // Null until Step 1 succeeds; every later step dereferences it, so any load failure must
        // return before Step 2.
        ZenneRelConfig? config = null;

        // ── Step 1: Load configuration ────────────────────────────────────────
        try
        {
            var loader = new ZenneRelConfigLoader(diagFactory.CreateLogger<ZenneRelConfigLoader>());
            config = loader.Load();
        }
        catch (Exception ex)
        {
            // Serilog is not configured yet, so the failure goes straight to stderr as well as
            // into the result.
            Console.Error.WriteLine($"[ZENNEREL FATAL] Step 1 (Load configuration) failed: {ex.Message}");
            return BootstrapResult.Failure(3,
                $"Configuration load failed: {ex.Message}");
        }

        // ── Step 2: Configure logging ─────────────────────────────────────────
        try
        {
            // Creating the directory before building the logger keeps file sinks from failing on a
            // missing path; "auto" and empty values are left for the logging setup to resolve.
            EnsureLogDirectoryExists(config.Logging.LogBasePath);

            Log.Logger = LoggingBootstrap
                .ConfigureSerilog(new LoggerConfiguration(), config, "Production")
                .CreateLogger();
        }
        catch (Exception ex)
        {
            // Fall back to console if Serilog file sink config throws (e.g. log dir is read-only).
            Console.Error.WriteLine($"[ZENNEREL FATAL] Step 2 (Configure logging) failed: {ex.Message}");
            return BootstrapResult.Failure(3,
                $"Logging configuration failed: {ex.Message}");
        }

        // From here on, Log.Logger is the configured Serilog pipeline; the console diagnostic
        // factory is only used for Step 1.
        var log = Log.ForContext(typeof(HostBootstrapper));
        log.Information("ZENNEREL host starting. Version: {Version}.", GetVersion());

        // Post-Serilog logger for component loggers (config validator, cert loader, etc.)
        using var logFactory = LoggerFactory.Create(b => b.AddSerilog());

        // ── Step 3: Validate configuration ────────────────────────────────────
        log.Information("Step 3/6: Validating configuration...");
        // Validation runs after logging so its findings land in the configured sinks, and before
        // any certificate or database work that depends on the validated values.
        try
        {
            var validator = new ZenneRelConfigValidator(logFactory.CreateLogger<ZenneRelConfigValidator>());
            validator.Validate(config);
        }
        catch (ConfigurationValidationException ex)
        {
            // A validation exception carries a message meant for operators, so it is logged
            // without the stack trace; any other exception keeps the trace below.
            log.Fatal("Step 3 failed -- configuration invalid: {Message}", ex.Message);
            return BootstrapResult.Failure(3,
                $"Configuration invalid: {ex.Message}");
        }
        catch (Exception ex)
        {
            log.Fatal(ex, "Step 3 (Validate configuration) threw an unexpected exception.");
            return BootstrapResult.Failure(3,
                $"Configuration validation error: {ex.Message}");
        }

        log.Information("Configuration validated. NodeName: {NodeName}.", config.Node.NodeName);

        // ── Step 4: Load and validate mTLS certificates ───────────────────────
        log.Information("Step 4/6: Loading mTLS certificates...");
        try
        {
            // If ServiceCertBasePath isn't configured (fresh install), use defaults
            var certCheckPath = string.IsNullOrEmpty(config.Pki.ServiceCertBasePath)
                ? string.Empty
                : Path.Combine(config.Pki.ServiceCertBasePath, "health-service", "cert.pem");

            // Auto-generate self-signed certs if none exist
            if (string.IsNullOrEmpty(certCheckPath) || !File.Exists(certCheckPath))
            {
                log.Warning("No mTLS certificates found. Generating self-signed certificates...");

                // The certificate output directory is fixed per platform and does not follow any
                // configured path.
                var certsDir = OperatingSystem.IsWindows()
                    ? @"C:\ProgramData\Privetec\ZENNEREL\certs"
                    : "/etc/zennerel/certs";

                var result = SelfSignedCertificateGenerator.Generate(
                    nodeName: config.Node.NodeName,
                    outputBasePath: certsDir,
                    logger: logFactory.CreateLogger<CertificateLoader>());

                // Install CA cert to local trust store so health-service connections pass mTLS
                TrustStoreInstaller.InstallCaCert(
                    result.CaCertPath, logFactory.CreateLogger<CertificateLoader>());

                // Generate the callerallowlist.json for this node.
                // Written to the same directory as zennerel.config.
                var configDir = Path.GetDirectoryName(
                    Environment.GetEnvironmentVariable("ZENNEREL_CONFIG_PATH")
                    ?? (OperatingSystem.IsWindows()
                        ? @"C:\ProgramData\Privetec\ZENNEREL\zennerel.config"
                        : "/etc/zennerel/zennerel.config")) ?? ".";

                // The allowlist is only written when certificates are generated, so an existing
                // install keeps whatever allowlist it already has.
                CallerAllowlistGenerator.WriteToFile(
                    nodeName: config.Node.NodeName,
                    outputPath: Path.Combine(configDir, "callerallowlist.json"));

                // Update the in-memory config to use the newly generated certs
                config.Pki.CaCertPath = result.CaCertPath;
                // These assignments change only the in-memory config; the config file on disk
                // still holds the old values, so generation repeats on the next start unless the
                // file is updated elsewhere.
                config.Pki.IntermediateThumbprint = result.CaThumbprint;
                config.Pki.ServiceCertBasePath = result.ServiceCertBasePath;
                config.Pki.PkiMode = "selfsigned";

                log.Information("Self-signed certificates generated at {CertsPath}", certsDir);
            }

            // Now verify the certs can be loaded
            var finalCertPath = Path.Combine(config.Pki.ServiceCertBasePath, "health-service", "cert.pem");
            var finalKeyPath = Path.Combine(config.Pki.ServiceCertBasePath, "health-service", "key.pem");

            using var certLoader = new CertificateLoader(
                finalCertPath, finalKeyPath,
                logFactory.CreateLogger<CertificateLoader>());

            // Loading the certificate verifies that it is usable
            _ = certLoader.GetCertificate();
        }
        catch (Exception ex)
        {
            log.Fatal(ex, "Step 4 (Load mTLS certificates) failed.");
            return BootstrapResult.Failure(3,
                $"Certificate load failed: {ex.Message}");
        }

        log.Information("mTLS certificates loaded successfully.");

        // ── Steps 5 & 6: Database connection and USMS global migrations ───────
        GlobalDbContext? db      = null;
        // This flag decides which catch handles a failure: false means the connection stage failed
        // (exit code 1), true means migration or seeding failed (exit code 2).
        bool             dbReady = false;

        try
        {
            log.Information("Step 5/6: Connecting to Global Database (provider: {DbType})...",
                config.Database.DbType);

            var dbFactory  = new DatabaseProviderFactory(logFactory.CreateLogger<DatabaseProviderFactory>());
            // The connection string is used as written apart from a leading ENC:PLAINTEXT: marker;
            // no decryption happens here.
            var connString = StripEncPrefix(config.Database.GlobalConnectionString);

            var dbOptions = new Microsoft.EntityFrameworkCore.DbContextOptionsBuilder<GlobalDbContext>();
            dbFactory.ConfigureProvider(dbOptions, connString, config.Database.DbType);

            db = new GlobalDbContext(dbOptions.Options);

            var canConnect = await db.Database.CanConnectAsync(ct);
            if (!canConnect)
            {
                log.Fatal("Step 5 failed -- CanConnectAsync returned false. Provider: {DbType}.",
                    config.Database.DbType);
                return BootstrapResult.Failure(1,
                    $"Global Database connection test failed (provider: {config.Database.DbType}).");
            }

            log.Information("Global Database connection established.");
            dbReady = true;

            // ── Step 6: USMS global migrations ────────────────────────────────
            log.Information("Step 6/6: Running USMS global migrations...");

            var discovery = new MigrationDiscovery();
            var engine    = new MigrationEngine(
                discovery,
                logFactory.CreateLogger<MigrationEngine>(),
                appVersion: GetVersion());

            // Global migrations must be applied before tenant migrations in Step 7 and before
            // seeding in Step 8, which needs sys_tenants and pam_users.
            await engine.ApplyPendingMigrationsAsync(db, "global", config.Database.DbType, ct);

            var applied      = await engine.GetStatusAsync(db, "global", ct);
            // Takes the last entry of the applied list as the schema version, or "none" when
            // nothing has been applied.
            var schemaVersion = applied.Count > 0 ? applied[^1].MigrationId : "none";

            log.Information("USMS migrations complete. Schema version: {SchemaVersion}. Applied: {Count}.",
                schemaVersion, applied.Count);

            // ── Step 7: Tenant migrations (runs on every startup after USMS) ────
            log.Information("Step 7/8: Running tenant migrations...");
            await engine.ApplyPendingMigrationsAsync(db, "tenant", config.Database.DbType, ct);
            var tenantApplied = await engine.GetStatusAsync(db, "tenant", ct);
            log.Information("Tenant migrations complete. Applied: {Count}.", tenantApplied.Count);

            // ── Step 8: Seed default tenant and admin user ──
            if (config.Setup?.AdminPasswordHash is { Length: > 0 })
            {
                log.Information("Step 8: Seeding default tenant and admin user...");
                await SeedDefaultTenantAndAdminAsync(db, config, log, ct);
            }

            // The returned config carries any self-signed certificate paths set in Step 4.
            return BootstrapResult.Success(config, schemaVersion);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // Only a cancellation requested through ct lands here; an OperationCanceledException
            // from any other source falls through to the generic handlers.
            Log.Warning("Preflight cancelled.");
            return BootstrapResult.Failure(3, "Startup cancelled.");
        }
        catch (Exception ex) when (dbReady)
        {
            // dbReady means Step 5 passed — this is a migration or seeding failure
            log.Fatal(ex, "Step 6 (USMS migrations) failed.");
            return BootstrapResult.Failure(2,
                $"Migration failed: {ex.Message}");
        }
        catch (Exception ex)
        {
            log.Fatal(ex, "Step 5 (Connect to Global Database) failed.");
            return BootstrapResult.Failure(1,
                $"Global Database connection error: {ex.Message}");
        }
        finally
        {
            // The context is disposed on every exit path; only the config and schema version leave
            // this method.
            if (db is not null)
                await db.DisposeAsync();
        }
    }

    // ── Helpers ──────────────────────────────────────────────────────────────

    /// <summary>
    /// Ensures the configured log base path exists before Serilog opens its file sinks.
    /// Nothing is created when the path is empty or set to "auto".
    /// </summary>
    private static void EnsureLogDirectoryExists(string logBasePath)
    {
        if (string.IsNullOrWhiteSpace(logBasePath) || string.Equals(logBasePath, "auto", StringComparison.OrdinalIgnoreCase))
            return;

        Directory.CreateDirectory(logBasePath);
    }

    internal static string GetVersion()
    {
        // Try the explicit InformationalVersion first, then the assembly version
        var assembly = System.Reflection.Assembly.GetEntryAssembly();
        var informationalVersion = assembly?.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion;
        // Falls back to the assembly version, then to "0.0.0", so a version string is always
        // returned, even when there is no entry assembly.
        return informationalVersion ?? assembly?.GetName().Version?.ToString() ?? "0.0.0";
    }

    /// <summary>
    /// Installation scripts can write <c>ENC:PLAINTEXT:password</c> to indicate an unencrypted
    /// value. Strip the prefix before passing the connection string to EF Core.
    /// </summary>
    internal static string StripEncPrefix(string rawConnectionString)
    {
        const string prefix = "ENC:PLAINTEXT:";
        // The comparison is ordinal and case-sensitive, and only a leading prefix is removed. For
        // example, "ENC:PLAINTEXT:Server=x" becomes "Server=x".
        return rawConnectionString.StartsWith(prefix, StringComparison.Ordinal)
            ? rawConnectionString[prefix.Length..]
            : rawConnectionString;
    }

    /// <summary>
    /// Seeds a default tenant and admin user if none exist. Called after USMS + tenant
    /// migrations complete so the sys_tenants and pam_users tables exist.
    /// Idempotent — safe to run on every startup.
    /// </summary>
    private static async Task SeedDefaultTenantAndAdminAsync(
        GlobalDbContext db,
        Privetec.ZenneRel.Infrastructure.Configuration.ZenneRelConfig config,
        Serilog.ILogger log,
        CancellationToken ct)
    {
        // A seeding failure is logged and swallowed, so startup continues. An exception thrown
        // here never reaches the migration-failure handler.
        try
        {
            var now = DateTime.UtcNow;
            if (config.Database.DbType.Equals("postgresql", StringComparison.OrdinalIgnoreCase))
            {
                // PostgreSQL has no IF statement outside a function: each insert selects its row
                // only while it is missing.
                await db.Database.ExecuteSqlRawAsync(@"    INSERT INTO sys_tenants (id, short_code, display_name, status, provisioned_at, created_at, updated_at)
    SELECT {0}, {1}, {2}, {3}, {4}, {4}, {4}
    WHERE NOT EXISTS (SELECT 1 FROM sys_tenants WHERE short_code = {1})",
                    new object[] { Guid.NewGuid(), "default", "Default Tenant", "active", now }, ct);

                await db.Database.ExecuteSqlRawAsync(@"    INSERT INTO pam_users (id, username, display_name, email, password_hash,
        account_source, is_active, created_at, updated_at)
    SELECT {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {7}
    WHERE NOT EXISTS (SELECT 1 FROM pam_users WHERE username = {1} AND deleted_at IS NULL)",
                    new object[]
                    {
                        Guid.NewGuid(),
                        config.Setup.AdminUsername,
                        config.Setup.AdminDisplayName,
                        config.Setup.AdminEmail,
                        config.Setup.AdminPasswordHash,
                        "local",
                        true,
                        now,
                    },
                    ct);
            }
            else
            {
                // Seed default tenant
                await db.Database.ExecuteSqlRawAsync(@"    IF NOT EXISTS (SELECT 1 FROM sys_tenants WHERE short_code = 'default')
    INSERT INTO sys_tenants (short_code, display_name, db_server_id, db_name, status, created_at, updated_at)
    VALUES ('default', 'Default Tenant', NULL, NULL, 'active', GETUTCDATE(), GETUTCDATE())", ct);

                // Seed admin user
                await db.Database.ExecuteSqlRawAsync(@"    IF NOT EXISTS (SELECT 1 FROM pam_users WHERE username = {0} AND deleted_at IS NULL)
    INSERT INTO pam_users (id, username, display_name, email, password_hash,
        account_source, is_active, created_at, updated_at)
    VALUES (NEWID(), {0}, {1}, {2}, {3}, 'local', 1, GETUTCDATE(), GETUTCDATE())",
                    new object[]
                    {
                        config.Setup.AdminUsername,
                        config.Setup.AdminDisplayName,
                        config.Setup.AdminEmail,
                        config.Setup.AdminPasswordHash,
                    },
                    ct);
            }

            // The admin holds the roles that the administrators' endpoints ask for; the statement
            // is written once and translated for the dialect.
            await db.Database.ExecuteSqlRawAsync(MigrationDialectAdapter.Translate(@"    INSERT INTO pam_user_roles (id, user_id, role_id, assigned_by, assigned_at, created_at, updated_at)
    SELECT NEWID(), u.id, r.id, u.id, {1}, {1}, {1}
    FROM pam_users u CROSS JOIN pam_roles r
    WHERE u.username = {0} AND u.deleted_at IS NULL
      AND r.role_code IN ({2}, {3}, {4}, {5}, {6})
      AND NOT EXISTS (SELECT 1 FROM pam_user_roles ur WHERE ur.user_id = u.id AND ur.role_id = r.id)", config.Database.DbType),
                new object[] { config.Setup.AdminUsername, now, "pam_admin", "admin", "security_admin", "audit_reviewer", "msp_admin" },
                ct);

            log.Information("Default tenant and admin user '{Username}' seeded.", config.Setup.AdminUsername);
        }
        catch (Exception ex)
        {
            log.Warning(ex, "Failed to seed admin user. You can create one via the API after startup.");
        }
    }
}
