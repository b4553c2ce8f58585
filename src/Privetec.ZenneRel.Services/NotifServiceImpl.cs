/*
 * Serves alert sending and the management of notification channels and their subscriptions,
 * turning each gRPC request into repository or dispatcher calls and answering bad input with a
 * status code rather than an exception. Every handler resolves the tenant from the request's actor
 * and falls back to a fixed tenant when there is none. The cancellation token comes from the call
 * context, or is none when the handler is called without one. Handlers that target one channel
 * first look it up in that tenant, so a channel of another tenant reports NotFound. The list
 * handlers share an offset-based paging scheme in which the page token is a row count.
 */
using System.Text.Json;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// The NotificationService gRPC service: alerts, notification channels and their subscriptions,
/// over <see cref="INotifRepository"/> and <see cref="INotifDispatcher"/>. NotificationsController
/// calls it in-process with a null call context.
/// </summary>
public sealed class NotifServiceImpl : NotificationService.NotificationServiceBase
{
    /// <summary>
    /// Tenant used whenever the actor is missing or names no tenant; see TenantOf.
    /// </summary>
    private const string DefaultTenantId = "default";
    /// <summary>
    /// Page size used when the request gives no page, or a size of zero or less.
    /// </summary>
    private const int DefaultPageSize = 20;

    /// <summary>The channel types NotifDispatcher delivers to (matched case-insensitively).</summary>
    private static readonly string[] ChannelTypes = ["webhook", "slack", "email"];

    /// <summary>The severities NotifRepository ranks subscriptions by.</summary>
    private static readonly string[] Severities = ["debug", "info", "warning", "critical"];

    /// <summary>
    /// Holds channels and subscriptions, and also answers which active subscriptions match an alert
    /// type and severity.
    /// </summary>
    private readonly INotifRepository _repo;
    /// <summary>
    /// Performs delivery: SendAlert hands it an alert's fields, and TestChannel asks it for a test
    /// send and that send's outcome.
    /// </summary>
    private readonly INotifDispatcher _dispatcher;
    private readonly ILogger<NotifServiceImpl> _logger;

    public NotifServiceImpl(INotifRepository repo, INotifDispatcher dispatcher, ILogger<NotifServiceImpl> logger)
    {
        _repo = repo;
        _dispatcher = dispatcher;
        _logger = logger;
    }

