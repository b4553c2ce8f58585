namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A text chunk extracted from a RAG document and its associated embedding vector.
/// Represents a semantically meaningful segment of a document, stored in PostgreSQL with
/// its pgvector embedding and a corresponding ChromaDB vector ID. During RAG queries,
/// both the PostgreSQL embedding (<c>embedding_vector</c>) and ChromaDB (<c>chroma_id</c>)
/// are populated and synchronized.
/// </summary>
public sealed class RagEmbedding : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>Foreign key to the parent document being chunked. When the document is deleted (soft or hard), all embeddings for that document CASCADE-delete.</summary>
    public Guid DocumentId { get; set; }

    /// <summary>
    /// Zero-based sequential position of this chunk within the document. Chunk 0 is the first segment; chunk N is the Nth segment.
    /// Used to reconstruct document order and for MMR (Maximal Marginal Relevance) reranking to ensure diversity across chunks.
    /// </summary>
    public int ChunkIndex { get; set; }

    /// <summary>
    /// The actual text segment extracted from the document and indexed for semantic search.
    /// Chunk size is determined by the RAG service configuration (commonly 1000–1500 characters per chunk with 150–200 character overlap).
    /// Used by the RAG service to return context when ranking results by relevance.
    /// </summary>
    public string ChunkText { get; set; } = string.Empty;

    /// <summary>
    /// Embedding vector stored as a JSON float array for SQL Server tenants where pgvector is unavailable.
    /// Format: [0.1234567890, -0.9876543210, ...] representing the embedding dimensions from the configured model (e.g., 1536 dimensions for OpenAI's text-embedding-3-small).
    /// Used for portability; PostgreSQL deployments use native pgvector <c>vector(1536)</c> type instead.
    /// </summary>
    public string? EmbeddingVector { get; set; }

    /// <summary>
    /// Identifier assigned by ChromaDB when this chunk's embedding was upserted to the ChromaDB collection. Used to maintain a one-to-one
    /// mapping between PostgreSQL rows and ChromaDB vectors; if a document is re-ingested, the old chroma_id is cleaned up before new embeddings are created.
    /// NULL if RAG ingestion was skipped or ChromaDB is unreachable at the time of embedding.
    /// </summary>
    public string? ChromaId { get; set; }

    /// <summary>OpenAI embedding model used to generate <see cref="EmbeddingVector"/> (e.g. "text-embedding-3-small"). Required to ensure same-model queries.</summary>
    public string Model { get; set; } = string.Empty;

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <summary>Navigation to the <see cref="RagDocument"/> this embedding belongs to. Populated only when navigation properties are loaded explicitly on embedding queries.</summary>
    public RagDocument? Document { get; set; }
}
