/*
 * Reads and updates SysNode rows in the global database. Every method creates its own short-lived
 * context from the factory and disposes it on return, so no tracked entities are shared between
 * calls. Lookups by name skip soft-deleted rows (DeletedAt set), while lookups by Id do not. The
 * update methods load the row, change its fields and save, and return quietly when no row matches.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

public sealed class NodeRepository : INodeRepository
{
    /// <summary>
    /// A factory rather than one injected context, so concurrent calls each get a separate
    /// DbContext instance.
    /// </summary>
    private readonly IDbContextFactory<GlobalDbContext> _dbFactory;
    public NodeRepository(IDbContextFactory<GlobalDbContext> dbFactory) { _dbFactory = dbFactory; }

    public async Task<SysNode?> FindNodeByNameAsync(string nodeName, CancellationToken ct)
    {
        await using var db = _dbFactory.CreateDbContext();
        return await db.SysNodes.FirstOrDefaultAsync(n => n.NodeName == nodeName && n.DeletedAt == null, ct);
    }

    public async Task InsertNodeAsync(SysNode node, CancellationToken ct)
    {
        await using var db = _dbFactory.CreateDbContext();
        db.SysNodes.Add(node);
        await db.SaveChangesAsync(ct);
    }

    public async Task UpdateNodeStatusAsync(Guid nodeId, string status, DateTime updatedAt, CancellationToken ct)
    {
        await using var db = _dbFactory.CreateDbContext();
        var node = await db.SysNodes.FirstOrDefaultAsync(n => n.Id == nodeId, ct);
        // A missing Id is a no-op: the caller gets no error and cannot tell that the row was
        // absent.
        if (node is null) return;
        node.Status    = status;
        node.UpdatedAt = updatedAt;
        await db.SaveChangesAsync(ct);
    }

    public async Task UpdateLastHeartbeatAsync(Guid nodeId, DateTime heartbeatAt, CancellationToken ct)
    {
        await using var db = _dbFactory.CreateDbContext();
        var node = await db.SysNodes.FirstOrDefaultAsync(n => n.Id == nodeId, ct);
        if (node is null) return;
        node.LastHeartbeatAt = heartbeatAt;
        node.UpdatedAt       = heartbeatAt;
        await db.SaveChangesAsync(ct);
    }

    // Overloads keyed by node name.

    public async Task UpdateNodeStatusAsync(string nodeName, string status, string nodeRole, CancellationToken ct)
    {
        await using var db = _dbFactory.CreateDbContext();
        // Unlike the Id overload, this one ignores soft-deleted nodes, so a deleted node with the
        // same name is never changed. The timestamp comes from the server clock instead of being
        // passed in.
        var node = await db.SysNodes.FirstOrDefaultAsync(n => n.NodeName == nodeName && n.DeletedAt == null, ct);
        if (node is null) return;
        node.Status    = status;
        node.NodeRole  = nodeRole;
        node.UpdatedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }

    public async Task UpdateLastHeartbeatAsync(string nodeName, CancellationToken ct)
    {
        await using var db = _dbFactory.CreateDbContext();
        var node = await db.SysNodes.FirstOrDefaultAsync(n => n.NodeName == nodeName && n.DeletedAt == null, ct);
        if (node is null) return;
        node.LastHeartbeatAt = DateTime.UtcNow;
        node.UpdatedAt       = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<SysNode>> GetAllActiveNodesAsync(CancellationToken ct)
    {
        await using var db = _dbFactory.CreateDbContext();
        // Active means not soft-deleted and a status other than exactly "decommissioned". Results
        // are sorted by NodeName, so callers get a stable order.
        return await db.SysNodes
            .Where(n => n.DeletedAt == null && n.Status != "decommissioned")
            .OrderBy(n => n.NodeName)
            .ToListAsync(ct);
    }
}
