namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A document for retrieval-augmented generation; the embedding worker splits it into
/// <see cref="RagEmbedding"/> chunks.
/// </summary>
public sealed class RagDocument : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    public string DocType { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    /// <summary>Kind and id of the record the document was made from, if any.</summary>
    public string? SourceEntityType { get; set; }

    public string? SourceEntityId { get; set; }

    public string ContentText { get; set; } = string.Empty;

    /// <summary>Hash of <see cref="ContentText"/>.</summary>
    public string ContentHash { get; set; } = string.Empty;

    /// <summary>"pending", "completed" or "failed".</summary>
    public string EmbeddingStatus { get; set; } = "pending";

    public string? EmbeddingModel { get; set; }

    public DateTime? LastEmbeddedAt { get; set; }

    public bool IsActive { get; set; } = true;

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
