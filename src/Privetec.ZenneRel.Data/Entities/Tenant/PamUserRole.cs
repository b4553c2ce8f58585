// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Entities/PamUserRole.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-04
// Layer   : L5 Data & Schema
// =============================================================================


namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Junction table assigning a role to a user.
/// Supports time-limited delegations (ExpiresAt), resource scope (ScopeResourceGroupId),
/// and soft revocation (RevokedAt).
/// </summary>
public sealed class PamUserRole : IHasTimestamps
{
    public Guid      Id                   { get; set; }
    public Guid      UserId               { get; set; }
    public Guid      RoleId               { get; set; }
    public Guid      AssignedBy           { get; set; }
    public DateTime  AssignedAt           { get; set; }
    /// <summary>
    /// A null ExpiresAt means the grant does not expire.
    /// </summary>
    public DateTime? ExpiresAt            { get; set; }
    /// <summary>
    /// A null scope means the grant is not limited to one resource group.
    /// </summary>
    public Guid?     ScopeResourceGroupId { get; set; }
    /// <summary>
    /// Revoked grants keep their row; RevokedAt and RevokedBy record the revocation instead of
    /// deleting it.
    /// </summary>
    public DateTime? RevokedAt            { get; set; }
    public Guid?     RevokedBy            { get; set; }

    // Audit
    public DateTime  CreatedAt            { get; set; }
    public DateTime  UpdatedAt            { get; set; }

    // Navigation
    public PamUser User { get; set; } = null!;
    public PamRole Role { get; set; } = null!;
}
