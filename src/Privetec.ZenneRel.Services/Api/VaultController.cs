/*
 * Exposes authenticated HTTP endpoints under api/v1/vault for storing credentials with envelope
 * encryption and for reading service-account entries. Creating an entry works in this order: fetch
 * a key-encryption key (KEK) from IKekManager, generate a fresh data-encryption key (DEK), encrypt
 * the credential with the DEK, encrypt the DEK with the KEK, then pass both records to
 * IVaultRepository in a single call. The listing and verify endpoints look service accounts up by
 * role through the same repository. No response from these endpoints contains a decrypted
 * credential. All three actions use the fixed tenant id "default".
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Security;

namespace Privetec.ZenneRel.Services.Api;

[ApiController]
[Route("api/v1/vault")]
[Authorize]
public sealed class VaultController : ControllerBase
{
    private readonly IVaultRepository _vault;
    private readonly IKekManager _kek;
    private readonly ILogger<VaultController> _logger;

    public VaultController(IVaultRepository vault, IKekManager kek, ILogger<VaultController> logger)
    {
        _vault  = vault;
        _kek    = kek;
        _logger = logger;
    }

    /// <summary>
    /// Returns 400 before any key work when entryName or credential is null, empty or whitespace,
    /// so no KEK fetch or DEK generation happens for invalid input.
    /// </summary>
    [HttpPost("entries")]
    public async Task<IActionResult> CreateEntry([FromBody] CreateVaultEntryRequest request, CancellationToken ct)
    {
        if (string.IsNullOrWhiteSpace(request.EntryName))
            return BadRequest(ApiError.From("invalid_request", "entryName is required."));
        if (string.IsNullOrWhiteSpace(request.Credential))
            return BadRequest(ApiError.From("invalid_request", "credential is required."));

        const string tenantId = "default";

        // The KEK is fetched first because it is needed to wrap the DEK that is generated next.
        var kek = await _kek.GetKekAsync(tenantId, ct);

        var dek  = VaultCrypto.GenerateDek();
        // Both ids are created before encryption because they are passed into EncryptCredential
        // and EncryptDek. The stored rows must reuse these same values.
        var entryId = Guid.NewGuid();
        var dekId   = Guid.NewGuid();

        var encryptedCredential = VaultCrypto.EncryptCredential(request.Credential, dek, entryId.ToString(), dekId.ToString());
        // The mask is computed from the plaintext request value. It is the only form of the
        // credential, besides the ciphertext, that is stored or returned.
        var credMasked          = VaultCrypto.MaskCredential(request.Credential);
        var encryptedDek        = VaultCrypto.EncryptDek(dek, kek, tenantId, entryId.ToString());
        // Zeroes the plaintext DEK once both encryptions have used it. Any later read of dek sees
        // zeros, so new uses of the key must come before this line.
        Array.Clear(dek, 0, dek.Length);

        Guid? resourceId = null;
        // An empty or unparseable resourceId is silently stored as null rather than rejected; for
        // example, "abc" yields resourceId = null and the request still succeeds.
        if (!string.IsNullOrEmpty(request.ResourceId) && Guid.TryParse(request.ResourceId, out var parsedResourceId))
            resourceId = parsedResourceId;

        // One timestamp is shared by CreatedAt and UpdatedAt on both rows, so the entry and its
        // key record match exactly.
        var now = DateTime.UtcNow;

        // The entry links to its key record only through DekId. EntryName is trimmed here, so "
        // db  " is stored and returned as "db".
        var entry = new VaultEntry
        {
            Id                  = entryId,
            EntryName           = request.EntryName.Trim(),
            EntryType           = request.EntryType,
            ResourceId          = resourceId,
            Username            = request.Username,
            CredentialEnc       = encryptedCredential,
            CredentialMasked    = credMasked,
            DekId               = dekId,
            RotationPolicy      = request.RotationPolicy,
            Notes               = request.Notes,
            CreatedAt           = now,
            UpdatedAt           = now,
        };

        // A newly generated key record starts at DekVersion 1.
        var dekEntry = new VaultDekStore
        {
            Id          = dekId,
            DekEnc      = encryptedDek,
            DekVersion  = 1,
            Algorithm   = "AES-256-GCM",
            CreatedAt   = now,
            UpdatedAt   = now,
        };

        // The entry and its key record go to the repository together in one call, with the tenant
        // id that was also passed to EncryptDek.
        await _vault.CreateEntryAsync(entry, dekEntry, tenantId, ct);

        _logger.LogInformation("Vault entry '{Name}' created (id={Id}).", entry.EntryName, entry.Id);

        // Responds 201 with a Location path built from the new id. The body carries only the id,
        // the trimmed name and the masked credential.
        return Created($"/api/v1/vault/entries/{entry.Id}", new CreateVaultEntryResponse
        {
            EntryId         = entry.Id.ToString(),
            EntryName       = entry.EntryName,
            CredentialMasked= credMasked,
        });
    }

    /// <summary>
    /// Queries the three fixed roles one after another, in the order given. Roles with no entry are
    /// skipped, so the result holds between zero and three items. LastVerifiedAt is null when the
    /// repository returns no account record.
    /// </summary>
    [HttpGet("service-accounts")]
    public async Task<IActionResult> ListServiceAccounts(CancellationToken ct)
    {
        const string tenantId = "default";
        var roles = new[] { "dra", "pa", "ara" };
        var results = new List<ServiceAccountResponse>();

        foreach (var role in roles)
        {
            // The DEK record is discarded here; listing uses only stored metadata and the masked
            // credential.
            var (entry, _, account) = await _vault.GetServiceAccountByRoleAsync(role, tenantId, ct);
            if (entry == null) continue;

            results.Add(new ServiceAccountResponse
            {
                Role             = role,
                EntryName        = entry.EntryName,
                Username         = entry.Username,
                CredentialMasked = entry.CredentialMasked,
                LastRotatedAt    = entry.LastRotatedAt,
                LastVerifiedAt   = account?.LastVerifiedAt,
            });
        }

        return Ok(results);
    }

    /// <summary>
    /// Returns 404 unless both the entry and its DEK record exist for the role. For any configured
    /// role it then answers 200 with Verified = false.
    /// </summary>
    [HttpPost("service-accounts/{role}/verify")]
    public async Task<IActionResult> VerifyServiceAccount(string role, CancellationToken ct)
    {
        const string tenantId = "default";
        var (entry, dek, account) = await _vault.GetServiceAccountByRoleAsync(role, tenantId, ct);
        if (entry == null || dek == null)
            return NotFound(ApiError.From("not_found", $"Service account '{role}' is not configured."));

        // Stub — live verification is not implemented.
        _logger.LogInformation("Service account '{Role}' verification requested (Phase 1 stub).", role);
        return Ok(new VerifyServiceAccountResponse
        {
            Role    = role,
            Verified= false,
            Detail  = "Live verification is not implemented in Phase 1. Configure the AD module to verify credentials.",
        });
    }
}
