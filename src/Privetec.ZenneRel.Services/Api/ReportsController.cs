/*
 * Serves read-only reports on access grants for the caller's tenant, which comes from the "tid"
 * claim. Every endpoint clamps pageSize to 1–100 and treats a page below 1 as page 1. Active-grant
 * and user-access reports let the repository fetch just the requested page. Expiring and overdue
 * reports fetch up to 1000 active grants, then filter, sort and slice them in memory. Responses
 * echo page and pageSize as sent and shape each grant through GrantSummary.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;

namespace Privetec.ZenneRel.Services.Api;

[ApiController]
[Route("api/v1/reports")]
[Authorize]
public sealed class ReportsController : ControllerBase
{
    /// <summary>
    /// Source of grant rows; every query here passes the tenant id first.
    /// </summary>
    private readonly IAccessRepository _access;
    private readonly ILogger<ReportsController> _logger;

    public ReportsController(IAccessRepository access, ILogger<ReportsController> logger)
    {
        _access = access;
        _logger = logger;
    }

    [HttpGet("active-grants")]
    public async Task<IActionResult> ActiveGrants(
        [FromQuery] Guid? resourceId = null,
        [FromQuery] int page = 1, [FromQuery] int pageSize = 50, CancellationToken ct = default)
    {
        var tenantId = TenantId();
        // Offset from page and clamped size: page 3 with pageSize 250 gives size 100 and skip 200,
        // while page 0 or a negative page gives skip 0.
        var skip = (Math.Max(1, page) - 1) * Math.Clamp(pageSize, 1, 100);
        var grants = await _access.ListGrantsAsync(tenantId, null, resourceId, "active",
            Math.Clamp(pageSize, 1, 100), skip, ct);
        // totalCount counts only the grants in this returned page, because the repository is asked
        // for one page.
        return Ok(new
        {
            reportType = "active_grants",
            tenantId,
            resourceId,
            page,
            pageSize,
            totalCount = grants.Count,
            items = grants.Select(GrantSummary),
        });
    }

    [HttpGet("expiring-grants")]
    public async Task<IActionResult> ExpiringGrants(
        [FromQuery] int withinDays = 7,
        [FromQuery] int page = 1, [FromQuery] int pageSize = 50, CancellationToken ct = default)
    {
        var tenantId = TenantId();
        var skip = (Math.Max(1, page) - 1) * Math.Clamp(pageSize, 1, 100);
        // withinDays is clamped to 1–365 before use, so 0 yields a one-day window and 1000 a
        // 365-day one; the response still reports the value as sent.
        var cutoff = DateTime.UtcNow.AddDays(Math.Clamp(withinDays, 1, 365));
        // Only the first 1000 active grants the repository returns are considered; the time filter
        // and paging below run in memory over that set.
        var grants = await _access.ListGrantsAsync(tenantId, null, null, "active", 1000, 0, ct);
        // A grant qualifies when it expires after now and no later than the cutoff; sorting by
        // expiry makes each page follow soonest-expiring order.
        var matching = grants.Where(g => g.ExpiresAt <= cutoff && g.ExpiresAt > DateTime.UtcNow)
            .OrderBy(g => g.ExpiresAt)
            .ToList();
        // totalCount uses the whole filtered list, while items hold only the requested slice of
        // it.
        var expiring = matching.Skip(skip).Take(Math.Clamp(pageSize, 1, 100)).ToList();
        return Ok(new
        {
            reportType = "expiring_grants",
            tenantId,
            withinDays,
            cutoffUtc = cutoff,
            page,
            pageSize,
            totalCount = matching.Count,
            items = expiring.Select(GrantSummary),
        });
    }

    [HttpGet("overdue-reviews")]
    public async Task<IActionResult> OverdueReviews(
        [FromQuery] int page = 1, [FromQuery] int pageSize = 50, CancellationToken ct = default)
    {
        var tenantId = TenantId();
        var skip = (Math.Max(1, page) - 1) * Math.Clamp(pageSize, 1, 100);
        var grants = await _access.ListGrantsAsync(tenantId, null, null, "active", 1000, 0, ct);
        // Overdue means an active grant whose expiry is at or before now, listed oldest expiry
        // first.
        var matching = grants.Where(g => g.ExpiresAt <= DateTime.UtcNow)
            .OrderBy(g => g.ExpiresAt)
            .ToList();
        var overdue = matching.Skip(skip).Take(Math.Clamp(pageSize, 1, 100)).ToList();
        return Ok(new
        {
            reportType = "overdue_reviews",
            tenantId,
            asOfUtc = DateTime.UtcNow,
            page,
            pageSize,
            totalCount = matching.Count,
            items = overdue.Select(GrantSummary),
        });
    }

    [HttpGet("user-access")]
    public async Task<IActionResult> UserAccess(
        [FromQuery] Guid? userId = null, [FromQuery] string? status = null,
        [FromQuery] int page = 1, [FromQuery] int pageSize = 50, CancellationToken ct = default)
    {
        var tenantId = TenantId();
        // Without userId, the caller's own id is read from the "sub" claim, falling back to the
        // name-identifier claim; a missing or non-Guid value leaves userId null and the request
        // gets 400.
        if (userId is null)
        {
            if (Guid.TryParse(User.FindFirstValue("sub") ?? User.FindFirstValue(ClaimTypes.NameIdentifier), out var me))
                userId = me;
        }
        if (userId is null) return BadRequest(ApiError.From("invalid_request", "userId query parameter is required."));
        // Another user's access is for the administrators and reviewers alone.
        if (!(Guid.TryParse(User.FindFirstValue("sub") ?? User.FindFirstValue(ClaimTypes.NameIdentifier), out var caller) && caller == userId)
            && !User.IsInRole("pam_admin") && !User.IsInRole("audit_reviewer"))
            return Forbid();

        var skip = (Math.Max(1, page) - 1) * Math.Clamp(pageSize, 1, 100);
        // The status filter is passed to the repository unchanged, including null.
        var grants = await _access.ListGrantsAsync(tenantId, userId, null, status,
            Math.Clamp(pageSize, 1, 100), skip, ct);
        return Ok(new
        {
            reportType = "user_access",
            tenantId,
            userId,
            status,
            page,
            pageSize,
            totalCount = grants.Count,
            items = grants.Select(GrantSummary),
        });
    }

    /// <summary>
    /// Tokens without a "tid" claim fall into the "default" tenant.
    /// </summary>
    private string TenantId() => User.FindFirstValue("tid") ?? "default";

    /// <summary>
    /// Projects a grant to the flat shape shared by all four reports.
    /// </summary>
    private static object GrantSummary(Data.Entities.Tenant.AccessGrant g) => new
    {
        id = g.Id,
        userId = g.UserId,
        resourceId = g.ResourceId,
        status = g.Status,
        grantedAt = g.GrantedAt,
        expiresAt = g.ExpiresAt,
        revokedAt = g.RevokedAt,
    };
}
