/*
 * Exposes tenant administration over HTTP to callers in the msp_admin role: provisioning, listing,
 * reading, status or name changes, and deprovisioning. Each state-changing action follows the same
 * order. It changes the tenant through the repository, queues a billing event in the outbox, and
 * then writes a global audit record naming the actor. Billing events come from one helper and are
 * always queued under the "default" tenant code.
 */
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// WI-35-147: MSP administration REST API.
/// All endpoints require the msp_admin role claim.
/// Tenant provisioning and billing events flow through here.
/// </summary>
[ApiController]
[Route("api/v1/msp/tenants")]
[Authorize(Roles = "msp_admin")]
public sealed class MspController : ControllerBase
{
    private readonly ITenantRepository _tenants;
    private readonly IAuditWriter _audit;
    private readonly IOutboxRepository _outbox;
    private readonly ILogger<MspController> _logger;

    public MspController(
        ITenantRepository tenants, IAuditWriter audit, IOutboxRepository outbox,
        ILogger<MspController> logger)
    { _tenants = tenants; _audit = audit; _outbox = outbox; _logger = logger; }

    // POST /api/v1/msp/tenants — provision a new tenant
    [HttpPost]
    public async Task<IActionResult> ProvisionTenant(
        [FromBody] ProvisionTenantRequest request, CancellationToken ct)
    {
        // Both fields are required, and whitespace-only values count as missing; ContactEmail and
        // DbType are optional and get defaults below.
        if (string.IsNullOrWhiteSpace(request.ShortCode) ||
            string.IsNullOrWhiteSpace(request.DisplayName))
            return BadRequest(new { error = "short_code and display_name are required" });

        // Validate short_code not already taken
        var existing = await _tenants.GetByShortCodeAsync(request.ShortCode, ct);
        // Short codes are unique, so a duplicate returns 409 with the clashing code before
        // anything is written.
        if (existing != null) return Conflict(new { error = "tenant_exists", short_code = request.ShortCode });

        // A missing DbType defaults to "mssql" and a missing contact email to an empty string; all
        // three timestamps are read from the UTC clock here.
        var tenant = new SysTenant
        {
            Id           = Guid.NewGuid(),
            ShortCode    = request.ShortCode,
            DisplayName  = request.DisplayName,
            ContactEmail = request.ContactEmail ?? string.Empty,
            DbType       = request.DbType ?? "mssql",
            Status       = "provisioning",
            ProvisionedAt = DateTime.UtcNow,
            CreatedAt    = DateTime.UtcNow,
            UpdatedAt    = DateTime.UtcNow
        };

        // The returned entity replaces the local one, so later steps use the Id and values the
        // repository stored.
        tenant = await _tenants.CreateAsync(tenant, ct);
        // The record is created as "provisioning" and moved straight to "active" with no
        // suspension reason, which is why the response reports active.
        await _tenants.UpdateStatusAsync(tenant.Id, "active", null, ct);

        // Emit outbox event for billing integration
        await EnqueueBillingEventAsync("tenant_provisioned", tenant.ShortCode, ct);

        // The audit is written after the billing event is queued, so if a later call throws, the
        // tenant and its event already exist and no 201 is returned.
        await _audit.WriteAuditAsync("global", "msp_admin", "TENANT_PROVISIONED", ActorId(),
            "success", detail: $"tenant={tenant.ShortCode} id={tenant.Id}", ct: ct);

        _logger.LogInformation("MSP: tenant '{ShortCode}' provisioned by {Actor}.",
            tenant.ShortCode, ActorId());

        return Created($"/api/v1/msp/tenants/{tenant.Id}", new
        {
            tenant_id  = tenant.Id,
            short_code = tenant.ShortCode,
            name       = tenant.DisplayName,
            status     = "active"
        });
    }

    // GET /api/v1/msp/tenants — list tenants (paginated)
    [HttpGet]
    public async Task<IActionResult> ListTenants(
        [FromQuery] int pageSize = 20, [FromQuery] int offset = 0,
        CancellationToken ct = default)
    {
        // Only tenants the repository treats as active are listed; pageSize and offset are passed
        // through as given.
        var tenants = await _tenants.ListActiveAsync(pageSize, offset, ct);
        // total counts only the tenants this call returned, not all tenants across pages.
        return Ok(new
        {
            total   = tenants.Count,
            tenants = tenants.Select(t => new
            {
                tenant_id  = t.Id,
                short_code = t.ShortCode,
                name       = t.DisplayName,
                status     = t.Status,
                provisioned_at = t.ProvisionedAt
            })
        });
    }

    // GET /api/v1/msp/tenants/{id} — tenant details
    [HttpGet("{id:guid}")]
    public async Task<IActionResult> GetTenant(Guid id, CancellationToken ct)
    {
        var t = await _tenants.GetByIdAsync(id, ct);
        // Unlike the list view, this view adds contact email, database type and suspension reason.
        if (t is null) return NotFound(new { error = "tenant_not_found" });
        return Ok(new
        {
            tenant_id      = t.Id,
            short_code     = t.ShortCode,
            name           = t.DisplayName,
            contact_email  = t.ContactEmail,
            db_type        = t.DbType,
            status         = t.Status,
            suspension_reason = t.SuspensionReason,
            provisioned_at = t.ProvisionedAt
        });
    }

