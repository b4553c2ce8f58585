namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// Represents a RP.pam.Core instance participating in a multi-node cluster.
/// Each node sends periodic heartbeats; if a heartbeat times out,
/// the node is marked stale and its role may be challenged by peers.
/// </summary>
public sealed class SysNode : IHasTimestamps, IHasSoftDelete
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// Display/operator name for this node. Unique, operator-assigned (e.g. <c>"pam-node-1"</c>).
    /// </summary>
    public string NodeName { get; set; } = string.Empty;

    /// <summary>
    /// Hostname or IP address where this node's gRPC service is reachable.
    /// </summary>
    public string Hostname { get; set; } = string.Empty;

    /// <summary>
    /// TCP port for the node's gRPC service.
    /// </summary>
    public int GrpcPort { get; set; } = 7443;

    /// <summary>
    /// Failover role — one of <c>"primary"</c>, <c>"standby"</c>, <c>"witness"</c>.
    /// </summary>
    public string NodeRole { get; set; } = "standby";


    /// <summary>
    /// SHA-256 fingerprint of the node's public key. Used to verify identity in cluster operations.
    /// Never logged.
    /// </summary>
    public string FingerprintHash { get; set; } = string.Empty;

    /// <summary>
    /// Certificate thumbprint (SHA-256 hex) of the mTLS client certificate this node uses to
    /// authenticate to peer nodes. Computed from the certificate bytes at node join time.
    /// </summary>
    public string CertThumbprint { get; set; } = string.Empty;

    /// <summary>
    /// Monotonic health status string — one of <c>"active"</c>, <c>"stale"</c>, or <c>"decommissioned"</c>.
    /// Updated by the <c>ClusterNodeHealthService</c> live reconciliation job.
    /// </summary>
    public string Status { get; set; } = "active";

    /// <summary>
    /// Timestamp of the node's most recent successful heartbeat. <c>null</c> means the node
    /// has never been heard from after joining. Updated by the node's heartbeat loop.
    /// </summary>
    public DateTime? LastHeartbeatAt { get; set; }

    /// <summary>
    /// Timestamp when this node was first registered in the cluster.
    /// </summary>
    public DateTime JoinedAt { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <inheritdoc />
    public DateTime? DeletedAt { get; set; }
}
