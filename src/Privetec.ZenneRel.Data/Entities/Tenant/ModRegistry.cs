namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Tracks a module DLL installed in this tenant. Each installed module has exactly one record;
/// modules are installed atomically, and version upgrades update the existing record rather than
/// creating duplicates. The health check result is refreshed by a background job at a configurable interval.
/// </summary>
public sealed class ModRegistry : IHasTimestamps, IHasSoftDelete
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// Stable module identifier (e.g. "com.pam.modules.ssh").
    /// Corresponds to the <c>ModuleId</c> declared by this module's <c>PamModule.cs</c>.
    /// </summary>
    public string ModuleId { get; set; } = string.Empty;

    /// <summary>
    /// Human-readable display name of the module.
    /// </summary>
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Semantic version string of the currently installed module binary (format: <c>X.Y.Z</c>).
    /// </summary>
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// OPTIONAL. REQUIRED for all rpmod-sdk-generated modules to enforce cryptographic binding
    /// of signing certificate to installation. Core modules may omit.
    /// </summary>
    public string? LicenseBoundFingerprint { get; set; }

    /// <summary>
    /// Publisher trust classification. Must be one of three values: <c>core</c> (platform-distributed
    /// module signed with Privetec CA; fully trusted, bypasses RpSpu load prompt),
    /// <c>verified</c> (third-party module with verified code-signing certificate; loads after RpSpu
    /// displays certificate thumbprint for operator confirmation), or
    /// <c>community</c> (unverified third-party module; load deferred until
    /// operator explicitly confirms unsigned-at-own-risk).
    /// </summary>
    public string PublisherType { get; set; } = string.Empty;

    /// <summary>
    /// Author information or vendor name (e.g. "Privetec", "Contoso Ltd").
    /// </summary>
    public string Author { get; set; } = string.Empty;

    /// <summary>
    /// Code-signing certificate SHA-256 thumbprint. For core modules, Privetec CA thumbprint.
    /// For verified modules, vendor certificate fingerprint. For community modules, zero-fill
    /// (unsigned).
    /// </summary>
    public string SignatureThumbprint { get; set; } = string.Empty;

    /// <summary>
    /// JSON string enumerating the capabilities this module provides (e.g. ["rdp", "file_xfer"]).
    /// Read by governance and RpSpu in-tenant per-module capability listings.
    /// Encryption not required.
    /// </summary>
    public string CapabilitiesJson { get; set; } = "[]";

    /// <summary>
    /// Minimum RpSrv core version required to load this module (format: <c>X.Y.Z</c>).
    /// RpSrv startup guards will refuse to activate the module if the running version is older.
    /// </summary>
    public string MinCoreVersion { get; set; } = string.Empty;

    /// <summary>
    /// Toggled by the RpSrv Modules tab. If true, the module is active and accepting gRPC traffic
    /// from service-identity proxy sessions. False means the module is loaded but disabled
    /// (root users still bypass on the control plane).
    /// </summary>
    public bool IsEnabled { get; set; } = true;

    /// <summary>
    /// Timestamp when the module was installed in this tenant. Set to the time of the
    /// first installation; does not change on upgrade.
    /// </summary>
    public DateTime InstalledAt { get; set; }

    /// <summary>
    /// User ID of the tenant administrator who installed this module. Immutable after installation.
    /// </summary>
    public Guid InstalledBy { get; set; }

    /// <summary>
    /// Timestamp of the most recent health check probe (success or failure). Health checks are
    /// executed asynchronously by the RP.pam.Rmd background service.
    /// </summary>
    public DateTime? LastHealthCheckAt { get; set; }

    /// <summary>
    /// Latest health check result. Valid values: <c>"pass"</c>, <c>"fail"</c>,
    /// <c>"degraded"</c>. Updated asynchronously by RP.pam.Rmd background service.
    /// </summary>
    public string? LastHealthStatus { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <inheritdoc />
    public DateTime? DeletedAt { get; set; }
}
