namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// One check-in attempt with the licence validation server and the licence state it left.
/// </summary>
public sealed class SysLvsCheckin : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    public Guid TenantId { get; set; }

    public string LvsEndpoint { get; set; } = string.Empty;

    /// <summary>"hosted" or "mirror".</summary>
    public string LvsMode { get; set; } = string.Empty;

    public DateTime AttemptedAt { get; set; }

    /// <summary>"success" or "failure".</summary>
    public string Result { get; set; } = string.Empty;

    /// <summary>Time signed by the server; NULL when the check-in failed.</summary>
    public DateTime? SignedTimestampUtc { get; set; }

    public DateTime LocalClockUtc { get; set; }

    public int? ClockDriftSeconds { get; set; }

    /// <summary>Licence state after this attempt, as LvsStateMachine.StateToString writes it.</summary>
    public string LicenseStateAfter { get; set; } = string.Empty;

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
