/*
 * Holds node-local cluster safety state: a read-only flag, a list of in-flight requests and a
 * cache of replicated sessions keyed by token hash. Writes are allowed only when the flag is off
 * and the election service reports this node as leader. The queue and the cache each have their
 * own lock, and readers get counts or a copied list rather than the live list. Entering or leaving
 * read-only mode and adding or removing entries all happen only when callers invoke the matching
 * methods.
 */
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services;

public sealed class ClusterSafetyService
{
    private readonly ILeaderElectionService _election;
    private readonly ILogger<ClusterSafetyService> _logger;
    /// <summary>
    /// Volatile so IsReadOnlyMode and CanAcceptWrites see the latest value from any thread without
    /// taking a lock.
    /// </summary>
    private volatile bool _readOnlyMode;
    private readonly List<InFlightRequest> _requestQueue = [];
    private readonly object _queueLock = new();
    private readonly Dictionary<string, ReplicatedSession> _sessionCache = new();
    private readonly object _sessionLock = new();

    public ClusterSafetyService(
        ILeaderElectionService election,
        ILogger<ClusterSafetyService> logger)
    {
        _election = election;
        _logger = logger;
    }

    public bool IsReadOnlyMode => _readOnlyMode;

    /// <summary>
    /// Both conditions must hold: a leader in read-only mode and a follower outside it both get
    /// false.
    /// </summary>
    public bool CanAcceptWrites() =>
        !_readOnlyMode && _election.IsLeader;

    public void EnterReadOnlyMode(string reason)
    {
        // Repeat calls are no-ops, so the critical log fires only on the transition into read-only
        // mode.
        if (_readOnlyMode) return;
        _readOnlyMode = true;
        _logger.LogCritical(
            "CLUSTER SAFETY: Node entering READ-ONLY SAFE MODE. " +
            "Reason: {Reason}. New access grants, vault writes, and approvals are " +
            "BLOCKED until quorum is restored.", reason);
    }

    public void ExitReadOnlyMode()
    {
        // Returns early when not in read-only mode, so the log marks only a real exit.
        if (!_readOnlyMode) return;
        _readOnlyMode = false;
        _logger.LogInformation(
            "CLUSTER SAFETY: Read-only mode exited. Quorum restored. " +
            "Full operations resumed.");
    }

    // ── In-flight request tracking ─────────────────────────────────────────────

    public void EnqueueRequest(InFlightRequest request)
    {
        lock (_queueLock)
        {
            _requestQueue.Add(request);
            _logger.LogDebug("InFlight: request {RequestId} queued (total: {Count}).",
                request.RequestId, _requestQueue.Count);
        }
    }

    public void CompleteRequest(string requestId)
    {
        lock (_queueLock)
        {
            // Removes every entry with that ordinal-equal ID, so duplicates queued under one ID
            // all go; an unknown ID changes nothing.
            _requestQueue.RemoveAll(r => r.RequestId == requestId);
        }
    }

    public IReadOnlyList<InFlightRequest> GetPendingRequests()
    {
        lock (_queueLock)
        {
            // Copy taken under the lock; later queue changes do not affect the returned list.
            return [.. _requestQueue];
        }
    }

    public int PendingRequestCount
    {
        get { lock (_queueLock) return _requestQueue.Count; }
    }

    // ── Session replication ────────────────────────────────────────────────────

    public void RegisterSession(ReplicatedSession session)
    {
        lock (_sessionLock)
        {
            // The indexer overwrites any entry with the same hash, so the last registration wins.
            _sessionCache[session.SessionTokenHash] = session;
        }
    }

    public ReplicatedSession? FindSession(string tokenHash)
    {
        lock (_sessionLock)
        {
            // Returns null for an unknown hash; ExpiresAt is not checked here.
            return _sessionCache.TryGetValue(tokenHash, out var s) ? s : null;
        }
    }

    public void RemoveSession(string tokenHash)
    {
        lock (_sessionLock)
        {
            _sessionCache.Remove(tokenHash);
        }
    }

    public int ReplicatedSessionCount
    {
        get { lock (_sessionLock) return _sessionCache.Count; }
    }
}

public sealed class InFlightRequest
{
    public string RequestId { get; init; } = string.Empty;
    public string TenantId { get; init; } = string.Empty;
    public string RequestorId { get; init; } = string.Empty;
    public string ResourceId { get; init; } = string.Empty;
    public int DurationMinutes { get; init; }
    /// <summary>
    /// Stamped when the object is constructed unless the initializer sets it.
    /// </summary>
    public DateTime QueuedAt { get; init; } = DateTime.UtcNow;
    public string PayloadJson { get; init; } = string.Empty;
}

public sealed class ReplicatedSession
{
    public string SessionTokenHash { get; init; } = string.Empty;
    public string TenantId { get; init; } = string.Empty;
    public Guid UserId { get; init; }
    public bool MfaSatisfied { get; init; }
    public DateTime ExpiresAt { get; init; }
}
