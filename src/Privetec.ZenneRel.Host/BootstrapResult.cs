using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Host;

/// <summary>
/// Outcome of a startup bootstrap phase. Returned by each phase method
/// to communicate success or the exit code to use on failure.
/// </summary>
public sealed class BootstrapResult
{
    /// <summary>
    /// Check this before reading Config or SchemaVersion; a failed result leaves both null.
    /// </summary>
    public bool IsSuccess    { get; init; }
    /// <summary>
    /// Zero only on success; a failure carries the exit code the caller passed in.
    /// </summary>
    public int  ExitCode     { get; init; }
    public string? FailureMessage { get; init; }

    /// <summary>Non-null when created through Success.</summary>
    public ZenneRelConfig? Config { get; init; }

    public string? SchemaVersion { get; init; }

    public static BootstrapResult Success(ZenneRelConfig config, string schemaVersion)
        => new() { IsSuccess = true, ExitCode = 0, Config = config, SchemaVersion = schemaVersion };

    /// <summary>
    /// FailureMessage is set only here, so it stays null on success.
    /// </summary>
    public static BootstrapResult Failure(int exitCode, string message)
        => new() { IsSuccess = false, ExitCode = exitCode, FailureMessage = message };
}