    /// <summary>Queues the alert for delivery; ChannelsAttempted counts the subscriptions it matches.</summary>
    public override async Task<SendAlertResponse> SendAlert(SendAlertRequest request, ServerCallContext context)
    {
        // A null context, as on in-process calls, yields CancellationToken.None, so such calls
        // cannot be cancelled.
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // Tenant and alert type must be non-empty and the lower-cased severity must be in
        // Severities, so "Warning" passes and "error" is rejected; a failed check returns
        // InvalidRequest without logging.
        if (string.IsNullOrEmpty(request.TenantId) || string.IsNullOrEmpty(request.AlertType) ||
            !Severities.Contains(request.Severity.ToLowerInvariant()))
            return new SendAlertResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // The matching subscriptions are read only to count them. The dispatcher is given the
            // alert's fields, not this list, and ChannelsAttempted is this count, not a delivery
            // result.
            var subscriptions = await _repo.GetActiveSubscriptionsForAlertAsync(
                request.AlertType, request.Severity, request.TenantId, ct);
            _dispatcher.SendAlert(request.TenantId, request.AlertType, request.Severity,
                request.Subject, request.Body, request.SourceNodeId);
            return new SendAlertResponse { Status = ZenneRelStatus.Ok, ChannelsAttempted = subscriptions.Count };
        }
        catch (Exception ex)
        {
            // Any failure in the lookup or the dispatch call is logged and answered with
            // InternalError instead of surfacing as an RPC error.
            _logger.LogError(ex, "SendAlert failed type={AlertType} tenant={TenantId}.", request.AlertType, request.TenantId);
            return new SendAlertResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<CreateChannelResponse> CreateChannel(CreateChannelRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // Resolved before validation so the catch block below can log it.
        var tenantId = TenantOf(request.Actor);
        // The name needs a non-whitespace character, the type must be webhook, slack or email in
        // any letter case, and ConfigJson must parse to a JSON object: "{}" passes, while "[]" and
        // an empty string fail.
        if (string.IsNullOrWhiteSpace(request.ChannelName) ||
            !ChannelTypes.Contains(request.ChannelType.ToLowerInvariant()) ||
            !IsJsonObject(request.ConfigJson))
            return new CreateChannelResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // An existing channel with the same name in this tenant returns AlreadyExists before
            // any insert.
            if (await _repo.GetChannelByNameAsync(request.ChannelName, tenantId, ct) is not null)
                return new CreateChannelResponse { Status = ZenneRelStatus.AlreadyExists };

            // notif_channels has no column for secrets, so ConfigSecretsJson is not stored.
            var channel = await _repo.CreateChannelAsync(new NotifChannel
            {
                Id = Guid.NewGuid(),
                ChannelName = request.ChannelName,
                ChannelType = request.ChannelType,
                ConfigJson = request.ConfigJson,
                IsActive = true,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow,
            }, tenantId, ct);
            // The response is built from the entity CreateChannelAsync returns.
            return new CreateChannelResponse { Status = ZenneRelStatus.Ok, Channel = ToProto(channel) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CreateChannel failed name={Name} tenant={TenantId}.", request.ChannelName, tenantId);
            return new CreateChannelResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<GetChannelResponse> GetChannel(GetChannelRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // An id that is not a GUID is InvalidRequest; a valid GUID with no channel in the actor's
        // tenant is NotFound.
        if (!Guid.TryParse(request.ChannelId, out var channelId))
            return new GetChannelResponse { Status = ZenneRelStatus.InvalidRequest };

        var channel = await _repo.GetChannelAsync(channelId, TenantOf(request.Actor), ct);
        return channel is null
            ? new GetChannelResponse { Status = ZenneRelStatus.NotFound }
            : new GetChannelResponse { Status = ZenneRelStatus.Ok, Channel = ToProto(channel) };
    }

    public override async Task<ListChannelsResponse> ListChannels(ListChannelsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // An absent page reads the first 20 rows; a page token of "40" starts at row 40.
        var (pageSize, offset) = PageOf(request.Page);
        var channels = await _repo.ListChannelsAsync(TenantOf(request.Actor), pageSize, offset, ct);
        // The next token depends on how many rows came back: a full page yields a token, and a
        // short page ends the listing.
        var response = new ListChannelsResponse { Status = ZenneRelStatus.Ok, Page = NextPage(offset, pageSize, channels.Count) };
        response.Channels.AddRange(channels.Select(ToProto));
        return response;
    }

    public override async Task<DeleteChannelResponse> DeleteChannel(DeleteChannelRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = TenantOf(request.Actor);
        // Checks run in order: a malformed id, then existence in the tenant, so deleting an
        // unknown channel reports NotFound without calling DeleteChannelAsync.
        if (!Guid.TryParse(request.ChannelId, out var channelId))
            return new DeleteChannelResponse { Status = ZenneRelStatus.InvalidRequest };
        if (await _repo.GetChannelAsync(channelId, tenantId, ct) is null)
            return new DeleteChannelResponse { Status = ZenneRelStatus.NotFound };

        // Unlike in SendAlert and CreateChannel, repository errors here are not caught and reach
        // the caller as exceptions.
        await _repo.DeleteChannelAsync(channelId, tenantId, ct);
        // UserId is logged as null when the call has no actor.
        _logger.LogInformation("Notification channel {ChannelId} deleted by {UserId}.", channelId, request.Actor?.UserId);
        return new DeleteChannelResponse { Status = ZenneRelStatus.Ok };
    }

    /// <summary>Sends the dispatcher's test message; Success and Detail report that delivery.</summary>
    public override async Task<TestChannelResponse> TestChannel(TestChannelRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = TenantOf(request.Actor);
        if (!Guid.TryParse(request.ChannelId, out var channelId))
            return new TestChannelResponse { Status = ZenneRelStatus.InvalidRequest };
        if (await _repo.GetChannelAsync(channelId, tenantId, ct) is null)
            return new TestChannelResponse { Status = ZenneRelStatus.NotFound };

        // Status is Ok whenever the channel exists. Whether the test delivery worked is carried
        // only in Success, with the dispatcher's message in Detail.
        var (success, message) = await _dispatcher.TestChannelAsync(tenantId, channelId, ct);
        return new TestChannelResponse { Status = ZenneRelStatus.Ok, Success = success, Detail = message };
    }

    public override async Task<CreateSubscriptionResponse> CreateSubscription(CreateSubscriptionRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = TenantOf(request.Actor);
        // A missing minimum severity defaults to info. The value is lower-cased before both the
        // check and storage, so "CRITICAL" is stored as "critical".
        var minSeverity = string.IsNullOrEmpty(request.MinSeverity) ? "info" : request.MinSeverity.ToLowerInvariant();
        if (!Guid.TryParse(request.ChannelId, out var channelId) ||
            string.IsNullOrWhiteSpace(request.AlertType) ||
            !Severities.Contains(minSeverity))
            return new CreateSubscriptionResponse { Status = ZenneRelStatus.InvalidRequest };
        // The subscription must point at a channel of the same tenant; otherwise NotFound is
        // returned and nothing is created.
        if (await _repo.GetChannelAsync(channelId, tenantId, ct) is null)
            return new CreateSubscriptionResponse { Status = ZenneRelStatus.NotFound };

        // CreatedBy is the actor's UserId when it parses as a GUID, and Guid.Empty otherwise,
        // including when there is no actor. Repository errors are not caught here.
        var subscription = await _repo.CreateSubscriptionAsync(new NotifSubscription
        {
            Id = Guid.NewGuid(),
            ChannelId = channelId,
            AlertType = request.AlertType,
            MinSeverity = minSeverity,
            IsActive = true,
            CreatedBy = Guid.TryParse(request.Actor?.UserId, out var userId) ? userId : Guid.Empty,
            CreatedAt = DateTime.UtcNow,
            UpdatedAt = DateTime.UtcNow,
        }, tenantId, ct);
        return new CreateSubscriptionResponse { Status = ZenneRelStatus.Ok, SubscriptionId = subscription.Id.ToString() };
    }

    public override async Task<ListSubscriptionsResponse> ListSubscriptions(ListSubscriptionsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        if (!Guid.TryParse(request.ChannelId, out var channelId))
            return new ListSubscriptionsResponse { Status = ZenneRelStatus.InvalidRequest };

        var (pageSize, offset) = PageOf(request.Page);
        // The channel is not looked up first, so an unknown channel id yields Ok with an empty
        // list rather than NotFound.
        var subscriptions = await _repo.ListSubscriptionsByChannelAsync(channelId, TenantOf(request.Actor), pageSize, offset, ct);
        var response = new ListSubscriptionsResponse { Status = ZenneRelStatus.Ok, Page = NextPage(offset, pageSize, subscriptions.Count) };
        response.Subscriptions.AddRange(subscriptions.Select(s => new SubscriptionSummary
        {
            SubscriptionId = s.Id.ToString(),
            ChannelId = s.ChannelId.ToString(),
            AlertType = s.AlertType,
            MinSeverity = s.MinSeverity,
            IsActive = s.IsActive,
        }));
        return response;
    }

    // ── Helpers ───────────────────────────────────────────────────────────────

    private static string TenantOf(ActorContext? actor) =>
        string.IsNullOrEmpty(actor?.TenantId) ? DefaultTenantId : actor.TenantId;

    /// <summary>The page token is the row offset, as NotificationsController writes it.</summary>
    private static (int PageSize, int Offset) PageOf(PageRequest? page) =>
        (page?.PageSize > 0 ? page.PageSize : DefaultPageSize, int.TryParse(page?.PageToken, out var o) ? o : 0);

    /// <summary>A full page may have more after it, so its next token is the offset past it.</summary>
    private static PageResponse NextPage(int offset, int pageSize, int count) =>
        new() { NextPageToken = count == pageSize ? (offset + count).ToString() : string.Empty };

    /// <summary>
    /// Returns true only when the text parses and its root is an object. An empty or malformed
    /// string raises JsonException, which maps to false, so callers never see the exception.
    /// </summary>
    private static bool IsJsonObject(string json)
    {
        try
        {
            // The parsed document is disposed on leaving the block; only the kind of its root is
            // read.
            using var doc = JsonDocument.Parse(json);
            return doc.RootElement.ValueKind == JsonValueKind.Object;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>
    /// Maps a stored channel to the contract type. ConfigJson is passed through exactly as stored,
    /// and the timestamps are not exposed.
    /// </summary>
    private static ChannelConfig ToProto(NotifChannel channel) => new()
    {
        ChannelId = channel.Id.ToString(),
        ChannelName = channel.ChannelName,
        ChannelType = channel.ChannelType,
        ConfigJson = channel.ConfigJson,
        IsActive = channel.IsActive,
    };
}
