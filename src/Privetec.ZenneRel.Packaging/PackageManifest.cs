/*
 * Holds the manifest.json model that PackageBuilder writes and PackageValidator reads back. The
 * explicit JSON names keep the camelCase keys stable.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Privetec.ZenneRel.Packaging;

/// <summary>Represents the <c>manifest.json</c> embedded in a <c>.rppkg</c> archive.</summary>
public sealed class PackageManifest
{
    [JsonPropertyName("packageName")]
    public string PackageName { get; set; } = string.Empty;

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("minVersion")]
    public string MinVersion { get; set; } = string.Empty;

    [JsonPropertyName("components")]
    public List<ComponentEntry> Components { get; set; } = [];

    [JsonPropertyName("migrations")]
    public List<string> Migrations { get; set; } = [];

    /// <summary>
    /// Excluded from its own checksum calculation.
    /// </summary>
    [JsonPropertyName("checksum")]
    public string Checksum { get; set; } = string.Empty;
}
