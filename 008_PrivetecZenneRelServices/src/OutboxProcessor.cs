namespace Privetec.ZenneRel.Services;

/// <summary>
/// Delivers the messages queued in the per-tenant outbox. <see cref="NotifPayload"/> is the body of
/// a "send_notification" message, which <see cref="NotifDispatcher"/> writes.
/// </summary>
public sealed class OutboxProcessor
{
    /// <summary>An alert to deliver to the subscribed notification channels.</summary>
    public sealed class NotifPayload
    {
        public string AlertType { get; init; } = string.Empty;
        public string Severity { get; init; } = string.Empty;
        public string Subject { get; init; } = string.Empty;
        public string Body { get; init; } = string.Empty;
        public string SourceNodeId { get; init; } = string.Empty;
    }
}
