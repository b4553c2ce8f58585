/*
 * Describes a module package's manifest, which ModuleManifestValidator reads from JSON. Its string
 * properties start empty and its lists start empty rather than null, so fields missing from the
 * JSON read as empty.
 */
using System.Collections.Generic;

namespace Privetec.ZenneRel.Packaging;

public sealed class ModuleManifest
{
    public string ModuleId { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public bool IsCore { get; set; }
    public string PublisherType { get; set; } = string.Empty;
    public string Author { get; set; } = string.Empty;
    public string MinCoreVersion { get; set; } = string.Empty;
    public IReadOnlyList<string> Dependencies { get; set; } = [];
    public IReadOnlyList<string> Capabilities { get; set; } = [];
    public string EntryAssembly { get; set; } = string.Empty;
    public string EntryType { get; set; } = string.Empty;
    /// <summary>
    /// This is the only nullable field, and it is optional: when it is null or empty, the validator
    /// skips the assembly hash check.
    /// </summary>
    public string? Checksum { get; set; }
}
