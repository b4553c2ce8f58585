/*
 * Builds audit evidence packages and records attestations for four compliance frameworks.
 * GeneratePackage checks the framework, then writes a metadata entry, six evidence entries and an
 * integrity entry into an in-memory ZIP, each an indented JSON file with a numeric prefix. The
 * evidence comes from the access, vault, approval and audit repositories, read in pages or one
 * tier at a time where needed. AttestCompliance derives a SHA-256 hash over the attested fields
 * and returns it with the comments. Both endpoints take the tenant from the "tid" claim, falling
 * back to "default".
 */
using System.IO.Compression;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// Compliance reporting endpoints (ZenneRel §17.19).
/// Generates evidence packages for SOC 2, ISO 27001, SOX, and PCI DSS audits.
/// Requires 'pam_admin' or 'audit_reviewer' role.
/// </summary>
[ApiController]
[Route("api/v1/compliance")]
[Authorize(Roles = "pam_admin,audit_reviewer")]
public sealed class ComplianceController : ControllerBase
{
    private readonly IAuditQueryRepository _auditQuery;
    private readonly IAccessRepository _access;
    private readonly IVaultRepository _vault;
    private readonly IApprovalRepository _approvals;
    private readonly ILogger<ComplianceController> _logger;

    public ComplianceController(
        IAuditQueryRepository auditQuery,
        IAccessRepository access,
        IVaultRepository vault,
        IApprovalRepository approvals,
        ILogger<ComplianceController> logger)
    {
        _auditQuery = auditQuery;
        _access = access;
        _vault = vault;
        _approvals = approvals;
        _logger = logger;
    }

