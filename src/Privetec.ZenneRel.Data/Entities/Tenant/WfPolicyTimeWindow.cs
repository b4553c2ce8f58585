namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A time window constraint for an access policy. Multiple windows may be defined per policy.
/// Access during a window bypasses the change-management approval step and auto-approves.
/// The timezone in which windows are defined is controlled by
/// <see cref="WfApprovalPolicy.TimeWindowTimezone"/>.
/// For example, windows can be defined for Monday–Friday daytime hours (while requiring
/// change-mgmt approval outside that window), or only for a specific day
/// of week (e.g. Friday is change day).
/// </summary>
public sealed class WfPolicyTimeWindow : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// FK to <see cref="WfApprovalPolicy"/>: indicates which policy this window constrains. CASCADE DELETE on policy removal.
    /// </summary>
    public Guid PolicyId { get; set; }

    /// <summary>
    /// Optional friendly label for this time window (e.g., "Change Management Friday", "Night Surgical Window"). Allows administrators to understand the window purpose without inspecting raw times. Empty if unused.
    /// </summary>
    public string WindowName { get; set; } = string.Empty;

    /// <summary>
    /// Start time in HH:MM (24-hour) format, defining the window opening in the timezone inherited from the parent policy's TimeWindowTimezone. Time is in the policy's configured timezone, not user's local time or UTC. Required; e.g., "09:00".
    /// </summary>
    public string StartTime { get; set; } = "00:00";

    /// <summary>
    /// End time in HH:MM (24-hour) format, defining the window closure in the timezone inherited from the parent policy's TimeWindowTimezone. Time is in the policy's configured timezone; end time is exclusive (access granted up to but not including EndTime). Required; e.g., "17:00". Must be after StartTime.
    /// </summary>
    public string EndTime { get; set; } = "23:59";

    /// <summary>
    /// Day of week for which this window applies: 1 = Monday through 7 = Sunday. NULL indicates the window applies every day (silently overridden by change-day window if present). Useful for designating specific days as change-management days: set DayOfWeek = 5 (Friday) to enable change management only on Fridays.
    /// </summary>
    public short? DayOfWeek { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    // Navigation
    /// <summary>Navigation to the parent <see cref="WfApprovalPolicy"/>. Populated by the data layer for policy evaluation.</summary>
    public WfApprovalPolicy? Policy { get; set; }
}
