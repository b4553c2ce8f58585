using System.Text.Json;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Delivers the messages queued in the per-tenant outbox. <see cref="NotifPayload"/> is the body of
/// a "send_notification" message, which <see cref="NotifDispatcher"/> writes.
/// </summary>
/// <remarks>
/// Every <see cref="ClusterConfig.OutboxPollIntervalSeconds"/>, while this node is the elected
/// leader, the pending messages of each active tenant are taken and routed by type:
/// "send_notification" to the dispatcher's channel delivery, "siem_forward" to the SIEM forwarder,
/// "revoke_expired_grant" to the access service's RevokeExpiredGrants, and "msp_billing_event"
/// (written by MspController for the billing integration) to the channels subscribed to
/// "msp_billing_event". A failed message is retried after a growing delay until its MaxRetries.
/// </remarks>
public sealed class OutboxProcessor : BackgroundService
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

    private const int BatchSize = 50;

    private readonly IOutboxRepository _outbox;
    private readonly ITenantProvider _tenants;
    private readonly ILeaderElectionService _election;
    private readonly INotifDispatcher _dispatcher;
    private readonly ISiemForwarder _siem;
    private readonly ClusterConfig _cluster;
    private readonly NodeConfig _node;
    private readonly ILogger<OutboxProcessor> _logger;
    /// <summary>The access service, when one is registered as its gRPC base type.</summary>
    private readonly AccessService.AccessServiceBase? _access;

    public OutboxProcessor(
        IOutboxRepository outbox,
        ITenantProvider tenants,
        ILeaderElectionService election,
        INotifDispatcher dispatcher,
        ISiemForwarder siem,
        ClusterConfig cluster,
        NodeConfig node,
        ILogger<OutboxProcessor> logger,
        AccessService.AccessServiceBase? access = null)
    {
        _outbox = outbox;
        _tenants = tenants;
        _election = election;
        _dispatcher = dispatcher;
        _siem = siem;
        _cluster = cluster;
        _node = node;
        _logger = logger;
        _access = access;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var interval = TimeSpan.FromSeconds(_cluster.OutboxPollIntervalSeconds);
        _logger.LogInformation("OutboxProcessor started (poll every {Interval}).", interval);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await Task.Delay(interval, stoppingToken);
                if (!_election.IsLeader) continue;

                foreach (var tenantId in await _tenants.GetActiveTenantIdsAsync(stoppingToken))
                {
                    foreach (var message in await _outbox.GetPendingAsync(tenantId, BatchSize, stoppingToken))
                        await ProcessAsync(message, tenantId, stoppingToken);
                }
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
            catch (Exception ex)
            {
                _logger.LogError(ex, "OutboxProcessor poll failed.");
            }
        }

        _logger.LogInformation("OutboxProcessor stopped.");
    }

    private async Task ProcessAsync(OutboxMessage message, string tenantId, CancellationToken ct)
    {
        await _outbox.MarkProcessingAsync(message.Id, tenantId, ct);
        try
        {
            switch (message.MessageType)
            {
                case "send_notification":
                    var alert = JsonSerializer.Deserialize<NotifPayload>(message.PayloadJson)!;
                    await _dispatcher.DeliverAlertAsync(tenantId, alert.AlertType, alert.Severity,
                        alert.Subject, alert.Body, alert.SourceNodeId);
                    break;

                case "siem_forward":
                    await _siem.ForwardEventAsync(JsonSerializer.Deserialize<SiemEvent>(message.PayloadJson)!, ct);
                    break;

                case "revoke_expired_grant":
                    if (_access is null)
                        throw new InvalidOperationException("No access service is registered to revoke expired grants.");
                    var revoked = await _access.RevokeExpiredGrants(
                        new RevokeExpiredGrantsRequest { Actor = new ActorContext { TenantId = tenantId } }, null!);
                    if (revoked.Status != ZenneRelStatus.Ok)
                        throw new InvalidOperationException($"RevokeExpiredGrants returned {revoked.Status}.");
                    break;

                case "msp_billing_event":
                    using (var billing = JsonDocument.Parse(message.PayloadJson))
                    {
                        var root = billing.RootElement;
                        var eventType = root.GetProperty("event_type").GetString();
                        await _dispatcher.DeliverAlertAsync(tenantId, "msp_billing_event", "info",
                            $"MSP billing event: {eventType}",
                            $"event_type={eventType} tenant_code={root.GetProperty("tenant_code").GetString()} occurred_at={root.GetProperty("occurred_at")}",
                            _node.NodeName);
                    }
                    break;

                default:
                    // An unknown type cannot succeed later either: it fails with no retry.
                    await _outbox.MarkFailedAsync(message.Id, tenantId, $"Unknown message type: {message.MessageType}", null, ct);
                    return;
            }

            await _outbox.MarkCompletedAsync(message.Id, tenantId, ct);
        }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            // The wait doubles with each failure: one poll interval, then two, four ...
            var retryAt = DateTime.UtcNow.AddSeconds(_cluster.OutboxPollIntervalSeconds * Math.Pow(2, message.RetryCount));
            _logger.LogWarning(ex, "Outbox message {Id} ({Type}) failed, attempt {Attempt} of {Max}.",
                message.Id, message.MessageType, message.RetryCount + 1, message.MaxRetries);
            await _outbox.MarkFailedAsync(message.Id, tenantId, ex.Message, retryAt, ct);
        }
    }
}
