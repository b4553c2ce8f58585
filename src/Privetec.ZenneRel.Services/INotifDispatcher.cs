/*
 * Sends alerts either through a void method or through an awaitable one. It can also test a
 * channel, returning a success flag with a message.
 */
namespace Privetec.ZenneRel.Services;

public interface INotifDispatcher
{
    void SendAlert(string tenantId, string alertType, string severity, string subject, string body, string sourceNodeId);
    Task DeliverAlertAsync(string tenantId, string alertType, string severity, string subject, string body, string sourceNodeId);
    Task<(bool Success, string Message)> TestChannelAsync(string tenantId, Guid channelId, CancellationToken ct);
}
