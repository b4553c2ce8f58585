using System.Globalization;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Background service that embeds un-processed <see cref="RagDocument"/> records
/// into vector chunks via the configured AI provider (Section 10.16.7).
/// Polls for pending documents at a fixed interval, processes them in
/// batches, and writes the resulting embeddings to the tenant DB.
/// </summary>
public sealed class EmbeddingWorker(
    IRagRepository rag,
    IAiProvider ai,
    ITenantProvider tenants,
    ILeaderElectionService election,
    AiConfig config,
    ILogger<EmbeddingWorker> logger) : BackgroundService
{
    /// <summary>Number of documents to process per poll cycle.</summary>
    private const int BatchSize = 10;

    /// <summary>Polling interval between processing cycles.</summary>
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(30);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        logger.LogInformation("EmbeddingWorker started (provider: {Provider}).", ai.ProviderName);

        while (!stoppingToken.IsCancellationRequested)
        {
            // The delay comes before the first cycle, so nothing is embedded until 30 seconds
            // after start; cancelling the delay throws and ends the loop, since it sits outside
            // the try.
            await Task.Delay(PollInterval, stoppingToken).ConfigureAwait(false);

            // Only the cluster leader should run embedding jobs to avoid duplicate work.
            if (!election.IsLeader) continue;

            try
            {
                var tenantIds = await tenants.GetActiveTenantIdsAsync(stoppingToken);
                // Tenants run one after another; an exception in one tenant's fetch aborts the
                // rest of that cycle, and they are retried on the next poll.
                foreach (var tenantId in tenantIds)
                {
                    await ProcessTenantAsync(tenantId, stoppingToken);
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "EmbeddingWorker cycle failed.");
            }
        }

        logger.LogInformation("EmbeddingWorker stopped.");
    }

    private async Task ProcessTenantAsync(string tenantId, CancellationToken ct)
    {
        // At most BatchSize (10) documents per tenant per cycle, so a backlog of 25 drains over
        // three cycles.
        var pending = await rag.GetPendingEmbeddingsAsync(tenantId, BatchSize, ct);
        if (pending.Count == 0) return;

        foreach (var doc in pending)
        {
            try
            {
                // A failure part way through leaves the chunks already added in place while the
                // document is marked failed.
                await EmbedDocumentAsync(doc, tenantId, ct);
                await rag.UpdateEmbeddingStatusAsync(doc.Id, "completed", config.EmbeddingModel, tenantId, ct);
                logger.LogDebug("EmbeddingWorker: embedded document {DocId} ({Title}).", doc.Id, doc.Title);
            }
            catch (Exception ex)
            {
                // Status writes use the same token; if cancellation caused the failure, this call
                // may throw too and escape to ExecuteAsync.
                await rag.UpdateEmbeddingStatusAsync(doc.Id, "failed", null, tenantId, ct);
                logger.LogWarning(ex, "EmbeddingWorker: failed to embed document {DocId}.", doc.Id);
            }
        }
    }

    private async Task EmbedDocumentAsync(RagDocument doc, string tenantId, CancellationToken ct)
    {
        var chunks = SplitIntoChunks(doc.ContentText, config.ChunkSize, config.ChunkOverlap);
        for (var i = 0; i < chunks.Count; i++)
        {
            var vector = await ai.GenerateEmbeddingAsync(chunks[i], ct);
            var chunk = new RagEmbedding
            {
                Id = Guid.NewGuid(),
                DocumentId = doc.Id,
                ChunkIndex = i,
                ChunkText = chunks[i],
                EmbeddingVector = VectorToString(vector),
                Model = config.EmbeddingModel,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };
            await rag.AddEmbeddingChunkAsync(chunk, tenantId, ct);
        }
    }

    /// <summary>
    /// Splits a long text string into fixed-size chunks with overlap, so that
    /// context is not lost at chunk boundaries.
    /// </summary>
    public static IReadOnlyList<string> SplitIntoChunks(string text, int chunkSize, int overlap)
    {
        // Null or empty text yields no chunks, so the document is marked completed with no
        // embeddings.
        if (string.IsNullOrEmpty(text)) return Array.Empty<string>();
        if (text.Length <= chunkSize) return [text];

        var chunks = new List<string>();
        var start = 0;
        while (start < text.Length)
        {
            // The last chunk may be shorter than chunkSize.
            var length = Math.Min(chunkSize, text.Length - start);
            chunks.Add(text.Substring(start, length));
            // Each step advances chunkSize - overlap; with chunkSize 1000 and overlap 200 chunks
            // start at 0, 800, 1600. Overlap must be less than chunkSize or start never advances.
            start += chunkSize - overlap;
            // Stops once the remaining tail would lie wholly inside the overlap already emitted:
            // for length 1900, starts 0 and 800 are emitted, then 1600 + 200 >= 1900 ends the
            // loop.
            if (start + overlap >= text.Length) break;
        }
        return chunks;
    }

    /// <summary>
    /// G9 keeps enough digits to round-trip a float.
    /// </summary>
    private static string VectorToString(float[] vector)
        => string.Join(',', vector.Select(v => v.ToString("G9", CultureInfo.InvariantCulture)));
}