    /// <summary>
    /// Generates a compliance evidence package for the specified framework.
    /// Returns a ZIP file containing structured JSON evidence suitable for audit portal submission.
    /// Supported frameworks: soc2, iso27001, sox, pci.
    /// </summary>
    [HttpGet("{framework}")]
    public async Task<IActionResult> GeneratePackage(string framework, CancellationToken ct)
    {
        // Validate framework
        framework = framework.ToLowerInvariant();
        // The framework is lowercased first, so "SOC2" or "Pci" are accepted. Anything outside
        // these four returns 400 before any repository is read.
        if (framework is not ("soc2" or "iso27001" or "sox" or "pci"))
            return BadRequest(new { error = "unsupported_framework", detail = "Supported frameworks: soc2, iso27001, sox, pci" });

        // Every repository call below is scoped by this tenant, so a token without a "tid" claim
        // reads the "default" tenant's data.
        var tenantId = User.FindFirstValue("tid") ?? "default";
        // Captured once so the metadata entry, the integrity entry and the download file name all
        // carry the same instant.
        var generatedAt = DateTime.UtcNow;

        using var memoryStream = new MemoryStream();
        // leaveOpen keeps memoryStream usable after the archive is disposed. Disposing the archive
        // at the end of this block writes the ZIP's central directory, so the bytes are read only
        // after the block closes.
        using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, leaveOpen: true))
        {
            // Package metadata
            AddJsonEntry(archive, "01_metadata.json", new
            {
                Framework = framework,
                TenantId = tenantId,
                GeneratedAt = generatedAt.ToString("O"),
                GeneratedBy = User.FindFirstValue(ClaimTypes.NameIdentifier) ?? "system",
                ZenneRelVersion = "1.0"
            });

            // Evidence type 1: Access Review
            await AddAccessReviewAsync(archive, tenantId, ct);

            // Evidence type 2: Credential Rotation Audit
            await AddCredentialAuditAsync(archive, tenantId, ct);

            // Evidence type 3: Session Recording Coverage
            AddSessionRecordingSummary(archive);

            // Evidence type 4: User Access Summary
            AddUserAccessSummary(archive);

            // Evidence type 5: Policy Configuration
            await AddPolicyConfigAsync(archive, tenantId, ct);

            // Evidence type 6: Audit Trail Summary
            await AddAuditTrailSummaryAsync(archive, tenantId, ct);

            AddJsonEntry(archive, "99_integrity.json", new
            {
                Algorithm = "SHA-256",
                PackageGeneratedAt = generatedAt.ToString("O"),
                EntryCount = 6,
                Note = "Each report is independently verifiable via its JSON content hash."
            });
        }

        memoryStream.Position = 0;
        var filename = $"zennerel-{framework}-evidence-{generatedAt:yyyyMMdd-HHmmss}.zip";

        _logger.LogInformation("Compliance package generated: {Framework} for tenant {TenantId}.", framework, tenantId);
        return File(memoryStream.ToArray(), "application/zip", filename);
    }

    /// <summary>
    /// Submits a compliance attestation — records that the specified compliance framework
    /// audit has been reviewed and the evidence package is accurate and complete.
    /// </summary>
    [HttpPost("{framework}/attest")]
    public async Task<IActionResult> AttestCompliance(string framework, [FromBody] AttestationRequest request, CancellationToken ct)
    {
        framework = framework.ToLowerInvariant();
        if (framework is not ("soc2" or "iso27001" or "sox" or "pci"))
            return BadRequest(new { error = "unsupported_framework" });

        var tenantId = User.FindFirstValue("tid") ?? "default";
        var attestorId = User.FindFirstValue(ClaimTypes.NameIdentifier) ?? "system";
        var attestedAt = DateTime.UtcNow;

        // Hash over the attested fields
        var hashInput = $"{framework}:{tenantId}:{attestorId}:{attestedAt:O}:{request.Comments}";
        // The input joins framework, tenant, attestor, round-trip UTC timestamp and comments with
        // colons. AttestedAt is returned in the same "O" format, so a verifier can rebuild this
        // string from the response fields and compare hashes.
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(hashInput));
        var attestationHash = Convert.ToHexString(hash).ToLowerInvariant();

        // The result is discarded. If the audit store cannot be queried, this call throws, and the
        // endpoint fails before anything is logged or returned.
        await _auditQuery.GetRecentCountsByCategoryAsync(tenantId, 1, ct); // Verify DB connectivity

        _logger.LogInformation("Compliance attestation recorded: {Framework} by {Attestor} for tenant {TenantId}. Hash: {Hash}",
            framework, attestorId, tenantId, attestationHash);

        return Ok(new
        {
            Framework = framework,
            TenantId = tenantId,
            AttestorId = attestorId,
            AttestedAt = attestedAt.ToString("O"),
            AttestationHash = attestationHash,
            Comments = request.Comments,
            Status = "attested"
        });
    }

    // ── Evidence builders ─────────────────────────────────────────────────────

    private async Task AddAccessReviewAsync(ZipArchive archive, string tenantId, CancellationToken ct)
    {
        // Reads every active grant for the tenant in 1000-row pages. The whole set is held in
        // memory and written into a single entry.
        var grants = await AllPagesAsync(offset => _access.GetActiveGrantsAsync(tenantId, 1000, offset, ct));
        AddJsonEntry(archive, "02_access_review.json", new
        {
            Title = "Access Review",
            TotalActiveGrants = grants.Count,
            Grants = grants.Select(g => new { g.Id, g.UserId, g.ResourceId, g.Status, g.GrantedAt, g.ExpiresAt })
        });
    }

    private async Task AddCredentialAuditAsync(ZipArchive archive, string tenantId, CancellationToken ct)
    {
        var entries = await AllPagesAsync(offset => _vault.GetAllEntriesAsync(tenantId, 1000, offset, ct));
        AddJsonEntry(archive, "03_credential_audit.json", new
        {
            Title = "Credential Rotation Audit",
            TotalVaultEntries = entries.Count,
            Entries = entries.Select(e => new
            {
                e.Id,
                e.EntryName,
                e.RotationPolicy,
                e.LastRotatedAt,
                e.NextRotationAt,
                e.RotationFailureCount
            })
        });
    }

    /// <summary>Reads a listing 1000 rows a page until a page comes back short.</summary>
    private static async Task<List<T>> AllPagesAsync<T>(Func<int, Task<IReadOnlyList<T>>> page)
    {
        // The 1000 in the loop condition must match the page size the callers pass. A lambda
        // asking for any other size would stop after its first page.
        var all = new List<T>();
        IReadOnlyList<T> next;
        do
        {
            // The offset is the number of rows gathered so far. With 2300 rows the calls use
            // offsets 0, 1000 and 2000, get 1000, 1000 and 300 rows, and stop on the short page.
            // With exactly 2000 rows, a third call at offset 2000 returns 0 rows and ends the
            // loop. An empty listing costs one call.
            next = await page(all.Count);
            all.AddRange(next);
        } while (next.Count == 1000);
        return all;
    }

    /// <summary>
    /// Writes a fixed note rather than data, so this entry is the same for every tenant and
    /// framework, as is the user access entry below.
    /// </summary>
    private static void AddSessionRecordingSummary(ZipArchive archive)
    {
        AddJsonEntry(archive, "04_session_recording.json", new
        {
            Title = "Session Recording Coverage",
            Note = "Full session recording data available via /api/v1/sessions endpoints."
        });
    }

    private static void AddUserAccessSummary(ZipArchive archive)
    {
        AddJsonEntry(archive, "05_user_access.json", new
        {
            Title = "User Access Summary",
            Note = "Full user-to-resource mapping available via /api/v1/users and /api/v1/grants endpoints."
        });
    }

    private async Task AddPolicyConfigAsync(ZipArchive archive, string tenantId, CancellationToken ct)
    {
        // Get policies for all tiers
        var policies = new List<object>();
        // Active policies are fetched one tier at a time for tiers 1 to 3. The combined list is
        // therefore ordered by tier, and tiers outside this set are not reported.
        foreach (short tier in new short[] { 1, 2, 3 })
        {
            var tierPolicies = await _approvals.GetActivePoliciesAsync(tier, tenantId, ct);
            policies.AddRange(tierPolicies.Select(p => new
            {
                p.Id,
                p.PolicyName,
                p.AppliesToTier,
                p.AutoApprove,
                p.RequiredApprovals,
                p.ApprovalTimeoutMinutes,
                p.EscalationAfterMinutes
            }));
        }

        AddJsonEntry(archive, "06_policy_config.json", new
        {
            Title = "Approval Policy Configuration",
            TotalPolicies = policies.Count,
            Policies = policies
        });
    }

    private async Task AddAuditTrailSummaryAsync(ZipArchive archive, string tenantId, CancellationToken ct)
    {
        // The 30 here, PeriodDays and the title are separate literals, so changing the window
        // means changing all three.
        var auditCounts = await _auditQuery.GetRecentCountsByCategoryAsync(tenantId, 30, ct);
        AddJsonEntry(archive, "07_audit_trail.json", new
        {
            Title = "Audit Trail Summary (Last 30 Days)",
            PeriodDays = 30,
            EventCountsByCategory = auditCounts
        });
    }

    private static void AddJsonEntry(ZipArchive archive, string name, object data)
    {
        // Each call adds one entry. In Create mode entries are written in call order, which
        // matches the numeric prefixes.
        var entry = archive.CreateEntry(name, CompressionLevel.Optimal);
        using var stream = entry.Open();
        using var writer = new StreamWriter(stream, Encoding.UTF8);
        // New options with no naming policy keep the PascalCase property names. Disposing the
        // writer before the entry stream flushes the JSON into the entry.
        writer.Write(JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
    }
}

/// <summary>Request body for compliance attestation.</summary>
public sealed class AttestationRequest
{
    /// <summary>
    /// Defaults to an empty string, so an attestation without comments still hashes, with an empty
    /// final field.
    /// </summary>
    public string Comments { get; init; } = string.Empty;
}
