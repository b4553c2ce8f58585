/*
 * Turns a free-text access request into a ParsedAccessRequest by asking an AI provider. ParseAsync
 * collects up to five similar text chunks for the tenant as context and lists the tenant's
 * resources in the system prompt. It sends both prompts and deserializes the reply. A reply that
 * cannot be parsed, or is JSON null, yields a zero-confidence result instead of an error.
 */
namespace Privetec.ZenneRel.Services;

using System.Text.Json;
using Microsoft.Extensions.Logging;

public sealed class NlRequestParser
{
    /// <summary>
    /// This is not an interpolated string, so the braces in the JSON sample stay literal. Only
    /// {RESOURCES} is substituted, in ParseAsync.
    /// </summary>
    private const string SystemPrompt = """
        You are an access request parser for a Privileged Access Management (PAM) system.
        Given a natural language request and a list of available resources, extract:
        - resourceName: the target resource the user wants access to
        - durationMinutes: how long they need access (default 60 if not specified)
        - justification: why they need access (extract from their message)
        - confidence: your confidence in the parsing (0.0 to 1.0)

        Available resources:
        {RESOURCES}

        Respond ONLY with valid JSON in this exact format:
        {"resourceName":"...","durationMinutes":60,"justification":"...","confidence":0.95}
        """;

    private readonly IAiProvider _ai;
    private readonly IRagRepository _rag;
    private readonly IResourceRepository _resources;
    private readonly ILogger<NlRequestParser> _logger;

    public NlRequestParser(IAiProvider ai, IRagRepository rag, IResourceRepository resources, ILogger<NlRequestParser> logger)
    {
        _ai = ai; _rag = rag; _resources = resources; _logger = logger;
    }

    public async Task<ParsedAccessRequest> ParseAsync(string naturalLanguageRequest, string tenantId, CancellationToken ct)
    {
        // Get relevant context from RAG
        var relevantChunks = await _rag.SearchSimilarAsync(tenantId, naturalLanguageRequest, 5, ct);
        // Chunk texts are joined one per line. With no hits the context stays empty, and the user
        // prompt below is the bare request.
        var context = relevantChunks.Count > 0
            ? string.Join("\n", relevantChunks.Select(c => c.ChunkText))
            : "";

        // Get resource list for the system prompt
        var resources = await _resources.ListResourcesAsync(tenantId, 50, 0, ct);
        // Each resource becomes one line, e.g. "- Prod DB (ID: <guid>, Type: database, Tier: 2)",
        // which gives the model names it can return as resourceName.
        var resourceList = string.Join("\n", resources.Select(r => $"- {r.DisplayName} (ID: {r.Id}, Type: {r.ResourceType}, Tier: {r.CriticalityTier})"));

        var systemPrompt = SystemPrompt.Replace("{RESOURCES}", resourceList);
        var userPrompt = string.IsNullOrEmpty(context)
            ? naturalLanguageRequest
            : $"Context:\n{context}\n\nRequest: {naturalLanguageRequest}";

        // The reply is parsed as it stands, so any text around the JSON object makes
        // deserialization throw and lands in the catch below.
        var response = await _ai.CompleteAsync(systemPrompt, userPrompt, ct);

        try
        {
            // Case-insensitive matching maps the prompt's camelCase keys onto the PascalCase
            // properties. Keys the reply omits keep their initializer defaults, such as 60
            // minutes.
            var parsed = JsonSerializer.Deserialize<ParsedAccessRequest>(response, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            if (parsed is null) return ParsedAccessRequest.LowConfidence(naturalLanguageRequest);

            // These are set after deserialization, so values in the reply cannot replace them.
            parsed.OriginalRequest = naturalLanguageRequest;
            parsed.RagContextUsed = relevantChunks.Count > 0;

            _logger.LogInformation("NL parser: '{Request}' → resource='{Resource}' duration={Duration}m confidence={Confidence:F2}",
                naturalLanguageRequest, parsed.ResourceName, parsed.DurationMinutes, parsed.Confidence);

            return parsed;
        }
        catch (JsonException ex)
        {
            // Only JsonException is handled here; failures from the repositories or the AI call
            // propagate to the caller.
            _logger.LogWarning(ex, "NL parser: failed to parse LLM response for '{Request}'.", naturalLanguageRequest);
            return ParsedAccessRequest.LowConfidence(naturalLanguageRequest);
        }
    }
}

/// <summary>
/// Result of ParseAsync. The prompt does not ask for ResourceId, so it stays null unless the reply
/// includes it.
/// </summary>
public sealed class ParsedAccessRequest
{
    public string ResourceName { get; set; } = string.Empty;
    public int DurationMinutes { get; set; } = 60;
    public string Justification { get; set; } = string.Empty;
    public string OriginalRequest { get; set; } = string.Empty;
    public Guid? ResourceId { get; set; }
    public double Confidence { get; set; }
    public bool RagContextUsed { get; set; }
    /// <summary>
    /// The threshold is inclusive: 0.7 counts as high, 0.69 does not.
    /// </summary>
    public bool IsHighConfidence => Confidence >= 0.7;
    /// <summary>
    /// Fallback result with confidence 0, an empty resource name and the 60-minute default
    /// duration.
    /// </summary>
    public static ParsedAccessRequest LowConfidence(string original) => new()
    { OriginalRequest = original, Confidence = 0.0, Justification = "Unable to parse request" };
}
