/*
 * Holds module settings. ResolvedModulesBasePath maps the literal auto to a per-OS default folder
 * and returns any other value unchanged.
 */
namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class ModulesConfig
{
    public string ModulesBasePath { get; set; } = "auto";
    public int HealthCheckTimeoutSeconds { get; set; } = 10;
    public int HealthCheckIntervalSeconds { get; set; } = 30;
    public bool AllowDevModules { get; set; }

    /// <summary>
    /// The match is exact and case-sensitive, so Auto or an empty string is returned as the path
    /// itself.
    /// </summary>
    public string ResolvedModulesBasePath =>
        ModulesBasePath == "auto"
            ? (OperatingSystem.IsWindows()
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Privetec", "ZENNEREL", "Modules")
                : "/var/lib/zennerel/modules")
            : ModulesBasePath;
}
