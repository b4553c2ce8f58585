/*
 * Records audit, authentication and security log entries per tenant over gRPC, and lets callers
 * with the audit reviewer role page through or export them. Write calls check the required fields,
 * turn proto enums into lowercase strings and empty strings into nulls, then pass the entity and
 * tenant id to the write repository and return the new id. Query calls take the tenant from the
 * caller's actor, read the page token as an integer offset, and map stored rows back into proto
 * messages. Export streams audit rows in chunks of 50, as CSV or JSON, ending with a chunk flagged
 * as last. Write and query failures are logged and returned as an InternalError status rather than
 * thrown.
 */
using System.Security.Cryptography;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

public sealed class AuditServiceImpl : AuditService.AuditServiceBase
{
    /// <summary>
    /// Required for every query and export call; HasRole compares it ignoring case, so
    /// "Audit_Reviewer" also passes.
    /// </summary>
    private const string AuditReviewerRole = "audit_reviewer";
    /// <summary>
    /// Rows per streamed export chunk. Only the final chunk may hold fewer, and it can hold none.
    /// </summary>
    private const int ExportChunkSize = 50;

    private readonly IAuditRepository _writeRepo;
    private readonly IAuditQueryRepository _queryRepo;
    private readonly NodeConfig _nodeConfig;
    private readonly ILogger<AuditServiceImpl> _logger;
    /// <summary>
    /// Computed once in the constructor. It is the fallback NodeId for audit and security entries
    /// whose request has no parsable node id.
    /// </summary>
    private readonly Guid _nodeId;
    private readonly IAuditWriter _auditWriter;
    public AuditServiceImpl(IAuditRepository writeRepo, IAuditQueryRepository queryRepo, NodeConfig nodeConfig, ILogger<AuditServiceImpl> logger, IAuditWriter auditWriter)
    {
        _writeRepo = writeRepo;
        _queryRepo = queryRepo;
        _nodeConfig = nodeConfig;
        _logger = logger;
        // The id is a hash of the node name, so the same configured name always gives the same
        // Guid across restarts.
        _nodeId = DeriveNodeId(nodeConfig.NodeName);
        _auditWriter = auditWriter;
    }

