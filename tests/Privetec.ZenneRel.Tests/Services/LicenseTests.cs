/*
 * Drives LicenseServiceImpl with a signing key that holds no key material. A local licence server
 * is started per test instance on a random port and refuses requests, and the local NTP server
 * supplies time. Service builds a fresh instance per call from the global and tenant repositories,
 * and Lvs points it at the started server with an optional mirror. The tests check three things:
 * an imported token is rejected and nothing is stored, a refused check-in is logged as a failure,
 * and validated time reflects the sources that answered.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Stubs;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>
/// The licence service as the server runs it: with no licence key, against the refusing licence
/// server stand-in and the local NTP server on 127.0.0.1 that .ci/setup starts.
/// </summary>
public sealed class LicenseTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>, IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the operating system pick a free port. The actual address is read back from Urls
    /// once the server has started.
    /// </summary>
    private readonly WebApplication _lvs = LicenseServer.Create("http://127.0.0.1:0");

    public Task InitializeAsync() => _lvs.StartAsync();

    public async Task DisposeAsync() => await _lvs.DisposeAsync();

    private LicenseServiceImpl Service(LvsConfig lvs) => new(
        new LicenseRepository(db.Global),
        // The key Program registers when the vendor's key is absent: it holds no key material.
        new RsaSecurityKey(new RSAParameters { Modulus = [], Exponent = [] }),
        new LvsCheckinRepository(db.Global),
        new TimeValidationService(lvs, NullLogger<TimeValidationService>.Instance),
        new AuditWriter(new AuditRepository(db.Tenant), new NodeConfig(), null!, NullLogger<AuditWriter>.Instance),
        lvs, NullLogger<LicenseServiceImpl>.Instance);

    /// <summary>
    /// HostedEndpoint is the started server's first bound URL, and there is no mirror unless one is
    /// passed in.
    /// </summary>
    private LvsConfig Lvs(string? mirror = null) => new() { HostedEndpoint = _lvs.Urls.First(), MirrorEndpoint = mirror, NtpServer = "127.0.0.1" };

    private static string Base64Url(string json) => Base64UrlEncoder.Encode(Encoding.UTF8.GetBytes(json));

    [Fact]
    public async Task Imported_licence_file_is_refused_and_the_tenant_stays_unlicensed()
    {
        var tenantId = Guid.NewGuid().ToString();
        // The header and claims are well formed, but the signature is random bytes that no key
        // could verify.
        var licence = Base64Url("{\"alg\":\"RS256\",\"typ\":\"JWT\"}") + "." +
            Base64Url("{\"tier\":\"enterprise\",\"org_name\":\"Acme\",\"max_users\":\"500\",\"max_resources\":\"900\",\"max_nodes\":\"3\"}") + "." +
            Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(256));
        var service = Service(Lvs());

        var imported = await service.ImportLicense(new ImportLicenseRequest { TokenRaw = licence, TenantId = tenantId }, null!);

        Assert.Equal((ZenneRelStatus.InvalidRequest, "invalid_token"), (imported.Status, imported.ErrorDetail));
        // The refused import stored nothing. The state lookup returns NotFound, and the feature
        // and capacity checks both fail for lack of an active licence.
        Assert.Equal(ZenneRelStatus.NotFound, (await service.GetLicenseState(new GetLicenseStateRequest { TenantId = tenantId }, null!)).Status);
        var feature = await service.CheckFeaturePermitted(new CheckFeaturePermittedRequest { TenantId = tenantId, FeatureCode = "session_recording" }, null!);
        Assert.Equal((ZenneRelStatus.LicenseInsufficient, false, "no_active_license"), (feature.Status, feature.Permitted, feature.ErrorDetail));
        Assert.Equal(ZenneRelStatus.LicenseInsufficient, (await service.CheckCapacityLimits(new CheckCapacityLimitsRequest { TenantId = tenantId, ResourceType = "users", AddingCount = 1 }, null!)).Status);
    }

    [Fact]
    public async Task Check_in_refused_by_the_licence_server_is_recorded_as_failed_and_leaves_the_licence_on_hold()
    {
        var tenantId = Guid.NewGuid().ToString();
        var service = Service(Lvs());

        // The tenant has no licence, and the check-in goes to the server that refuses it.
        var checkin = await service.TriggerCheckin(new TriggerCheckinRequest { TenantId = tenantId }, null!);

        Assert.Equal(LicenseState.OnHold, checkin.StateAfter);
        var history = await service.GetCheckinHistory(new GetCheckinHistoryRequest { TenantId = tenantId }, null!);
        var entry = Assert.Single(history.Entries);
        // The history records the hosted endpoint as the one tried, since no mirror is configured.
        Assert.Equal(("failure", _lvs.Urls.First(), LicenseState.OnHold), (entry.Result, entry.LvsEndpoint, entry.StateAfter));
        // Asking for the default tenant's history is refused as an invalid request, unlike a GUID
        // tenant id.
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await service.GetCheckinHistory(new GetCheckinHistoryRequest { TenantId = "default" }, null!)).Status);
    }

    [Fact]
    public async Task Validated_time_names_the_sources_reached_and_flags_a_drifting_one()
    {
        // Captured before the call so ValidatedUtc can be bounded on both sides, with 3 seconds of
        // slack.
        var before = DateTime.UtcNow;
        var time = await Service(Lvs()).GetValidatedTime(new GetValidatedTimeRequest(), null!);

        // NTP answers; the licence server refuses.
        Assert.Equal((ZenneRelStatus.Ok, "ntp", 0, false), (time.Status, time.SourcesUsed, time.LvsDriftSeconds, time.TimeMismatchAlert));
        // The NTP server runs on this machine, so its drift stays within 2 seconds.
        Assert.InRange(Math.Abs(time.NtpDriftSeconds), 0, 2);
        Assert.InRange(time.ValidatedUtc.ToDateTime(), before.AddSeconds(-3), DateTime.UtcNow.AddSeconds(3));

        // A mirror whose clock runs an hour ahead is used when the hosted endpoint refuses, and flagged.
        await using var mirror = WebApplication.CreateBuilder().Build();
        mirror.Urls.Add("http://127.0.0.1:0");
        // The mirror exposes time only through the HTTP Date header, in RFC 1123 format ("R"), set
        // one hour ahead.
        mirror.MapGet("/v1/time", (HttpContext c) => c.Response.Headers.Date = DateTime.UtcNow.AddHours(1).ToString("R"));
        await mirror.StartAsync();
        // With the mirror configured, the hosted endpoint still refuses, so the mirror is the
        // licence-server source that answers.
        time = await Service(Lvs(mirror.Urls.First())).GetValidatedTime(new GetValidatedTimeRequest(), null!);

        Assert.Equal(("ntp,lvs", true), (time.SourcesUsed, time.TimeMismatchAlert));
        // The drift is about 3600 seconds. The 2-second band absorbs request latency and the
        // header's one-second resolution.
        Assert.InRange(time.LvsDriftSeconds, 3598, 3602);
        // ValidatedUtc follows the mirror's clock, an hour ahead of NTP.
        Assert.InRange(time.ValidatedUtc.ToDateTime(), DateTime.UtcNow.AddSeconds(3597), DateTime.UtcNow.AddSeconds(3603));
    }
}
