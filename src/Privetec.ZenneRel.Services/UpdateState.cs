namespace Privetec.ZenneRel.Services;

/// <summary>Status of an update to a single target server.</summary>
public enum UpdateState
{
    /// <summary>No update in progress.</summary>
    Idle,
    /// <summary>Update is currently running.</summary>
    InProgress,
    /// <summary>Last update attempt failed.</summary>
    Failed
}
