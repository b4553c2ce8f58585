namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// An imported licence token and the claims read from it when its signature was verified.
/// </summary>
public sealed class SysLicenseToken : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>The signed token as imported.</summary>
    public string TokenRaw { get; set; } = string.Empty;

    /// <summary>SHA-256 of the raw token; one row per token.</summary>
    public string TokenFingerprint { get; set; } = string.Empty;

    public string Tier { get; set; } = string.Empty;

    public string OrgName { get; set; } = string.Empty;

    public int MaxUsers { get; set; }

    public int MaxResources { get; set; }

    public int MaxNodes { get; set; }

    public int? MaxTenants { get; set; }

    public DateTime ValidFrom { get; set; }

    public DateTime ExpiresAt { get; set; }

    /// <summary>JSON array of the licensed module ids.</summary>
    public string ModulesJson { get; set; } = "[]";

    /// <summary>JSON array of the node fingerprints the licence is bound to.</summary>
    public string NodeFingerprintsJson { get; set; } = "[]";

    public bool SignatureValid { get; set; }

    /// <summary>User who imported the token (Guid.Empty when not known).</summary>
    public Guid ImportedBy { get; set; }

    public DateTime ImportedAt { get; set; }

    /// <summary>Tenant the licence is assigned to, or NULL while unassigned.</summary>
    public Guid? AssignedToTenantId { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
