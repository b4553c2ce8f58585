using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Host;
using Privetec.ZenneRel.Infrastructure.Mtls;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Tests.Data;

namespace Privetec.ZenneRel.Tests.Host;

/// <summary>
/// The server started in-process as its program does (preflight on a config file, then
/// Program.BuildAsync) on a fresh PostgreSQL database, with the seeded admin "admin" and a user "bob"
/// who holds no role. Logs go to the default location (/var/log/zennerel) the portal's viewer reads.
/// </summary>
public sealed class RunningServer : IAsyncLifetime
{
    public const string AdminPassword = "S3cret!admin";
    public const string BobPassword = "S3cret!bob";
    public static readonly string BaseUrl = $"http://127.0.0.1:{Program.RestPort}";

    private readonly MigratedDatabase _db = new();
    private readonly string _dir = Directory.CreateTempSubdirectory("zennerel-server-").FullName;
    private Microsoft.AspNetCore.Builder.WebApplication? _app;

    public string ConfigPath => Path.Combine(_dir, "zennerel.config");
    public int GrpcPortBase { get; private set; }
    public MigratedDatabase Db => _db;

    /// <summary>A base port with the twelve gRPC ports above it free on 127.0.0.1.</summary>
    public static int FreeGrpcPortBase()
    {
        for (var attempt = 0; ; attempt++)
        {
            var basePort = Random.Shared.Next(20000, 40000);
            var listeners = new List<TcpListener>();
            try
            {
                for (var i = 0; i < 12; i++)
                {
                    var l = new TcpListener(IPAddress.Loopback, basePort + i);
                    l.Start();
                    listeners.Add(l);
                }
                return basePort;
            }
            catch (SocketException) when (attempt < 20) { }
            finally { listeners.ForEach(l => l.Stop()); }
        }
    }

    public async Task InitializeAsync()
    {
        await _db.InitializeAsync();
        var certs = SelfSignedCertificateGenerator.Generate("node-p", Path.Combine(_dir, "certs"));
        GrpcPortBase = FreeGrpcPortBase();
        File.WriteAllText(ConfigPath, JsonSerializer.Serialize(new
        {
            node = new { nodeName = "node-p", grpcPortBase = GrpcPortBase, listenAddress = "127.0.0.1" },
            database = new { globalConnectionString = _db.ConnectionString, dbType = "postgresql" },
            pki = new { pkiMode = "selfsigned", caCertPath = certs.CaCertPath, serviceCertBasePath = certs.ServiceCertBasePath },
            setup = new { adminUsername = "admin", adminDisplayName = "Admin", adminEmail = "admin@example.test", adminPasswordHash = PasswordHasher.HashPassword(AdminPassword) },
        }));
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", ConfigPath);

        var preflight = await HostBootstrapper.RunPreflightAsync([]);
        Assert.True(preflight.IsSuccess, preflight.FailureMessage);
        await new UserRepository(_db.Tenant, NullLogger<UserRepository>.Instance).CreateUserAsync(
            new PamUser { Username = "bob", DisplayName = "Bob", PasswordHash = PasswordHasher.HashPassword(BobPassword) }, "default", default);
        _app = await Program.BuildAsync([], preflight.Config!, preflight.SchemaVersion!);
        await _app.StartAsync();
    }

    public async Task DisposeAsync()
    {
        if (_app is not null)
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", null);
        Serilog.Log.CloseAndFlush();
        await _db.DisposeAsync();
        Directory.Delete(_dir, recursive: true);
    }

    /// <summary>Signs in through POST /portal/login; the client then sends the session cookie.</summary>
    public async Task<HttpClient> LoginAsync(string username, string password)
    {
        var http = new HttpClient { BaseAddress = new Uri(BaseUrl) };
        var response = await http.PostAsJsonAsync("/portal/login", new { username, password });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The cookie is marked Secure, which a plain-HTTP client would not send back on its own.
        var cookie = response.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith("zennerel_session="));
        http.DefaultRequestHeaders.Add("Cookie", cookie[..cookie.IndexOf(';')]);
        return http;
    }
}
