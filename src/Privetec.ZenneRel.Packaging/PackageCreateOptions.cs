namespace Privetec.ZenneRel.Packaging;

/// <summary>What <see cref="PackageBuilder.CreateAsync"/> builds: the package's name, versions and output folder.</summary>
public sealed class PackageCreateOptions
{
    public string PackageName { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string MinVersion { get; set; } = string.Empty;
    public string OutputDirectory { get; set; } = string.Empty;
}
