using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>Repository interface for user and login attempt data access.</summary>
public interface IUserRepository
{
    /// <summary>Get a user by username within a tenant.</summary>
    Task<PamUser?> GetUserByUsernameAsync(string username, string tenantId, CancellationToken ct);

    /// <summary>Get a user by ID within a tenant.</summary>
    Task<PamUser?> GetUserByIdAsync(Guid userId, string tenantId, CancellationToken ct);

    /// <summary>Update a user record.</summary>
    Task UpdateUserAsync(PamUser user, string tenantId, CancellationToken ct);

    /// <summary>Write a login attempt record.</summary>
    Task WriteLoginAttemptAsync(PamLoginAttempt attempt, string tenantId, CancellationToken ct);

    /// <summary>Revoke all sessions for a user. Returns count of revoked sessions.</summary>
    Task<int> RevokeAllUserSessionsAsync(Guid userId, string reason, string tenantId, CancellationToken ct);

    /// <summary>Get active sessions for a user.</summary>
    Task<IReadOnlyList<PamSession>> GetActiveSessionsByUserIdAsync(Guid userId, string tenantId, CancellationToken ct);

    /// <summary>Create a new user record.</summary>
    Task CreateUserAsync(PamUser user, string tenantId, CancellationToken ct);

    /// <summary>Assign a role to a user.</summary>
    Task<bool> AssignRoleAsync(Guid userId, string roleCode, string tenantId, CancellationToken ct);

    /// <summary>Count active users for license enforcement.</summary>
    Task<int> CountActiveUsersAsync(string tenantId, CancellationToken ct);

    /// <summary>Insert a new session record.</summary>
    Task CreateSessionAsync(PamSession session, string tenantId, CancellationToken ct);

    /// <summary>Get session by token hash.</summary>
    Task<PamSession?> GetSessionByTokenHashAsync(string tokenHash, string tenantId, CancellationToken ct);

    /// <summary>Get session by ID.</summary>
    Task<PamSession?> GetSessionByIdAsync(Guid sessionId, string tenantId, CancellationToken ct);

    /// <summary>Revoke a session. Returns true if session was found and revoked.</summary>
    Task<bool> RevokeSessionAsync(Guid sessionId, string reason, string tenantId, CancellationToken ct);

    /// <summary>Update session activity timestamp.</summary>
    Task UpdateSessionActivityAsync(Guid sessionId, string tenantId, CancellationToken ct);

    /// <summary>List sessions for a user with pagination.</summary>
    Task<IReadOnlyList<PamSession>> GetSessionsByUserIdAsync(Guid userId, string tenantId, int pageSize, int offset, CancellationToken ct);

    /// <summary>Get all role codes assigned to a user.</summary>
    Task<IReadOnlyList<string>> GetUserRoleCodesAsync(Guid userId, string tenantId, CancellationToken ct);
}
