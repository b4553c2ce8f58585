// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Entities/PamLoginAttempt.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-04
// Layer   : L5 Data & Schema
// =============================================================================


namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// An immutable record of a single login attempt.
/// Used for audit, brute-force detection, and lockout logic.
/// No soft-delete — records are retained for security monitoring.
/// </summary>
public sealed class PamLoginAttempt : IHasTimestamps
{
    public Guid       Id                 { get; set; }
    /// <summary>
    /// Null when the submitted username matches no user, so unknown-user attempts are still
    /// recorded.
    /// </summary>
    public Guid?      UserId             { get; set; }

    /// <summary>Username as submitted (recorded even when the username does not exist).</summary>
    public string     UsernameAttempted  { get; set; } = string.Empty;

    public string     IpAddress          { get; set; } = string.Empty;

    /// <summary>
    /// "SUCCESS" | "FAILED_PASSWORD" | "FAILED_MFA" | "FAILED_LOCKOUT" |
    /// "FAILED_DISABLED" | "FAILED_EXTERNAL".
    /// </summary>
    public string     Result             { get; set; } = string.Empty;

    public bool       MfaAttempted       { get; set; }
    /// <summary>
    /// AttemptedAt is the event time and is kept separate from the CreatedAt and UpdatedAt audit
    /// fields.
    /// </summary>
    public DateTime   AttemptedAt        { get; set; }

    public DateTime   CreatedAt          { get; set; }
    public DateTime   UpdatedAt          { get; set; }
}
