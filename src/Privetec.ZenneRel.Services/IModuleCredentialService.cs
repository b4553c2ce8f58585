/*
 * Returns a username and password for a tenant's service-account role, or null.
 */
namespace Privetec.ZenneRel.Services;

public interface IModuleCredentialService
{
    Task<(string Username, string Password)?> GetServiceAccountCredentialsAsync(string tenantId, string accountRole, CancellationToken ct);
}
