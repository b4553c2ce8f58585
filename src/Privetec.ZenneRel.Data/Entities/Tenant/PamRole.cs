// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Entities/PamRole.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-04
// Layer   : L5 Data & Schema
// =============================================================================


namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// RBAC role definition for this tenant.
/// Roles are either system roles or custom roles.
/// </summary>
public sealed class PamRole : IHasTimestamps
{
    public Guid       Id              { get; set; }
    public string     RoleCode        { get; set; } = string.Empty;
    public string     DisplayName     { get; set; } = string.Empty;

    /// <summary>Population scope: INTERNAL | PORTAL_CLIENT | PORTAL_PUBLIC | ALL.</summary>
    public string     Population      { get; set; } = string.Empty;

    /// <summary>
    /// New roles default to being system roles unless IsSystemRole is cleared explicitly.
    /// </summary>
    public bool       IsSystemRole    { get; set; } = true;

    /// <summary>JSON array of permission code strings,
    /// e.g. <c>["asset:read", "asset:write"]</c>.</summary>
    public string     PermissionsJson { get; set; } = "[]";

    public string?    Description     { get; set; }

    // Audit
    public DateTime   CreatedAt       { get; set; }
    public DateTime   UpdatedAt       { get; set; }
}
