/*
 * Reads and writes a tenant's access sessions and session recordings through Entity Framework
 * Core. Each call opens its own context for the given tenant from the factory and disposes it
 * before returning. No context is shared between calls, so returned entities are not tracked, and
 * the update methods reattach a caller's modified entity and save it whole. Both lists of open
 * sessions go through one status filter, and the paged lists clamp their inputs rather than
 * rejecting them.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Per-tenant access sessions (access_sessions) and their recordings (session_recordings).
/// </summary>
public sealed class SessionRepository : ISessionRepository
{
    /// <summary>
    /// Produces a context bound to the tenant's database; every method asks it for a new one.
    /// </summary>
    private readonly TenantDbContextFactory _factory;

    public SessionRepository(TenantDbContextFactory factory)
    {
        _factory = factory;
    }

    public async Task CreateSessionAsync(AccessSession session, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.AccessSessions.Add(session);
        // Add followed by SaveChangesAsync inserts the row; a key or constraint violation throws
        // from SaveChangesAsync.
        await db.SaveChangesAsync(ct);
    }

    public async Task<AccessSession?> GetSessionAsync(Guid sessionId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Returns null when no session with this id exists in the tenant's store.
        return await db.AccessSessions.FirstOrDefaultAsync(s => s.Id == sessionId, ct);
    }

    public async Task UpdateSessionAsync(AccessSession session, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Update marks the whole entity as modified, so every mapped column is written from the
        // passed object, including columns the caller did not change.
        db.AccessSessions.Update(session);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>Sessions of the grant that are still connecting or active.</summary>
    public async Task<IReadOnlyList<AccessSession>> ListActiveSessionsForGrantAsync(Guid grantId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Unpaged and oldest first, unlike ListActiveSessionsAsync, which is paged and newest
        // first.
        return await OpenSessions(db).Where(s => s.GrantId == grantId).OrderBy(s => s.CreatedAt).ToListAsync(ct);
    }

    public async Task CreateRecordingAsync(SessionRecording recording, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.SessionRecordings.Add(recording);
        await db.SaveChangesAsync(ct);
    }

    public async Task<SessionRecording?> GetRecordingAsync(Guid recordingId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.SessionRecordings.FirstOrDefaultAsync(r => r.Id == recordingId, ct);
    }

    public async Task<SessionRecording?> GetRecordingBySessionIdAsync(Guid sessionId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        return await db.SessionRecordings.FirstOrDefaultAsync(r => r.AccessSessionId == sessionId, ct);
    }

    /// <summary>Recordings of the grant's sessions, newest first; pageSize is clamped to 1..100.</summary>
    public async Task<IReadOnlyList<SessionRecording>> ListRecordingsByGrantAsync(
        Guid grantId, string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // This query is not run on its own: it is composed into the recordings query below, so EF
        // Core sends a single statement with a subquery.
        var sessionIds = db.AccessSessions.Where(s => s.GrantId == grantId).Select(s => s.Id);
        // Negative offsets become 0, and page sizes outside 1..100 are pulled into range: 0 gives
        // 1 row and 500 gives 100.
        return await db.SessionRecordings
            .Where(r => sessionIds.Contains(r.AccessSessionId))
            .OrderByDescending(r => r.CreatedAt)
            .Skip(Math.Max(offset, 0))
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    public async Task UpdateRecordingAsync(SessionRecording recording, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.SessionRecordings.Update(recording);
        await db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<AccessSession>> ListActiveSessionsAsync(string tenantId, int pageSize, int offset, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Clamped the same way as ListRecordingsByGrantAsync; for example, offset -5 with pageSize
        // 20 reads the newest 20 open sessions.
        return await OpenSessions(db)
            .OrderByDescending(s => s.CreatedAt)
            .Skip(Math.Max(offset, 0))
            .Take(Math.Clamp(pageSize, 1, 100))
            .ToListAsync(ct);
    }

    /// <summary>Recordings whose file lies under the path prefix (ordinal match).</summary>
    public async Task<IReadOnlyList<SessionRecording>> ListRecordingsByPathPrefixAsync(string tenantId, string pathPrefix, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Unpaged: returns every matching recording in the tenant.
        return await db.SessionRecordings.Where(r => r.FilePath.StartsWith(pathPrefix)).ToListAsync(ct);
    }

    /// <summary>
    /// The single definition of an open session: status "connecting" or "active". Any other status
    /// leaves a session out of both active lists.
    /// </summary>
    private static IQueryable<AccessSession> OpenSessions(TenantDbContext db) =>
        db.AccessSessions.Where(s => s.Status == "connecting" || s.Status == "active");
}
