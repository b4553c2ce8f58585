/*
 * Request and response bodies for the REST API, used for portal login, MFA, resources, vault
 * entries, service accounts and modules. Every property is init-only, and required strings default
 * to empty, so a missing JSON field gives an empty value rather than null.
 */
namespace Privetec.ZenneRel.Services.Api;

/// <summary>Error body of the REST API: a machine-readable code and an optional detail.</summary>
public sealed class ApiError
{
    public string Error { get; init; } = string.Empty;
    public string? Detail { get; init; }

    /// <summary>
    /// Builds an error body from a code and an optional detail. When no detail is given, Detail
    /// stays null.
    /// </summary>
    public static ApiError From(string code, string? detail = null) => new() { Error = code, Detail = detail };
}

/// <summary>Body of POST /portal/login.</summary>
public sealed class LoginRequest
{
    public string Username { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
}

/// <summary>Body of POST /portal/mfa: the pre-auth token from the login and the code.</summary>
public sealed class MfaRequest
{
    public string PreAuthToken { get; init; } = string.Empty;
    public string MfaCode { get; init; } = string.Empty;
    /// <summary>
    /// Optional id of the MFA method the code belongs to.
    /// </summary>
    public string? MfaMethodId { get; init; }
}

/// <summary>Body of POST /api/v1/resources.</summary>
public sealed class CreateResourceRequest
{
    public string DisplayName { get; init; } = string.Empty;
    public string ResourceType { get; init; } = string.Empty;
    public string ModuleId { get; init; } = string.Empty;
    public string ConnectionTarget { get; init; } = string.Empty;
    /// <summary>Free-form metadata, stored as JSON.</summary>
    public Dictionary<string, string>? Metadata { get; init; }
    /// <summary>
    /// A resource created without a tier gets tier 2. Approval policies are chosen by this tier.
    /// </summary>
    public short CriticalityTier { get; init; } = 2;
}

public sealed class ResourceResponse
{
    public string ResourceId { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public string ResourceType { get; init; } = string.Empty;
    public string ModuleId { get; init; } = string.Empty;
    public string ConnectionTarget { get; init; } = string.Empty;
    public string? MetadataJson { get; init; }
    public short CriticalityTier { get; init; }
    public bool IsActive { get; init; }
    public DateTime CreatedAt { get; init; }
}

/// <summary>Body of POST /api/v1/vault/entries; the credential is encrypted before it is stored.</summary>
public sealed class CreateVaultEntryRequest
{
    public string EntryName { get; init; } = string.Empty;
    public string EntryType { get; init; } = string.Empty;
    public string? ResourceId { get; init; }
    public string? Username { get; init; }
    /// <summary>
    /// The plaintext credential as the client sends it.
    /// </summary>
    public string Credential { get; init; } = string.Empty;
    /// <summary>
    /// Entries created without a policy get "manual".
    /// </summary>
    public string RotationPolicy { get; init; } = "manual";
    public string? Notes { get; init; }
}

public sealed class CreateVaultEntryResponse
{
    public string EntryId { get; init; } = string.Empty;
    public string EntryName { get; init; } = string.Empty;
    /// <summary>
    /// A masked form of the credential is returned instead of the credential itself.
    /// </summary>
    public string CredentialMasked { get; init; } = string.Empty;
}

public sealed class ServiceAccountResponse
{
    public string Role { get; init; } = string.Empty;
    public string EntryName { get; init; } = string.Empty;
    public string? Username { get; init; }
    public string CredentialMasked { get; init; } = string.Empty;
    /// <summary>
    /// Null when the account has never been rotated, or never verified in the field below.
    /// </summary>
    public DateTime? LastRotatedAt { get; init; }
    public DateTime? LastVerifiedAt { get; init; }
}

public sealed class VerifyServiceAccountResponse
{
    public string Role { get; init; } = string.Empty;
    public bool Verified { get; init; }
    public string Detail { get; init; } = string.Empty;
}

public sealed class ModuleSummaryResponse
{
    public string ModuleId { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public string Version { get; init; } = string.Empty;
    public string PublisherType { get; init; } = string.Empty;
    public List<string> Capabilities { get; init; } = [];
    public bool IsEnabled { get; init; }
    /// <summary>
    /// Each module's most recent health status, as a string.
    /// </summary>
    public string LastHealthStatus { get; init; } = string.Empty;
    public DateTime InstalledAt { get; init; }
}
