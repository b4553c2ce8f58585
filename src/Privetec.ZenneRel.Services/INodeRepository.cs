/*
 * Tracks cluster nodes. Nodes can be found or inserted by name, their status and heartbeat can be
 * updated, and all active nodes can be listed.
 */
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

public interface INodeRepository
{
    Task<SysNode?> FindNodeByNameAsync(string nodeName, CancellationToken ct);
    Task InsertNodeAsync(SysNode node, CancellationToken ct);
    /// <summary>
    /// Status and heartbeat updates come in two forms, keyed by Guid or by node name. The
    /// name-keyed status update also sets the node role, and the name-keyed heartbeat update takes
    /// no timestamp from the caller.
    /// </summary>
    Task UpdateNodeStatusAsync(Guid nodeId, string status, DateTime updatedAt, CancellationToken ct);
    Task UpdateLastHeartbeatAsync(Guid nodeId, DateTime heartbeatAt, CancellationToken ct);
    Task UpdateNodeStatusAsync(string nodeName, string status, string nodeRole, CancellationToken ct);
    Task UpdateLastHeartbeatAsync(string nodeName, CancellationToken ct);
    Task<IReadOnlyList<SysNode>> GetAllActiveNodesAsync(CancellationToken ct);
}
