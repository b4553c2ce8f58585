using System.Text.Json;

namespace Privetec.ZenneRel.SupportLib;

/// <summary>
/// Settings of the support consoles: the licence server's admin API key and the endpoints that
/// <see cref="SupportOperationsService"/> calls, kept as JSON in the user's config folder.
/// </summary>
public sealed class SupportToolConfig
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    /// <summary>zennerel/support-tools.json under the user's config folder (~/.config on Linux).</summary>
    public static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "zennerel", "support-tools.json");

    /// <summary>Key for the licence server's admin API.</summary>
    public string LvsApiKey { get; set; } = string.Empty;

    /// <summary>Base URL of the licence server (LVS).</summary>
    public string LvsEndpoint { get; set; } = "http://127.0.0.1:7191";

    /// <summary>Base URL of the download server's credential store.</summary>
    public string DownloadStoreEndpoint { get; set; } = "http://127.0.0.1:7190";

    /// <summary>Reads the settings file, or returns the defaults when there is none.</summary>
    public static SupportToolConfig Load() => File.Exists(FilePath)
        ? JsonSerializer.Deserialize<SupportToolConfig>(File.ReadAllText(FilePath)) ?? new()
        : new();

    /// <summary>Writes the settings file, creating its folder.</summary>
    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this, JsonOptions));
    }
}
