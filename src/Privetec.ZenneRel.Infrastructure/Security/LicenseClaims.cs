namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Typed representation of a decoded and verified ZENNEREL license.
/// Immutable — all properties are init-only.
/// </summary>
public sealed class LicenseClaims
{
	/// <summary>Issuing organisation's human-readable name.</summary>
	public string OrgName { get; init; } = string.Empty;

	/// <summary>
	/// License tier identifier.
	/// Values: <c>trial</c>, <c>starter</c>, <c>core</c>, <c>enterprise</c>, <c>premium</c>.
	/// </summary>
	public string Tier { get; init; } = string.Empty;

	/// <summary>Maximum number of user principals. 0 = unlimited.</summary>
	public int MaxUsers { get; init; }

	/// <summary>Maximum number of resources across all types. 0 = unlimited.</summary>
	public int MaxResources { get; init; }

	/// <summary>Maximum number of enrolled nodes. 0 = unlimited.</summary>
	public int MaxNodes { get; init; }

	/// <summary>Maximum number of tenants (Enterprise/Premium only).</summary>
	public int? MaxTenants { get; init; }

	/// <summary>Modules covered by this license, e.g. <c>["server", "node", "web"]</c>.</summary>
	public IReadOnlyList<string> Modules { get; init; } = Array.Empty<string>();

	/// <summary>License validity start timestamp.</summary>
	public DateTimeOffset ValidFrom { get; init; }

	/// <summary>License expiry timestamp.</summary>
	public DateTimeOffset ExpiresAt { get; init; }

	/// <summary>Node fingerprints authorised to use this license. Empty = unrestricted.</summary>
	public IReadOnlyList<string> NodeFingerprints { get; init; } = Array.Empty<string>();

	/// <summary>Deployment ID this license is bound to. Null if unrestricted.</summary>
	public string? BoundDeploymentId { get; init; }

	/// <summary>Fingerprint of the raw license token.</summary>
	public string TokenFingerprint { get; init; } = string.Empty;

	/// <summary>True if the current UTC time is past <see cref="ExpiresAt"/>.</summary>
	public bool IsExpired => DateTimeOffset.UtcNow > ExpiresAt;

	/// <summary>True if the current UTC time is before <see cref="ValidFrom"/>.</summary>
	public bool IsNotYetValid => DateTimeOffset.UtcNow < ValidFrom;

	/// <summary>True if this license is tied to a specific deployment.</summary>
	public bool IsBoundToDeployment => !string.IsNullOrEmpty(BoundDeploymentId);
}
