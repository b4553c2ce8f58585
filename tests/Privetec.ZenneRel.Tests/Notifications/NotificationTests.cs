/*
 * Runs the notification features end to end. NotifServiceImpl creates channels and subscriptions
 * and sends alerts and test posts to an in-process webhook receiver. Audit writes, tenant
 * provisioning and hand-queued messages pass through the outbox to OutboxProcessor, which delivers
 * them to webhooks or a SIEM endpoint. Delivery is asynchronous, so tests poll the receiver's
 * /received listing or the outbox table until the expected entries appear or a deadline passes. A
 * slow delivery then fails an assertion rather than hanging. Before each test a fresh config file
 * is written and published in ZENNEREL_CONFIG_PATH; after the test the variable is cleared, the
 * file deleted and the receiver disposed.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.Api;
using Privetec.ZenneRel.Stubs;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Notifications;

/// <summary>
/// Notification channels, the outbox and SIEM forwarding against PostgreSQL, with the webhook
/// receiver stand-in on a free 127.0.0.1 port. In the ProcessEnvironment collection, as the SIEM
/// forwarder reads the config file that ZENNEREL_CONFIG_PATH names.
/// </summary>
[Collection("ProcessEnvironment")]
public sealed class NotificationTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>, IAsyncLifetime
{
    /// <summary>
    /// Nothing normally listens on loopback port 1, so a post here is refused at once. Channels and
    /// SIEM targets that must fail use this URL, and the channel test expects the text "Connection
    /// refused".
    /// </summary>
    private const string DeadUrl = "http://127.0.0.1:1/hooks";

    /// <summary>
    /// Port 0 lets the operating system choose a free port; the real address can only be read from
    /// Urls after StartAsync.
    /// </summary>
    private readonly WebApplication _receiver = WebhookReceiver.Create("http://127.0.0.1:0");
    /// <summary>
    /// A bare service collection is built only to get a real IHttpClientFactory for the dispatchers
    /// and SIEM forwarders.
    /// </summary>
    private readonly IHttpClientFactory _http = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
    /// <summary>
    /// The GUID gives every test instance its own config file name, so one test's file never meets
    /// another's.
    /// </summary>
    private readonly string _configPath = Path.Combine(Path.GetTempPath(), $"zennerel-notif-{Guid.NewGuid():N}.config");
    /// <summary>
    /// Assigned in InitializeAsync once the receiver has started and bound its port.
    /// </summary>
    private string _url = null!;

    public async Task InitializeAsync()
    {
        await _receiver.StartAsync();
        _url = _receiver.Urls.First();
        // An empty JSON object gives each test a readable config file with no settings; tests that
        // need SIEM targets overwrite it.
        File.WriteAllText(_configPath, "{}");
        // The variable is set only after the file exists, so anything that reads the path finds a
        // file there.
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", _configPath);
    }

    public async Task DisposeAsync()
    {
        // The variable is cleared before the file is deleted, so nothing after this test resolves
        // to a deleted path.
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", null);
        File.Delete(_configPath);
        await _receiver.DisposeAsync();
    }

    /// <summary>
    /// Each call builds a new repository over the shared tenant database with a default
    /// NotifConfig. Only the outbox test passes an outbox repository; every other caller leaves it
    /// null.
    /// </summary>
    private NotifDispatcher Dispatcher(IOutboxRepository? outbox = null) =>
        new(new NotifRepository(db.Tenant), _http, new NotifConfig(), NullLogger<NotifDispatcher>.Instance, outbox);

    /// <summary>
    /// The service gets its own dispatcher, so test posts and alerts go out over HTTP to whatever
    /// URL the channel's config holds.
    /// </summary>
    private NotifServiceImpl Service() => new(new NotifRepository(db.Tenant), Dispatcher(), NullLogger<NotifServiceImpl>.Instance);

    /// <summary>
    /// Each read makes a new random user id; the tenant is always "default", the same tenant
    /// OutboxAsync reads.
    /// </summary>
    private static ActorContext Admin => new() { TenantId = "default", UserId = Guid.NewGuid().ToString() };

    /// <summary>
    /// Creates a webhook channel whose ConfigJson is {"url": url} and one subscription on it for
    /// alertType at minSeverity. It asserts both calls return Ok and returns the new channel's id.
    /// minSeverity defaults to "info".
    /// </summary>
    private async Task<string> WebhookChannelAsync(NotifServiceImpl svc, string name, string url, string alertType, string minSeverity = "info")
    {
        var created = await svc.CreateChannel(new CreateChannelRequest
        {
            Actor = Admin, ChannelName = name, ChannelType = "webhook", ConfigJson = JsonSerializer.Serialize(new { url }),
        }, null!);
        Assert.Equal(ZenneRelStatus.Ok, created.Status);
        var sub = await svc.CreateSubscription(new CreateSubscriptionRequest
        {
            Actor = Admin, ChannelId = created.Channel.ChannelId, AlertType = alertType, MinSeverity = minSeverity,
        }, null!);
        Assert.Equal(ZenneRelStatus.Ok, sub.Status);
        return created.Channel.ChannelId;
    }

    /// <summary>What the receiver got on <paramref name="path"/>, once it holds <paramref name="count"/> posts there.</summary>
    private async Task<List<WebhookReceiver.Received>> ReceivedAsync(string path, int count = 1)
    {
        using var client = new HttpClient();
        // The 20-second deadline bounds the wait; if fewer than count posts arrive, the shorter
        // list is returned and the caller's Single() or index fails instead.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (true)
        {
            // The listing holds every post the receiver got since it started, on all paths.
            var all = await client.GetFromJsonAsync<List<WebhookReceiver.Received>>($"{_url}/received");
            // Only posts on the requested path count toward count.
            var got = all!.Where(r => r.Path == path).ToList();
            if (got.Count >= count || DateTime.UtcNow > deadline) return got;
            // Polls every 200 ms.
            await Task.Delay(200);
        }
    }

    /// <summary>
    /// Parses a received body so assertions can read its properties from the root element.
    /// </summary>
    private static JsonElement Json(WebhookReceiver.Received r) => JsonDocument.Parse(r.Body).RootElement;

    /// <summary>
    /// Starts an OutboxProcessor as the elected leader, polling once a second so test waits stay
    /// short. The node name "node-t" is what SIEM events later show as sourceNode.
    /// </summary>
    private async Task<OutboxProcessor> StartProcessorAsync(ISiemForwarder siem)
    {
        // The fresh in-memory cache means no other node holds the lease, so the first acquire is
        // asserted to succeed.
        var election = new LeaderElectionService(new InMemoryCacheProvider(), new NodeConfig(), NullLogger<LeaderElectionService>.Instance);
        Assert.True(await election.TryAcquireOrRenewAsync(default));
        var processor = new OutboxProcessor(new OutboxRepository(db.Tenant), new SingleTenantProvider(), election, Dispatcher(), siem,
            new ClusterConfig { OutboxPollIntervalSeconds = 1 }, new NodeConfig { NodeName = "node-t" }, NullLogger<OutboxProcessor>.Instance);
        await processor.StartAsync(default);
        return processor;
    }

    private async Task<List<OutboxMessage>> OutboxAsync()
    {
        // AsNoTracking on a new context each call means every poll reads the rows as they are in
        // the database now.
        await using var ctx = await db.Tenant.CreateDbContextForTenantAsync("default");
        return await ctx.OutboxMessages.AsNoTracking().ToListAsync();
    }

    [Fact]
    public async Task Admin_creates_a_webhook_channel_tests_it_subscribes_it_and_an_alert_reaches_it()
    {
        var svc = Service();
        // The subscription is for failed_login at the default minimum severity, info.
        var id = await WebhookChannelAsync(svc, "ops-hook", $"{_url}/hooks/ops", "failed_login");

        // TestChannel posts a test_alert to the channel's URL and reports the HTTP result in
        // Detail.
        var test = await svc.TestChannel(new TestChannelRequest { Actor = Admin, ChannelId = id }, null!);
        Assert.Equal((ZenneRelStatus.Ok, true, "HTTP 200"), (test.Status, test.Success, test.Detail));
        Assert.Equal("test_alert", Json((await ReceivedAsync("/hooks/ops")).Single()).GetProperty("alert_type").GetString());
        var got = await svc.GetChannel(new GetChannelRequest { Actor = Admin, ChannelId = id }, null!);
        Assert.Equal(("ops-hook", "webhook", true), (got.Channel.ChannelName, got.Channel.ChannelType, got.Channel.IsActive));

        // This channel gets no subscription, so the SendAlert below never targets it.
        var dead = await svc.CreateChannel(new CreateChannelRequest
        {
            Actor = Admin, ChannelName = "dead-hook", ChannelType = "webhook", ConfigJson = JsonSerializer.Serialize(new { url = DeadUrl }),
        }, null!);
        var deadTest = await svc.TestChannel(new TestChannelRequest { Actor = Admin, ChannelId = dead.Channel.ChannelId }, null!);
        // A refused delivery still returns status Ok; the failure is reported only through Success
        // false and Detail.
        Assert.Equal((ZenneRelStatus.Ok, false), (deadTest.Status, deadTest.Success));
        Assert.Contains("Connection refused", deadTest.Detail);

        var subs = await svc.ListSubscriptions(new ListSubscriptionsRequest { Actor = Admin, ChannelId = id }, null!);
        Assert.Equal(("failed_login", "info", true), (subs.Subscriptions.Single().AlertType, subs.Subscriptions.Single().MinSeverity, subs.Subscriptions.Single().IsActive));
        var listed = await svc.ListChannels(new ListChannelsRequest { Actor = Admin }, null!);
        Assert.Contains(listed.Channels, ch => ch.ChannelName == "dead-hook");

        // SendAlert names the tenant directly instead of taking an Actor.
        var sent = await svc.SendAlert(new SendAlertRequest
        {
            TenantId = "default", AlertType = "failed_login", Severity = "warning", Subject = "Failed login", Body = "alice", SourceNodeId = "node-t",
        }, null!);
        // One channel is attempted: only ops-hook subscribes to failed_login, and the warning
        // alert meets its info minimum.
        Assert.Equal((ZenneRelStatus.Ok, 1), (sent.Status, sent.ChannelsAttempted));
        // Index 1 is the second post on /hooks/ops; the first is the test_alert sent by
        // TestChannel above.
        var alert = Json((await ReceivedAsync("/hooks/ops", 2))[1]);
        Assert.Equal(("failed_login", "warning", "Failed login", "alice"),
            (alert.GetProperty("alert_type").GetString(), alert.GetProperty("severity").GetString(), alert.GetProperty("subject").GetString(), alert.GetProperty("body").GetString()));
    }

    [Fact]
    public async Task Channel_and_subscription_requests_are_validated()
    {
        var svc = Service();
        // Local helper that builds a CreateChannelRequest for the admin actor, varying only name,
        // type and config.
        CreateChannelRequest Channel(string name, string type, string config) => new() { Actor = Admin, ChannelName = name, ChannelType = type, ConfigJson = config };

        // These four are refused in turn for a whitespace-only name, an unknown type, a JSON array
        // instead of an object, and malformed JSON.
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.CreateChannel(Channel(" ", "webhook", "{}"), null!)).Status);
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.CreateChannel(Channel("x", "pager", "{}"), null!)).Status);
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.CreateChannel(Channel("x", "webhook", "[1]"), null!)).Status);
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.CreateChannel(Channel("x", "webhook", "{url"), null!)).Status);
        // The type "Slack" in mixed case is accepted, and this type reads its URL from webhook_url
        // rather than url.
        var slack = await svc.CreateChannel(Channel("team", "Slack", "{\"webhook_url\":\"" + _url + "/slack\"}"), null!);
        Assert.Equal(ZenneRelStatus.Ok, slack.Status);
        // Reusing the name "team" is refused even with a different type, so name clashes are found
        // whatever the type.
        Assert.Equal(ZenneRelStatus.AlreadyExists, (await svc.CreateChannel(Channel("team", "webhook", "{}"), null!)).Status);

        var unknown = Guid.NewGuid().ToString();
        // "nope" is not a GUID, so it is refused as invalid before any lookup; a well-formed
        // unknown GUID gives NotFound.
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.GetChannel(new GetChannelRequest { Actor = Admin, ChannelId = "nope" }, null!)).Status);
        Assert.Equal(ZenneRelStatus.NotFound, (await svc.GetChannel(new GetChannelRequest { Actor = Admin, ChannelId = unknown }, null!)).Status);
        Assert.Equal(ZenneRelStatus.NotFound, (await svc.TestChannel(new TestChannelRequest { Actor = Admin, ChannelId = unknown }, null!)).Status);
        // An unknown channel id gives NotFound before the alert type is checked.
        Assert.Equal(ZenneRelStatus.NotFound, (await svc.CreateSubscription(new CreateSubscriptionRequest { Actor = Admin, ChannelId = unknown, AlertType = "x" }, null!)).Status);
        // On an existing channel, an empty alert type, an unknown minimum severity, and an alert
        // with an empty severity are all refused as invalid.
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.CreateSubscription(new CreateSubscriptionRequest { Actor = Admin, ChannelId = slack.Channel.ChannelId, AlertType = "" }, null!)).Status);
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.CreateSubscription(new CreateSubscriptionRequest { Actor = Admin, ChannelId = slack.Channel.ChannelId, AlertType = "x", MinSeverity = "loud" }, null!)).Status);
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await svc.SendAlert(new SendAlertRequest { TenantId = "default", AlertType = "x", Severity = "" }, null!)).Status);

        // The Slack-style channel posts its text to the receiver too.
        var test = await svc.TestChannel(new TestChannelRequest { Actor = Admin, ChannelId = slack.Channel.ChannelId }, null!);
        Assert.True(test.Success, test.Detail);
        Assert.StartsWith(":large_blue_circle: *ZENNEREL Test Notification*", Json((await ReceivedAsync("/slack")).Single()).GetProperty("text").GetString());

        // The second delete of the same channel returns NotFound, so a delete is reported as Ok
        // only once.
        Assert.Equal(ZenneRelStatus.Ok, (await svc.DeleteChannel(new DeleteChannelRequest { Actor = Admin, ChannelId = slack.Channel.ChannelId }, null!)).Status);
        Assert.Equal(ZenneRelStatus.NotFound, (await svc.DeleteChannel(new DeleteChannelRequest { Actor = Admin, ChannelId = slack.Channel.ChannelId }, null!)).Status);
    }

    [Fact]
    public async Task Audit_action_and_billing_event_reach_the_receivers_through_the_outbox()
    {
        // Rows created before this moment belong to other tests on the shared database, so later
        // checks filter on since.
        var since = DateTime.UtcNow;
        await WebhookChannelAsync(Service(), "audit-hook", $"{_url}/hooks/audit", "access_requested");
        await WebhookChannelAsync(Service(), "billing-hook", $"{_url}/hooks/billing", "msp_billing_event");
        var outbox = new OutboxRepository(db.Tenant);
        // SIEM forwarding is enabled toward the receiver's /siem path with a token that must
        // arrive as a bearer header.
        var siemConfig = new SiemConfig { Enabled = true, Endpoint = $"{_url}/siem", AuthToken = "siem-token" };
        // The writer gets both a dispatcher over the outbox and the outbox itself. Its alerts and
        // SIEM events are therefore queued as outbox rows, which the final assertion counts.
        var audit = new AuditWriter(new AuditRepository(db.Tenant), new NodeConfig { NodeName = "node-t" }, Dispatcher(outbox),
            NullLogger<AuditWriter>.Instance, outbox, siemConfig);
        // A default HttpContext gives the controller a request context without running a server.
        var msp = new MspController(new TenantRepository(db.Global), audit, outbox, NullLogger<MspController>.Instance)
        {
            ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext() },
        };
        // The processor starts before anything is written, so queued rows are picked up within
        // about a second.
        var processor = await StartProcessorAsync(new SiemForwarder(siemConfig, _http, NullLogger<SiemForwarder>.Instance));
        try
        {
            // This single audit entry queues both an access_requested alert and a SIEM forward.
            await audit.WriteAuditAsync("default", "WORKFLOW", "REQUEST_SUBMITTED", "alice", "success");
            // Provisioning returns Created and queues a billing event plus its own audit entry.
            Assert.IsType<CreatedResult>(await msp.ProvisionTenant(new ProvisionTenantRequest { ShortCode = "acme", DisplayName = "Acme" }, default));

            var alert = Json((await ReceivedAsync("/hooks/audit")).Single());
            Assert.Equal(("access_requested", "access requested — alice"), (alert.GetProperty("alert_type").GetString(), alert.GetProperty("subject").GetString()));
            // The provisioning's own audit entry (TENANT_PROVISIONED) is forwarded too.
            var siem = (await ReceivedAsync("/siem", 2)).Single(r => Json(r).GetProperty("action").GetString() == "REQUEST_SUBMITTED");
            Assert.Equal("Bearer siem-token", siem.Headers["Authorization"]);
            Assert.Equal(("alice", "node-t"), (Json(siem).GetProperty("actorDisplay").GetString(), Json(siem).GetProperty("sourceNode").GetString()));
            var billing = Json((await ReceivedAsync("/hooks/billing")).Single());
            Assert.Equal("MSP billing event: tenant_provisioned", billing.GetProperty("subject").GetString());
            Assert.Contains("tenant_code=acme", billing.GetProperty("body").GetString());
            // The last message delivered may still be being marked done.
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while ((await OutboxAsync()).Any(m => m.CreatedAt >= since && m.Status != "completed") && DateTime.UtcNow < deadline) await Task.Delay(250);
        }
        finally
        {
            // Stopping in finally keeps a failed assertion from leaving the processor polling the
            // database.
            await processor.StopAsync(default);
        }
        var rows = (await OutboxAsync()).Where(m => m.CreatedAt >= since).ToList();
        // Four rows: one billing event, one notification and one SIEM forward per audit entry.
        // They are sorted because processing order is not fixed.
        Assert.Equal(["msp_billing_event", "send_notification", "siem_forward", "siem_forward"], rows.Select(m => m.MessageType).Order());
        Assert.All(rows, m => Assert.Equal("completed", m.Status));
    }

    [Fact]
    public async Task Failing_messages_are_retried_until_max_retries_and_unknown_types_fail_at_once()
    {
        var outbox = new OutboxRepository(db.Tenant);
        // With MaxRetries 2, this message gets two attempts before it ends as failed.
        var revoke = new OutboxMessage { Id = Guid.NewGuid(), MessageType = "revoke_expired_grant", PayloadJson = "{}", Status = "pending", MaxRetries = 2 };
        var siem = new OutboxMessage
        {
            Id = Guid.NewGuid(), MessageType = "siem_forward", Status = "pending", MaxRetries = 2,
            PayloadJson = JsonSerializer.Serialize(new SiemEvent { Action = "Login", TenantId = "default" }),
        };
        // MaxRetries is 5, yet it is expected to fail after one attempt, because an unknown type
        // is not retried.
        var bogus = new OutboxMessage { Id = Guid.NewGuid(), MessageType = "bogus", PayloadJson = "{}", Status = "pending", MaxRetries = 5 };
        // The node_down alert's only channel posts to the dead port, so every dispatch attempt
        // fails.
        await WebhookChannelAsync(Service(), "down-hook", DeadUrl, "node_down");
        var alert = new OutboxMessage
        {
            Id = Guid.NewGuid(), MessageType = "send_notification", Status = "pending", MaxRetries = 2,
            PayloadJson = JsonSerializer.Serialize(new OutboxProcessor.NotifPayload { AlertType = "node_down", Severity = "critical", Subject = "Node down" }),
        };
        // All four rows are queued before the processor starts, so its first poll sees them
        // together.
        foreach (var m in new[] { revoke, siem, bogus, alert }) await outbox.EnqueueAsync(m, "default", default);

        // No access service is registered, and the only SIEM target and the alert's only channel are dead.
        var processor = await StartProcessorAsync(new SiemForwarder(new SiemConfig { Endpoint = DeadUrl }, _http, NullLogger<SiemForwarder>.Instance));
        try
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            Guid[] ids = [revoke.Id, siem.Id, bogus.Id, alert.Id];
            while ((await OutboxAsync()).Any(m => ids.Contains(m.Id) && m.Status != "failed") && DateTime.UtcNow < deadline) await Task.Delay(250);
        }
        finally
        {
            await processor.StopAsync(default);
        }

        var rows = (await OutboxAsync()).ToDictionary(m => m.Id);
        // A message that fails every attempt ends with RetryCount equal to MaxRetries (2 here) and
        // keeps its last error text.
        Assert.Equal(("failed", 2, "No access service is registered to revoke expired grants."), (rows[revoke.Id].Status, rows[revoke.Id].RetryCount, rows[revoke.Id].LastError));
        Assert.Equal(("failed", 2), (rows[siem.Id].Status, rows[siem.Id].RetryCount));
        // The error starts with the target type and endpoint, which tells which target failed.
        Assert.StartsWith($"SIEM forwarding failed: http {DeadUrl}", rows[siem.Id].LastError);
        Assert.Equal(("failed", 1, "Unknown message type: bogus"), (rows[bogus.Id].Status, rows[bogus.Id].RetryCount, rows[bogus.Id].LastError));
        Assert.Equal(("failed", 2, "All notification channel deliveries failed."), (rows[alert.Id].Status, rows[alert.Id].RetryCount, rows[alert.Id].LastError));
    }

    [Fact]
    public async Task Siem_forwarder_sends_to_each_target_of_the_config_file_and_reports_failures()
    {
        // The portal's siem/test action (PortalBffController, not yet in the build) calls this.
        var key = Convert.ToBase64String("workspace-shared-key"u8.ToArray());
        // The file named by ZENNEREL_CONFIG_PATH now lists two targets. The forwarders below get a
        // default SiemConfig, so they take their targets from this file.
        File.WriteAllText(_configPath, JsonSerializer.Serialize(new
        {
            siem = new
            {
                targets = new object[]
                {
                    new { type = "http", endpoint = $"{_url}/collector", authToken = "t0k", headers = new Dictionary<string, string> { ["X-Source"] = "zennerel" } },
                    new { type = "sentinel", endpoint = $"{_url}/api/logs", workspaceId = "ws-1", sharedKey = key, logType = "PamAudit" },
                },
            },
        }));
        var evt = new SiemEvent { Category = "System", Action = "SiemTestEvent", ActorDisplay = "admin", Result = "Success", TenantId = "default" };

        // One event is forwarded to every configured target in a single call.
        await new SiemForwarder(new SiemConfig(), _http, NullLogger<SiemForwarder>.Instance).ForwardEventAsync(evt, default);

        var http = (await ReceivedAsync("/collector")).Single();
        // The http target sends its authToken as a bearer header and posts the event as a JSON
        // object.
        Assert.Equal(("Bearer t0k", "SiemTestEvent"), (http.Headers["Authorization"], Json(http).GetProperty("action").GetString()));
        var sentinel = (await ReceivedAsync("/api/logs")).Single();
        // The second target signs with the workspace id and key, names the log type in a Log-Type
        // header, and posts a JSON array of events.
        Assert.StartsWith("SharedKey ws-1:", sentinel.Headers["Authorization"]);
        Assert.Equal("PamAudit", sentinel.Headers["Log-Type"]);
        Assert.Equal("SiemTestEvent", Json(sentinel)[0].GetProperty("action").GetString());

        // With a single target on the dead port, forwarding throws HttpRequestException. Its
        // message names the target type and endpoint.
        File.WriteAllText(_configPath, JsonSerializer.Serialize(new { siem = new { targets = new[] { new { type = "http", endpoint = DeadUrl } } } }));
        var failed = await Assert.ThrowsAsync<HttpRequestException>(() =>
            new SiemForwarder(new SiemConfig(), _http, NullLogger<SiemForwarder>.Instance).ForwardEventAsync(evt, default));
        Assert.StartsWith($"SIEM forwarding failed: http {DeadUrl}", failed.Message);

        // Enabled with no targets at all is refused with InvalidOperationException.
        File.WriteAllText(_configPath, "{\"siem\":{\"enabled\":true}}");
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            new SiemForwarder(new SiemConfig(), _http, NullLogger<SiemForwarder>.Instance).ForwardEventAsync(evt, default));
    }

    [Fact]
    public async Task Grant_expiry_notice_reaches_the_channel_for_the_user_once_per_key()
    {
        var userId = Guid.NewGuid();
        // The user row is added straight to the tenant database, so the sender can look up the
        // username for the notice body.
        await using (var ctx = await db.Tenant.CreateDbContextForTenantAsync("default"))
        {
            ctx.PamUsers.Add(new PamUser { Id = userId, Username = "alice", DisplayName = "Alice", Email = "alice@example.test", IsActive = true });
            await ctx.SaveChangesAsync();
        }
        // The subscription's minimum is warning; the notice sent with priority "high" arrives with
        // severity warning, which meets it.
        await WebhookChannelAsync(Service(), "expiry-hook", $"{_url}/hooks/expiry", "grant_expiry_warning", "warning");
        var sender = new NotificationSender(Dispatcher(), new UserRepository(db.Tenant, NullLogger<UserRepository>.Instance),
            new InMemoryCacheProvider(), new NodeConfig(), NullLogger<NotificationSender>.Instance);
        // A fresh GUID in the key keeps marks from earlier runs from matching; the key follows the
        // grant_expiry_<id>_15min shape.
        var key = $"grant_expiry_{Guid.NewGuid()}_15min";

        // GrantExpiryNotificationService's steps for one threshold.
        Assert.False(await sender.WasAlreadySentAsync(key, "default", default));
        // The extra data names the action grant_expiry_warning, which is the alert type the
        // expiry-hook subscription matches.
        await sender.SendToUserAsync(userId, "default", "Access expires in 15 minutes — request an extension?", "Your access grant expires at 12:15 UTC.",
            "high", new Dictionary<string, string> { ["action"] = "grant_expiry_warning", ["minutesRemaining"] = "15" });
        await sender.MarkSentAsync(key, "default", default);

        // Marks are kept per tenant: the same key is seen as sent for "default" but not for
        // "other".
        Assert.True(await sender.WasAlreadySentAsync(key, "default", default));
        Assert.False(await sender.WasAlreadySentAsync(key, "other", default));
        var notice = Json((await ReceivedAsync("/hooks/expiry")).Single());
        Assert.Equal(("grant_expiry_warning", "warning", "Access expires in 15 minutes — request an extension?"),
            (notice.GetProperty("alert_type").GetString(), notice.GetProperty("severity").GetString(), notice.GetProperty("subject").GetString()));
        // The body names the user by username and id, looked up through UserRepository.
        Assert.Contains($"User: alice ({userId})", notice.GetProperty("body").GetString());
    }
}
