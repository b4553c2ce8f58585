namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A managed infrastructure resource (Windows Server, SSH host, Database, Network Device, etc.) registered in the system.
/// Core fields (gRPC port, TLS requirements, etc.) are unencrypted; connection parameters and credentials are encrypted via shadow property encryption.
/// </summary>
public sealed class ResResource : IHasTimestamps, IHasSoftDelete
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// Connection and authentication parameters stored encrypted. Contains protocol-specific fields (host, port, auth method, username, credential vault ref, TLS settings, target-specific options). Plaintext values never persisted or logged.
    /// </summary>
    [Encrypted("AES-256-GCM")]
    public string? ConnectionParamsEnc { get; set; }


    // ----- Plain columns -----

    /// <summary>
    /// Administrator-assigned display name for this resource. Used in grid views and UI.
    /// </summary>
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Resource type identifier indicating the target OS or service family: "windows" (Windows Server), "ssh" (Linux/Unix), "rdp" (Windows Remote Desktop Protocol), "database" (SQL database), "webapp" (Web Application), "network" (Network Device), or custom. Drives module routing and plugin selection.
    /// </summary>
    public string ResourceType { get; set; } = string.Empty;

    /// <summary>
    /// Module ID responsible for handling sessions for this resource (e.g. "com.pam.modules.windows"). Determines which plugin module's session controller and health checker to invoke. Module must be active in the tenant's plugin registry.
    /// </summary>
    public string ModuleId { get; set; } = string.Empty;

    /// <summary>
    /// Module instance identifier: namespace or integration target within the module. For Windows module, names AD domain profile (e.g. "ad_corp", "ad_dev"). For SSH module, names cluster or fleet partition (e.g. "ssh_dev", "ssh_prod"). Enables multi-instance module configurations. Default "default".
    /// </summary>
    public string ModuleInstanceId { get; set; } = "default";

    /// <summary>
    /// Tiered importance and security sensitivity (1 = highest/critical, 4 = lowest). Critical resources require approval and session recording; all resources subject to quarterly review if tier &lt; 3. Default 2.
    /// </summary>
    public short CriticalityTier { get; set; } = 2;

    /// <summary>
    /// Network connection endpoint that the gateway will dial to establish a session. Format: "host:port" (e.g. "10.50.1.25:22" for SSH, "db.example.com:1433" for database, "srv-windows:3389" for RDP) or target URI (e.g. "https://example.com/admin" for web app). Used by the gRPC proxy to establish the final outbound connection.
    /// </summary>
    public string ConnectionTarget { get; set; } = string.Empty;

    /// <summary>
    /// Maximum session duration in minutes. A user's session against this resource automatically terminates after this timeout. Enforced by the core policy engine. Default 60.
    /// </summary>
    public int MaxSessionMinutes { get; set; } = 60;

    /// <summary>
    /// Reference to a CredProfile governing password complexity and rotation schedule. NULL means the tenant default credential policy applies.
    /// </summary>
    public Guid? CredentialProfileId { get; set; }

    /// <summary>
    /// When true, all sessions against this resource are mandatorily recorded regardless of approval flow. Default true.
    /// </summary>
    public bool RequireSessionRecording { get; set; } = true;

    /// <summary>
    /// When true, users must provide a business justification string in any access request. Default true.
    /// </summary>
    public bool RequireJustification { get; set; } = true;

    /// <summary>
    /// When true, permits the policy engine to auto-approve requests for this resource when policy rules permit (e.g., waiting auto-approve for request types, resource group membership). Default false.
    /// </summary>
    public bool AllowAutoApprove { get; set; }


    /// <summary>
    /// Administrative on/off switch. When false, the resource is unavailable for new access requests, but existing sessions are not interrupted. Default true.
    /// </summary>
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// Timestamp of the last successful connectivity probe by the module's HealthCheck service. Refreshed asynchronously by background jobs.
    /// </summary>
    public DateTime? LastHealthCheck { get; set; }

    /// <summary>
    /// Module-managed health status string. Module-specific semantics but typically "healthy" | "degraded" | "unreachable" | "unknown". Core field; updated by module health check to reflect real-time target availability.
    /// </summary>
    public string HealthStatus { get; set; } = "unknown";

    /// <summary>
    /// Arbitrary JSON object for categorization and search: environment ("production"|"staging"|"dev"), cost_center, team. Unencrypted but subject to general page-level access controls. Stored as jsonb (PostgreSQL) or nvarchar(max) (SQL Server).
    /// </summary>
    public string? TagsJson { get; set; }

    /// <summary>
    /// Module-specific configuration and discovery metadata. Maps to this resource's capabilities and constraints handled by its module integration. Cleared on decommission.
    /// </summary>
    public string? MetadataJson { get; set; }

    /// <summary>
    /// UUID of the user who registered this resource.
    /// </summary>
    public Guid CreatedBy { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <inheritdoc />
    public DateTime? DeletedAt { get; set; }

    // Navigation
    /// <summary>Navigation to the credential profile governing this resource's password complexity and rotation schedule. Null when the tenant default policy applies.</summary>
    public ResCredentialProfile? CredentialProfile { get; set; }
}
