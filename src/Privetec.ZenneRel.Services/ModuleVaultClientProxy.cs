using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Security;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Module-facing vault proxy. Resolves vault_tags → vault_entries → dek_stores,
/// unwraps the DEK with the tenant KEK, and returns the decrypted credential.
/// As IModuleCredentialService it gives the account's username with it, for any tenant.
/// </summary>
public sealed class ModuleVaultClientProxy : IModuleCredentialService
{
    private readonly IVaultRepository _vaultRepo;
    private readonly IKekManager _kekManager;
    private readonly IReadOnlyList<string> _allowedRoles;
    private readonly string _tenantId;
    private readonly string _moduleId;
    private readonly ILogger<ModuleVaultClientProxy> _logger;

    public ModuleVaultClientProxy(
        IVaultRepository vaultRepo,
        IKekManager kekManager,
        IReadOnlyList<string> allowedRoles,
        string tenantId, string moduleId,
        ILogger<ModuleVaultClientProxy> logger)
    {
        _vaultRepo = vaultRepo;
        _kekManager = kekManager;
        _allowedRoles = allowedRoles;
        _tenantId = tenantId;
        _moduleId = moduleId;
        _logger = logger;
    }

    /// <summary>
    /// Retrieve a vault-backed service account credential by role name.
    /// Only roles declared in the module's requiredServiceAccountRoles are accessible.
    /// </summary>
    public Task<string> GetServiceAccountCredentialAsync(string role, CancellationToken ct)
        => GetServiceAccountCredentialAsync(_tenantId, role, ct);

    /// <summary>
    /// The tenant's service account for the role, or null when the tenant holds none.
    /// </summary>
    public async Task<(string Username, string Password)?> GetServiceAccountCredentialsAsync(
        string tenantId, string accountRole, CancellationToken ct)
    {
        var (entry, dekStore, _) = await _vaultRepo.GetServiceAccountByRoleAsync(accountRole.ToLowerInvariant(), tenantId, ct);
        if (entry == null || dekStore == null)
            return null;
        return (entry.Username, await GetServiceAccountCredentialAsync(tenantId, accountRole, ct));
    }

    private async Task<string> GetServiceAccountCredentialAsync(string tenantId, string role, CancellationToken ct)
    {
        // Role names are matched case-insensitively, so a module declaring "DRA" may ask for
        // "dra"; an empty allow-list rejects every role.
        if (!_allowedRoles.Any(r => string.Equals(r, role, StringComparison.OrdinalIgnoreCase)))
        {
            _logger.LogWarning("Module '{ModuleId}' attempted to access undeclared service account role '{Role}'.",
                _moduleId, role);
            throw new UnauthorizedAccessException($"Module '{_moduleId}' has not declared service account role '{role}'.");
        }

        // The lookup key is lowercased so any casing that passed the check above resolves to the
        // same stored role.
        var normalizedRole = role.ToLowerInvariant();
        (VaultEntry? entry, VaultDekStore? dekStore, VaultServiceAccount? sa) = await _vaultRepo.GetServiceAccountByRoleAsync(
            normalizedRole, tenantId, ct);

        // A missing service account record is tolerated here; only the entry and its DEK store are
        // needed to decrypt.
        if (entry == null || dekStore == null)
        {
            throw new InvalidOperationException($"Service account '{role}' not found for tenant '{tenantId}'.");
        }

        // The tenant KEK must be fetched before the DEK can be unwrapped, and the DEK before the
        // credential.
        var kek = await _kekManager.GetKekAsync(tenantId, ct);
        // The DEK is bound to both tenant and entry id, so a DEK store paired with another entry
        // or tenant should not unwrap.
        var dek = VaultCrypto.DecryptDek(dekStore.DekEnc, kek, tenantId, entry.Id.ToString());

        // The credential is bound to both the entry id and the DEK store id, so both records must
        // belong together.
        return VaultCrypto.DecryptCredential(entry.CredentialEnc, dek, entry.Id.ToString(), dekStore.Id.ToString());
    }
}
