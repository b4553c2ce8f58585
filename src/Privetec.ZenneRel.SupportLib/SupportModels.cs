namespace Privetec.ZenneRel.SupportLib;

// Request and result types of SupportOperationsService, as the two servers send them in JSON.

/// <summary>A download credential as the credential store lists it.</summary>
public sealed class DownloadCredential
{
    public string Username { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}

/// <summary>A credential just created: its username and the generated password.</summary>
public sealed class DownloadCredentialResult
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

/// <summary>An organisation found by the licence server's search.</summary>
public sealed class OrganizationSummary
{
    public string OrgId { get; set; } = string.Empty;
    public string OrgName { get; set; } = string.Empty;
    public string Tier { get; set; } = string.Empty;
}

/// <summary>An active licence in the licence server's list.</summary>
public sealed class LicenseSummary
{
    public string LicenseId { get; set; } = string.Empty;
    public string OrgName { get; set; } = string.Empty;
    public string Tier { get; set; } = string.Empty;
    public DateTime ExpiresAt { get; set; }
}

/// <summary>What to generate a licence for; <see cref="ExpiresIn"/> is a duration such as "365d".</summary>
public sealed class GenerateLicenseRequest
{
    public string OrgId { get; set; } = string.Empty;
    public string Tier { get; set; } = string.Empty;
    public int MaxUsers { get; set; }
    public string ExpiresIn { get; set; } = string.Empty;
}

/// <summary>The licence the licence server generated.</summary>
public sealed class GenerateLicenseResult
{
    public string LicenseId { get; set; } = string.Empty;
    public string Fingerprint { get; set; } = string.Empty;
}

/// <summary>A licence looked up by its fingerprint.</summary>
public sealed class LicenseDetail
{
    public string LicenseId { get; set; } = string.Empty;
    public string OrgName { get; set; } = string.Empty;
    public string Tier { get; set; } = string.Empty;
    public bool IsBound { get; set; }
}
