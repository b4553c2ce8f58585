using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>Session CRUD repository interface.</summary>
public interface ISessionRepository
{
    /// <summary>Create a new access session.</summary>
    Task CreateSessionAsync(AccessSession session, string tenantId, CancellationToken ct);

    /// <summary>Get a session by ID.</summary>
    Task<AccessSession?> GetSessionAsync(Guid sessionId, string tenantId, CancellationToken ct);

    /// <summary>Update session status.</summary>
    Task UpdateSessionAsync(AccessSession session, string tenantId, CancellationToken ct);

    /// <summary>List active sessions by grant ID.</summary>
    Task<IReadOnlyList<AccessSession>> ListActiveSessionsForGrantAsync(Guid grantId, string tenantId, CancellationToken ct);

    /// <summary>Create a session recording record.</summary>
    Task CreateRecordingAsync(SessionRecording recording, string tenantId, CancellationToken ct);

    /// <summary>Get a recording by ID.</summary>
    Task<SessionRecording?> GetRecordingAsync(Guid recordingId, string tenantId, CancellationToken ct);

    /// <summary>Get a recording by session ID.</summary>
    Task<SessionRecording?> GetRecordingBySessionIdAsync(Guid sessionId, string tenantId, CancellationToken ct);

    /// <summary>List recordings by grant ID with pagination.</summary>
    Task<IReadOnlyList<SessionRecording>> ListRecordingsByGrantAsync(Guid grantId, string tenantId, int pageSize, int offset, CancellationToken ct);

    /// <summary>Update recording metadata.</summary>
    Task UpdateRecordingAsync(SessionRecording recording, string tenantId, CancellationToken ct);

    /// <summary>List active sessions with pagination.</summary>
    Task<IReadOnlyList<AccessSession>> ListActiveSessionsAsync(string tenantId, int pageSize, int offset, CancellationToken ct);

    /// <summary>List recordings by path prefix matching.</summary>
    Task<IReadOnlyList<SessionRecording>> ListRecordingsByPathPrefixAsync(string tenantId, string pathPrefix, CancellationToken ct);
}
