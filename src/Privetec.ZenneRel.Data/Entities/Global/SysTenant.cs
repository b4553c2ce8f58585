namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// A tenant in the registry (sys_tenants). Tenants are addressed by <see cref="ShortCode"/>; the
/// single-tenant deployment has the one tenant "default".
/// </summary>
public sealed class SysTenant : IHasTimestamps, IHasSoftDelete
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>Short code the tenant is addressed by (tenant id in tokens, outbox payloads and logs).</summary>
    public string ShortCode { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;

    public string ContactEmail { get; set; } = string.Empty;

    /// <summary>Database type of the tenant's database: "mssql" or "postgresql".</summary>
    public string DbType { get; set; } = string.Empty;

    /// <summary>Database server holding the tenant's database, or NULL for the global server.</summary>
    public Guid? DbServerId { get; set; }

    /// <summary>Name of the tenant's database, or NULL when it shares the global database.</summary>
    public string? DbName { get; set; }

    /// <summary>
    /// The tenant's own connection string, stored with an ENC: prefix; NULL or empty means the
    /// global connection string is used.
    /// </summary>
    public string? DbConnectionStringEnc { get; set; }

    /// <summary>"provisioning", "active", "suspended" or "deprovisioned".</summary>
    public string Status { get; set; } = string.Empty;

    public string? SuspensionReason { get; set; }

    public DateTime? ProvisionedAt { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <inheritdoc />
    public DateTime? DeletedAt { get; set; }
}
