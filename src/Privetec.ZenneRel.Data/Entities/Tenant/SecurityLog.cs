namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Security events (intrusion signals, policy violations, integrity failures). Write-once / read-many.
/// </summary>
public sealed class SecurityLog : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    public DateTime OccurredAt { get; set; }

    public string EventType { get; set; } = string.Empty;

    /// <summary>"info", "warning" or "critical".</summary>
    public string Severity { get; set; } = string.Empty;

    /// <summary>Node that recorded the event.</summary>
    public Guid NodeId { get; set; }

    public string Detail { get; set; } = string.Empty;

    public string? AffectedEntityType { get; set; }

    public string? AffectedEntityId { get; set; }

    /// <summary>Whether an alert has been raised for this event.</summary>
    public bool AlertSent { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
