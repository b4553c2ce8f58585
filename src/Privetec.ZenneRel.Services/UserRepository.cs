/*
 * Per-tenant data access for users, login attempts, sessions and role assignments. Each method
 * opens its own context from the factory for the given tenantId and disposes it on return, so no
 * tracked entities carry over between calls. Session revocation and activity updates stamp the
 * current UTC time on the loaded row and save it. What counts as live differs by query: DeletedAt
 * for user lookups, RevokedAt and ExpiresAt for sessions and roles, and IsActive for the seat
 * count.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Repository for user-related data access across multiple tenant databases.
/// Since users are tenant-specific, operations need to know which tenant's database to connect to.
/// Session-based authentication never touches the central portal database.
/// </summary>
public sealed class UserRepository : IUserRepository
{
    /// <summary>
    /// Source of a fresh tenant-specific context for every call; the only collaborator each method
    /// uses.
    /// </summary>
    private readonly TenantDbContextFactory _factory;
    private readonly ILogger<UserRepository> _logger;

    public UserRepository(TenantDbContextFactory factory, ILogger<UserRepository> logger)
    {
        _factory = factory;
        _logger = logger;
    }

    public async Task<PamUser?> GetUserByUsernameAsync(string username, string tenantId, CancellationToken ct)
    {
        // Soft-deleted users, those with DeletedAt set, are treated as absent, so the result is
        // null for them just as for an unknown username.
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.PamUsers
            .FirstOrDefaultAsync(u => u.Username == username && u.DeletedAt == null, ct);
    }

    public async Task<PamUser?> GetUserByIdAsync(Guid userId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.PamUsers
            .FirstOrDefaultAsync(u => u.Id == userId && u.DeletedAt == null, ct);
    }

    public async Task UpdateUserAsync(PamUser user, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // The user passed in is not tracked by this new context, so Update attaches it and marks
        // all its properties modified, writing every column.
        db.PamUsers.Update(user);
        await db.SaveChangesAsync(ct);
    }

    public async Task WriteLoginAttemptAsync(PamLoginAttempt attempt, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        db.PamLoginAttempts.Add(attempt);
        await db.SaveChangesAsync(ct);
    }

    public async Task<int> RevokeAllUserSessionsAsync(Guid userId, string reason, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // Only sessions not yet revoked are loaded, so earlier revocation times and reasons stay
        // as they were; expired but unrevoked sessions are still included and get revoked.
        var sessions = await db.PamSessions
            .Where(s => s.UserId == userId && s.RevokedAt == null)
            .ToListAsync(ct);

        foreach (var session in sessions)
        {
            // UtcNow is read separately for each field, so RevokedAt and UpdatedAt may differ by a
            // few ticks.
            session.RevokedAt = DateTime.UtcNow;
            session.RevokedReason = reason;
            session.UpdatedAt = DateTime.UtcNow;
        }

        // One save covers all changed sessions, and the count is returned: three open sessions
        // give 3, and none gives 0 with nothing written.
        await db.SaveChangesAsync(ct);
        return sessions.Count;
    }

    public async Task<IReadOnlyList<PamSession>> GetActiveSessionsByUserIdAsync(Guid userId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // Expiry is compared with the current UTC time, and the most recently used sessions come
        // first.
        return await db.PamSessions
            .Where(s => s.UserId == userId && s.RevokedAt == null && s.ExpiresAt > DateTime.UtcNow)
            .OrderByDescending(s => s.LastActivityAt)
            .ToListAsync(ct);
    }

    public async Task CreateSessionAsync(PamSession session, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        db.PamSessions.Add(session);
        await db.SaveChangesAsync(ct);
    }

    public async Task<PamSession?> GetSessionByTokenHashAsync(string tokenHash, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // No revocation or expiry filter is applied, so a revoked or expired session is still
        // returned and must be checked by whoever uses it.
        return await db.PamSessions
            .FirstOrDefaultAsync(s => s.SessionTokenHash == tokenHash, ct);
    }

    public async Task<PamSession?> GetSessionByIdAsync(Guid sessionId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        return await db.PamSessions
            .FirstOrDefaultAsync(s => s.Id == sessionId, ct);
    }

    public async Task<bool> RevokeSessionAsync(Guid sessionId, string reason, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // The session is revoked even if it is already revoked, which overwrites its time and
        // reason; false is returned only when the id is unknown.
        var session = await db.PamSessions
            .FirstOrDefaultAsync(s => s.Id == sessionId, ct);

        if (session is null)
            return false;

        session.RevokedAt = DateTime.UtcNow;
        session.RevokedReason = reason;
        session.UpdatedAt = DateTime.UtcNow;

        await db.SaveChangesAsync(ct);
        return true;
    }

    public async Task UpdateSessionActivityAsync(Guid sessionId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        var session = await db.PamSessions
            .FirstOrDefaultAsync(s => s.Id == sessionId, ct);

        // An unknown session id is ignored without error and nothing is saved.
        if (session is not null)
        {
            session.LastActivityAt = DateTime.UtcNow;
            session.UpdatedAt = DateTime.UtcNow;
            await db.SaveChangesAsync(ct);
        }
    }

    public async Task<IReadOnlyList<PamSession>> GetSessionsByUserIdAsync(Guid userId, string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // Page size is clamped: 0 or a negative value gives 20, 250 gives 100, and 50 stays 50;
        // the offset is passed through unchecked.
        return await db.PamSessions
            .Where(s => s.UserId == userId)
            .OrderByDescending(s => s.IssuedAt)
            .Skip(offset)
            .Take(pageSize > 0 ? Math.Min(pageSize, 100) : 20)
            .ToListAsync(ct);
    }

    public async Task<IReadOnlyList<string>> GetUserRoleCodesAsync(Guid userId, string tenantId, CancellationToken ct)
    {
        // An assignment counts only if it is unrevoked and has no expiry or one later than now;
        // each match contributes its role's code.
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // PamUserRole has its own Id PK — cannot be joined as a 3-entity set.
        // Use Include + filter on the non-null-navigation chain (ur.Role).
        return await db.PamUserRoles
            .Where(ur => ur.UserId == userId
                && ur.RevokedAt == null
                && (ur.ExpiresAt == null || ur.ExpiresAt > DateTime.UtcNow))
            .Include(ur => ur.Role)
            .Select(ur => ur.Role.RoleCode)
            .ToListAsync(ct);
    }

    /// <summary>Insert a new user into the per-tenant database. PasswordHash must already be set.</summary>
    public async Task CreateUserAsync(PamUser user, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.PamUsers.Add(user);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>Assign a role to a user by role code. Idempotent — silently skips if already assigned.</summary>
    public async Task<bool> AssignRoleAsync(Guid userId, string roleCode, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // An unknown role code returns false without writing anything.
        var role = await db.PamRoles.FirstOrDefaultAsync(r => r.RoleCode == roleCode, ct);
        if (role is null) return false;

        // An expired but unrevoked assignment still matches here, so no new row is added and true
        // is returned.
        var existing = await db.PamUserRoles
            .FirstOrDefaultAsync(ur => ur.UserId == userId && ur.RoleId == role.Id && ur.RevokedAt == null, ct);
        if (existing is not null) return true;   // already has the role

        var now = DateTime.UtcNow;
        // The new assignment has no ExpiresAt and names the user as its own assigner.
        db.PamUserRoles.Add(new PamUserRole
        {
            Id = Guid.NewGuid(),
            UserId = userId,
            RoleId = role.Id,
            AssignedBy = userId,  // self-assigned at creation
            AssignedAt = now,
            CreatedAt = now,
            UpdatedAt = now
        });
        await db.SaveChangesAsync(ct);
        return true;
    }

    /// <summary>Return a count of active users for seat enforcement.</summary>
    public async Task<int> CountActiveUsersAsync(string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Only IsActive is checked here; DeletedAt is not consulted, unlike in the lookups above.
        return await db.PamUsers.CountAsync(u => u.IsActive, ct);
    }
}
