/*
 * Persists three kinds of log entries (audit, auth and security) through the repository under a
 * tenant id, then mirrors each one to the structured logger with a category tag. Audit entries
 * whose action appears in the action map raise a notification alert. When SIEM forwarding is
 * enabled and an outbox exists, audit entries are also queued for SIEM forwarding. Security
 * entries raise an alert when the caller asks for one. The node id is computed once in the
 * constructor and stamped on audit and security entries. Each public method catches and logs its
 * own exceptions rather than rethrowing them.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Service for writing audit and security log entries.
/// </summary>
public sealed class AuditWriter : IAuditWriter
{
    private readonly IAuditRepository      _repo;
    private readonly NodeConfig             _nodeConfig;
    private readonly INotifDispatcher       _dispatcher;
    /// <summary>
    /// Optional: SIEM forwarding runs only when this outbox is present and the SIEM config is
    /// present and enabled.
    /// </summary>
    private readonly IOutboxRepository?       _outbox;
    private readonly SiemConfig?             _siemConfig;
    private readonly ILogger<AuditWriter>   _logger;
    /// <summary>
    /// Hash of the node name, fixed for the writer's lifetime; auth entries do not carry it.
    /// </summary>
    private readonly Guid                   _nodeId;

    /// <summary>
    /// The outbox and SIEM config default to null, so a writer built without them never forwards to
    /// SIEM.
    /// </summary>
    public AuditWriter(
        IAuditRepository repo,
        NodeConfig nodeConfig,
        INotifDispatcher dispatcher,
        ILogger<AuditWriter> logger,
        IOutboxRepository? outbox = null,
        SiemConfig? siemConfig = null)
    {
        _repo = repo;
        _nodeConfig = nodeConfig;
        _dispatcher = dispatcher;
        _logger = logger;
        _outbox = outbox;
        _siemConfig = siemConfig;

        // Derive a stable NodeId from the node name.
        _nodeId = DeriveNodeId(nodeConfig.NodeName);
    }

    /// <inheritdoc />
    public async Task WriteAuditAsync(
        string tenantId,
        string category,
        string action,
        string actorDisplay,
        string result,
        Guid? actorId = null,
        Guid? resourceId = null,
        string? resourceDisplay = null,
        Guid? grantId = null,
        Guid? sessionId = null,
        string? detail = null,
        string? beforeStateJson = null,
        string? afterStateJson = null,
        string? ipAddress = null,
        CancellationToken ct = default)
    {
        try
        {
            // The three timestamps come from separate DateTime.UtcNow reads, so they can differ by
            // a few ticks.
            var entry = new AuditLog
            {
                Id = Guid.NewGuid(),
                OccurredAt = DateTime.UtcNow,
                Category = category,
                Action = action,
                ActorId = actorId,
                ActorDisplay = actorDisplay,
                Result = result,
                ResourceId = resourceId,
                ResourceDisplay = resourceDisplay,
                GrantId = grantId,
                SessionId = sessionId,
                Detail = detail,
                BeforeStateJson = beforeStateJson,
                AfterStateJson = afterStateJson,
                IpAddress = ipAddress,
                NodeId = _nodeId,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };

            // The entry is persisted before the logging, the alert and the SIEM steps. If this
            // call throws, the catch skips all three, so nothing is logged, alerted or forwarded
            // for an entry that was not stored.
            await _repo.AddAuditLogAsync(entry, tenantId, ct);
            // The Category property sends the line to the audit log file (LoggingBootstrap).
            _logger.LogInformation("{Category} {Action} ({AuditCategory}) by {Actor} on {Resource}: {Result} {Detail} tenant={TenantId}",
                "AUDIT", action, category, actorDisplay, resourceDisplay ?? resourceId?.ToString(), result, detail, tenantId);

            // Map audit actions to notification alert types.
            if (_dispatcher is not null && ActionToAlertType.TryGetValue(action, out var alertKind))
            {
                // The map lookup ignores case, so "ACCESS_GRANTED" and "access_granted" both give
                // alertKind "access_granted". For an actor "alice", the body becomes "access
                // granted — alice".
                var body     = $"{alertKind.Replace('_', ' ')} — {actorDisplay}";
                // When no detail is given, the metadata falls back to a summary, for example
                // "Action: ACCESS_GRANTED, Result: success".
                var metadata = detail ?? $"Action: {action}, Result: {result}";
                // Audit alerts always go out at "info" severity, whatever the result was.
                _dispatcher.SendAlert(tenantId, alertKind, "info", body, metadata, _nodeConfig.NodeName);
            }

            // Enqueue SIEM event if SIEM forwarding is enabled.
            if (_siemConfig is { Enabled: true } && _outbox is not null)
            {
                // This is called synchronously, but the outbox write itself is started in the
                // background inside the method.
                EnqueueSiemEvent(tenantId, category, action, actorDisplay, result, detail, actorId, resourceId, ipAddress);
            }
        }
        catch (Exception ex)
        {
            // Audit failures must never crash the calling service.
            _logger.LogError(ex, "AuditWriter failed to write audit entry action={Action} tenant={TenantId}.", action, tenantId);
        }
    }

    /// <inheritdoc />
    public async Task WriteAuthAsync(
        string tenantId,
        string eventType,
        Guid? userId = null,
        string? usernameAttempted = null,
        string? ipAddress = null,
        string? mfaMethodType = null,
        Guid? sessionId = null,
        string? detail = null,
        CancellationToken ct = default)
    {
        try
        {
            // Auth entries only go to the repository and the logger. They raise no alert and no
            // SIEM event.
            var entry = new AuthLog
            {
                Id = Guid.NewGuid(),
                OccurredAt = DateTime.UtcNow,
                EventType = eventType,
                UserId = userId,
                UsernameAttempted = usernameAttempted,
                IpAddress = ipAddress,
                MfaMethodType = mfaMethodType,
                SessionId = sessionId,
                Detail = detail,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };

            await _repo.AddAuthLogAsync(entry, tenantId, ct);
            _logger.LogInformation("{Category} {EventType} user={UserId} {Username} from {IpAddress}: {Detail} tenant={TenantId}",
                "AUTH", eventType, userId, usernameAttempted, ipAddress, detail, tenantId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "AuditWriter failed to write auth entry eventType={EventType} tenant={TenantId}.", eventType, tenantId);
        }
    }

    /// <inheritdoc />
    public async Task WriteSecurityAsync(
        string tenantId,
        string eventType,
        string severity,
        string? detail = null,
        string? affectedEntityType = null,
        string? affectedEntityId = null,
        bool alertRequired = false,
        CancellationToken ct = default)
    {
        try
        {
            // A null detail is stored as an empty string here. The alert metadata below still sees
            // the original null and builds its own fallback text.
            var entry = new SecurityLog
            {
                Id = Guid.NewGuid(),
                OccurredAt = DateTime.UtcNow,
                EventType = eventType,
                Severity = severity,
                NodeId = _nodeId,
                Detail = detail ?? string.Empty,
                AffectedEntityType = affectedEntityType,
                AffectedEntityId = affectedEntityId,
                AlertSent = false,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };

            await _repo.AddSecurityLogAsync(entry, tenantId, ct);
            _logger.LogInformation("{Category} {EventType} ({Severity}) {EntityType}/{EntityId}: {Detail} tenant={TenantId}",
                "SECURITY", eventType, severity, affectedEntityType, affectedEntityId, detail, tenantId);

            // Alert-required entries: dispatch via notification dispatcher.
            if (alertRequired && _dispatcher is not null)
            {
                // This alert type is lower-cased and hyphenated, for example "LOGIN_LOCKOUT"
                // becomes "login-lockout". It differs from the underscore-style keys used for
                // audit alerts.
                var alertType = eventType.ToLowerInvariant().Replace('_', '-');
                var body = $"Security Alert: {eventType}";
                var meta = detail ?? $"Severity: {severity}, Entity: {affectedEntityType}/{affectedEntityId}";
                // Unlike audit alerts, the caller's severity is passed through to the dispatcher.
                _dispatcher.SendAlert(tenantId, alertType, severity, body, meta, _nodeConfig.NodeName);
            }
            else if (alertRequired)
            {
                // Without a dispatcher, an alert-required event shows up only as this warning log
                // line.
                _logger.LogWarning(
                    "[SECURITY ALERT] Severity={Severity} EventType={EventType} Entity={EntityType}/{EntityId} Detail={Detail}",
                    severity,
                    eventType,
                    affectedEntityType,
                    affectedEntityId,
                    detail);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "AuditWriter failed to write security entry eventType={EventType} tenant={TenantId}.", eventType, tenantId);
        }
    }

    /// <summary>
    /// Builds a SIEM payload from the audit fields and queues it in the outbox as a "siem_forward"
    /// message. Its OccurredAt is a new clock read, not the stored entry's timestamp.
    /// </summary>
    private void EnqueueSiemEvent(
        string tenantId,
        string category,
        string action,
        string actorDisplay,
        string result,
        string? detail,
        Guid? actorId,
        Guid? resourceId,
        string? ipAddress)
    {
        // Severity is "warning" only when the result is exactly "failure", using an ordinal,
        // case-sensitive comparison. "Failure" or "failed" therefore map to "info".
        var siemEvent = new SiemEvent
        {
            TenantId = tenantId,
            Category = category,
            Action = action,
            ActorDisplay = actorDisplay,
            Result = result,
            Detail = detail,
            ActorId = actorId,
            ResourceId = resourceId,
            IpAddress = ipAddress,
            OccurredAt = DateTime.UtcNow,
            SourceNode = _nodeConfig.NodeName,
            Severity = result == "failure" ? "warning" : "info",
        };

        // Serialized with default options, so the JSON property names match the C# property names
        // as declared.
        var payloadJson = JsonSerializer.Serialize(siemEvent);
        // The message starts as pending with up to three retries. Its status and retry count are
        // handled outside this class.
        var msg = new OutboxMessage
        {
            Id = Guid.NewGuid(),
            MessageType = "siem_forward",
            PayloadJson = payloadJson,
            Status = "pending",
            MaxRetries = 3,
            CreatedAt = DateTime.UtcNow,
            UpdatedAt = DateTime.UtcNow,
        };

        // Fire-and-forget. The task is discarded and uses CancellationToken.None, so the caller's
        // token cannot cancel it. An exception from EnqueueAsync is not caught by
        // WriteAuditAsync's catch. The null-forgiving operator relies on the caller's check that
        // the outbox is not null.
        _ = Task.Run(() => _outbox!.EnqueueAsync(msg, tenantId, CancellationToken.None));
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the node name with SHA-256 and keeps the first 16 of the 32 bytes
    /// as the Guid. The same node name therefore always gives the same id, across restarts and
    /// across machines.
    /// </summary>
    private static Guid DeriveNodeId(string nodeName)
    {
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(nodeName));
        return new Guid(bytes[..16]);
    }

    /// <summary>
    /// Maps audit actions to notification alert types for automatic notification dispatch.
    /// </summary>
    private static readonly Dictionary<string, string> ActionToAlertType = new(StringComparer.OrdinalIgnoreCase)
    {
        ["REQUEST_SUBMITTED"]      = "access_requested",
        ["APPROVAL_GRANTED"]       = "access_approved",
        ["APPROVAL_REJECTED"]      = "access_denied",
        ["ACCESS_GRANTED"]         = "access_granted",
        ["ACCESS_REVOKED"]         = "access_revoked",
        ["SESSION_INITIATED"]      = "session_started",
        ["RECORDING_FINALISED"]    = "recording_finalised",
    };
}
