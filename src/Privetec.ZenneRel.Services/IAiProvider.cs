/*
 * Abstracts an AI backend that turns text into an embedding vector and completes a
 * system-plus-user prompt pair.
 */
namespace Privetec.ZenneRel.Services;

public interface IAiProvider
{
    Task<float[]> GenerateEmbeddingAsync(string text, CancellationToken ct);
    Task<string> CompleteAsync(string systemPrompt, string userPrompt, CancellationToken ct);
    string ProviderName { get; }
}
