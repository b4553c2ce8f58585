namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A message queued for durable delivery by the leader's outbox processor (transactional outbox).
/// </summary>
public sealed class OutboxMessage : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>What the processor does with it: "send_notification", "siem_forward", "revoke_expired_grant", "msp_billing_event".</summary>
    public string MessageType { get; set; } = string.Empty;

    /// <summary>The message body as JSON; its shape depends on <see cref="MessageType"/>.</summary>
    public string PayloadJson { get; set; } = "{}";

    /// <summary>"pending", "processing", "completed" or "failed".</summary>
    public string Status { get; set; } = "pending";

    /// <summary>Failed attempts so far.</summary>
    public int RetryCount { get; set; }

    /// <summary>Attempts after which a failing message stays failed.</summary>
    public int MaxRetries { get; set; }

    /// <summary>Earliest time of the next attempt after a failure; NULL means now.</summary>
    public DateTime? NextRetryAt { get; set; }

    public string? LastError { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
