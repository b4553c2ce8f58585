/*
 * Stores and queries a tenant's RAG documents and their text chunks, opening a separate tenant
 * database context in every method and disposing it when the call ends, so no tracked entity
 * outlives a call. Documents enter through IngestDocumentAsync, are picked up oldest first by
 * GetPendingEmbeddingsAsync, receive chunks through AddEmbeddingChunkAsync and are marked with
 * UpdateEmbeddingStatusAsync; SearchSimilarAsync then matches chunk text by substring.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Per-tenant RAG repository.
/// Handles document ingestion, embedding storage, and text search over embedding chunks.
/// </summary>
public sealed class RagRepository : IRagRepository
{
    /// <summary>
    /// Supplies a new context bound to the given tenant's database on each call; the repository
    /// keeps no context of its own.
    /// </summary>
    private readonly TenantDbContextFactory _factory;
    public RagRepository(TenantDbContextFactory factory) => _factory = factory;

    public async Task<RagDocument> IngestDocumentAsync(RagDocument document, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.RagDocuments.Add(document);
        await db.SaveChangesAsync(ct);
        return document;
    }

    public async Task<IReadOnlyList<RagDocument>> GetPendingEmbeddingsAsync(string tenantId, int batchSize, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Only active documents still marked "pending" are returned, oldest first; the batch is
        // clamped to 1–100, so a batchSize of 0 yields at most 1 row and 500 at most 100.
        return await db.RagDocuments
            .Where(d => d.EmbeddingStatus == "pending" && d.IsActive)
            .OrderBy(d => d.CreatedAt)
            .Take(Math.Clamp(batchSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task UpdateEmbeddingStatusAsync(Guid documentId, string status, string? model, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Looks up by primary key; an unknown id changes nothing and raises no error.
        // LastEmbeddedAt is stamped whatever status is written.
        var doc = await db.RagDocuments.FindAsync(new object[] { documentId }, ct);
        if (doc != null)
        {
            doc.EmbeddingStatus = status;
            doc.EmbeddingModel = model;
            doc.LastEmbeddedAt = DateTime.UtcNow;
            doc.UpdatedAt = DateTime.UtcNow;
            await db.SaveChangesAsync(ct);
        }
    }

    public async Task AddEmbeddingChunkAsync(RagEmbedding chunk, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.RagEmbeddings.Add(chunk);
        await db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<RagEmbedding>> SearchSimilarAsync(string tenantId, string queryText, int topK, CancellationToken ct)
    {
        // Simple text search across embedding chunks.
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Plain substring match on chunk text, not vector similarity: newest chunks come first,
        // topK is clamped to 1–20, and chunks are not filtered by their document's IsActive flag.
        return await db.RagEmbeddings
            .Where(e => e.ChunkText.Contains(queryText))
            .OrderByDescending(e => e.CreatedAt)
            .Take(Math.Clamp(topK, 1, 20))
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<RagDocument>> ListDocumentsAsync(string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // offset is passed through unclamped while pageSize is clamped to 1–100.
        return await db.RagDocuments
            .Where(d => d.IsActive)
            .OrderByDescending(d => d.CreatedAt)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task<RagDocument?> GetDocumentAsync(Guid documentId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Unlike the list queries this does not check IsActive, so an inactive document is still
        // returned.
        return await db.RagDocuments.FirstOrDefaultAsync(d => d.Id == documentId, ct);
    }
}
