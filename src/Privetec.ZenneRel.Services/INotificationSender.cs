/*
 * Sends a titled notification to one user. A notification key can be checked and marked per tenant
 * to tell whether it was already sent.
 */
namespace Privetec.ZenneRel.Services;

public interface INotificationSender
{
    Task SendToUserAsync(
        Guid userId,
        string tenantId,
        string title,
        string body,
        string urgency,
        Dictionary<string, string>? metadata = null,
        CancellationToken ct = default);

    /// <summary>
    /// Callers can pair this check with MarkSentAsync after sending.
    /// </summary>
    Task<bool> WasAlreadySentAsync(string notificationKey, string tenantId, CancellationToken ct);
    Task MarkSentAsync(string notificationKey, string tenantId, CancellationToken ct);
}
