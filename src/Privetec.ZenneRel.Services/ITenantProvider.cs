namespace Privetec.ZenneRel.Services;

/// <summary>Interface for providing active tenant IDs (short codes) to hosted services that iterate over tenants.</summary>
public interface ITenantProvider
{
    /// <summary>Returns all active tenant IDs.</summary>
    Task<IReadOnlyList<string>> GetActiveTenantIdsAsync(CancellationToken ct);
}
