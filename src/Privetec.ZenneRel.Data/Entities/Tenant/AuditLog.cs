namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Application event audit trail. Partitioned by month via pg_partman; rows are never updated or
/// deleted. The denormalised display snapshot columns (target_user_display, actor_display,
/// resource_display) are populated at event time from the live entity graph and are never back-filled
/// on rename.
/// Sensitive before-state / after-state blobs are encrypted at the storage layer using TDE — no JSONB PII is written directly.
/// No INSERT has REFERENCES — all relationships are resolved at query time via LEFT JOIN.
/// </summary>
public sealed class AuditLog : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// Timestamp of the audit event. Partition range in PostgreSQL is based on this column.
    /// </summary>
    public DateTime OccurredAt { get; set; }

    /// <summary>
    /// Broad event classification: e.g. 'grant', 'revoke', 'request', 'approval',
    /// 'session', 'user', 'resource', 'policy', 'plugin_state', 'auth', 'ai_advisory',
    /// 'admin', 'recording', 'audit', 'module'. One of a fixed taxonomy;
    /// orthogonal to <c>Action</c>, <c>EventType</c>, and <c>Result</c>. Used to partition
    /// audit reports and joins. Always lowercase; value must not contain underscores.
    /// </summary>
    public string Category { get; set; } = string.Empty;

    /// <summary>
    /// Specific operation within <c>Category</c>. Controlled vocabulary per category
    /// (see documentation §15.3.2 for the full list). Always lowercase. E.g.
    /// category='grant', action='created' | 'revoked' | 'expired'; category='session',
    /// action='started' | 'ended' | 'terminated_by_admin' | 'policy_enforced'.
    /// </summary>
    public string Action { get; set; } = string.Empty;

    /// <summary>
    /// The user who triggered this event. NULL for system-initiated events (grant
    /// expiry, startup checks); otherwise a UUIDv4 in the global <c>Users</c>
    /// registry. References are resolved at query time via LEFT JOIN.
    /// </summary>
    public Guid? ActorId { get; set; }

    /// <summary>
    /// Denormalized display snapshot of the actor at event time, populated from
    /// the live entity at write time and never back-filled on user rename.
    /// </summary>
    public string ActorDisplay { get; set; } = string.Empty;

    /// <summary>
    /// The user on whom the action was performed, if any (e.g. target of a
    /// grant, revoke, role assignment). References are resolved at query time
    /// via LEFT JOIN.
    /// </summary>
    public Guid? TargetUserId { get; set; }

    /// <summary>
    /// Denormalized display snapshot of the target user at event time.
    /// </summary>
    public string? TargetUserDisplay { get; set; }

    /// <summary>
    /// The resource referenced by this event, if any (e.g. grant target,
    /// session target). References are resolved at query time via LEFT JOIN.
    /// </summary>
    public Guid? ResourceId { get; set; }

    /// <summary>
    /// Denormalized display snapshot of the resource at event time.
    /// </summary>
    public string? ResourceDisplay { get; set; }

    /// <summary>
    /// The request this event is associated with, if any. References are
    /// resolved at query time via LEFT JOIN.
    /// </summary>
    public Guid? RequestId { get; set; }

    /// <summary>
    /// The grant this event is associated with, if any. References are
    /// resolved at query time via LEFT JOIN.
    /// </summary>
    public Guid? GrantId { get; set; }

    /// <summary>
    /// The session this event is associated with, if any. References are
    /// resolved at query time via LEFT JOIN.
    /// </summary>
    public Guid? SessionId { get; set; }

    /// <summary>
    /// Identifier for a recording artefact this event points to. Not a
    /// foreign key because recordings live outside Postgres (file-system).
    /// </summary>
    public string? RecordingRef { get; set; }

    /// <summary>
    /// JSON snapshot of relevant state before the operation. TDE-encrypted at storage; never write PII directly.
    /// </summary>
    public string? BeforeStateJson { get; set; }

    /// <summary>
    /// JSON snapshot of relevant state after the operation. TDE-encrypted at storage; never write PII directly.
    /// </summary>
    public string? AfterStateJson { get; set; }

    /// <summary>
    /// Client IP address as recorded at the HTTP boundary; discriminator for anomalous source detection.
    /// </summary>
    public string? IpAddress { get; set; }

    /// <summary>
    /// Human-readable outcome of the operation for interactive displays: e.g.
    /// 'Success', 'Failure', 'Revoked', '2 of 3 approvals'.
    /// </summary>
    public string Result { get; set; } = string.Empty;

    /// <summary>
    /// Optional free-text supplement supplied by the calling code or a
    /// module, for example a justification code, a human-readable failure
    /// reason, or an AI advisory narrative summary.
    /// </summary>
    public string? Detail { get; set; }

    /// <summary>
    /// UUIDv4 of the node that owns this record. Identifies which
    /// node in the mesh originated the audit event; used for cross-node audit
    /// correlation, event deduplication, and attribution.
    /// </summary>
    public Guid NodeId { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
