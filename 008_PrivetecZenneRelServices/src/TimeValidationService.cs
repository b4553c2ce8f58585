namespace Privetec.ZenneRel.Services;

/// <summary>Time validation service.</summary>
public interface ITimeValidationService
{
    /// <summary>Query an NTP server and return the clock offset.</summary>
    Task<TimeOffset> QueryNtpAsync(string ntpServer, CancellationToken ct);

    /// <summary>Query the LVS endpoint and return the clock offset.</summary>
    Task<TimeOffset> QueryLvsAsync(string lvsEndpoint, CancellationToken ct);

    /// <summary>Perform a full time validation across all configured sources.</summary>
    Task<TimeValidationResult> GetValidatedTimeAsync(CancellationToken ct);
}

/// <summary>Time validation status indicator.</summary>
public enum ValidationStatus
{
    /// <summary>Time validation passed.</summary>
    Pass,
    /// <summary>Time validation produced a warning.</summary>
    Warning,
    /// <summary>Time validation failed.</summary>
    Fail
}

/// <summary>One time source's reading: whether it answered and how far the local clock is from it.</summary>
public sealed class TimeOffset
{
    /// <summary>The source asked, e.g. the NTP server or the LVS endpoint.</summary>
    public string Source { get; init; } = string.Empty;
    public bool Reached { get; init; }
    /// <summary>Source time minus local time, in whole seconds.</summary>
    public int OffsetSeconds { get; init; }
}

/// <summary>The validated time and the drift each source showed.</summary>
public sealed class TimeValidationResult
{
    public DateTime ValidatedUtc { get; init; }
    public int NtpDriftSeconds { get; init; }
    public int LvsDriftSeconds { get; init; }
    /// <summary>Set when the sources disagree beyond the allowed drift.</summary>
    public bool TimeMismatchAlert { get; init; }
    /// <summary>The sources that answered, comma-separated.</summary>
    public string SourcesUsed { get; init; } = string.Empty;
}
