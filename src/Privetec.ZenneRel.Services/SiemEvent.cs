using System.Net.Sockets;
using System.Security.Cryptography;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Lightweight immutable data type representing a SIEM audit event.
/// Matches the fields defined in §10.13.2 EVT_SIEM.
/// </summary>
public sealed class SiemEvent
{
    /// <summary>Event category (e.g. AUTH, ACCESS, SESSION, ADMIN, WORKFLOW, SYSTEM).</summary>
    public string Category { get; init; } = string.Empty;

    /// <summary>Specific action within the category (e.g. Login, PasswordCheckout, SessionStart).</summary>
    public string Action { get; init; } = string.Empty;

    /// <summary>Human-readable actor display name.</summary>
    public string ActorDisplay { get; init; } = string.Empty;

    /// <summary>Actor user identifier (null for system events).</summary>
    public Guid? ActorId { get; init; }

    /// <summary>Resource identifier (null if not resource-related).</summary>
    public Guid? ResourceId { get; init; }

    /// <summary>Result of the action (success, DENIED, FAILED, ERROR).</summary>
    public string Result { get; init; } = string.Empty;

    /// <summary>Client IP address (null for internal/system events).</summary>
    public string? IpAddress { get; init; }

    /// <summary>Tenant identifier for multi-tenant isolation.</summary>
    public string TenantId { get; init; } = string.Empty;

    /// <summary>Source node name (empty unless set).</summary>
    public string SourceNode { get; init; } = string.Empty;

    /// <summary>Severity level: info, warning, critical.</summary>
    public string Severity { get; init; } = "info";

    /// <summary>UTC timestamp when the event occurred.</summary>
    public DateTime OccurredAt { get; init; } = DateTime.UtcNow;

    /// <summary>Optional free-form JSON detail blob.</summary>
    public string? Detail { get; init; }
}
