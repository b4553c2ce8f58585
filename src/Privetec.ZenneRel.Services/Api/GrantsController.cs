/*
 * Exposes listing, lookup and revocation of access grants over HTTP by building request messages,
 * awaiting the injected access service directly and mapping its status codes to HTTP results.
 * Every action first derives the caller's tenant and user from the request claims through
 * BuildActor, so each service call is scoped to the authenticated caller.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// REST endpoints for access grant management (ZenneRel §11.4).
/// Wraps the AccessServiceImpl gRPC service.
/// </summary>
[ApiController]
[Route("api/v1/grants")]
[Authorize]
public sealed class GrantsController : ControllerBase
{
    private readonly AccessServiceImpl _access;
    private readonly ILogger<GrantsController> _logger;

    public GrantsController(AccessServiceImpl access, ILogger<GrantsController> logger)
    {
        _access = access;
        _logger = logger;
    }

    /// <summary>Returns all active access grants for the tenant.</summary>
    [HttpGet]
    public async Task<IActionResult> ListGrants(
        [FromQuery] string? status = null,
        [FromQuery] int page = 1,
        [FromQuery] int pageSize = 20,
        CancellationToken ct = default)
    {
        // Page numbers become an offset string token: page 3 with pageSize 50 gives token "100",
        // and pageSize 500 is clamped to 100 first. Page 1 or lower sends an empty token. A status
        // that fails to parse, or a numeric string such as "99" naming no defined member, falls
        // back to Unspecified.
        var req = new ListGrantsRequest
        {
            Actor = BuildActor(),
            FilterStatus = Enum.TryParse<GrantStatus>(status, ignoreCase: true, out var filter) && Enum.IsDefined(filter) ? filter : GrantStatus.Unspecified,
            Page = new PageRequest { PageSize = Math.Clamp(pageSize, 1, 100), PageToken = page > 1 ? ((page - 1) * Math.Clamp(pageSize, 1, 100)).ToString() : string.Empty }
        };
        var response = await _access.ListGrants(req, null!);
        return Ok(response.Grants);
    }

    /// <summary>Returns a single access grant by ID.</summary>
    [HttpGet("{id}")]
    public async Task<IActionResult> GetGrant(string id, CancellationToken ct)
    {
        var response = await _access.GetGrant(new GetGrantRequest { Actor = BuildActor(), GrantId = id }, null!);
        // Any status other than Ok or NotFound becomes a 400 with no message.
        return response.Status switch
        {
            ZenneRelStatus.Ok => Ok(response.Grant),
            ZenneRelStatus.NotFound => NotFound(ApiError.From("not_found", $"Grant '{id}' not found.")),
            _ => BadRequest(ApiError.From("invalid_request", null))
        };
    }

    /// <summary>Revokes an active access grant. Triggers the module's revoke method.</summary>
    [HttpDelete("{id}")]
    public async Task<IActionResult> RevokeGrant(string id, [FromQuery] string? reason = null, CancellationToken ct = default)
    {
        // When the query string has no reason, the revocation is recorded with
        // "manual_revocation".
        var response = await _access.RevokeAccess(new RevokeAccessRequest
        {
            Actor = BuildActor(),
            GrantId = id,
            RevokeReason = reason ?? "manual_revocation"
        }, null!);

        // ModuleError is reported apart from other failures because the grant is then left in the
        // revoke_failed state, not revoked.
        return response.Status switch
        {
            ZenneRelStatus.Ok => NoContent(),
            ZenneRelStatus.NotFound => NotFound(ApiError.From("not_found", $"Grant '{id}' not found.")),
            ZenneRelStatus.ModuleError => StatusCode(500, ApiError.From("module_error", "Module revocation failed. Grant marked as revoke_failed.")),
            _ => StatusCode(500, ApiError.From("internal_error", null))
        };
    }

    private ActorContext BuildActor()
    {
        // The user id comes from "sub", then the standard name identifier claim, and finally the
        // empty GUID string if neither is present.
        var userId = User.FindFirstValue("sub") ?? User.FindFirstValue(ClaimTypes.NameIdentifier) ?? Guid.Empty.ToString();
        // Callers without a "tid" claim are placed in the "default" tenant.
        var tenantId = User.FindFirstValue("tid") ?? "default";
        return new ActorContext { TenantId = tenantId, UserId = userId };
    }
}