    // PATCH /api/v1/msp/tenants/{id} — update tenant (suspend/reactivate)
    [HttpPatch("{id:guid}")]
    public async Task<IActionResult> UpdateTenant(
        Guid id, [FromBody] UpdateTenantRequest request, CancellationToken ct)
    {
        var tenant = await _tenants.GetByIdAsync(id, ct);
        if (tenant is null) return NotFound(new { error = "tenant_not_found" });

        // A null or empty Status leaves the status untouched; any other value is stored as given,
        // together with the optional reason.
        if (!string.IsNullOrEmpty(request.Status))
        {
            await _tenants.UpdateStatusAsync(id, request.Status, request.SuspensionReason, ct);
            // "suspended" gives tenant_suspended and "active" gives tenant_reinstated; any other
            // value, such as "archived", gives tenant_status_archived, with audit action
            // TENANT_ARCHIVED.
            var eventType = request.Status == "suspended" ? "tenant_suspended"
                          : request.Status == "active"    ? "tenant_reinstated"
                          : $"tenant_status_{request.Status}";
            await EnqueueBillingEventAsync(eventType, tenant.ShortCode, ct);
            await _audit.WriteAuditAsync("global", "msp_admin",
                $"TENANT_{request.Status.ToUpperInvariant()}", ActorId(), "success",
                detail: $"tenant={tenant.ShortCode} reason={request.SuspensionReason}", ct: ct);
        }

        // The name change is saved as a separate update after any status change, and it emits no
        // billing event or audit record.
        if (!string.IsNullOrEmpty(request.DisplayName))
        {
            tenant.DisplayName = request.DisplayName;
            await _tenants.UpdateAsync(tenant, ct);
        }

        // The same reply is sent when the body carries neither field and nothing changed.
        return Ok(new { status = "updated" });
    }

    // DELETE /api/v1/msp/tenants/{id} — deprovision (set status = deletion_pending)
    [HttpDelete("{id:guid}")]
    public async Task<IActionResult> DeprovisionTenant(Guid id, CancellationToken ct)
    {
        var tenant = await _tenants.GetByIdAsync(id, ct);
        if (tenant is null) return NotFound(new { error = "tenant_not_found" });

        // Deprovisioning only sets the status to deletion_pending with a fixed reason; nothing is
        // removed here.
        await _tenants.UpdateStatusAsync(id, "deletion_pending",
            "MSP deprovision", ct);
        await EnqueueBillingEventAsync("tenant_deprovisioned", tenant.ShortCode, ct);

        // The 30-day figure appears only as text in the audit detail, the log message and the
        // response.
        await _audit.WriteAuditAsync("global", "msp_admin", "TENANT_DEPROVISIONED", ActorId(),
            "success", detail: $"tenant={tenant.ShortCode} retention=30d", ct: ct);

        _logger.LogWarning("MSP: tenant '{ShortCode}' deprovisioned by {Actor}. Data retained for 30 days.",
            tenant.ShortCode, ActorId());

        return Ok(new { status = "deletion_pending", retention_days = 30 });
    }

    /// <summary>
    /// Falls back to the literal "msp_admin" when the caller has no name-identifier claim, so
    /// audits and logs always get an actor string.
    /// </summary>
    private string ActorId() =>
        User.FindFirstValue(ClaimTypes.NameIdentifier) ?? "msp_admin";

    private async Task EnqueueBillingEventAsync(
        string eventType, string tenantShortCode, CancellationToken ct)
    {
        // Each event is a pending outbox message of type msp_billing_event with up to five
        // retries, carrying JSON such as
        // {"event_type":"tenant_suspended","tenant_code":"t01","occurred_at":...}.
        var outbox = new OutboxMessage
        {
            Id          = Guid.NewGuid(),
            MessageType = "msp_billing_event",
            PayloadJson = JsonSerializer.Serialize(new
            {
                event_type  = eventType,
                tenant_code = tenantShortCode,
                occurred_at = DateTime.UtcNow
            }),
            Status     = "pending",
            MaxRetries = 5,
            CreatedAt  = DateTime.UtcNow,
            UpdatedAt  = DateTime.UtcNow
        };
        // Write to global outbox (tenant-agnostic for MSP events; use "default" tenant code)
        await _outbox.EnqueueAsync(outbox, "default", ct);
    }
}

/// <summary>
/// ShortCode and DisplayName default to empty strings, so omitting them from the JSON fails the
/// required-field check.
/// </summary>
public sealed class ProvisionTenantRequest
{
    public string  ShortCode    { get; init; } = string.Empty;
    public string  DisplayName  { get; init; } = string.Empty;
    public string? ContactEmail { get; init; }
    public string? DbType       { get; init; }
}

public sealed class UpdateTenantRequest
{
    public string? Status           { get; init; }
    public string? SuspensionReason { get; init; }
    public string? DisplayName      { get; init; }
}
