/*
 * Stores documents for retrieval: ingest, batches pending embedding, status updates, embedding
 * chunks, similarity search, listing and single lookup.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IRagRepository
{
    Task<RagDocument> IngestDocumentAsync(RagDocument document, string tenantId, CancellationToken ct);
    Task<IReadOnlyList<RagDocument>> GetPendingEmbeddingsAsync(string tenantId, int batchSize, CancellationToken ct);
    /// <summary>
    /// The model argument is nullable, so a status can be set without naming a model.
    /// </summary>
    Task UpdateEmbeddingStatusAsync(Guid documentId, string status, string? model, string tenantId, CancellationToken ct);
    Task AddEmbeddingChunkAsync(RagEmbedding chunk, string tenantId, CancellationToken ct);
    /// <summary>
    /// Search takes raw query text and a topK limit rather than a vector, and returns embedding
    /// chunks.
    /// </summary>
    Task<IReadOnlyList<RagEmbedding>> SearchSimilarAsync(string tenantId, string queryText, int topK, CancellationToken ct);
    Task<IReadOnlyList<RagDocument>> ListDocumentsAsync(string tenantId, int pageSize, int offset, CancellationToken ct);
    Task<RagDocument?> GetDocumentAsync(Guid documentId, string tenantId, CancellationToken ct);
}
