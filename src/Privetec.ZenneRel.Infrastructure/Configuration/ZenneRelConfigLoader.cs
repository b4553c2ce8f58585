/*
 * Builds a ZenneRelConfig from an optional JSON file and ZENNEREL__ environment variables.
 * ResolveConfigPath chooses the file, and Load layers the sources and binds them to the settings
 * tree. Anything left unset keeps the class defaults.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
namespace Privetec.ZenneRel.Infrastructure.Configuration;

/// <summary>
/// Loads the JSON file, when present, then ZENNEREL__ environment variables, which override it because
/// they are added later.
/// </summary>
public sealed class ZenneRelConfigLoader
{
    private static readonly string _configPathEnvVar = "ZENNEREL_CONFIG_PATH";
    private static readonly string _envVarPrefix = "ZENNEREL";

    private static readonly string _windowsDefaultPath = @"C:\ProgramData\Privetec\ZENNEREL\zennerel.config";
    private static readonly string _linuxDefaultPath = "/etc/zennerel/zennerel.config";

    private readonly ILogger<ZenneRelConfigLoader> _logger;

    public ZenneRelConfigLoader(ILogger<ZenneRelConfigLoader> logger)
    {
        _logger = logger;
    }

    public ZenneRelConfig Load()
    {
        var path = ResolveConfigPath();
        var builder = new ConfigurationBuilder();

        // The file is added only after an existence check, so optional false does not fail on a
        // missing file. A missing file leaves only environment variables and defaults.
        if (File.Exists(path))
        {
            _logger.LogInformation("Loading configuration from: {ConfigPath}", path);
            builder.AddJsonFile(path, optional: false, reloadOnChange: false);
        }
        else
        {
            _logger.LogWarning(
                "Configuration file not found at: {ConfigPath}. Proceeding with environment variables and defaults only.", path);
        }

        // Nested keys use double underscores, for example ZENNEREL__Node__NodeName sets
        // Node.NodeName.
        builder.AddEnvironmentVariables(prefix: $"{_envVarPrefix}__");

        var config = builder.Build();
        // Get returns null when no key is bound at all, for example with no file and no ZENNEREL__
        // variables. In that case a fresh instance holding all the defaults is used.
        var result = config.Get<ZenneRelConfig>() ?? new ZenneRelConfig();

        _logger.LogDebug("Configuration loaded. Node: {NodeName}, DbType: {DbType}",
            result.Node.NodeName, result.Database.DbType);

        return result;
    }

    public static string ResolveConfigPath()
    {
        // Whitespace-only values are ignored. ZENNEREL_CONFIG_PATH has a single underscore, so the
        // ZENNEREL__ prefix does not bind it as a setting.
        var envPath = Environment.GetEnvironmentVariable(_configPathEnvVar);
        if (!string.IsNullOrWhiteSpace(envPath)) return envPath;

        return OperatingSystem.IsWindows() ? _windowsDefaultPath : _linuxDefaultPath;
    }
}
