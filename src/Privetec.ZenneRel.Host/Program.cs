/*
 * Starts the server process. Main either runs the diagnostic and exits, or runs the preflight and
 * hands its config and schema version to BuildAsync, which then runs the app until shutdown.
 * BuildAsync opens one Kestrel listener for REST plus one HTTP/2 listener for each entry in
 * HealthServiceImpl.ServiceOffsets. It then registers config sections, data, cache, keys,
 * repositories, services, gRPC services and hosted workers, and maps the endpoints. MapGrpc finds
 * each gRPC service's port by looking its name up in that same offsets map, so the names passed to
 * it must match the map's entries.
 */
using System.Net;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Migrations;
using Privetec.ZenneRel.Infrastructure;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.Api;
using Privetec.ZenneRel.Services.Diagnostics;
using Privetec.ZenneRel.Services.HaManager;
using Serilog;

namespace Privetec.ZenneRel.Host;

/// <summary>
/// The server (program <c>zennerel</c>): runs the preflight, then serves the REST API on port 7101
/// and each gRPC service on GrpcPortBase plus its offset, with the background workers.
/// </summary>
public static class Program
{
    /// <summary>REST API and portal port.</summary>
    public const int RestPort = 7101;

    /// <summary>
    /// The returned int is the process exit code: 0 after diagnose or a normal shutdown, otherwise
    /// the preflight's own code.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        // `zennerel diagnose [--json]`: the health-check diagnostic over this node's config, then exit.
        if (args.FirstOrDefault() == "diagnose")
        {
            // A threshold of Trace sends every console log line to standard error rather than
            // standard output.
            using var logs = LoggerFactory.Create(b => b.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace));
            var engine = new DiagnosticEngine(new ZenneRelConfigLoader(logs.CreateLogger<ZenneRelConfigLoader>()).Load(), logs.CreateLogger<DiagnosticEngine>());
            // The flag is found anywhere in args, not only right after "diagnose". This path
            // returns 0 whatever the diagnostic found.
            await DiagnosticCli.RunAsync(engine, args.Contains("--json"), CancellationToken.None);
            return 0;
        }

        // The null-forgiving operators below rely on a successful preflight having set both Config
        // and SchemaVersion.
        var preflight = await HostBootstrapper.RunPreflightAsync(args);
        if (!preflight.IsSuccess)
        {
            // On failure nothing is built or listened on; the message goes to standard error and
            // the preflight's exit code is returned.
            Console.Error.WriteLine($"[ZENNEREL FATAL] {preflight.FailureMessage}");
            return preflight.ExitCode;
        }

        var app = await BuildAsync(args, preflight.Config!, preflight.SchemaVersion!);
        // RunAsync completes only when the host shuts down.
        await app.RunAsync();
        return 0;
    }

    /// <summary>Registers the services over the preflight's config and maps the endpoints.</summary>
    public static async Task<WebApplication> BuildAsync(string[] args, ZenneRelConfig config, string schemaVersion)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Host.UseSerilog();
        var services = builder.Services;

        // IPAddress.Parse accepts only a literal address. A host name such as "localhost" throws
        // FormatException, which aborts startup.
        var listen = IPAddress.Parse(config.Node.ListenAddress);
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            // The REST listener keeps Kestrel's default protocols. Only the gRPC listeners are
            // restricted to HTTP/2.
            kestrel.Listen(listen, RestPort);
            // One gRPC port per service, GrpcPortBase plus HealthServiceImpl's offset; gRPC needs HTTP/2.
            foreach (var (_, offset) in HealthServiceImpl.ServiceOffsets)
                kestrel.Listen(listen, config.Node.GrpcPortBase + offset, o => o.Protocols = HttpProtocols.Http2);
        });

        // Configuration and its sections, as the constructors ask for them.
        services.AddSingleton(config);
        // Each section is registered as its own singleton, the same object held by config, so a
        // constructor can ask for just its section.
        services.AddSingleton(config.Node);
        services.AddSingleton(config.Database);
        services.AddSingleton(config.Auth);
        services.AddSingleton(config.Lvs);
        services.AddSingleton(config.Modules);
        services.AddSingleton(config.Recordings);
        services.AddSingleton(config.Notif);
        services.AddSingleton(config.Redis);
        services.AddSingleton(config.Cluster);
        services.AddSingleton(config.Siem);
        services.AddSingleton(config.Ai);
        services.AddSingleton(config.BreakGlass);
        // The schema version string is wrapped in a type so it can be injected without colliding
        // with other string registrations.
        services.AddSingleton(new SchemaVersion(schemaVersion));

        // Data: the global context factory, then per-tenant contexts through the resolver.
        services.AddSingleton<DatabaseProviderFactory>();
        // The options lambda runs when a context is configured, not here. The connection string
        // passes through StripEncPrefix before the provider sees it.
        services.AddDbContextFactory<GlobalDbContext>((sp, options) =>
            sp.GetRequiredService<DatabaseProviderFactory>().ConfigureProvider(options,
                HostBootstrapper.StripEncPrefix(config.Database.GlobalConnectionString), config.Database.DbType));
        services.AddSingleton<EncryptedConfigValueParser>();
        services.AddSingleton<TenantConnectionResolver>();
        services.AddSingleton<TenantDbContextFactory>();
        services.AddSingleton<MigrationDiscovery>();
        services.AddSingleton<MigrationEngine>();

        // Cache: Redis when configured, else this node's memory.
        if (config.Redis.Enabled)
        {
            // The factory runs on first resolution, so a failed Redis connection surfaces when the
            // cache provider is first built, not during BuildAsync.
            services.AddSingleton<StackExchange.Redis.IConnectionMultiplexer>(_ =>
                StackExchange.Redis.ConnectionMultiplexer.Connect(config.Redis.ConnectionString));
            services.AddSingleton<IDistributedCacheProvider, RedisCacheProvider>();
        }
        else
        {
            services.AddSingleton<IDistributedCacheProvider, InMemoryCacheProvider>();
        }

        // Keys: the JWT key manager is initialised here once and registered as that instance, as
        // AddZenneRelJwtAuth resolves it from a provider of its own.
        using var keyLogs = LoggerFactory.Create(b => b.AddSerilog());
        // Only CekNotFoundException is tolerated. Any other failure of InitialiseAsync propagates
        // out of BuildAsync and stops startup.
        var cek = CekManager.Create(keyLogs.CreateLogger<CekManager>());
        try
        {
            // Only AES-encrypted connection strings need the CEK; without one, plaintext ones still work.
            await cek.InitialiseAsync();
        }
        catch (CekNotFoundException ex)
        {
            Log.Warning("{Reason}", ex.Message);
        }
        services.AddSingleton<ICekManager>(cek);
        var jwtKeys = JwtSigningKeyManager.Create(config.Auth, keyLogs.CreateLogger<JwtSigningKeyManager>());
        // Not wrapped in a try: a JWT key that cannot be initialised aborts startup.
        await jwtKeys.InitialiseAsync();
        services.AddSingleton<IJwtSigningKeyManager>(jwtKeys);
        var keks = KekManager.Create(keyLogs.CreateLogger<KekManager>());
        // The "default" KEK is loaded or created before the host starts. The vault proxy
        // registered below is given the same "default" name.
        await keks.GetOrCreateKekAsync("default");
        services.AddSingleton<IKekManager>(keks);
        // Registered as the RsaSecurityKey singleton, whichever key LicensePublicKey returns.
        services.AddSingleton(LicensePublicKey());
        services.AddSingleton<SessionTokenService>();

        // Repositories.
        services.AddSingleton<INodeRepository, NodeRepository>();
        services.AddSingleton<ITenantRepository, TenantRepository>();
        services.AddSingleton<ILicenseRepository, LicenseRepository>();
        services.AddSingleton<ILvsCheckinRepository, LvsCheckinRepository>();
        services.AddSingleton<IUserRepository, UserRepository>();
        services.AddSingleton<IMfaRepository, MfaRepository>();
        services.AddSingleton<IResourceRepository, ResourceRepository>();
        services.AddSingleton<IVaultRepository, VaultRepository>();
        services.AddSingleton<IWorkflowRepository, WorkflowRepository>();
        services.AddSingleton<IApprovalRepository, ApprovalRepository>();
        services.AddSingleton<IAccessRepository, AccessRepository>();
        services.AddSingleton<ISessionRepository, SessionRepository>();
        services.AddSingleton<IAuditRepository, AuditRepository>();
        services.AddSingleton<IAuditQueryRepository, AuditQueryRepository>();
        services.AddSingleton<IModuleRepository, ModuleRepository>();
        services.AddSingleton<INotifRepository, NotifRepository>();
        services.AddSingleton<IOutboxRepository, OutboxRepository>();
        services.AddSingleton<IRagRepository, RagRepository>();

        // Services.
        services.AddHttpClient("notif", c => c.Timeout = TimeSpan.FromSeconds(config.Notif.HttpTimeoutSeconds));
        // The timeout is given in seconds, e.g. HttpTimeoutSeconds 30 gives 30 s. A value of 0 or
        // less is rejected by HttpClient when the client is created.
        services.AddSingleton<INotifDispatcher, NotifDispatcher>();
        services.AddHttpClient("siem", c => c.Timeout = TimeSpan.FromSeconds(config.Siem.HttpTimeoutSeconds));
        services.AddSingleton<ISiemForwarder, SiemForwarder>();
        services.AddSingleton<INotificationSender, NotificationSender>();
        services.AddSingleton<IAuditWriter, AuditWriter>();
        services.AddSingleton<ITenantProvider, SingleTenantProvider>();
        services.AddSingleton<PreAuthStore>();
        services.AddSingleton<ILeaderElectionService, LeaderElectionService>();
        services.AddSingleton<ClusterSafetyService>();
        services.AddSingleton<VipFailoverService>();
        services.AddSingleton<HaControllerService>();
        services.AddSingleton<BreakGlassAccountService>();
        services.AddSingleton<PolicyEvaluationEngine>();
        services.AddSingleton<RiskScoringService>();
        services.AddSingleton<ITimeValidationService, TimeValidationService>();
        services.AddSingleton<CredentialRotationService>();
        // The AI provider, only when configured: without it risk scoring stays rule-based.
        if (config.Ai.Enabled)
        {
            // EmbeddingWorker runs only alongside the AI provider, so with AI disabled neither is
            // registered.
            services.AddSingleton<IAiProvider, HttpAiProvider>();
            services.AddHostedService<EmbeddingWorker>();
        }
        services.AddSingleton<ModuleProcessRegistry>();
        // The vault proxy serves ModuleManagerServiceImpl the "dra" and "pa" accounts of any tenant.
        services.AddSingleton<IModuleCredentialService>(sp => new ModuleVaultClientProxy(
            sp.GetRequiredService<IVaultRepository>(), sp.GetRequiredService<IKekManager>(), ["dra", "pa"],
            "default", "module-manager", sp.GetRequiredService<ILogger<ModuleVaultClientProxy>>()));

        // gRPC services, each also injectable as its concrete type.
        services.AddSingleton<LicenseGatingInterceptor>();
        // A global interceptor: every call to every mapped gRPC service passes through
        // LicenseGatingInterceptor first.
        services.AddGrpc(o => o.Interceptors.Add<LicenseGatingInterceptor>());
        services.AddSingleton<HealthServiceImpl>();
        services.AddSingleton<AuthServiceImpl>();
        services.AddSingleton<AuditServiceImpl>();
        services.AddSingleton<SessionRecordingServiceImpl>();
        services.AddSingleton<AccessServiceImpl>();
        // The base type resolves to the AccessServiceImpl singleton itself, so both registrations
        // share one instance.
        services.AddSingleton<Privetec.ZenneRel.V1.AccessService.AccessServiceBase>(sp => sp.GetRequiredService<AccessServiceImpl>());
        services.AddSingleton<WorkflowServiceImpl>();
        services.AddSingleton<LicenseServiceImpl>();
        services.AddSingleton<ModuleManagerServiceImpl>();
        // The executor is the module manager instance. Because it is registered,
        // CredentialRotationService receives a non-null executor here.
        services.AddSingleton<IModuleOperationExecutor>(sp => sp.GetRequiredService<ModuleManagerServiceImpl>());
        services.AddSingleton<NotifServiceImpl>();

        // Background workers.
        services.AddHostedService<NodeRegistrationService>();
        // Hosted services are started in the order they are registered.
        services.AddHostedService<LeaderElectionWorker>();
        services.AddHostedService<HeartbeatWorker>();
        services.AddHostedService<UsmsPeriodicValidator>();
        services.AddHostedService<RevokeExpiredGrantsScheduler>();
        services.AddHostedService<OutboxProcessor>();
        services.AddHostedService<GrantExpiryNotificationService>();
        services.AddHostedService<HaAgentService>();
        services.AddHostedService<CredentialRotationScheduler>();
        // The factory makes the hosted VipFailoverService the same singleton other services
        // resolve, instead of a second instance.
        services.AddHostedService(sp => sp.GetRequiredService<VipFailoverService>());

        // REST.
        services.AddControllers().AddApplicationPart(typeof(ResourcesController).Assembly);
        services.AddZenneRelJwtAuth(config.Auth);

        var app = builder.Build();
        // The cookie bridge runs before UseAuthentication, so whatever it sets on the request is
        // seen when the caller is authenticated.
        app.UseCookieToJwtBridge();
        app.UseAuthentication();
        app.UseAuthorization();
        // Controllers match only requests whose Host header names port 7101, so calls arriving
        // with a gRPC port do not reach them.
        app.MapControllers().RequireHost($"*:{RestPort}");
        HealthPingEndpoint.Map(app);
        // Each name must appear exactly once in ServiceOffsets. Otherwise Single throws
        // InvalidOperationException here and startup fails.
        MapGrpc<HealthServiceImpl>(app, config, "health-service");
        MapGrpc<AuthServiceImpl>(app, config, "auth-service");
        MapGrpc<AuditServiceImpl>(app, config, "audit-service");
        MapGrpc<SessionRecordingServiceImpl>(app, config, "session-recording-service");
        MapGrpc<WorkflowServiceImpl>(app, config, "workflow-service");
        MapGrpc<AccessServiceImpl>(app, config, "access-service");
        MapGrpc<LicenseServiceImpl>(app, config, "license-service");
        MapGrpc<ModuleManagerServiceImpl>(app, config, "module-manager-service");
        MapGrpc<NotifServiceImpl>(app, config, "notification-service");
        // The app is returned built but not started; Main runs it.
        return app;
    }

    /// <summary>Serves the gRPC service on its own port: GrpcPortBase plus its offset in HealthServiceImpl's map.</summary>
    private static void MapGrpc<TService>(WebApplication app, ZenneRelConfig config, string name) where TService : class =>
        app.MapGrpcService<TService>().RequireHost(
            $"*:{config.Node.GrpcPortBase + HealthServiceImpl.ServiceOffsets.Single(s => s.Name == name).Offset}");

    /// <summary>
    /// The vendor's licence public key, embedded in Privetec.ZenneRel.Core. That assembly is not
    /// part of this build, so without it the key holds no key material at all: every licence
    /// token then fails verification and is refused.
    /// </summary>
    private static RsaSecurityKey LicensePublicKey()
    {
        // Any exception from reading the embedded key is caught, so a missing key does not stop
        // startup.
        try
        {
            return LicenseTokenParser.EmbeddedPublicKey;
        }
        catch (Exception ex)
        {
            Log.Warning("Licence public key not available ({Reason}); every licence token will be refused.", ex.Message);
            // An RSA key with an empty modulus and exponent, so no licence token can verify
            // against it.
            return new RsaSecurityKey(new RSAParameters { Modulus = [], Exponent = [] });
        }
    }
}
