/*
 * Sends security alerts to a tenant's notification channels. It either queues a durable outbox
 * message or, when no outbox repository is injected, delivers directly on a background task.
 * SendAlert returns at once in both cases, and DeliverAlertAsync exposes the same direct delivery
 * to a caller that wants to await it. Direct delivery loads the tenant's subscriptions matching
 * the alert type and severity and posts to each subscribed channel by type (generic webhook or
 * Slack webhook). It writes a delivery log row per attempt and throws if every attempt failed.
 * TestChannelAsync sends a fixed message to one channel and stores the outcome on it.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Dispatches security alerts to configured NOTIF channels (webhook, slack).
///
/// Call-site usage (fire-and-forget, never blocks the caller):
/// <code>
///   _notifDispatcher.SendAlert(
///       tenantId:    tenant.Id,
///       alertType:   "new_host_detected",
///       severity:    "warning",
///       subject:     "Unknown node detected during scan",
///       body:        $"An unmanaged SSH endpoint was found at {target}",
///       sourceNodeId: nodeId.ToString()
///   );
/// </code>
/// </summary>
public sealed class NotifDispatcher : INotifDispatcher
{
    private readonly INotifRepository  _repo;
    private readonly IHttpClientFactory _http;
    private readonly NotifConfig        _config;
    /// <summary>
    /// Nullable and optional in the constructor; whether it is set decides between the outbox path
    /// and direct delivery in SendAlert.
    /// </summary>
    private readonly IOutboxRepository? _outbox;
    private readonly ILogger<NotifDispatcher> _logger;

    public NotifDispatcher(
        INotifRepository        repo,
        IHttpClientFactory      http,
        NotifConfig             config,
        ILogger<NotifDispatcher> logger,
        IOutboxRepository?      outbox = null)
    {
        _repo   = repo;
        _http   = http;
        _config = config;
        _logger = logger;
        _outbox = outbox;
    }

    /// <inheritdoc />
    public void SendAlert(
        string tenantId,
        string alertType,
        string severity,
        string subject,
        string body,
        string sourceNodeId)
    {
        // Route through outbox for durable delivery (new default path)
        if (_outbox is not null)
        {
            // Only the alert fields go into the JSON payload; the tenant id travels as a separate
            // EnqueueAsync argument instead of inside the message.
            var payload = new OutboxProcessor.NotifPayload
            {
                AlertType    = alertType,
                Severity     = severity,
                Subject      = subject,
                Body         = body,
                SourceNodeId = sourceNodeId,
            };
            // Status "pending" and MaxRetries of 5 are stored on the message; acting on them is
            // left to whatever consumes the outbox.
            var msg = new Data.Entities.Tenant.OutboxMessage
            {
                Id          = Guid.NewGuid(),
                MessageType = "send_notification",
                PayloadJson = System.Text.Json.JsonSerializer.Serialize(payload),
                Status      = "pending",
                MaxRetries  = 5,
                CreatedAt   = DateTime.UtcNow,
                UpdatedAt   = DateTime.UtcNow,
            };
            // Fire-and-forget: the caller never waits; a failure in EnqueueAsync is logged here.
            _ = Task.Run(async () =>
            {
                try
                {
                    // No cancellation token: once handed to the thread pool, the enqueue runs to
                    // completion regardless of the caller.
                    await _outbox.EnqueueAsync(msg, tenantId, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex,
                        "NotifDispatcher outbox enqueue failed alertType={AlertType} tenant={TenantId}.",
                        alertType, tenantId);
                }
            });
            // Returning here keeps the outbox path and the direct fallback below mutually
            // exclusive, so an alert is never both queued and sent directly.
            return;
        }

        // Fallback: direct dispatch (no outbox configured — local/dev mode)
        _ = Task.Run(() => DispatchAlertAsync(tenantId, alertType, severity, subject, body, sourceNodeId));
    }

    /// <summary>
    /// Direct dispatch path used by OutboxProcessor to perform the actual channel delivery.
    /// Allows the processor to await delivery.
    /// </summary>
    public Task DeliverAlertAsync(
        string tenantId,
        string alertType,
        string severity,
        string subject,
        string body,
        string sourceNodeId) =>
        DispatchAlertAsync(tenantId, alertType, severity, subject, body, sourceNodeId);

    /// <inheritdoc />
    public async Task<(bool Success, string Message)> TestChannelAsync(
        string           tenantId,
        Guid             channelId,
        CancellationToken ct)
    {
        try
        {
            // The lookup receives the tenant id as well as the channel id; a null result ends the
            // test without updating any channel record.
            var channel = await _repo.GetChannelAsync(channelId, tenantId, ct);
            if (channel is null)
                return (false, "Channel not found.");

            var (success, detail) = await DeliverToChannelAsync(
                channel,
                alertType:  "test_alert",
                severity:   "info",
                subject:    "ZENNEREL Test Notification",
                body:       "This is a test notification from ZENNEREL. If you received this, the channel is configured correctly.",
                ct:         ct);

            // The stored test result is "ok" on success and otherwise the failure detail, such as
            // "HTTP 404" or an exception message.
            await _repo.UpdateChannelTestResultAsync(
                channelId,
                DateTime.UtcNow,
                success ? "ok" : detail,
                tenantId,
                ct);

            return (success, detail);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "TestChannel failed channelId={ChannelId} tenant={TenantId}.", channelId, tenantId);
            // Any exception becomes a failed result carrying the exception message, including one
            // thrown by UpdateChannelTestResultAsync after a successful send.
            return (false, ex.Message);
        }
    }

    // ── Private delivery ──────────────────────────────────────────────────────

    private async Task DispatchAlertAsync(
        string tenantId,
        string alertType,
        string severity,
        string subject,
        string body,
        string sourceNodeId)
    {
        try
        {
            // The repository does the matching of subscriptions to alert type and severity; this
            // method only delivers to what comes back.
            IReadOnlyList<NotifSubscription> subscriptions =
                await _repo.GetActiveSubscriptionsForAlertAsync(alertType, severity, tenantId,
                    CancellationToken.None);

            // No matching subscriptions is not an error: the method returns without logging or
            // throwing.
            if (subscriptions.Count == 0) return;

            int attempted = 0, delivered = 0;

            foreach (NotifSubscription sub in subscriptions)
            {
                // Subscriptions without a loaded channel are skipped and not counted as attempts,
                // so they cannot trigger the all-failed exception below.
                if (sub.Channel is null) continue;

                // Channels are tried one at a time in subscription order, with no cancellation
                // token.
                var (success, detail) = await DeliverToChannelAsync(
                    sub.Channel, alertType, severity, subject, body, CancellationToken.None);
                attempted++;
                if (success) delivered++;

                // Log every attempt (success and failure)
                var log = new NotifDeliveryLog
                {
                    Id             = Guid.NewGuid(),
                    ChannelId      = sub.ChannelId,
                    AlertType      = alertType,
                    AlertSeverity  = severity,
                    PayloadSummary = subject.Length > 200 ? subject[..200] : subject,
                    Result         = success ? "delivered" : "failed",
                    ErrorDetail    = success ? null : detail,
                    AttemptedAt    = DateTime.UtcNow,
                    CreatedAt      = DateTime.UtcNow,
                    UpdatedAt      = DateTime.UtcNow,
                };

                // One log row is written per attempt, with the subject cut to its first 200
                // characters; a 250-character subject is stored as 200. If saving the row throws,
                // the catch below rethrows and the remaining subscriptions are not tried.
                await _repo.AddDeliveryLogAsync(log, tenantId, CancellationToken.None);

                // The config flag controls only this warning; the delivery log row above is
                // written either way.
                if (!success && _config.LogDeliveryFailures)
                {
                    _logger.LogWarning(
                        "Notification delivery failed channel={ChannelId} type={AlertType} error={Detail}",
                        sub.ChannelId, alertType, detail);
                }
            }

            // Throws only when at least one delivery was tried and none succeeded. With three
            // channels and one success nothing is thrown; with three failures it is.
            if (attempted > 0 && delivered == 0)
                throw new InvalidOperationException("All notification channel deliveries failed.");
        }
        catch (Exception ex)
        {
            // Never let dispatch fail silently — log with full context
            _logger.LogError(ex,
                "NotifDispatcher.DispatchAlertAsync unhandled exception alertType={AlertType} tenant={TenantId}.",
                alertType, tenantId);
            // The rethrow reaches a caller that awaits DeliverAlertAsync. In SendAlert's fallback
            // the task is discarded, so this log entry is the record of the failure.
            throw;
        }
    }

    private async Task<(bool Success, string Detail)> DeliverToChannelAsync(
        NotifChannel     channel,
        string           alertType,
        string           severity,
        string           subject,
        string           body,
        CancellationToken ct)
    {
        // Matching is case-insensitive, so "Slack" and "SLACK" both route to Slack. Email and
        // unrecognised types return a failure instead of throwing, and that still counts as an
        // attempt.
        return channel.ChannelType.ToLowerInvariant() switch
        {
            "webhook" => await DeliverWebhookAsync(channel, alertType, severity, subject, body, ct),
            "slack"   => await DeliverSlackAsync(channel, alertType, severity, subject, body, ct),
            "email"   => (false, "Email channel type is not yet implemented."),
            _         => (false, $"Unknown channel type: {channel.ChannelType}")
        };
    }

    private async Task<(bool, string)> DeliverWebhookAsync(
        NotifChannel channel,
        string alertType,
        string severity,
        string subject,
        string body,
        CancellationToken ct)
    {
        try
        {
            // ConfigJson must be a JSON object with a string "url". A parse error or a non-string
            // value throws, and the catch below turns it into a failed result.
            using var cfg  = JsonDocument.Parse(channel.ConfigJson);
            if (!cfg.RootElement.TryGetProperty("url", out var urlEl))
                return (false, "Webhook config missing 'url' field.");

            var url = urlEl.GetString();
            if (string.IsNullOrEmpty(url))
                return (false, "Webhook URL is empty.");

            // The anonymous type's property names become the JSON keys alert_type, severity,
            // subject, body and timestamp. "O" writes the UTC time in round-trip ISO 8601 form.
            var payload = JsonSerializer.Serialize(new
            {
                alert_type = alertType,
                severity,
                subject,
                body,
                timestamp  = DateTime.UtcNow.ToString("O"),
            });

            using var content = new StringContent(payload, Encoding.UTF8, "application/json");
            // The named client "notif" picks up whatever settings are registered under that name.
            // The detail is "HTTP" plus the numeric status in both outcomes, for example "HTTP
            // 500".
            using var client  = _http.CreateClient("notif");
            using var response = await client.PostAsync(url, content, ct);
            return response.IsSuccessStatusCode
                ? (true, $"HTTP {(int)response.StatusCode}")
                : (false, $"HTTP {(int)response.StatusCode}");
        }
        catch (Exception ex)
        {
            // Every exception, including cancellation and network errors, becomes a failed result,
            // so one bad channel does not stop the loop in DispatchAlertAsync.
            return (false, ex.Message);
        }
    }

    private async Task<(bool, string)> DeliverSlackAsync(
        NotifChannel channel,
        string alertType,
        string severity,
        string subject,
        string body,
        CancellationToken ct)
    {
        try
        {
            using var cfg = JsonDocument.Parse(channel.ConfigJson);
            // Slack channels read "webhook_url" rather than "url", so a config written for a
            // generic webhook fails here with the missing-field message.
            if (!cfg.RootElement.TryGetProperty("webhook_url", out var urlEl))
                return (false, "Slack config missing 'webhook_url' field.");

            var url = urlEl.GetString();
            if (string.IsNullOrEmpty(url))
                return (false, "Slack webhook_url is empty.");

            // Severity maps to a marker case-insensitively. "Critical" gives ":red_circle:",
            // "warning" a yellow circle, and anything else, such as "info", a blue circle.
            var emoji = severity.ToLowerInvariant() switch
            {
                "critical" => ":red_circle:",
                "warning"  => ":large_yellow_circle:",
                _          => ":large_blue_circle:",
            };

            // Slack markup: asterisks bold the subject and underscores italicise the footer line.
            // A warning with subject "Scan" becomes ":large_yellow_circle: *Scan*" followed by the
            // body and the type and severity footer.
            var payload = JsonSerializer.Serialize(new
            {
                text = $"{emoji} *{subject}*\n{body}\n_Type: {alertType} | Severity: {severity}_",
            });

            using var content  = new StringContent(payload, Encoding.UTF8, "application/json");
            using var client   = _http.CreateClient("notif");
            using var response = await client.PostAsync(url, content, ct);
            return response.IsSuccessStatusCode
                ? (true, $"HTTP {(int)response.StatusCode}")
                : (false, $"HTTP {(int)response.StatusCode}");
        }
        catch (Exception ex)
        {
            // Same failure mapping as the webhook path: any exception comes back as a failed
            // result carrying its message.
            return (false, ex.Message);
        }
    }
}
