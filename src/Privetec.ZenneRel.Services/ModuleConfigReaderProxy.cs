using System.Text.Json;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Module-facing configuration reader. Provides secret-free access to tenant
/// module configuration by dotted key path.
/// </summary>
public sealed class ModuleConfigReaderProxy : IModuleConfigReader
{
    private readonly IModuleRepository _repo;
    private readonly string _moduleId;
    private readonly string _tenantId;

    public ModuleConfigReaderProxy(IModuleRepository repo, string moduleId, string tenantId)
    {
        _repo = repo;
        _moduleId = moduleId;
        _tenantId = tenantId;
    }

    public async Task<string> GetConfigJsonAsync(CancellationToken ct)
    {
        var config = await _repo.GetConfigAsync(_moduleId, _tenantId, ct);
        // A module with no stored configuration reads as an empty JSON object, so key lookups
        // return null instead of throwing.
        return config?.ConfigJson ?? "{}";
    }

    /// <summary>
    /// Simple dotted-path key lookup in the module's config JSON.
    /// E.g. "domain.baseDn" → navigates config_json.domain.baseDn
    /// </summary>
    public async Task<string?> GetStringAsync(string keyPath, CancellationToken ct)
    {
        var json = await GetConfigJsonAsync(ct);
        try
        {
            using var doc = JsonDocument.Parse(json);
            // Each segment is an exact, case-sensitive property name; array indexes are not
            // supported, so "a.0" fails on arrays.
            var parts = keyPath.Split('.');
            var current = doc.RootElement;

            foreach (var part in parts)
            {
                // TryGetProperty throws on non-object elements, which the catch below turns into
                // null.
                if (!current.TryGetProperty(part, out var child))
                    return null;
                current = child;
            }

            // Strings come back unquoted; numbers, booleans, objects and arrays come back as raw
            // JSON, e.g. 636 → "636", true → "true".
            return current.ValueKind == JsonValueKind.String
                ? current.GetString()
                : current.GetRawText();
        }
        catch
        {
            // Malformed config JSON and path mismatches both read as a missing key.
            return null;
        }
    }
}
