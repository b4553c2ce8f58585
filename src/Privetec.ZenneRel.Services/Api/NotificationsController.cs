/*
 * Maps HTTP requests for notification channels and their subscriptions onto direct calls to
 * NotifServiceImpl, and turns its status codes back into HTTP results. Each action first requires
 * the pam_admin role, then builds an actor from the caller's claims and calls the service with a
 * null second argument. Ok, NotFound, InvalidRequest and AlreadyExists map to 200 or 204, 404, 400
 * and 409, and any other status becomes 500 carrying the status name. Offset-based query paging is
 * converted into the service's page-token form.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Privetec.ZenneRel.V1;
using System.Security.Claims;

namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// WI-33-142: REST API endpoints for NotifService channel and subscription management.
/// PAM Admins manage notification channels and subscriptions.
/// </summary>
[ApiController]
[Route("api/v1/notifications")]
[Authorize]
public sealed class NotificationsController : ControllerBase
{
    private readonly NotifServiceImpl      _notif;
    private readonly ILogger<NotificationsController> _logger;

    public NotificationsController(
        NotifServiceImpl notif,
        ILogger<NotificationsController> logger)
    {
        _notif  = notif;
        _logger = logger;
    }

    // ── Channels ──────────────────────────────────────────────────────────────

    [HttpGet("channels")]
    public async Task<IActionResult> ListChannels(
        [FromQuery] int pageSize = 20,
        [FromQuery] int offset   = 0,
        CancellationToken ct     = default)
    {
        // The class attribute only requires authentication, so this check is what returns 403 to a
        // signed-in caller without pam_admin.
        if (!IsPamAdmin()) return Forbid();
        // The actor's tenant is the tid claim, or "default" when that claim is absent, and its
        // user is the name-identifier claim or an empty string.
        var actor = BuildActor();
        // The offset becomes the page token as decimal text, so offset 40 sends "40", while offset
        // 0 or any negative offset sends an empty token.
        var resp  = await _notif.ListChannels(new ListChannelsRequest
        {
            Actor = actor,
            Page  = new PageRequest { PageSize = pageSize,
                                      PageToken = offset > 0 ? offset.ToString() : string.Empty }
        }, null!);
        // Only Ok is told apart here: any other status, InvalidRequest included, becomes 500 with
        // the status name.
        return resp.Status == ZenneRelStatus.Ok ? Ok(resp.Channels) : StatusCode(500, resp.Status.ToString());
    }

    [HttpPost("channels")]
    public async Task<IActionResult> CreateChannel(
        [FromBody] CreateChannelDto dto, CancellationToken ct = default)
    {
        if (!IsPamAdmin()) return Forbid();
        // Missing config defaults to an empty JSON object and missing secrets to an empty string
        // before the service sees them.
        var resp = await _notif.CreateChannel(new CreateChannelRequest
        {
            Actor             = BuildActor(),
            ChannelName       = dto.ChannelName,
            ChannelType       = dto.ChannelType,
            ConfigJson        = dto.ConfigJson ?? "{}",
            ConfigSecretsJson = dto.ConfigSecretsJson ?? string.Empty
        }, null!);
        // A name clash that the service reports as AlreadyExists becomes 409 with a fixed message.
        return resp.Status switch
        {
            ZenneRelStatus.Ok              => Ok(resp.Channel),
            ZenneRelStatus.InvalidRequest => BadRequest(resp.Status.ToString()),
            ZenneRelStatus.AlreadyExists   => Conflict("A channel with that name already exists."),
            _                           => StatusCode(500, resp.Status.ToString())
        };
    }

    [HttpGet("channels/{id}")]
    public async Task<IActionResult> GetChannel(string id, CancellationToken ct = default)
    {
        if (!IsPamAdmin()) return Forbid();
        var resp = await _notif.GetChannel(new GetChannelRequest
        {
            Actor     = BuildActor(),
            ChannelId = id
        }, null!);
        return resp.Status switch
        {
            ZenneRelStatus.Ok              => Ok(resp.Channel),
            ZenneRelStatus.NotFound        => NotFound(),
            ZenneRelStatus.InvalidRequest => BadRequest(),
            _                           => StatusCode(500, resp.Status.ToString())
        };
    }

    [HttpDelete("channels/{id}")]
    public async Task<IActionResult> DeleteChannel(string id, CancellationToken ct = default)
    {
        if (!IsPamAdmin()) return Forbid();
        var resp = await _notif.DeleteChannel(new DeleteChannelRequest
        {
            Actor     = BuildActor(),
            ChannelId = id
        }, null!);
        // A successful delete returns 204 with no body.
        return resp.Status switch
        {
            ZenneRelStatus.Ok              => NoContent(),
            ZenneRelStatus.NotFound        => NotFound(),
            ZenneRelStatus.InvalidRequest => BadRequest(),
            _                           => StatusCode(500, resp.Status.ToString())
        };
    }

    [HttpPost("channels/{id}/test")]
    public async Task<IActionResult> TestChannel(string id, CancellationToken ct = default)
    {
        if (!IsPamAdmin()) return Forbid();
        var resp = await _notif.TestChannel(new TestChannelRequest
        {
            Actor     = BuildActor(),
            ChannelId = id
        }, null!);
        // The 200 body carries the service's Success flag and Detail text, so a test the service
        // marks unsuccessful still returns HTTP 200 as long as the status is Ok.
        return resp.Status switch
        {
            ZenneRelStatus.Ok              => Ok(new { resp.Success, resp.Detail }),
            ZenneRelStatus.NotFound        => NotFound(),
            ZenneRelStatus.InvalidRequest => BadRequest(),
            _                           => StatusCode(500, resp.Status.ToString())
        };
    }

    [HttpGet("channels/{id}/subscriptions")]
    public async Task<IActionResult> ListSubscriptions(
        string id,
        [FromQuery] int pageSize = 20,
        [FromQuery] int offset   = 0,
        CancellationToken ct     = default)
    {
        if (!IsPamAdmin()) return Forbid();
        var resp = await _notif.ListSubscriptions(new ListSubscriptionsRequest
        {
            Actor     = BuildActor(),
            ChannelId = id,
            Page      = new PageRequest { PageSize = pageSize,
                                          PageToken = offset > 0 ? offset.ToString() : string.Empty }
        }, null!);
        // Unlike the single-channel calls, NotFound is not mapped here, so it becomes 500.
        return resp.Status switch
        {
            ZenneRelStatus.Ok              => Ok(resp.Subscriptions),
            ZenneRelStatus.InvalidRequest => BadRequest(),
            _                           => StatusCode(500, resp.Status.ToString())
        };
    }

    [HttpPost("channels/{id}/subscriptions")]
    public async Task<IActionResult> CreateSubscription(
        string id, [FromBody] CreateSubscriptionDto dto, CancellationToken ct = default)
    {
        if (!IsPamAdmin()) return Forbid();
        // A missing minimum severity defaults to "info", while AlertType is passed as sent, empty
        // string included.
        var resp = await _notif.CreateSubscription(new CreateSubscriptionRequest
        {
            Actor       = BuildActor(),
            ChannelId   = id,
            AlertType   = dto.AlertType,
            MinSeverity = dto.MinSeverity ?? "info"
        }, null!);
        // Here NotFound refers to the parent channel id taken from the route.
        return resp.Status switch
        {
            ZenneRelStatus.Ok              => Ok(new { subscription_id = resp.SubscriptionId }),
            ZenneRelStatus.NotFound        => NotFound("Channel not found."),
            ZenneRelStatus.InvalidRequest => BadRequest(),
            _                           => StatusCode(500, resp.Status.ToString())
        };
    }

    // ── Helpers ───────────────────────────────────────────────────────────────

    private ActorContext BuildActor() => new()
    {
        TenantId = User.FindFirstValue("tid") ?? "default",
        UserId   = User.FindFirstValue(ClaimTypes.NameIdentifier) ?? string.Empty
    };

    /// <summary>
    /// Checks the caller for the pam_admin role, and every endpoint above runs this check on each
    /// request.
    /// </summary>
    private bool IsPamAdmin() => User.IsInRole("pam_admin");

    // ── DTOs ──────────────────────────────────────────────────────────────────

    public sealed class CreateChannelDto
    {
        /// <summary>
        /// ChannelName and ChannelType default to empty strings when omitted from the JSON, and
        /// this DTO applies no validation of its own.
        /// </summary>
        public string ChannelName       { get; set; } = string.Empty;
        public string ChannelType       { get; set; } = string.Empty;
        /// <summary>
        /// Both are optional; CreateChannel replaces null values with "{}" and an empty string
        /// respectively.
        /// </summary>
        public string? ConfigJson       { get; set; }
        public string? ConfigSecretsJson { get; set; }
    }

    public sealed class CreateSubscriptionDto
    {
        public string  AlertType   { get; set; } = string.Empty;
        public string? MinSeverity { get; set; }
    }
}
