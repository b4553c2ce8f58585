/*
 * Maps one component entry in a package manifest to and from JSON, binding each property to the
 * lowercase key in its attribute. Absent keys leave the property as an empty string, never null.
 */
using System.Text.Json.Serialization;

namespace Privetec.ZenneRel.Packaging;

/// <summary>One component listed in a package's <c>manifest.json</c>; its file lies under <c>components/</c>.</summary>
public sealed class ComponentEntry
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("layer")]
    public string Layer { get; set; } = string.Empty;

    [JsonPropertyName("filename")]
    public string Filename { get; set; } = string.Empty;

    [JsonPropertyName("checksum")]
    public string Checksum { get; set; } = string.Empty;
}
