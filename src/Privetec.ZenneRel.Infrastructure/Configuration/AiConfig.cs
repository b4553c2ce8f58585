/*
 * Holds the AI section of the settings, bound by the loader through ZenneRelConfig.Ai. A property
 * keeps its initializer value when its key is absent, so the feature stays off unless Enabled is
 * set.
 */
namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class AiConfig
{
    public bool Enabled { get; set; }
    public string Provider { get; set; } = "openai";
    public string XAiBaseUrl { get; set; } = "https://api.x.ai/v1";
    public string ApiKey { get; set; } = string.Empty;
    public string OllamaBaseUrl { get; set; } = "http://localhost:11434";
    public string EmbeddingModel { get; set; } = "text-embedding-3-small";
    public string CompletionModel { get; set; } = "gpt-4o-mini";
    public int MaxCompletionTokens { get; set; } = 1024;
    public int EmbeddingDimension { get; set; } = 1536;
    public int HttpTimeoutSeconds { get; set; } = 30;
    public int ChunkSize { get; set; } = 1000;
    public int ChunkOverlap { get; set; } = 200;
}
