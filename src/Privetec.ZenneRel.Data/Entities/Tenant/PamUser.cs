// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Entities/PamUser.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-04
// Layer   : L5 Data & Schema
// -----------------------------------------------------------------------------
// A user account that exists within this tenant.
// PII columns are marked [Encrypted].
// =============================================================================


namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A user account within this tenant.
/// </summary>
public sealed class PamUser : IHasTimestamps, IHasSoftDelete
{
    public Guid      Id                { get; set; }
    public string    Username          { get; set; } = string.Empty;
    public string    DisplayName       { get; set; } = string.Empty;

    /// <summary>PII — encrypted at rest.</summary>
    [Encrypted]
    public string    Email             { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to "local" accounts; ExternalId is set for accounts from other sources.
    /// </summary>
    public string    AccountSource     { get; set; } = "local";
    public string?   ExternalId        { get; set; }
    /// <summary>
    /// PasswordHash is nullable for accounts without a local password.
    /// </summary>
    public string?   PasswordHash      { get; set; }
    public DateTime? PasswordChangedAt { get; set; }
    public bool      ForcePasswordChange { get; set; }

    public bool      IsActive          { get; set; } = true;
    public bool      MfaEnabled        { get; set; }
    public bool      MfaEnforced       { get; set; }

    /// <summary>
    /// The account is locked while LockoutUntil is in the future; FailedLoginCount feeds that
    /// lockout decision.
    /// </summary>
    public DateTime? LockoutUntil      { get; set; }
    public int       FailedLoginCount  { get; set; }
    public DateTime? LastLoginAt       { get; set; }
    public string?   LastLoginIp       { get; set; }

    // Audit
    public DateTime  CreatedAt         { get; set; }
    public DateTime  UpdatedAt         { get; set; }
    public DateTime? DeletedAt         { get; set; }
}
