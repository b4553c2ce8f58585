// Stand-in for the AI provider (embeddings and chat completions), which lies outside the product.
// It serves the OpenAI-style HTTP API that HttpAiProvider calls, computing every answer here:
//   POST /v1/embeddings {model, input} → a vector of the input's character trigrams, hashed into
//     `dimensions` (default 1536) slots and scaled to length 1, so similar texts get close vectors.
//   POST /v1/chat/completions {model, messages} → an answer worked out from the prompts: for the
//     access-request parser's prompt, the listed resource the request names, the duration it states
//     and its reason; for the risk-scoring prompt, an adjustment from the justification's length;
//     otherwise a summary of the user's message.
// Start: dotnet stubs/AiProvider/bin/Debug/net10.0/AiProvider.dll [url] (default http://127.0.0.1:7193);
// the server reaches it with ai.provider "ollama" and ai.ollamaBaseUrl set to that url.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Privetec.ZenneRel.Stubs;

public static class AiProvider
{
    public static void Main(string[] args) => Create(args.Length > 0 ? args[0] : "http://127.0.0.1:7193").Run();

    /// <summary>Builds the provider listening on <paramref name="url"/> (port 0 takes a free port).</summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();

        app.MapPost("/v1/embeddings", (JsonElement body) =>
        {
            var input = body.GetProperty("input");
            var texts = input.ValueKind == JsonValueKind.Array ? input.EnumerateArray().Select(t => t.GetString() ?? "").ToList() : [input.GetString() ?? ""];
            var dimensions = body.TryGetProperty("dimensions", out var d) ? d.GetInt32() : 1536;
            return Results.Ok(new
            {
                @object = "list",
                model = Model(body),
                data = texts.Select((t, i) => new { @object = "embedding", index = i, embedding = Embed(t, dimensions) }),
            });
        });
        app.MapPost("/v1/chat/completions", (JsonElement body) =>
        {
            var messages = body.GetProperty("messages").EnumerateArray().ToList();
            string Prompt(string role) => string.Join("\n", messages.Where(m => m.GetProperty("role").GetString() == role)
                .Select(m => m.GetProperty("content").GetString()));
            return Results.Ok(new
            {
                @object = "chat.completion",
                model = Model(body),
                choices = new[] { new { index = 0, finish_reason = "stop", message = new { role = "assistant", content = Complete(Prompt("system"), Prompt("user")) } } },
            });
        });
        return app;
    }

    private static string Model(JsonElement body) => body.TryGetProperty("model", out var m) ? m.GetString() ?? "" : "";

    private static float[] Embed(string text, int dimensions)
    {
        var vector = new float[dimensions];
        var t = $" {text.ToLowerInvariant()} ";
        for (var i = 0; i + 3 <= t.Length; i++)
            vector[BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(t.Substring(i, 3)))) % dimensions] += 1;
        var length = MathF.Sqrt(vector.Sum(v => v * v));
        return length == 0 ? vector : vector.Select(v => v / length).ToArray();
    }

    private static string Complete(string system, string user)
    {
        if (system.Contains("\"resourceName\""))
        {
            // The request follows "Request: " when the parser adds context, else it is the whole message.
            var request = user.Contains("Request: ") ? user[(user.LastIndexOf("Request: ") + 9)..] : user;
            var resource = Regex.Matches(system, @"^\s*- (.+?) \(ID:", RegexOptions.Multiline).Select(m => m.Groups[1].Value)
                .FirstOrDefault(r => request.Contains(r, StringComparison.OrdinalIgnoreCase));
            var duration = Regex.Match(request, @"(\d+)\s*(hours?|hrs?|h|minutes?|mins?)\b", RegexOptions.IgnoreCase);
            var minutes = !duration.Success ? 60 : int.Parse(duration.Groups[1].Value) * (duration.Groups[2].Value.StartsWith('h') ? 60 : 1);
            var reason = new[] { "because", "so that", "to" }
                .Select(w => Regex.Match(request, $@"\b{w}\b\s+(.+)$", RegexOptions.IgnoreCase)).FirstOrDefault(m => m.Success);
            return JsonSerializer.Serialize(new
            {
                resourceName = resource ?? "",
                durationMinutes = minutes,
                justification = reason?.Groups[1].Value.Trim() ?? request.Trim(),
                confidence = resource is null ? 0.2 : 0.9,
            });
        }
        if (system.Contains("\"adjustment\""))
        {
            var justification = Regex.Match(user, @"^Justification: (.*)$", RegexOptions.Multiline).Groups[1].Value;
            var words = justification.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
            var adjustment = words == 0 ? 20 : words < 4 ? 10 : words > 12 ? -10 : 0;
            return JsonSerializer.Serialize(new { adjustment, reason = $"justification of {words} words" });
        }
        var sentence = user.Split('.', '\n')[0].Trim();
        return $"Received {user.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length} words, beginning: {sentence}";
    }
}
