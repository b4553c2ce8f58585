namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Tenant-side instance configuration for an installed module. Stores non-sensitive settings inline
/// and keeps all credentials encrypted in <see cref="ConfigSecretsEnc"/>.
/// Each (module, instance) tuple may have multiple records; at most one is marked active at a time.
/// </summary>
public sealed class ModConfiguration : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// Stable module identifier (e.g. "com.pam.modules.ssh").
    /// Corresponds to the <c>ModuleId</c> declared by this module's <c>PamModule.cs</c>.
    /// </summary>
    public string ModuleId { get; set; } = string.Empty;

    /// <summary>
    /// Instance namespace identifier — identifies which fleet/AD domain/cluster configuration
    /// this record governs (e.g. <c>"default"</c>, <c>"ad_corp"</c>, <c>"ssh_prod"</c>).
    /// Defaults to <c>"default"</c>.
    /// </summary>
    public string InstanceId { get; set; } = "default";

    /// <summary>
    /// Operator-assigned friendly name for display.
    /// </summary>
    public string InstanceName { get; set; } = string.Empty;

    /// <summary>
    /// Module-specific JSON configuration — integration targets, authentication settings, and
    /// protocol-specific parameters that are safe to store in the database. Credentials are
    /// NEVER stored here; use <see cref="ConfigSecretsEnc"/> instead.
    /// </summary>
    public string ConfigJson { get; set; } = "{}";

    /// <summary>
    /// Module secrets (credentials, API keys) for this instance, encrypted at the application layer.
    /// NULL if the module has no secrets to protect.
    /// </summary>
    [Encrypted("AES-256-GCM")]
    public string? ConfigSecretsEnc { get; set; }

    /// <summary>
    /// Whether the configuration passes the module's <c>ValidateConfig()</c> test.
    /// False indicates a misconfigured instance; the module will log a warning and operate in
    /// degraded mode, but may continue accepting connections.
    /// </summary>
    public bool IsValid { get; set; }

    /// <summary>
    /// Timestamp of the most recent <c>ValidateConfig()</c> execution.
    /// </summary>
    public DateTime? LastValidatedAt { get; set; }

    /// <summary>
    /// User ID of the administrator who created this configuration.
    /// </summary>
    public Guid CreatedBy { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
