using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Services;

namespace Privetec.ZenneRel.Tests.Host;

/// <summary>The portal and REST endpoints, through the running server, signed in as the seeded admin.</summary>
[Collection("ProcessEnvironment")]
public sealed class PortalApiTests(RunningServer server) : IClassFixture<RunningServer>
{
    private static async Task<JsonElement> JsonAsync(HttpResponseMessage response, HttpStatusCode expected = HttpStatusCode.OK)
    {
        Assert.Equal(expected, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task Login_me_roles_and_logout()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        var me = await JsonAsync(await admin.GetAsync("/portal/me"));
        Assert.Equal("admin", me.GetProperty("username").GetString());
        Assert.Equal("default", me.GetProperty("tenantId").GetString());
        Assert.Contains("pam_admin", me.GetProperty("roles").EnumerateArray().Select(r => r.GetString()));

        using var anonymous = new HttpClient { BaseAddress = new Uri(RunningServer.BaseUrl) };
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsJsonAsync("/portal/login", new { username = "admin", password = "wrong" })).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("/portal/me")).StatusCode);

        // An admin-only endpoint: 200 for the admin, 403 for a user without the role.
        var cluster = await JsonAsync(await admin.GetAsync("/api/v1/admin/cluster"));
        Assert.Equal("node-p", cluster.GetProperty("currentLeader").GetString());
        Assert.Contains(cluster.GetProperty("nodes").EnumerateArray(), n => n.GetProperty("nodeName").GetString() == "node-p");
        using var bob = await server.LoginAsync("bob", RunningServer.BobPassword);
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.GetAsync("/api/v1/admin/cluster")).StatusCode);

        var logout = await admin.PostAsync("/portal/logout", null);
        Assert.Equal(HttpStatusCode.OK, logout.StatusCode);
        Assert.Contains(logout.Headers.GetValues("Set-Cookie"), c => c.StartsWith("zennerel_session=;"));
    }

    [Fact]
    public async Task Resources_are_created_read_back_and_refused_without_their_fields()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        var created = await JsonAsync(await admin.PostAsJsonAsync("/api/v1/resources", new
        {
            displayName = "db01", resourceType = "database", moduleId = "sample.recording", connectionTarget = "db01:5432",
            metadata = new { site = "a" }, criticalityTier = 2,
        }), HttpStatusCode.Created);
        var id = created.GetProperty("resourceId").GetString();

        var read = await JsonAsync(await admin.GetAsync($"/api/v1/resources/{id}"));
        Assert.Equal(("db01", "{\"site\":\"a\"}"), (read.GetProperty("displayName").GetString(), read.GetProperty("metadataJson").GetString()));
        var missing = await JsonAsync(await admin.PostAsJsonAsync("/api/v1/resources", new { moduleId = "m" }), HttpStatusCode.BadRequest);
        Assert.Equal("invalid_request", missing.GetProperty("error").GetString());
    }

    [Fact]
    public async Task Reports_answer_each_report()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        foreach (var report in new[] { "active-grants", "expiring-grants", "overdue-reviews", "user-access" })
        {
            var body = await JsonAsync(await admin.GetAsync($"/api/v1/reports/{report}"));
            Assert.Equal(report.Replace('-', '_'), body.GetProperty("reportType").GetString());
        }

        // A user without a role reads their own access, not another user's.
        using var bob = await server.LoginAsync("bob", RunningServer.BobPassword);
        Assert.Equal(HttpStatusCode.OK, (await bob.GetAsync("/api/v1/reports/user-access")).StatusCode);
        var adminId = (await JsonAsync(await admin.GetAsync("/portal/me"))).GetProperty("id").GetString();
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.GetAsync($"/api/v1/reports/user-access?userId={adminId}")).StatusCode);
    }

    [Fact]
    public async Task Requests_and_grants_are_listed_by_status()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        var resourceId = (await JsonAsync(await admin.PostAsJsonAsync("/api/v1/resources", new
        {
            displayName = "db03", resourceType = "database", moduleId = "sample.recording", connectionTarget = "db03:5432", criticalityTier = 2,
        }), HttpStatusCode.Created)).GetProperty("resourceId").GetString()!;
        using var bob = await server.LoginAsync("bob", RunningServer.BobPassword);
        var requestId = (await JsonAsync(await bob.PostAsJsonAsync("/api/v1/requests", new
        {
            items = new[] { new { resourceId, durationMinutes = 30 } }, justification = "listing",
        }), HttpStatusCode.Created)).GetProperty("requestId").GetString();
        var bobId = Guid.Parse((await JsonAsync(await bob.GetAsync("/portal/me"))).GetProperty("id").GetString()!);
        var grant = new AccessGrant { Id = Guid.NewGuid(), RequestItemId = Guid.NewGuid(), UserId = bobId, ResourceId = Guid.Parse(resourceId), Status = "revoked", ExpiresAt = DateTime.UtcNow };
        await new AccessRepository(server.Db.Tenant).CreateGrantAsync(grant, "default", default);

        async Task<IEnumerable<string?>> Listed(string path, string idName) =>
            (await JsonAsync(await admin.GetAsync(path))).EnumerateArray().Select(e => e.GetProperty(idName).GetString());
        Assert.Contains(requestId, await Listed("/api/v1/requests?status=pending", "requestId"));
        Assert.DoesNotContain(requestId, await Listed("/api/v1/requests?status=cancelled", "requestId"));
        Assert.Contains(grant.Id.ToString(), await Listed("/api/v1/grants?status=revoked", "grantId"));
        Assert.DoesNotContain(grant.Id.ToString(), await Listed("/api/v1/grants?status=active", "grantId"));
    }

    [Fact]
    public async Task Compliance_exports_each_framework_and_records_an_attestation()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        foreach (var framework in new[] { "soc2", "iso27001", "sox", "pci" })
        {
            var response = await admin.GetAsync($"/api/v1/compliance/{framework}");
            Assert.Equal("application/zip", response.Content.Headers.ContentType!.MediaType);
            using var zip = new ZipArchive(await response.Content.ReadAsStreamAsync());
            Assert.Contains(zip.Entries, e => e.FullName == "01_metadata.json");
            Assert.Contains(zip.Entries, e => e.FullName == "99_integrity.json");
        }
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("/api/v1/compliance/hipaa")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync("/api/v1/compliance/soc2/attest", new { comments = "reviewed" })).StatusCode);
    }

    [Fact]
    public async Task Msp_tenants_are_created_listed_read_changed_and_deleted()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        var created = await JsonAsync(await admin.PostAsJsonAsync("/api/v1/msp/tenants", new { shortCode = "acme", displayName = "Acme", contactEmail = "ops@acme.test", dbType = "postgresql" }), HttpStatusCode.Created);
        var id = created.GetProperty("tenant_id").GetString();
        Assert.Equal(HttpStatusCode.Conflict, (await admin.PostAsJsonAsync("/api/v1/msp/tenants", new { shortCode = "acme", displayName = "Again" })).StatusCode);

        var list = await JsonAsync(await admin.GetAsync("/api/v1/msp/tenants"));
        Assert.Contains(list.GetProperty("tenants").EnumerateArray(), t => t.GetProperty("short_code").GetString() == "acme");
        Assert.Equal(HttpStatusCode.OK, (await admin.PatchAsJsonAsync($"/api/v1/msp/tenants/{id}", new { displayName = "Acme Ltd", status = "suspended", suspensionReason = "unpaid" })).StatusCode);
        var read = await JsonAsync(await admin.GetAsync($"/api/v1/msp/tenants/{id}"));
        Assert.Equal(("Acme Ltd", "suspended", "unpaid"), (read.GetProperty("name").GetString(), read.GetProperty("status").GetString(), read.GetProperty("suspension_reason").GetString()));

        var deleted = await JsonAsync(await admin.DeleteAsync($"/api/v1/msp/tenants/{id}"));
        Assert.Equal("deletion_pending", deleted.GetProperty("status").GetString());
        Assert.DoesNotContain((await JsonAsync(await admin.GetAsync("/api/v1/msp/tenants"))).GetProperty("tenants").EnumerateArray(),
            t => t.GetProperty("short_code").GetString() == "acme");
    }

    [Fact]
    public async Task Portal_dashboard_log_viewer_siem_targets_and_vault_accounts()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        Assert.Equal(0, (await JsonAsync(await admin.GetAsync("/portal/dashboard"))).GetProperty("activeGrantCount").GetInt32());
        Assert.Equal(0, (await JsonAsync(await admin.GetAsync("/api/v1/vault/service-accounts"))).GetArrayLength());

        // The server's own log files.
        var files = await JsonAsync(await admin.GetAsync("/portal/logs/files"));
        Assert.Contains(files.GetProperty("files").EnumerateArray(), f => f.GetProperty("name").GetString()!.StartsWith("zennerel-"));
        var logs = await JsonAsync(await admin.GetAsync("/portal/logs?search=node-p"));
        Assert.True(logs.GetProperty("total").GetInt32() > 0);
        // Information lines carry no level property, and a level filter leaves them out.
        var warnings = await JsonAsync(await admin.GetAsync("/portal/logs?level=Warning"));
        Assert.All(warnings.GetProperty("entries").EnumerateArray(), e => Assert.Equal("Warning", e.GetProperty("@l").GetString()));
        var download = await admin.GetAsync("/portal/logs/download");
        using (var zip = new ZipArchive(await download.Content.ReadAsStreamAsync()))
            Assert.Contains(zip.Entries, e => e.Name.StartsWith("zennerel-"));

        // SIEM targets live in the config file the server loaded.
        Assert.Equal(0, (await JsonAsync(await admin.GetAsync("/portal/siem/targets"))).GetProperty("targets").GetArrayLength());
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync("/portal/siem/targets", new { type = "http", endpoint = "http://127.0.0.1:9/siem", authToken = "t0ken" })).StatusCode);
        var target = Assert.Single((await JsonAsync(await admin.GetAsync("/portal/siem/targets"))).GetProperty("targets").EnumerateArray());
        Assert.Equal(("http", "••••••••"), (target.GetProperty("type").GetString(), target.GetProperty("authToken").GetString()));
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/portal/siem/targets/0", new { type = "sentinel", workspaceId = "w" })).StatusCode);
        Assert.Contains("sentinel", File.ReadAllText(server.ConfigPath));
        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync("/portal/siem/targets/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync("/portal/siem/targets/0")).StatusCode);
    }

    [Fact]
    public async Task A_submitted_request_lands_in_the_audit_log_file_and_a_login_in_the_auth_log_file()
    {
        using var admin = await server.LoginAsync("admin", RunningServer.AdminPassword);
        var name = "audited-" + Guid.NewGuid().ToString("N")[..8];
        var resource = await JsonAsync(await admin.PostAsJsonAsync("/api/v1/resources", new
        {
            displayName = name, resourceType = "database", moduleId = "sample.recording", connectionTarget = "db02:5432", criticalityTier = 2,
        }), HttpStatusCode.Created);
        using var bob = await server.LoginAsync("bob", RunningServer.BobPassword);
        await JsonAsync(await bob.PostAsJsonAsync("/api/v1/requests", new
        {
            items = new[] { new { resourceId = resource.GetProperty("resourceId").GetString(), durationMinutes = 30 } }, justification = "patching",
        }), HttpStatusCode.Created);

        var audit = await JsonAsync(await admin.GetAsync($"/portal/logs?logType=audit&search={name}"));
        Assert.Equal("REQUEST_SUBMITTED", Assert.Single(audit.GetProperty("entries").EnumerateArray()).GetProperty("Action").GetString());
        using var zip = new ZipArchive(await (await admin.GetAsync("/portal/logs/download")).Content.ReadAsStreamAsync());
        var authLog = zip.Entries.Where(e => e.Name.StartsWith("zennerel-auth-")).OrderBy(e => e.Name).Last();
        Assert.Contains("\"Username\":\"bob\"", new StreamReader(authLog.Open()).ReadToEnd());
    }
}
