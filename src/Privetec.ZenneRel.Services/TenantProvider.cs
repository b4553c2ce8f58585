using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Always returns the single tenant_id = "default".
/// </summary>
public sealed class SingleTenantProvider : ITenantProvider
{
    /// <summary>
    /// One shared list instance is returned on every call.
    /// </summary>
    private static readonly IReadOnlyList<string> DefaultTenants = ["default"];

    public Task<IReadOnlyList<string>> GetActiveTenantIdsAsync(CancellationToken ct)
        => Task.FromResult(DefaultTenants);
}

/// <summary>
/// Returns the active tenant short codes from the tenant registry
/// (SYS_TENANTS in the global database).
/// </summary>
public sealed class MultiTenantProvider : ITenantProvider
{
    private readonly ITenantRepository _repo;

    public MultiTenantProvider(ITenantRepository repo)
    {
        _repo = repo;
    }

    /// <summary>
    /// Returns the repository's task directly, so its exceptions and cancellation reach the caller
    /// unchanged.
    /// </summary>
    public Task<IReadOnlyList<string>> GetActiveTenantIdsAsync(CancellationToken ct)
        => _repo.GetActiveShortCodesAsync(ct);
}
