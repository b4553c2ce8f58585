/*
 * Works out a tenant's license usage by comparing a parsed license's limits with counts from the
 * user and resource repositories. GetDashboardDataAsync turns those counts into a usage
 * percentage, days remaining and a warning level for display. ValidateImportAsync checks whether
 * current usage would already exceed a new license's limits. A limit of zero or less counts as
 * unlimited in both methods.
 */
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

// ═══════════════════ Data classes ═══════════════════

public sealed class LicenseDashboardData
{
    public string  Tier           { get; init; } = string.Empty;
    public string  Status         { get; init; } = "unknown";
    public int     MaxUsers       { get; init; }
    public int     CurrentUsers   { get; init; }
    /// <summary>
    /// Share of MaxUsers in use, rounded to one decimal; 0 when MaxUsers is not positive.
    /// </summary>
    public double  UserPercentage { get; init; }
    public int     MaxResources   { get; init; }
    public int     CurrentResources { get; init; }
    public int     MaxNodes       { get; init; }
    public DateTime? ExpiresAt    { get; init; }
    /// <summary>
    /// Whole days until ExpiresAt, or null when the license has no expiry.
    /// </summary>
    public int?    DaysRemaining  { get; init; }
    public string  WarningLevel   { get; init; } = "normal";
}

public sealed class LicenseImportValidation
{
    public bool       CanImport        { get; init; }
    public IReadOnlyList<string> Issues{ get; init; } = Array.Empty<string>();
    public int        CurrentUsers     { get; init; }
    public int        CurrentResources { get; init; }
    public int        NewMaxUsers      { get; init; }
    public int        NewMaxResources  { get; init; }
}

/// <summary>License info parsed from token.</summary>
public sealed class LicenseInfo
{
    public string    Tier          { get; init; } = string.Empty;
    public int       MaxUsers      { get; init; }
    public int       MaxResources  { get; init; }
    public int       MaxNodes      { get; init; }
    public DateTime? ExpiresAt     { get; init; }
}

// ═══════════════════ Service ═══════════════════

public sealed class LicenseManagementService
{
    private readonly IUserRepository          _users;
    private readonly IResourceRepository      _resources;
    private readonly ILogger<LicenseManagementService> _logger;

    public LicenseManagementService(
        IUserRepository users, IResourceRepository resources,
        ILogger<LicenseManagementService> logger)
    {
        _users = users;
        _resources = resources;
        _logger = logger;
    }

    public async Task<LicenseDashboardData> GetDashboardDataAsync(
        LicenseInfo license, string tenantId, CancellationToken ct)
    {
        var currentUsers = await _users.CountActiveUsersAsync(tenantId, ct);
        // Resources are counted by listing at most 10000 rows and taking the count, so the figure
        // never exceeds 10000.
        var resources    = await _resources.ListResourcesAsync(tenantId, 10000, 0, ct);

        // Example: 45 active users against a MaxUsers of 50 gives 90.0, which falls in the warning
        // band.
        var userPct = license.MaxUsers > 0 ? (double)currentUsers / license.MaxUsers * 100 : 0;

        // DaysRemaining is truncated toward zero, so 1.9 days shows as 1 and a past expiry shows
        // as zero or negative. WarningLevel becomes critical at 100 percent and warning from 80
        // percent.
        return new LicenseDashboardData
        {
            Status = "active",
            Tier = license.Tier,
            MaxUsers = license.MaxUsers,
            CurrentUsers = currentUsers,
            UserPercentage = Math.Round(userPct, 1),
            MaxResources = license.MaxResources,
            CurrentResources = resources.Count,
            MaxNodes = license.MaxNodes,
            ExpiresAt = license.ExpiresAt,
            DaysRemaining = license.ExpiresAt.HasValue
                ? (int)(license.ExpiresAt.Value - DateTime.UtcNow).TotalDays : null,
            WarningLevel = userPct >= 100 ? "critical" : userPct >= 80 ? "warning" : "normal",
        };
    }

    public async Task<LicenseImportValidation> ValidateImportAsync(
        LicenseInfo newLicense, string tenantId, CancellationToken ct)
    {
        var currentUsers = await _users.CountActiveUsersAsync(tenantId, ct);
        var resources    = await _resources.ListResourcesAsync(tenantId, 10000, 0, ct);

        var issues = new List<string>();

        // Example: 12 active users with a new MaxUsers of 10 adds an issue, while a MaxUsers of 0
        // skips this check.
        if (newLicense.MaxUsers > 0 && currentUsers > newLicense.MaxUsers)
            issues.Add($"Active users ({currentUsers}) exceed new limit ({newLicense.MaxUsers}).");
        if (newLicense.MaxResources > 0 && resources.Count > newLicense.MaxResources)
            issues.Add($"Resources ({resources.Count}) exceed new limit ({newLicense.MaxResources}).");

        // The counts are returned whether or not import is allowed, so the caller can always show
        // them.
        return new LicenseImportValidation
        {
            CanImport = issues.Count == 0,
            Issues = issues,
            CurrentUsers = currentUsers,
            CurrentResources = resources.Count,
            NewMaxUsers = newLicense.MaxUsers,
            NewMaxResources = newLicense.MaxResources,
        };
    }
}