    public override async Task<WriteAuditEntryResponse> WriteAuditEntry(
        WriteAuditEntryRequest request, ServerCallContext context)
    {
        // The context can be null when the method is called directly, so the token falls back to
        // None; every RPC below repeats this.
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // Only the tenant and actor display are required. Every other field is optional: empty
        // strings are stored as null and malformed Guids are dropped to null instead of rejecting
        // the request.
        if (string.IsNullOrEmpty(request.TenantId))
            return new WriteAuditEntryResponse { Status = ZenneRelStatus.InvalidRequest };
        if (string.IsNullOrEmpty(request.ActorDisplay))
            return new WriteAuditEntryResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // OccurredAt falls back to the current UTC time when the request has no timestamp,
            // while CreatedAt and UpdatedAt always record when the entry was written here.
            var entry = new AuditLog
            {
                Id = Guid.NewGuid(),
                OccurredAt = request.OccurredAt?.ToDateTime() ?? DateTime.UtcNow,
                Category = CategoryToString(request.Category),
                Action = request.Action,
                ActorId = ParseGuid(request.ActorId),
                ActorDisplay = request.ActorDisplay,
                TargetUserId = ParseGuid(request.TargetUserId),
                TargetUserDisplay = NullIfEmpty(request.TargetUserDisplay),
                ResourceId = ParseGuid(request.ResourceId),
                ResourceDisplay = NullIfEmpty(request.ResourceDisplay),
                RequestId = ParseGuid(request.RequestId),
                GrantId = ParseGuid(request.GrantId),
                SessionId = ParseGuid(request.SessionId),
                BeforeStateJson = NullIfEmpty(request.BeforeStateJson),
                AfterStateJson = NullIfEmpty(request.AfterStateJson),
                IpAddress = NullIfEmpty(request.IpAddress),
                Result = ResultToString(request.Result),
                Detail = NullIfEmpty(request.Detail),
                NodeId = ParseGuid(request.NodeId) ?? _nodeId,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };
            // The tenant id travels alongside the entity rather than inside it; the repository
            // supplies the id that goes back to the caller.
            var id = await _writeRepo.AddAuditLogAsync(entry, request.TenantId, ct);
            return new WriteAuditEntryResponse { Status = ZenneRelStatus.Ok, EntryId = id.ToString() };
        }
        catch (Exception ex)
        {
            // The exception is not rethrown, so the caller sees only an InternalError status with
            // an empty entry id.
            _logger.LogError(ex, "WriteAuditEntry failed (tenant {TenantId}).", request.TenantId);
            return new WriteAuditEntryResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<WriteAuthEntryResponse> WriteAuthEntry(
        WriteAuthEntryRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        if (string.IsNullOrEmpty(request.TenantId))
            return new WriteAuthEntryResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // Only the tenant is checked; EventType may be empty. Auth entries carry no node id,
            // unlike audit and security entries.
            var entry = new AuthLog
            {
                Id = Guid.NewGuid(),
                OccurredAt = request.OccurredAt?.ToDateTime() ?? DateTime.UtcNow,
                EventType = request.EventType,
                UserId = ParseGuid(request.UserId),
                UsernameAttempted = NullIfEmpty(request.UsernameAttempted),
                IpAddress = NullIfEmpty(request.IpAddress),
                MfaMethodType = NullIfEmpty(request.MfaMethodType),
                SessionId = ParseGuid(request.SessionId),
                Detail = NullIfEmpty(request.Detail),
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };
            var id = await _writeRepo.AddAuthLogAsync(entry, request.TenantId, ct);
            return new WriteAuthEntryResponse { Status = ZenneRelStatus.Ok, EntryId = id.ToString() };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "WriteAuthEntry failed (tenant {TenantId}).", request.TenantId);
            return new WriteAuthEntryResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<WriteSecurityEntryResponse> WriteSecurityEntry(
        WriteSecurityEntryRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        if (string.IsNullOrEmpty(request.TenantId))
            return new WriteSecurityEntryResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // AlertSent always starts false and nothing in this method changes it; the alert below
            // is only a log line. Detail is copied as is rather than through NullIfEmpty, so an
            // empty detail is stored as an empty string.
            var entry = new SecurityLog
            {
                Id = Guid.NewGuid(),
                OccurredAt = request.OccurredAt?.ToDateTime() ?? DateTime.UtcNow,
                EventType = request.EventType,
                Severity = SeverityToString(request.Severity),
                NodeId = ParseGuid(request.NodeId) ?? _nodeId,
                Detail = request.Detail,
                AffectedEntityType = NullIfEmpty(request.AffectedEntityType),
                AffectedEntityId = NullIfEmpty(request.AffectedEntityId),
                AlertSent = false,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };
            var id = await _writeRepo.AddSecurityLogAsync(entry, request.TenantId, ct);
            // The warning is logged only after the entry is saved. If saving throws, the catch
            // logs an error and no alert is raised.
            if (request.AlertRequired)
            {
                _logger.LogWarning(
                    "[SECURITY ALERT] Severity={Severity} EventType={EventType} Entity={EntityType}/{EntityId} Detail={Detail}",
                    entry.Severity, entry.EventType, entry.AffectedEntityType, entry.AffectedEntityId, entry.Detail);
            }
            return new WriteSecurityEntryResponse { Status = ZenneRelStatus.Ok, EntryId = id.ToString() };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "WriteSecurityEntry failed (tenant {TenantId}).", request.TenantId);
            return new WriteSecurityEntryResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<QueryAuditLogResponse> QueryAuditLog(QueryAuditLogRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        // A null actor or a missing role is reported as a PermissionDenied status. The streaming
        // export throws an RpcException instead.
        if (!HasRole(request.Actor, AuditReviewerRole))
            return new QueryAuditLogResponse { Status = ZenneRelStatus.PermissionDenied };

        // The tenant comes from the caller's own actor context, not from a request field, so a
        // reviewer can only query their own tenant.
        var tenantId = request.Actor?.TenantId ?? string.Empty;
        try
        {
            // A missing page or a size of zero or less gives 20. The page token is a plain decimal
            // offset, and an empty or non-numeric token starts at 0.
            int pageSize = request.Page?.PageSize > 0 ? request.Page.PageSize : 20;
            int offset = int.TryParse(request.Page?.PageToken, out var o) ? o : 0;
            // The category filter is passed as the enum's integer value; actor and resource
            // filters go through as the raw request strings.
            var (items, total) = await _queryRepo.QueryAuditLogAsync(
                tenantId, (int)request.FilterCategory,
                request.FilterActorId, request.FilterResourceId,
                request.FromTime?.ToDateTime(), request.ToTime?.ToDateTime(),
                pageSize, offset, ct);
            var response = new QueryAuditLogResponse { Status = ZenneRelStatus.Ok };
            // The next token is the offset plus the rows returned, if rows remain. For example,
            // offset 40 with 20 items and a total of 75 gives "60"; offset 60 with 15 items gives
            // 75, which is not less than 75, so the token is empty and marks the last page.
            response.Page = new PageResponse { TotalCount = total, NextPageToken = (offset + items.Count) < total ? (offset + items.Count).ToString() : string.Empty };
            response.Entries.AddRange(items.Select(ToAuditLogEntry));
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "QueryAuditLog failed.");
            return new QueryAuditLogResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<QueryAuthLogResponse> QueryAuthLog(QueryAuthLogRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        if (!HasRole(request.Actor, AuditReviewerRole))
            return new QueryAuthLogResponse { Status = ZenneRelStatus.PermissionDenied };

        var tenantId = request.Actor?.TenantId ?? string.Empty;
        try
        {
            // Same paging rules as QueryAuditLog: default size 20, and the token is the integer
            // offset.
            int pageSize = request.Page?.PageSize > 0 ? request.Page.PageSize : 20;
            int offset = int.TryParse(request.Page?.PageToken, out var o) ? o : 0;
            var (items, total) = await _queryRepo.QueryAuthLogAsync(
                tenantId, request.FilterUserId, request.FilterIp,
                request.FromTime?.ToDateTime(), request.ToTime?.ToDateTime(),
                pageSize, offset, ct);
            var response = new QueryAuthLogResponse { Status = ZenneRelStatus.Ok };
            response.Page = new PageResponse { TotalCount = total, NextPageToken = (offset + items.Count) < total ? (offset + items.Count).ToString() : string.Empty };
            response.Entries.AddRange(items.Select(ToAuthLogEntry));
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "QueryAuthLog failed.");
            return new QueryAuthLogResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<QuerySecurityLogResponse> QuerySecurityLog(QuerySecurityLogRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        if (!HasRole(request.Actor, AuditReviewerRole))
            return new QuerySecurityLogResponse { Status = ZenneRelStatus.PermissionDenied };

        var tenantId = request.Actor?.TenantId ?? string.Empty;
        try
        {
            int pageSize = request.Page?.PageSize > 0 ? request.Page.PageSize : 20;
            int offset = int.TryParse(request.Page?.PageToken, out var o) ? o : 0;
            // An unspecified severity filter is passed on as the string "unspecified", not as
            // null.
            var (items, total) = await _queryRepo.QuerySecurityLogAsync(
                tenantId, SeverityToString(request.FilterSeverity),
                request.FromTime?.ToDateTime(), request.ToTime?.ToDateTime(),
                pageSize, offset, ct);
            var response = new QuerySecurityLogResponse { Status = ZenneRelStatus.Ok };
            response.Page = new PageResponse { TotalCount = total, NextPageToken = (offset + items.Count) < total ? (offset + items.Count).ToString() : string.Empty };
            response.Entries.AddRange(items.Select(ToSecurityLogEntry));
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "QuerySecurityLog failed.");
            return new QuerySecurityLogResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task ExportAuditLog(ExportAuditLogRequest request,
        IServerStreamWriter<ExportAuditLogChunk> responseStream,
        ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        // A server-streaming call has no response status field, so a denial is signalled by
        // throwing with the gRPC PermissionDenied code.
        if (!HasRole(request.Actor, AuditReviewerRole))
            throw new RpcException(new Status(StatusCode.PermissionDenied, "audit_reviewer role required"));

        // Only "json" in any casing selects JSON; every other value, empty included, gives CSV.
        bool isCsv = !string.Equals(request.Format, "json", StringComparison.OrdinalIgnoreCase);
        var tenantId = request.Actor?.TenantId ?? string.Empty;
        // One buffer is reused for the whole stream and cleared after each chunk is sent, so at
        // most 50 rows are held at a time.
        var buffer = new List<AuditLog>(ExportChunkSize);

        await foreach (var row in _queryRepo.StreamAuditLogAsync(tenantId,
            request.FromTime?.ToDateTime(), request.ToTime?.ToDateTime(), ct))
        {
            buffer.Add(row);
            // Each full chunk is serialized on its own, so every CSV chunk has no header and every
            // JSON chunk is a complete array of its own.
            if (buffer.Count >= ExportChunkSize)
            {
                var payload = Serialize(buffer, isCsv);
                await responseStream.WriteAsync(new ExportAuditLogChunk
                {
                    Payload = ByteString.CopyFrom(payload),
                    IsLastChunk = false
                }, ct);
                // The clear must come after the write; otherwise rows would be lost, or sent again
                // in the next chunk.
                buffer.Clear();
            }
        }

        // A final chunk is always sent, even when it is empty. For example, 120 rows give chunks
        // of 50, 50 and a last one of 20; 100 rows or no rows end with a last chunk of zero bytes,
        // because Serialize returns an empty array.
        var finalPayload = Serialize(buffer, isCsv);
        await responseStream.WriteAsync(new ExportAuditLogChunk
        {
            Payload = ByteString.CopyFrom(finalPayload),
            IsLastChunk = true
        }, ct);
    }

    // ------------------------------------------------------------------
    // Helpers
    // ------------------------------------------------------------------

    private static bool HasRole(ActorContext? actor, string role)
    {
        // A missing actor is treated as having no roles.
        if (actor == null) return false;
        return actor.Roles.Contains(role, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Null, empty or malformed input all give null, never an exception.
    /// </summary>
    private static Guid? ParseGuid(string s) =>
        Guid.TryParse(s, out var g) ? g : null;

    private static string? NullIfEmpty(string s) =>
        string.IsNullOrEmpty(s) ? null : s;

    /// <summary>
    /// The inverse of StringToCategory, so categories written here round-trip. Enum values not
    /// listed are stored as "unspecified".
    /// </summary>
    private static string CategoryToString(AuditCategory cat) => cat switch
    {
        AuditCategory.AccessRequest => "access_request",
        AuditCategory.AccessGrant => "access_grant",
        AuditCategory.AccessRevoke => "access_revoke",
        AuditCategory.Approval => "approval",
        AuditCategory.ResourceMgmt => "resource_mgmt",
        AuditCategory.UserMgmt => "user_mgmt",
        AuditCategory.RoleChange => "role_change",
        AuditCategory.CredentialRotation => "credential_rotation",
        AuditCategory.ModuleAction => "module_action",
        _ => "unspecified"
    };

    /// <summary>
    /// Strings not listed, including ones written elsewhere, map back to Unspecified rather than
    /// failing.
    /// </summary>
    private static AuditCategory StringToCategory(string s) => s switch
    {
        "access_request" => AuditCategory.AccessRequest,
        "access_grant" => AuditCategory.AccessGrant,
        "access_revoke" => AuditCategory.AccessRevoke,
        "approval" => AuditCategory.Approval,
        "resource_mgmt" => AuditCategory.ResourceMgmt,
        "user_mgmt" => AuditCategory.UserMgmt,
        "role_change" => AuditCategory.RoleChange,
        "credential_rotation" => AuditCategory.CredentialRotation,
        "module_action" => AuditCategory.ModuleAction,
        _ => AuditCategory.Unspecified
    };

    /// <summary>
    /// These strings match the switch in ToAuditLogEntry, which reads them back into AuditResult.
    /// </summary>
    private static string ResultToString(AuditResult r) => r switch
    {
        AuditResult.Success => "success",
        AuditResult.Failure => "failure",
        AuditResult.Partial => "partial",
        _ => "unspecified"
    };

    /// <summary>
    /// The same strings are matched in ToSecurityLogEntry and are also used as the severity filter
    /// value when querying.
    /// </summary>
    private static string SeverityToString(SecuritySeverity s) => s switch
    {
        SecuritySeverity.Info => "info",
        SecuritySeverity.Warning => "warning",
        SecuritySeverity.Critical => "critical",
        _ => "unspecified"
    };

    /// <summary>
    /// Timestamp.FromDateTime accepts only UTC values, hence ToUniversalTime. Only display names
    /// are returned; the stored actor, target and resource Guids are left out.
    /// </summary>
    private static AuditLogEntry ToAuditLogEntry(AuditLog e) => new()
    {
        EntryId = e.Id.ToString(),
        OccurredAt = Timestamp.FromDateTime(e.OccurredAt.ToUniversalTime()),
        Category = StringToCategory(e.Category),
        Action = e.Action,
        ActorDisplay = e.ActorDisplay,
        TargetUserDisplay = e.TargetUserDisplay ?? string.Empty,
        ResourceDisplay = e.ResourceDisplay ?? string.Empty,
        Result = e.Result switch
        {
            "success" => AuditResult.Success,
            "failure" => AuditResult.Failure,
            "partial" => AuditResult.Partial,
            _ => AuditResult.Unspecified
        },
        Detail = e.Detail ?? string.Empty
    };

    /// <summary>
    /// UserId and SessionId are stored but not included in the returned entry; nullable text fields
    /// become empty strings for the proto message.
    /// </summary>
    private static AuthLogEntry ToAuthLogEntry(AuthLog e) => new()
    {
        EntryId = e.Id.ToString(),
        OccurredAt = Timestamp.FromDateTime(e.OccurredAt.ToUniversalTime()),
        EventType = e.EventType,
        UsernameAttempted = e.UsernameAttempted ?? string.Empty,
        IpAddress = e.IpAddress ?? string.Empty,
        Detail = e.Detail ?? string.Empty
    };

    private static SecurityLogEntry ToSecurityLogEntry(SecurityLog e) => new()
    {
        EntryId = e.Id.ToString(),
        OccurredAt = Timestamp.FromDateTime(e.OccurredAt.ToUniversalTime()),
        EventType = e.EventType,
        Severity = e.Severity switch
        {
            "info" => SecuritySeverity.Info,
            "warning" => SecuritySeverity.Warning,
            "critical" => SecuritySeverity.Critical,
            _ => SecuritySeverity.Unspecified
        },
        Detail = e.Detail
    };

    /// <summary>
    /// An empty list gives zero bytes in both formats, not a header or "[]". Both formats carry the
    /// same seven fields in the same order.
    /// </summary>
    private static byte[] Serialize(IReadOnlyList<AuditLog> rows, bool csv)
    {
        if (rows.Count == 0) return Array.Empty<byte>();
        if (csv)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var r in rows)
            {
                // Id, the round-trip "o" timestamp, category and result are written raw; only the
                // free-text action, actor and detail pass through CsvEscape.
                sb.Append(r.Id).Append(',')
                  .Append(r.OccurredAt.ToString("o")).Append(',')
                  .Append(r.Category).Append(',')
                  .Append(CsvEscape(r.Action)).Append(',')
                  .Append(CsvEscape(r.ActorDisplay)).Append(',')
                  .Append(r.Result).Append(',')
                  .Append(CsvEscape(r.Detail))
                  .AppendLine();
            }
            return System.Text.Encoding.UTF8.GetBytes(sb.ToString());
        }
        else
        {
            // The JSON is built by hand. Id, time, category and result are not escaped; the three
            // free-text fields go through JsonEscape.
            var sb = new System.Text.StringBuilder("[");
            for (int i = 0; i < rows.Count; i++)
            {
                var r = rows[i];
                // A comma goes before every object except the first, so the array has no trailing
                // comma.
                if (i > 0) sb.Append(',');
                sb.Append("{")
                  .Append($"\"id\":\"{r.Id}\",")
                  .Append($"\"occurred_at\":\"{r.OccurredAt:o}\",")
                  .Append($"\"category\":\"{r.Category}\",")
                  .Append($"\"action\":\"{JsonEscape(r.Action)}\",")
                  .Append($"\"actor_display\":\"{JsonEscape(r.ActorDisplay)}\",")
                  .Append($"\"result\":\"{r.Result}\",")
                  .Append($"\"detail\":\"{JsonEscape(r.Detail)}\"")
                  .Append("}");
            }
            sb.Append("]");
            return System.Text.Encoding.UTF8.GetBytes(sb.ToString());
        }
    }

    /// <summary>
    /// A field is quoted when it contains a comma, a quote or a newline, and embedded quotes are
    /// doubled: a"b,c becomes "a""b,c". Null and empty both give an empty field.
    /// </summary>
    private static string CsvEscape(string? s)
    {
        if (string.IsNullOrEmpty(s)) return string.Empty;
        if (s.Contains(',') || s.Contains('"') || s.Contains('\n'))
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        return s;
    }

    private static string JsonEscape(string? s) =>
        s?.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r") ?? string.Empty;

    /// <summary>
    /// The node id is the first 16 bytes of the SHA-256 hash of the UTF-8 node name, read as a
    /// Guid. It always gives the same result for the same name and is not a random id.
    /// </summary>
    private static Guid DeriveNodeId(string nodeName)
    {
        var hash = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(nodeName));
        return new Guid(hash[..16]);
    }
}
