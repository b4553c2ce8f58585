/*
 * Decides whether this node is cluster leader by holding a shared cache key whose value is this
 * node's name. Each call to TryAcquireOrRenewAsync first tries to create the key. If the key
 * already exists, it reads the holder and, when that holder is this node, writes the key again to
 * push out its expiry. IsLeader and CurrentLeader only reflect the outcome of the most recent
 * call, so they can lag behind the cache between renewals. ReleaseAsync removes the key only while
 * this node is still the recorded holder.
 */
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Distributed leader election via a set-if-not-exists cache lock.
/// Only one node cluster-wide may run singleton jobs at a time.
/// The lock key is set with a short TTL and renewed continuously by
/// <see cref="LeaderElectionWorker"/>. If this node's lock expires, the next
/// call to <see cref="TryAcquireOrRenewAsync"/> from any node will win the lock.
/// </summary>
public sealed class LeaderElectionService : ILeaderElectionService
{
    private const string LockKey  = "zennerel:cluster:leader";
    private static readonly TimeSpan LockTtl = TimeSpan.FromSeconds(10);

    private readonly IDistributedCacheProvider _cache;
    private readonly string                    _nodeId;
    private readonly ILogger<LeaderElectionService> _logger;

    /// <summary>
    /// Volatile so that threads reading IsLeader see the latest value written by the renewal loop.
    /// </summary>
    private volatile bool  _isLeader;
    private string?        _currentLeader;

    public bool   IsLeader      => _isLeader;
    public string? CurrentLeader => _currentLeader;

    public LeaderElectionService(
        IDistributedCacheProvider cache,
        NodeConfig                nodeConfig,
        ILogger<LeaderElectionService> logger)
    {
        _cache    = cache;
        _nodeId   = nodeConfig.NodeName;
        _logger   = logger;
    }

    public async Task<bool> TryAcquireOrRenewAsync(CancellationToken ct)
    {
        // Try to acquire or renew the lock
        bool acquired = await _cache.SetIfNotExistsAsync(LockKey, _nodeId, LockTtl, ct);

        if (acquired)
        {
            if (!_isLeader)
            {
                // The info log fires only on the change from follower to leader, so repeated
                // successful creates stay quiet.
                _isLeader = true;
                _currentLeader = _nodeId;
                _logger.LogInformation("LeaderElection: node '{NodeId}' acquired leader lock.", _nodeId);
            }
            return true;
        }

        // Lock already held — check if it's us (renewal attempt)
        var holder = await _cache.GetAsync(LockKey, ct);
        // Ordinal comparison, so node names must match exactly, including case.
        if (string.Equals(holder, _nodeId, StringComparison.Ordinal))
        {
            // Renew by setting again (direct overwrite)
            await _cache.SetAsync(LockKey, _nodeId, LockTtl, ct);
            // Leadership is restored here even if the flag was false, for example when the key
            // still holds this node's name from an earlier term.
            _isLeader = true;
            _currentLeader = _nodeId;
            return true;
        }

        // Another node holds the lock
        if (_isLeader)
        {
            _isLeader = false;
            _logger.LogWarning("LeaderElection: node '{NodeId}' lost leader lock to '{Holder}'.", _nodeId, holder);
        }

        _currentLeader = holder;
        return false;
    }

    public async Task ReleaseAsync(CancellationToken ct)
    {
        // Only delete the lock if we are the current holder
        var holder = await _cache.GetAsync(LockKey, ct);
        // Reading the holder first keeps this node from deleting a lock that has since passed to
        // another node.
        if (string.Equals(holder, _nodeId, StringComparison.Ordinal))
        {
            await _cache.DeleteAsync(LockKey, ct);
            _isLeader = false;
            _currentLeader = null;
            _logger.LogInformation("LeaderElection: node '{NodeId}' released leader lock.", _nodeId);
        }
    }
}
