// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Entities/PamSession.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-04
// Layer   : L5 Data & Schema
// =============================================================================


namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// An active, expired, or revoked authentication session.
/// The raw session token is never stored — only its hash.
/// Sessions are not soft-deleted; state is determined by timestamp fields.
/// </summary>
public sealed class PamSession : IHasTimestamps
{
    public Guid      Id               { get; set; }
    public Guid      UserId           { get; set; }
    /// <summary>
    /// Only a hash of the session token is stored, so token lookups must hash the presented value
    /// first.
    /// </summary>
    public string    SessionTokenHash { get; set; } = string.Empty;
    public string    IpAddress        { get; set; } = string.Empty;
    public string?   UserAgent        { get; set; }

    public bool      MfaSatisfied     { get; set; }

    /// <summary>The specific MFA method used to satisfy MFA, if applicable.</summary>
    public Guid?     MfaMethodId      { get; set; }

    public DateTime  IssuedAt         { get; set; }
    public DateTime  ExpiresAt        { get; set; }
    public DateTime  LastActivityAt   { get; set; }
    /// <summary>
    /// A session is revoked when RevokedAt is set; otherwise ExpiresAt decides whether it is still
    /// valid.
    /// </summary>
    public DateTime? RevokedAt        { get; set; }
    public string?   RevokedReason    { get; set; }

    // Audit
    public DateTime  CreatedAt        { get; set; }
    public DateTime  UpdatedAt        { get; set; }

    // Navigation
    public PamUser      User      { get; set; } = null!;
    public PamMfaMethod? MfaMethod { get; set; }
}
