/*
 * Gives read-only views of the current tenant's RAG documents to callers with either the pam_admin
 * or the audit_reviewer role. The repository is optional in the constructor, and every action
 * returns 503 with ai_not_configured when it was not supplied. The tenant comes from the tid
 * claim, falls back to "default", and is passed to each repository call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Security.Claims;

namespace Privetec.ZenneRel.Services.Api;

[ApiController]
[Route("api/v1/rag/audit")]
[Authorize(Roles = "pam_admin,audit_reviewer")]
public sealed class RagAuditController : ControllerBase
{
    private readonly IRagRepository? _rag;
    private readonly ILogger<RagAuditController> _logger;

    public RagAuditController(ILogger<RagAuditController> logger, IRagRepository? rag = null)
    {
        _logger = logger;
        _rag = rag;
    }

    /// <summary>
    /// Read from the current User's claims each time it is used.
    /// </summary>
    private string TenantId => User.FindFirstValue("tid") ?? "default";

    /// <summary>
    /// List all RAG documents for the current tenant with their embedding status.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> ListDocuments(
        [FromQuery] int pageSize = 20, [FromQuery] int offset = 0, CancellationToken ct = default)
    {
        if (_rag is null) return StatusCode(503, new { error = "ai_not_configured" });

        // pageSize and offset go to the repository unchanged, and total below is the number of
        // documents on the returned page.
        var docs = await _rag.ListDocumentsAsync(TenantId, pageSize, offset, ct);
        return Ok(new
        {
            total = docs.Count,
            items = docs.Select(d => new
            {
                d.Id, d.DocType, d.Title, d.EmbeddingStatus, d.EmbeddingModel,
                d.LastEmbeddedAt, d.ContentHash, d.CreatedAt
            })
        });
    }

    /// <summary>Get a single document's metadata, including its content length.</summary>
    [HttpGet("{docId:guid}")]
    public async Task<IActionResult> GetDocument(Guid docId, CancellationToken ct)
    {
        if (_rag is null) return StatusCode(503, new { error = "ai_not_configured" });

        var doc = await _rag.GetDocumentAsync(docId, TenantId, ct);
        if (doc is null) return NotFound(new { error = "document_not_found" });

        // Only the length of ContentText is returned, never the text itself, and a document the
        // repository does not return gives 404.
        return Ok(new
        {
            doc.Id, doc.DocType, doc.Title, doc.SourceEntityType, doc.SourceEntityId,
            ContentLength = doc.ContentText.Length, doc.ContentHash,
            doc.EmbeddingStatus, doc.EmbeddingModel, doc.LastEmbeddedAt,
            doc.IsActive, doc.CreatedAt
        });
    }
}
