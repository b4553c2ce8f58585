using System.Net.Http.Json;
using System.Text.Json;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Host;
using Privetec.ZenneRel.Infrastructure.Mtls;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Host;

/// <summary>Tests that set process-wide environment variables (ZENNEREL_CONFIG_PATH) run one at a time.</summary>
[CollectionDefinition("ProcessEnvironment", DisableParallelization = true)]
public sealed class ProcessEnvironmentCollection;

[Collection("ProcessEnvironment")]
public sealed class HostTests(PgDatabase pg) : IClassFixture<PgDatabase>
{
    [Fact]
    public async Task Server_runs_its_preflight_then_answers_the_ping_and_a_grpc_health_call()
    {
        var dir = Directory.CreateTempSubdirectory("zennerel-host-").FullName;
        var certs = SelfSignedCertificateGenerator.Generate("node-t", Path.Combine(dir, "certs"));
        var grpcBase = RunningServer.FreeGrpcPortBase();
        var configPath = Path.Combine(dir, "zennerel.config");
        File.WriteAllText(configPath, JsonSerializer.Serialize(new
        {
            node = new { nodeName = "node-t", grpcPortBase = grpcBase, listenAddress = "127.0.0.1" },
            database = new { globalConnectionString = pg.ConnectionString, dbType = "postgresql" },
            pki = new { pkiMode = "selfsigned", caCertPath = certs.CaCertPath, serviceCertBasePath = certs.ServiceCertBasePath },
            logging = new { logBasePath = Path.Combine(dir, "logs") },
            setup = new { adminUsername = "admin", adminDisplayName = "Admin", adminEmail = "admin@example.test", adminPasswordHash = PasswordHasher.HashPassword("S3cret!pass") },
        }));
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", configPath);
        try
        {
            var preflight = await HostBootstrapper.RunPreflightAsync([]);
            Assert.True(preflight.IsSuccess, preflight.FailureMessage);
            Assert.Equal("20260101000100_core_global_schema", preflight.SchemaVersion);

            await using var app = await Program.BuildAsync([], preflight.Config!, preflight.SchemaVersion!);
            await app.StartAsync();
            try
            {
                using var http = new HttpClient();
                var ping = await http.GetFromJsonAsync<JsonElement>($"http://127.0.0.1:{Program.RestPort}/system/health/ping");
                Assert.Equal("ok", ping.GetProperty("status").GetString());

                using var channel = GrpcChannel.ForAddress($"http://127.0.0.1:{grpcBase + 7}");
                var health = new HealthService.HealthServiceClient(channel);
                GetClusterStateResponse state;
                var deadline = DateTime.UtcNow.AddSeconds(10);
                do
                {
                    state = await health.GetClusterStateAsync(new GetClusterStateRequest());
                } while (state.Nodes.Count == 0 && DateTime.UtcNow < deadline && await Task.Delay(200).ContinueWith(_ => true));
                Assert.Equal("node-t", Assert.Single(state.Nodes).NodeName);
            }
            finally
            {
                await app.StopAsync();
            }

            // A second start applies nothing, and the seeded admin holds the administrator roles.
            Assert.True((await HostBootstrapper.RunPreflightAsync([])).IsSuccess);
            await using var db = new GlobalDbContext(new DbContextOptionsBuilder<GlobalDbContext>().UseNpgsql(pg.ConnectionString).Options);
            Assert.Equal(2, await db.SysSchemaMigrations.CountAsync());
            Assert.Equal("active", (await db.SysTenants.SingleAsync(t => t.ShortCode == "default")).Status);
            var roles = await db.Database.SqlQueryRaw<string>(
                "SELECT r.role_code AS \"Value\" FROM pam_user_roles ur JOIN pam_users u ON u.id = ur.user_id JOIN pam_roles r ON r.id = ur.role_id WHERE u.username = 'admin'")
                .ToListAsync();
            Assert.Equal(["admin", "audit_reviewer", "msp_admin", "pam_admin", "security_admin"], roles.Order());
        }
        finally
        {
            Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", null);
            Serilog.Log.CloseAndFlush();
            Directory.Delete(dir, recursive: true);
        }
    }
}
