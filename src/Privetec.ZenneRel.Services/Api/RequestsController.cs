/*
 * Exposes submission, listing, lookup and cancellation of requests over REST. Each HTTP call
 * becomes a request message for WorkflowServiceImpl, and the result status it returns is mapped
 * back to an HTTP response. Every call carries an ActorContext built from the caller's "sub" and
 * "tid" claims rather than from ids in the request body. SubmitRequestBody and RequestItemBody
 * define the JSON that POST accepts.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Privetec.ZenneRel.V1;
using System.Security.Claims;

namespace Privetec.ZenneRel.Services.Api;

[ApiController]
[Route("api/v1/requests")]
[Authorize]
public sealed class RequestsController : ControllerBase
{
    private readonly WorkflowServiceImpl _workflow;
    private readonly ILogger<RequestsController> _logger;

    public RequestsController(WorkflowServiceImpl workflow, ILogger<RequestsController> logger)
    {
        _workflow = workflow;
        _logger = logger;
    }

    [HttpPost]
    public async Task<IActionResult> SubmitRequest([FromBody] SubmitRequestBody body, CancellationToken ct)
    {
        // An absent or empty item list is rejected here, before the workflow service is called.
        if (body.Items is null || body.Items.Count == 0)
            return BadRequest(ApiError.From("invalid_request", "At least one item is required."));

        var actor = BuildActor();
        // Null optional strings become empty because generated protobuf message properties do not
        // accept null.
        var grpcRequest = new SubmitRequestRequest
        {
            Actor = actor,
            Justification = body.Justification ?? string.Empty,
            ItsmTicketRef = body.ItsmTicketRef ?? string.Empty,
        };
        grpcRequest.Items.AddRange(body.Items.Select(i => new RequestItemInput
        {
            ResourceId = i.ResourceId,
            DurationMinutes = i.DurationMinutes
        }));

        var result = await _workflow.SubmitRequest(grpcRequest, null!);

        // Ok answers 201 with a Location header pointing at GetRequest for the new id; any status
        // other than the three listed becomes 500.
        return result.Status switch
        {
            ZenneRelStatus.Ok =>
                CreatedAtAction(nameof(GetRequest), new { id = result.RequestId },
                    new { requestId = result.RequestId, requestNumber = result.RequestNumber, requestStatus = result.RequestStatus.ToString() }),
            ZenneRelStatus.NotFound =>
                NotFound(ApiError.From("not_found", "One or more resource IDs not found.")),
            ZenneRelStatus.InvalidRequest =>
                BadRequest(ApiError.From("invalid_request", "Duration exceeds the resource maximum or request is malformed.")),
            _ => StatusCode(500, ApiError.From("internal_error")),
        };
    }

    [HttpGet]
    public async Task<IActionResult> ListRequests(
        [FromQuery] string? status = null,
        [FromQuery] int page = 1, [FromQuery] int pageSize = 20, CancellationToken ct = default)
    {
        var result = await _workflow.ListRequests(new ListRequestsRequest
        {
            Actor = BuildActor(),
            FilterStatus = Enum.TryParse<RequestStatus>(status, ignoreCase: true, out var filter) && Enum.IsDefined(filter) ? filter : RequestStatus.Unspecified,
            Page = new PageRequest { PageSize = Math.Clamp(pageSize, 1, 100), PageToken = page > 1 ? ((page - 1) * Math.Clamp(pageSize, 1, 100)).ToString() : string.Empty }
        }, null!);

        return Ok(result.Requests);
    }

    [HttpGet("{id}")]
    public async Task<IActionResult> GetRequest(string id, CancellationToken ct)
    {
        var result = await _workflow.GetRequest(new GetRequestRequest
        {
            Actor = BuildActor(),
            RequestId = id
        }, null!);

        // Statuses other than Ok and NotFound are reported as 400.
        return result.Status switch
        {
            ZenneRelStatus.Ok => Ok(result.Request),
            ZenneRelStatus.NotFound => NotFound(ApiError.From("not_found", $"Request '{id}' not found.")),
            _ => BadRequest(ApiError.From("invalid_request")),
        };
    }

    [HttpDelete("{id}")]
    public async Task<IActionResult> CancelRequest(string id, CancellationToken ct)
    {
        var result = await _workflow.CancelRequest(new CancelRequestRequest
        {
            Actor = BuildActor(),
            RequestId = id
        }, null!);

        // InvalidRequest from cancellation is read as a request that was already decided and
        // answered with 409.
        return result.Status switch
        {
            ZenneRelStatus.Ok => NoContent(),
            ZenneRelStatus.NotFound => NotFound(ApiError.From("not_found", $"Request '{id}' not found.")),
            ZenneRelStatus.InvalidRequest => Conflict(ApiError.From("already_decided", "Request has already been decided and cannot be cancelled.")),
            _ => StatusCode(500, ApiError.From("internal_error")),
        };
    }

    private ActorContext BuildActor()
    {
        // Same claim order as the other endpoints: "sub", then name identifier, then a fixed
        // fallback id; the tenant defaults to "default".
        var userId = User.FindFirstValue("sub") ?? User.FindFirstValue(ClaimTypes.NameIdentifier) ?? Guid.Empty.ToString();
        var tenantId = User.FindFirstValue("tid") ?? "default";
        return new ActorContext { TenantId = tenantId, UserId = userId };
    }
}

/// <summary>
/// JSON body for POST; Items is nullable so an omitted list reaches the empty check in
/// SubmitRequest.
/// </summary>
public sealed class SubmitRequestBody
{
    public List<RequestItemBody>? Items { get; init; }
    public string? Justification { get; init; }
    public string? ItsmTicketRef { get; init; }
}

public sealed class RequestItemBody
{
    /// <summary>
    /// Defaults to empty rather than null when the JSON omits it, and is copied into each
    /// RequestItemInput.
    /// </summary>
    public string ResourceId { get; init; } = string.Empty;
    public int DurationMinutes { get; init; }
}
