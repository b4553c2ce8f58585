/*
 * Builds the Serilog pipeline for the host from ZenneRelConfig. One root configuration sets the
 * level, the source overrides and the enrichers, then fans events out to four daily rolling
 * compact-JSON files split on a Category property. AUDIT, AUTH and SECURITY events each go only to
 * their own file, and every other event goes to the general file. General files are kept 90 days,
 * audit files 730 and auth files 365, while security files have no count limit; each file is
 * capped at 1,073,741,824 bytes. A console sink is added only in Development.
 */
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Compact;
using Serilog.Sinks.SystemConsole.Themes;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Infrastructure.Logging;

public static class LoggingBootstrap
{
    public static IHostBuilder ConfigureZenneRelLogging(
        this IHostBuilder hostBuilder,
        ZenneRelConfig config)
    {
        return hostBuilder.UseSerilog((hostContext, services, loggerConfig) =>
        {
            var environmentName = hostContext.HostingEnvironment.EnvironmentName;
            // Reads the environment name from the host context when the callback runs, so the host
            // decides whether this is Development, not the config file.
            ConfigureSerilog(loggerConfig, config, environmentName);
        });
    }

    public static LoggerConfiguration ConfigureSerilog(
        LoggerConfiguration loggerConfig,
        ZenneRelConfig config,
        string environmentName = "Production")
    {
        var logBase = ResolveLogBasePath(config.Logging.LogBasePath);
        var minimumLevel = ParseMinLevel(config.Logging.MinLevel);
        // Only the name Development, in any letter case, can turn on the console sink; names such
        // as Staging or Production never do.
        var isDevelopment = environmentName.Equals("Development", StringComparison.OrdinalIgnoreCase);

        var nodeId = config.Node.NodeName;

        // The overrides set the Microsoft, System and Grpc sources to Warning in place of
        // MinLevel, in either direction. With MinLevel Debug their Information events are dropped,
        // and with MinLevel Error their Warning events still pass.
        loggerConfig
            .MinimumLevel.Is(minimumLevel)
            .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
            .MinimumLevel.Override("System", LogEventLevel.Warning)
            .MinimumLevel.Override("Grpc", LogEventLevel.Warning)
            .Enrich.FromLogContext()
            .Enrich.With(new ZenneRelLogEnricher(nodeId))
            .Destructure.With(new CredentialSafeDestructuringPolicy());

        // 1. System logs (general)
        loggerConfig.WriteTo.Logger(lc => lc
            .Filter.ByExcluding(IsAuditEvent)
            .Filter.ByExcluding(IsAuthEvent)
            .Filter.ByExcluding(IsSecurityEvent)
            .WriteTo.File(
                path: Path.Combine(logBase, "zennerel-.log"),
                formatter: new CompactJsonFormatter(),
                rollingInterval: RollingInterval.Day,
                fileSizeLimitBytes: 1_073_741_824,
                retainedFileCountLimit: 90,
                retainedFileTimeLimit: TimeSpan.FromDays(90)));

        // 2. Audit logs (long retention)
        loggerConfig.WriteTo.Logger(lc => lc
            .Filter.ByIncludingOnly(IsAuditEvent)
            .WriteTo.File(
                path: Path.Combine(logBase, "zennerel-audit-.log"),
                formatter: new CompactJsonFormatter(),
                rollingInterval: RollingInterval.Day,
                fileSizeLimitBytes: 1_073_741_824,
                retainedFileCountLimit: 730,
                retainedFileTimeLimit: TimeSpan.FromDays(730)));

        // 3. Auth logs (authentication events)
        loggerConfig.WriteTo.Logger(lc => lc
            .Filter.ByIncludingOnly(IsAuthEvent)
            .WriteTo.File(
                path: Path.Combine(logBase, "zennerel-auth-.log"),
                formatter: new CompactJsonFormatter(),
                rollingInterval: RollingInterval.Day,
                fileSizeLimitBytes: 1_073_741_824,
                retainedFileCountLimit: 365,
                retainedFileTimeLimit: TimeSpan.FromDays(365)));

        // 4. Security logs
        loggerConfig.WriteTo.Logger(lc => lc
            .Filter.ByIncludingOnly(IsSecurityEvent)
            .WriteTo.File(
                path: Path.Combine(logBase, "zennerel-security-.log"),
                formatter: new CompactJsonFormatter(),
                rollingInterval: RollingInterval.Day,
                fileSizeLimitBytes: 1_073_741_824,
                retainedFileCountLimit: null));

        // 5. Development-only: mirror to console
        if (isDevelopment && config.Logging.ConsoleOutput)
        {
            // restrictedToMinimumLevel can only narrow what reaches this sink. With the default
            // Information level, the console still shows no Debug events.
            loggerConfig.WriteTo.Console(
                restrictedToMinimumLevel: LogEventLevel.Debug,
                outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj} {Properties:j}{NewLine}{Exception}",
                theme: AnsiConsoleTheme.Code);
        }

        return loggerConfig;
    }

    /// <summary>
    /// A blank value or auto, in any letter case, falls back to the per-OS log folder, and any
    /// other value is used as given. Example: AUTO gives /var/log/zennerel on Linux.
    /// </summary>
    public static string ResolveLogBasePath(string configuredPath)
    {
        if (!string.IsNullOrWhiteSpace(configuredPath) && !configuredPath.Equals("auto", StringComparison.OrdinalIgnoreCase))
            return configuredPath;

        return OperatingSystem.IsWindows()
            ? @"C:\ProgramData\Privetec\ZENNEREL\Logs"
            : "/var/log/zennerel";
    }

    /// <summary>
    /// Null passes through the null-conditional call and lands on the default arm, as does unknown
    /// text such as trace; both give Information.
    /// </summary>
    public static LogEventLevel ParseMinLevel(string configuredLevel) => configuredLevel?.ToLowerInvariant() switch
    {
        "verbose" => LogEventLevel.Verbose,
        "debug" => LogEventLevel.Debug,
        "information" => LogEventLevel.Information,
        "warning" => LogEventLevel.Warning,
        "error" => LogEventLevel.Error,
        "fatal" => LogEventLevel.Fatal,
        _ => LogEventLevel.Information
    };

    // Filters — only matches logs that explicitly pass a Category property.
    private static bool IsAuditEvent(LogEvent e) =>
        e.Properties.TryGetValue("Category", out var v) && v is ScalarValue sv &&
        sv.Value is string s && s.Equals("AUDIT", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Matching needs a string scalar. A Category logged as the string AUTH or auth matches, but a
    /// non-string value or a structured object never does.
    /// </summary>
    private static bool IsAuthEvent(LogEvent e) =>
        e.Properties.TryGetValue("Category", out var v) && v is ScalarValue sv &&
        sv.Value is string s && s.Equals("AUTH", StringComparison.OrdinalIgnoreCase);

    private static bool IsSecurityEvent(LogEvent e) =>
        e.Properties.TryGetValue("Category", out var v) && v is ScalarValue sv &&
        sv.Value is string s && s.Equals("SECURITY", StringComparison.OrdinalIgnoreCase);
}
