/*
 * Serves a read-only cluster snapshot to pam_admin callers. It lists the active nodes from the
 * node repository and reduces each to a fixed set of public fields, then adds the leader view held
 * by the election service, so node data and leader data come from two separate sources read one
 * after the other.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// REST endpoints for cluster status and leader election (ZenneRel §12.5).
/// Requires 'pam_admin' role.
/// </summary>
[ApiController]
[Route("api/v1/admin/cluster")]
[Authorize(Roles = "pam_admin")]
public sealed class ClusterController : ControllerBase
{
    private readonly INodeRepository _nodes;
    private readonly ILeaderElectionService _election;
    private readonly ILogger<ClusterController> _logger;

    public ClusterController(
        INodeRepository nodes,
        ILeaderElectionService election,
        ILogger<ClusterController> logger)
    {
        _nodes = nodes;
        _election = election;
        _logger = logger;
    }

    /// <summary>Gets the overall cluster status including all active nodes and the current leader.</summary>
    [HttpGet]
    public async Task<IActionResult> GetClusterStatus(CancellationToken ct)
    {
        // The anonymous projection limits the response to these eight fields. The list is
        // materialized, so activeNodes below counts exactly the nodes returned.
        var nodes = (await _nodes.GetAllActiveNodesAsync(ct)).Select(n => new
        {
            n.Id,
            n.NodeName,
            n.Hostname,
            n.GrpcPort,
            n.NodeRole,
            n.Status,
            n.LastHeartbeatAt,
            n.JoinedAt
        }).ToList();

        return Ok(new
        {
            activeNodes = nodes.Count,
            currentLeader = _election.CurrentLeader,
            thisNode = new { isLeader = _election.IsLeader },
            nodes
        });
    }
}
