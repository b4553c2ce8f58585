namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Represents a captured recording of a session — typically SSH terminal transcripts, RDP
/// screen recordings, file transfer audit, or general session video stream. Each recording is
/// encrypted with a dedicated session DEK (<see
/// cref="Privetec.ZenneRel.Data.Entities.Tenant.VaultDekStore"/>), making each recording
/// cryptographically isolated. Recordings are subject to purge policies (30–90 days post-recording) and compliance audit access
/// authorization. Implements IHasTimestamps.
/// </summary>
public sealed class SessionRecording : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// FK to the <see cref="AccessSession"/> this recording was created from. For SSH/RDP sessions, recordings are streamed live; for web/HTML sessions, recordings may be reconstructed via HAR capture.
    /// </summary>
    public Guid AccessSessionId { get; set; }

    /// <summary>
    /// Classification of the recording technology: 'ssh_terminal' (SSH command/response captured via script timing file), 'rdp_screen' (RDP video/event stream captured via Guacamole), 'file_transfer' (Web-Terminal file upload/download audit), 'web_video' (web navigation video stream). Determines transcoding and playback format.
    /// </summary>
    public string RecordingType { get; set; } = string.Empty;

    /// <summary>
    /// Absolute path or URI to the recording file. For local filestore of single-node sessions, an absolute local path (e.g. /opt/pam/recordings/tenant_1/...). For shared cluster storage, a network path (e.g., //10.71.1.101/recordings/...). For S3-backed storage, an s3:// URI.
    /// </summary>
    public string FilePath { get; set; } = string.Empty;

    /// <summary>
    /// Path or URI of the recording on shared cluster storage, when the file has been transferred to the shared filestore at session end. NULL when the recording lives only on the originating node.
    /// </summary>
    public string? SharedFilePath { get; set; }

    /// <summary>
    /// Node ID of the origin node that owns the recording file. For single-node deployments, the origin node is always the same node reading from its local filestore. For shared cluster storage, the origin node writes to shared filestore and the URI points to the shared paths. For locality optimisation, recordings may be colocated on the capture node's own storage or transferred to shared filestore at session end based on shared filestore configuration.
    /// </summary>
    public string? OriginatingNodeId { get; set; }

    /// <summary>
    /// Current status of the recording: 'recording' (capture in progress; file being written by the session proxy), 'complete' (session ended; file write finished and file is durable), 'processing' (post-processing in progress - SSH transcript indexing, RDP transcoding, etc.), 'failed' (post-processing failed; file may be incomplete), 'purged' (file deleted per retention schedule; disk space reclaimed).
    /// </summary>
    public string Status { get; set; } = "recording";

    /// <summary>
    /// Final size of the recording file in bytes. Zero while recording is in progress; set by the transport wrapper upon session end and verification of file write completion. Used for storage quota tracking.
    /// </summary>
    public long FileSizeBytes { get; set; }

    /// <summary>
    /// SHA256 hash of the recording file contents, computed once the recording transfer/finalization path completes. Used to verify integrity and detect tampering during audit access review. NULL while recording is in progress or after purge.
    /// </summary>
    public string? FileChecksum { get; set; }

    /// <summary>
    /// Foreign key to the <see cref="VaultDekStore"/> containing the DEK used to encrypt
    /// this recording. Recordings pass through the same hierarchical envelope encryption as vault credentials: a
    /// recording-session DEK is itself encrypted by Token and wrapped here. Used to decrypt the recording file on retrieval.
    /// </summary>
    public Guid EncryptionDekId { get; set; }

    /// <summary>
    /// Duration of the recorded session in seconds (wall-clock from recording start to recording end). NULL while recording is in progress; set at finalization. For SSH sessions, this reflects the full session duration; recording may have a botched end time if connectivity was lost mid-session.
    /// </summary>
    public int? DurationSeconds { get; set; }

    /// <summary>
    /// True if a resource login banner was actively presented and acknowledged during session setup, false if no banner configured or acknowledgement failed.
    /// </summary>
    public bool AcknowledgementLogged { get; set; }

    /// <summary>
    /// Scheduled timestamp beyond which the recording file may be purged (deleted and disk reclaimed). Computed at recording creation as CompletedAt + retention window (see <see cref="SysRetentionPolicy"/>), unless session is audit-flagged (audit-flagged recordings retain until explicitly cleared). Used by housekeeping jobs to identify purge candidates.
    /// </summary>
    public DateTime PurgeAfter { get; set; }

    /// <summary>
    /// Timestamp when the recording file was actually deleted from disk. NULL while recording is retained. Set by the housekeeping job when executing the purge policy. After PurgedAt is set, the file no longer exists; the DB record is kept indefinitely for audit trail purposes only.
    /// </summary>
    public DateTime? PurgedAt { get; set; }

    // Navigation to the DEK row used to encrypt this recording's content.
    // Populated when the encryption path loads the DEK. Not always eagerly loaded by default.
    /// <summary>Navigation to the <see cref="VaultDekStore"/> that encrypts this recording's content. Loaded explicitly when decrypting a recording for playback; not eagerly loaded by default.</summary>
    public VaultDekStore? EncryptionDek { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
