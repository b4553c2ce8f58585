using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Sends each <see cref="SiemEvent"/> over HTTP to every configured SIEM target: the "targets" array
/// of the config file's "siem" section (which the portal writes), else the single target that
/// <see cref="SiemConfig"/> describes. Targets are read once at start ("Restart the service to
/// apply", as the portal says).
/// <list type="bullet">
/// <item>"http": the event as JSON, POSTed to "endpoint", with "authToken" (or "token") as a bearer
/// token and any "headers".</item>
/// <item>"sentinel": the Log Analytics HTTP data collector API of workspace "workspaceId", signed
/// with "sharedKey", as log type "logType"; "endpoint", when set, replaces the workspace URL.</item>
/// </list>
/// </summary>
public sealed class SiemForwarder : ISiemForwarder
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private readonly IHttpClientFactory _http;
    private readonly IReadOnlyList<SiemTarget> _targets;
    private readonly ILogger<SiemForwarder> _logger;

    public SiemForwarder(SiemConfig config, IHttpClientFactory http, ILogger<SiemForwarder> logger)
    {
        _http = http;
        _logger = logger;
        _targets = LoadTargets(ZenneRelConfigLoader.ResolveConfigPath(), config);
    }

    /// <summary>Sends to every target; throws, naming each failed target, when any of them fails.</summary>
    public async Task ForwardEventAsync(SiemEvent evt, CancellationToken ct)
    {
        if (_targets.Count == 0)
            throw new InvalidOperationException("No SIEM target is configured.");

        var failures = new List<string>();
        foreach (var target in _targets)
        {
            try
            {
                using var request = target.Type.ToLowerInvariant() switch
                {
                    "http" => HttpRequest(target, evt),
                    "sentinel" => SentinelRequest(target, evt),
                    _ => throw new NotSupportedException($"Unknown SIEM target type: {target.Type}"),
                };
                using var client = _http.CreateClient("siem");
                using var response = await client.SendAsync(request, ct);
                if (!response.IsSuccessStatusCode)
                    failures.Add($"{target.Type} {request.RequestUri}: HTTP {(int)response.StatusCode}");
            }
            catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
            {
                failures.Add($"{target.Type} {target.Endpoint}: {ex.Message}");
            }
        }

        if (failures.Count > 0)
        {
            _logger.LogWarning("SIEM forwarding of {Action} failed: {Failures}", evt.Action, string.Join("; ", failures));
            throw new HttpRequestException("SIEM forwarding failed: " + string.Join("; ", failures));
        }
    }

    private static HttpRequestMessage HttpRequest(SiemTarget target, SiemEvent evt)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, target.Endpoint)
        {
            Content = new StringContent(JsonSerializer.Serialize(evt, Json), Encoding.UTF8, "application/json"),
        };
        if (!string.IsNullOrEmpty(target.Token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", target.Token);
        foreach (var (name, value) in target.Headers)
            request.Headers.TryAddWithoutValidation(name, value);
        return request;
    }

    /// <summary>
    /// The data collector API: a JSON array of records, signed with HMAC-SHA256 over the method,
    /// length, content type, x-ms-date and resource.
    /// </summary>
    private static HttpRequestMessage SentinelRequest(SiemTarget target, SiemEvent evt)
    {
        var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new[] { evt }, Json));
        var date = DateTime.UtcNow.ToString("r");
        var toSign = $"POST\n{body.Length}\napplication/json\nx-ms-date:{date}\n/api/logs";
        var signature = Convert.ToBase64String(
            HMACSHA256.HashData(Convert.FromBase64String(target.SharedKey), Encoding.UTF8.GetBytes(toSign)));
        var url = string.IsNullOrEmpty(target.Endpoint)
            ? $"https://{target.WorkspaceId}.ods.opinsights.azure.com/api/logs?api-version=2016-04-01"
            : target.Endpoint;

        var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(body) };
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        request.Headers.TryAddWithoutValidation("Authorization", $"SharedKey {target.WorkspaceId}:{signature}");
        request.Headers.Add("Log-Type", target.LogType);
        request.Headers.Add("x-ms-date", date);
        return request;
    }

    // ── Targets ───────────────────────────────────────────────────────────────

    private sealed record SiemTarget(
        string Type, string Endpoint, string Token, string WorkspaceId, string SharedKey, string LogType,
        IReadOnlyDictionary<string, string> Headers);

    private static IReadOnlyList<SiemTarget> LoadTargets(string configPath, SiemConfig config)
    {
        if (File.Exists(configPath))
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(configPath));
            if (Property(doc.RootElement, "siem") is { } siem &&
                Property(siem, "targets") is { ValueKind: JsonValueKind.Array } targets)
            {
                return targets.EnumerateArray().Select(t => new SiemTarget(
                    Text(t, "type") ?? "http",
                    Text(t, "endpoint") ?? Text(t, "url") ?? string.Empty,
                    Text(t, "authToken") ?? Text(t, "token") ?? string.Empty,
                    Text(t, "workspaceId") ?? string.Empty,
                    Text(t, "sharedKey") ?? string.Empty,
                    Text(t, "logType") ?? config.SentinelLogType,
                    Property(t, "headers") is { ValueKind: JsonValueKind.Object } h
                        ? h.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ToString())
                        : new Dictionary<string, string>())).ToList();
            }
        }

        // The legacy single target; for Sentinel, AuthToken is the workspace's shared key.
        if (string.IsNullOrEmpty(config.Endpoint) && string.IsNullOrEmpty(config.SentinelWorkspaceId))
            return [];
        return
        [
            new SiemTarget(config.TargetType, config.Endpoint, config.AuthToken, config.SentinelWorkspaceId ?? string.Empty,
                config.AuthToken, config.SentinelLogType, new Dictionary<string, string>()),
        ];
    }

    /// <summary>A property by name, ignoring case as the config binder does.</summary>
    private static JsonElement? Property(JsonElement element, string name) =>
        element.ValueKind == JsonValueKind.Object
            ? element.EnumerateObject().Where(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                .Select(p => (JsonElement?)p.Value).FirstOrDefault()
            : null;

    private static string? Text(JsonElement element, string name) =>
        Property(element, name) is { ValueKind: JsonValueKind.String } v ? v.GetString() : null;
}
