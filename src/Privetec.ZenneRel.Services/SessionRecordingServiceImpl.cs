/*
 * Serves the gRPC session-recording calls on top of a session repository, recording settings and
 * an audit writer. A recording moves through a fixed order. StartRecording creates a row in status
 * recording, with a file path under the configured base directory, and links it to the access
 * session. FinaliseRecording stores size, checksum and duration and sets the status to finalised.
 * Only finalised recordings can be streamed or purged, and purging deletes the file and marks the
 * row purged. Every call takes the tenant from the actor, falling back to a default, and passes it
 * to each repository and audit call.
 */
using System.IO;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

public sealed class SessionRecordingServiceImpl
    : V1.SessionRecordingService.SessionRecordingServiceBase
{
    /// <summary>
    /// Used whenever the request carries no actor; it also becomes a directory name under the
    /// recordings base path.
    /// </summary>
    private const string DefaultTenantId = "default";
    private const int DefaultPageSize = 20;

    private readonly ISessionRepository _sessions;
    private readonly RecordingsConfig _config;
    private readonly IAuditWriter _audit;
    private readonly ILogger<SessionRecordingServiceImpl> _logger;

    public SessionRecordingServiceImpl(
        ISessionRepository sessions,
        RecordingsConfig config,
        IAuditWriter audit,
        ILogger<SessionRecordingServiceImpl> logger)
    {
        _sessions = sessions;
        _config = config;
        _audit = audit;
        _logger = logger;
    }

    /// <summary>
    /// Idempotent per session: a second call returns the first recording's id and path instead of
    /// creating a new one, whatever that recording's current status.
    /// </summary>
    public override async Task<StartRecordingResponse> StartRecording(
        StartRecordingRequest request, ServerCallContext context)
    {
        // The tenant id comes from the request and is later used as a path segment, which is why
        // the resulting directory is compared against the base path.
        var tenantId = request.Actor?.TenantId ?? DefaultTenantId;

        if (!Guid.TryParse(request.AccessSessionId, out var sessionId))
            return new StartRecordingResponse { Status = ZenneRelStatus.InvalidRequest };

        var session = await _sessions.GetSessionAsync(
            sessionId, tenantId, context?.CancellationToken ?? default);
        if (session is null)
            return new StartRecordingResponse { Status = ZenneRelStatus.NotFound };

        // If a recording already exists for this session, return it (idempotent).
        var existing = await _sessions.GetRecordingBySessionIdAsync(
            sessionId, tenantId, context?.CancellationToken ?? default);
        if (existing is not null)
            return new StartRecordingResponse
            {
                Status = ZenneRelStatus.Ok,
                RecordingId = existing.Id.ToString(),
                FilePath = existing.FilePath
            };

        var recordingId = Guid.NewGuid();
        var tenantDir = Path.Combine(_config.ResolvedBasePath, tenantId);
        // Rejects a tenant id that resolves outside the base directory, such as one with parent
        // segments. A rooted tenant id makes Path.Combine return it unchanged, and this comparison
        // also rejects it when it lies elsewhere.
        if (!IsWithinBasePath(_config.ResolvedBasePath, tenantDir))
            return new StartRecordingResponse { Status = ZenneRelStatus.InvalidRequest };
        Directory.CreateDirectory(tenantDir);
        // The file name is the new recording id with a .bin extension; nothing is written to it
        // here, and the path is only stored and returned.
        var filePath = Path.Combine(tenantDir, $"{recordingId}.bin");

        // A missing or malformed DEK id is not rejected; TryParse leaves dekId as Guid.Empty, and
        // that value is stored.
        Guid.TryParse(request.EncryptionDekId, out var dekId);

        // PurgeAfter is set here from the retention days and is reset again at finalisation.
        var recording = new SessionRecording
        {
            Id = recordingId,
            AccessSessionId = sessionId,
            RecordingType = MapRecordingType(request.RecordingType),
            FilePath = filePath,
            FileSizeBytes = 0,
            EncryptionDekId = dekId,
            Status = "recording",
            AcknowledgementLogged = false,
            PurgeAfter = DateTime.UtcNow.AddDays(_config.DefaultRetentionDays),
            CreatedAt = DateTime.UtcNow,
            UpdatedAt = DateTime.UtcNow
        };

        // The recording row is written before the session is updated. If the session update fails,
        // a retry finds the row through the idempotency lookup above and returns it without
        // linking the session again.
        await _sessions.CreateRecordingAsync(recording, tenantId, context?.CancellationToken ?? default);

        // Link recording_id back onto the session.
        session.RecordingId = recordingId;
        await _sessions.UpdateSessionAsync(session, tenantId, context?.CancellationToken ?? default);

        _logger.LogInformation(
            "Recording {RecordingId} started for session {SessionId} (tenant {TenantId})",
            recordingId, sessionId, tenantId);

        return new StartRecordingResponse
        {
            Status = ZenneRelStatus.Ok,
            RecordingId = recordingId.ToString(),
            FilePath = filePath
        };
    }

    /// <summary>
    /// Only a recording still in status recording can be finalised, so a second finalise call
    /// returns InvalidRequest.
    /// </summary>
    public override async Task<FinaliseRecordingResponse> FinaliseRecording(
        FinaliseRecordingRequest request, ServerCallContext context)
    {
        var tenantId = request.Actor?.TenantId ?? DefaultTenantId;

        if (!Guid.TryParse(request.RecordingId, out var recordingId))
            return new FinaliseRecordingResponse { Status = ZenneRelStatus.InvalidRequest };

        var recording = await _sessions.GetRecordingAsync(
            recordingId, tenantId, context?.CancellationToken ?? default);
        if (recording is null)
            return new FinaliseRecordingResponse { Status = ZenneRelStatus.NotFound };

        if (recording.Status != "recording")
            return new FinaliseRecordingResponse { Status = ZenneRelStatus.InvalidRequest };

        // Size, checksum and duration are taken from the request as given; the file on disk is not
        // read here.
        recording.FileSizeBytes = request.FileSize;
        recording.FileChecksum = request.FileChecksum;
        recording.DurationSeconds = request.DurationSeconds;
        recording.Status = "finalised";
        // Retention restarts at finalisation, so DefaultRetentionDays counts from now rather than
        // from creation.
        recording.PurgeAfter = DateTime.UtcNow.AddDays(_config.DefaultRetentionDays);

        await _sessions.UpdateRecordingAsync(recording, tenantId, context?.CancellationToken ?? default);

        await _audit.WriteAuditAsync(
            tenantId,
            category: "session_recording",
            action: "RECORDING_FINALISED",
            actorDisplay: request.Actor?.UserId ?? "system",
            result: "success",
            sessionId: recording.AccessSessionId,
            detail: $"Recording {recordingId} finalised. " +
                    $"Size: {request.FileSize} bytes, duration: {request.DurationSeconds}s.",
            ct: context?.CancellationToken ?? default);

        _logger.LogInformation(
            "Recording {RecordingId} finalised (size={Bytes}, duration={Secs}s)",
            recordingId, request.FileSize, request.DurationSeconds);

        return new FinaliseRecordingResponse { Status = ZenneRelStatus.Ok };
    }

    public override async Task<GetRecordingResponse> GetRecording(
        GetRecordingRequest request, ServerCallContext context)
    {
        var tenantId = request.Actor?.TenantId ?? DefaultTenantId;

        // The role check runs before the id is parsed, so an unauthorised caller gets
        // PermissionDenied even for a malformed id.
        if (!IsAuditAuthorized(request.Actor))
            return new GetRecordingResponse { Status = ZenneRelStatus.PermissionDenied };

        if (!Guid.TryParse(request.RecordingId, out var recordingId))
            return new GetRecordingResponse { Status = ZenneRelStatus.InvalidRequest };

        var recording = await _sessions.GetRecordingAsync(
            recordingId, tenantId, context?.CancellationToken ?? default);
        if (recording is null)
            return new GetRecordingResponse { Status = ZenneRelStatus.NotFound };

        return new GetRecordingResponse
        {
            Status = ZenneRelStatus.Ok,
            Recording = ToSummary(recording)
        };
    }

    public override async Task<ListRecordingsResponse> ListRecordings(
        ListRecordingsRequest request, ServerCallContext context)
    {
        var tenantId = request.Actor?.TenantId ?? DefaultTenantId;

        if (!IsAuditAuthorized(request.Actor))
            return new ListRecordingsResponse { Status = ZenneRelStatus.PermissionDenied };

        if (!Guid.TryParse(request.GrantId, out var grantId))
            return new ListRecordingsResponse { Status = ZenneRelStatus.InvalidRequest };

        // A missing page, or a size of zero or less, falls back to 20.
        var pageSize = request.Page?.PageSize is > 0 ? request.Page.PageSize : DefaultPageSize;
        // The page token is a plain decimal offset; a missing or unparseable token starts again at
        // 0.
        var offset = int.TryParse(request.Page?.PageToken, out var o) ? o : 0;

        var recordings = await _sessions.ListRecordingsByGrantAsync(
            grantId, tenantId, pageSize, offset, context?.CancellationToken ?? default);

        var response = new ListRecordingsResponse { Status = ZenneRelStatus.Ok };
        response.Recordings.AddRange(recordings.Select(ToSummary));
        // A full page gives a next token of offset plus pageSize, so offset 20 with 20 rows
        // returns token 40. A short page ends the listing with an empty token, and when the last
        // page is exactly full, one more call returns an empty page.
        response.Page = new PageResponse
        {
            NextPageToken = recordings.Count == pageSize
                ? (offset + pageSize).ToString()
                : string.Empty
        };

        return response;
    }

    /// <summary>
    /// Unlike the unary calls, failures here are thrown as RpcException, because a server-streaming
    /// call has no response message to carry a status.
    /// </summary>
    public override async Task StreamRecording(
        StreamRecordingRequest request,
        IServerStreamWriter<RecordingChunk> responseStream,
        ServerCallContext context)
    {
        var tenantId = request.Actor?.TenantId ?? DefaultTenantId;

        if (!IsAuditAuthorized(request.Actor))
            throw new RpcException(new Status(StatusCode.PermissionDenied, "Insufficient role."));

        if (!Guid.TryParse(request.RecordingId, out var recordingId))
            throw new RpcException(new Status(StatusCode.InvalidArgument, "Invalid recording_id."));

        var recording = await _sessions.GetRecordingAsync(
            recordingId, tenantId, context?.CancellationToken ?? default);
        if (recording is null)
            throw new RpcException(new Status(StatusCode.NotFound, "Recording not found."));

        if (recording.Status != "finalised")
            throw new RpcException(new Status(
                StatusCode.FailedPrecondition, $"Recording is in status '{recording.Status}'; only finalised recordings can be streamed."));

        if (!File.Exists(recording.FilePath))
            throw new RpcException(new Status(StatusCode.NotFound, "Recording file not found on disk."));

        // Audit the access attempt before streaming starts.
        await _audit.WriteAuditAsync(
            tenantId,
            category: "session_recording",
            action: "RECORDING_STREAMED",
            actorDisplay: request.Actor?.UserId ?? "unknown",
            result: "success",
            sessionId: recording.AccessSessionId,
            detail: $"Recording {recordingId} streamed by {request.Actor?.UserId}.",
            ct: context?.CancellationToken ?? default);

        await using var fs = File.OpenRead(recording.FilePath);
        // Each read may return fewer bytes than the buffer holds, so only bytesRead bytes are
        // copied into each chunk.
        var buffer = new byte[_config.ChunkSizeBytes];
        int sequence = 0;

        int bytesRead;
        while ((bytesRead = await fs.ReadAsync(
            buffer.AsMemory(), context?.CancellationToken ?? default)) > 0)
        {
            // IsLast is set when the read reaches the stream's length. An empty file sends no
            // chunks at all, so no chunk carries IsLast.
            var isLast = fs.Position == fs.Length;
            await responseStream.WriteAsync(new RecordingChunk
            {
                Payload = ByteString.CopyFrom(buffer, 0, bytesRead),
                Sequence = sequence++,
                IsLast = isLast
            }, context?.CancellationToken ?? default);
        }
    }

    public override async Task<PurgeRecordingResponse> PurgeRecording(
        PurgeRecordingRequest request, ServerCallContext context)
    {
        var tenantId = request.Actor?.TenantId ?? DefaultTenantId;

        // Purging requires pam_admin; audit_reviewer alone is refused.
        if (!IsPamAdmin(request.Actor))
            return new PurgeRecordingResponse { Status = ZenneRelStatus.PermissionDenied };

        if (!Guid.TryParse(request.RecordingId, out var recordingId))
            return new PurgeRecordingResponse { Status = ZenneRelStatus.InvalidRequest };

        var recording = await _sessions.GetRecordingAsync(
            recordingId, tenantId, context?.CancellationToken ?? default);
        if (recording is null)
            return new PurgeRecordingResponse { Status = ZenneRelStatus.NotFound };

        // Recordings that are still recording, corrupt or already purged cannot be purged.
        if (recording.Status != "finalised")
            return new PurgeRecordingResponse { Status = ZenneRelStatus.InvalidRequest };

        // Delete the file from disk.
        if (File.Exists(recording.FilePath))
            try { File.Delete(recording.FilePath); }
            catch (Exception ex)
            {
                // When deletion fails, the row stays finalised and nothing is audited, so the
                // purge can be attempted again.
                _logger.LogWarning(ex, "Could not delete recording file {FilePath} during purge", recording.FilePath);
                return new PurgeRecordingResponse { Status = ZenneRelStatus.InternalError };
            }

        // A file already absent from disk skips deletion, and the row is still marked purged.
        recording.Status = "purged";
        recording.PurgedAt = DateTime.UtcNow;
        await _sessions.UpdateRecordingAsync(recording, tenantId, context?.CancellationToken ?? default);

        // A purge is written as a security event rather than as an audit entry.
        await _audit.WriteSecurityAsync(
            tenantId,
            eventType: "RECORDING_PURGED",
            severity: "medium",
            detail: $"Recording {recordingId} purged by {request.Actor?.UserId}.",
            affectedEntityType: "session_recording",
            affectedEntityId: recordingId.ToString(),
            ct: context?.CancellationToken ?? default);

        _logger.LogInformation("Recording {RecordingId} purged by {Actor}", recordingId, request.Actor?.UserId);

        return new PurgeRecordingResponse { Status = ZenneRelStatus.Ok };
    }

    /// <summary>
    /// Sets the acknowledgement flag on the session's recording whatever its status; repeated calls
    /// set it again and write another audit entry.
    /// </summary>
    public override async Task<LogAcknowledgementResponse> LogAcknowledgement(
        LogAcknowledgementRequest request, ServerCallContext context)
    {
        var tenantId = request.Actor?.TenantId ?? DefaultTenantId;

        if (!Guid.TryParse(request.AccessSessionId, out var sessionId))
            return new LogAcknowledgementResponse { Status = ZenneRelStatus.InvalidRequest };

        var session = await _sessions.GetSessionAsync(
            sessionId, tenantId, context?.CancellationToken ?? default);
        if (session is null)
            return new LogAcknowledgementResponse { Status = ZenneRelStatus.NotFound };

        var recording = await _sessions.GetRecordingBySessionIdAsync(
            sessionId, tenantId, context?.CancellationToken ?? default);
        if (recording is null)
            return new LogAcknowledgementResponse { Status = ZenneRelStatus.NotFound };

        recording.AcknowledgementLogged = true;
        await _sessions.UpdateRecordingAsync(recording, tenantId, context?.CancellationToken ?? default);

        await _audit.WriteAuditAsync(
            tenantId,
            category: "session_recording",
            action: "RECORDING_ACKNOWLEDGED",
            actorDisplay: request.Actor?.UserId ?? "unknown",
            result: "success",
            sessionId: sessionId,
            ct: context?.CancellationToken ?? default);

        return new LogAcknowledgementResponse { Status = ZenneRelStatus.Ok };
    }

    // -------------------------------------------------------------------------
    // Helpers
    // -------------------------------------------------------------------------

    private static bool IsAuditAuthorized(ActorContext? actor)
        => actor is not null &&
           (actor.Roles.Contains("pam_admin") ||
            actor.Roles.Contains("audit_reviewer"));

    /// <summary>
    /// A null actor fails this check and the broader audit check alike.
    /// </summary>
    private static bool IsPamAdmin(ActorContext? actor)
        => actor is not null && actor.Roles.Contains("pam_admin");

    /// <summary>
    /// Resolves both paths to absolute form and accepts the path only if the relative path from the
    /// root neither climbs out with .. nor is rooted elsewhere. With base /data/rec, tenant acme
    /// gives acme and is accepted, while ../x gives ../x and is rejected. A path equal to the base
    /// gives "." and passes, and an empty string stands for the current directory.
    /// </summary>
    private static bool IsWithinBasePath(string basePath, string path)
    {
        var root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
        var full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
        var relative = Path.GetRelativePath(root, full);
        return !Path.IsPathRooted(relative) &&
               relative != ".." &&
               !relative.StartsWith(".." + Path.DirectorySeparatorChar) &&
               !relative.StartsWith(".." + Path.AltDirectorySeparatorChar);
    }

    /// <summary>
    /// Unspecified or unknown recording types are stored as terminal.
    /// </summary>
    private static string MapRecordingType(RecordingType t) => t switch
    {
        RecordingType.Terminal => "terminal",
        RecordingType.Rdp      => "rdp",
        _ => "terminal"
    };

    /// <summary>
    /// Any status string not listed here, including one that differs only in casing, maps to
    /// Unspecified.
    /// </summary>
    private static RecordingStatus MapStatus(string s) => s switch
    {
        "recording"  => RecordingStatus.Recording,
        "finalised"  => RecordingStatus.Finalised,
        "corrupt"    => RecordingStatus.Corrupt,
        "purged"     => RecordingStatus.Purged,
        _            => RecordingStatus.Unspecified
    };

    /// <summary>
    /// Any stored type other than rdp comes back as Terminal, and a null duration, as before
    /// finalisation, is sent as 0.
    /// </summary>
    private static RecordingSummary ToSummary(SessionRecording r) => new()
    {
        RecordingId = r.Id.ToString(),
        AccessSessionId = r.AccessSessionId.ToString(),
        RecordingType = r.RecordingType == "rdp" ? RecordingType.Rdp : RecordingType.Terminal,
        Status = MapStatus(r.Status),
        FileSizeBytes = r.FileSizeBytes,
        DurationSeconds = r.DurationSeconds ?? 0,
        PurgeAfter = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(
            r.PurgeAfter.ToUniversalTime())
    };
}
