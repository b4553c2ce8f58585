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
