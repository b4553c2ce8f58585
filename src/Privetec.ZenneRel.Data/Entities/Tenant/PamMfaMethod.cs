// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Entities/PamMfaMethod.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-04
// Layer   : L5 Data & Schema
// =============================================================================


namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A registered multi-factor authentication method for a user.
/// Multiple methods can be registered per user; at most one is marked primary.
/// <c>SecretEnc</c> is encrypted at rest using AES-256-GCM.
/// </summary>
public sealed class PamMfaMethod : IHasTimestamps, IHasSoftDelete
{
    public Guid        Id          { get; set; }
    /// <summary>
    /// One user can have several methods; the rule that at most one is primary is not enforced in
    /// this entity.
    /// </summary>
    public Guid        UserId      { get; set; }

    /// <summary>"TOTP" | "SMS" | "EMAIL" | "FIDO2".</summary>
    public string      MethodType  { get; set; } = string.Empty;

    public string      DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Encrypted MFA secret/seed.
    /// </summary>
    [Encrypted]
    public string      SecretEnc   { get; set; } = string.Empty;

    /// <summary>
    /// IsPrimary flags the method used by default; keep at most one per user.
    /// </summary>
    public bool        IsPrimary   { get; set; }
    public DateTime?   LastUsedAt  { get; set; }
    public DateTime?   VerifiedAt  { get; set; }

    // Audit
    public DateTime    CreatedAt   { get; set; }
    public DateTime    UpdatedAt   { get; set; }
    public DateTime?   DeletedAt   { get; set; }

    // Navigation
    public PamUser     User        { get; set; } = null!;
}
