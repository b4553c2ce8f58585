using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// The AI provider that AiConfig names ("openai", "xai" or "ollama"), called over the
/// OpenAI-style HTTP API each of them serves: POST embeddings and chat/completions under the
/// provider's base URL (XAiBaseUrl, OllamaBaseUrl + "/v1", or OpenAI's own), with the API key
/// as bearer token when one is set.
/// </summary>
public sealed class HttpAiProvider : IAiProvider
{
    private readonly AiConfig _config;
    private readonly HttpClient _http;

    public HttpAiProvider(AiConfig config)
    {
        _config = config;
        var baseUrl = config.Provider.ToLowerInvariant() switch
        {
            "xai" => config.XAiBaseUrl,
            "ollama" => config.OllamaBaseUrl.TrimEnd('/') + "/v1",
            _ => "https://api.openai.com/v1",
        };
        _http = new HttpClient
        {
            BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/"),
            Timeout = TimeSpan.FromSeconds(config.HttpTimeoutSeconds),
        };
        if (!string.IsNullOrEmpty(config.ApiKey))
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", config.ApiKey);
    }

    public string ProviderName => _config.Provider;

    public async Task<float[]> GenerateEmbeddingAsync(string text, CancellationToken ct)
    {
        using var reply = await PostAsync("embeddings", new { model = _config.EmbeddingModel, input = text }, ct);
        return reply.RootElement.GetProperty("data")[0].GetProperty("embedding")
            .EnumerateArray().Select(v => v.GetSingle()).ToArray();
    }

    public async Task<string> CompleteAsync(string systemPrompt, string userPrompt, CancellationToken ct)
    {
        using var reply = await PostAsync("chat/completions", new
        {
            model = _config.CompletionModel,
            max_tokens = _config.MaxCompletionTokens,
            messages = new[]
            {
                new { role = "system", content = systemPrompt },
                new { role = "user", content = userPrompt },
            },
        }, ct);
        return reply.RootElement.GetProperty("choices")[0].GetProperty("message").GetProperty("content").GetString() ?? string.Empty;
    }

    /// <summary>A refusal or error status throws, so callers see the provider's failure.</summary>
    private async Task<JsonDocument> PostAsync(string path, object body, CancellationToken ct)
    {
        using var response = await _http.PostAsJsonAsync(path, body, ct);
        response.EnsureSuccessStatusCode();
        return await JsonDocument.ParseAsync(await response.Content.ReadAsStreamAsync(ct), cancellationToken: ct);
    }
}
