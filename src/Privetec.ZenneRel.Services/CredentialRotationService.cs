using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// One rotation cycle (run by <see cref="CredentialRotationScheduler"/>): for each tenant, the vault
/// entries due for rotation are claimed, given a new secret, which the resource's module sets on the
/// target (ModuleOpRotateCredential), then stored under a new DEK wrapped by the tenant's KEK.
/// A failure is recorded on the entry; repeated failures raise a critical alert.
/// </summary>
public sealed class CredentialRotationService
{
    /// <summary>Entries taken per tenant per cycle, most overdue first.</summary>
    private const int BatchSize = 50;

    /// <summary>Consecutive failures from which each further failure raises the alert.</summary>
    private const int AlertThreshold = 3;

    /// <summary>Length of a new secret when the resource has no credential profile.</summary>
    private const int DefaultPasswordLength = 64;

    private const string PasswordChars =
        "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!#$%&*+-=?@^_~";

    private readonly IVaultRepository _vault;
    private readonly IResourceRepository _resources;
    private readonly IKekManager _kek;
    private readonly ITenantProvider _tenants;
    private readonly IAuditWriter _audit;
    private readonly IModuleOperationExecutor? _modules;
    private readonly ILogger<CredentialRotationService> _logger;

    public CredentialRotationService(
        IVaultRepository vault,
        IResourceRepository resources,
        IKekManager kek,
        ITenantProvider tenants,
        IAuditWriter audit,
        ILogger<CredentialRotationService> logger,
        IModuleOperationExecutor? modules = null)
    {
        _vault = vault;
        _resources = resources;
        _kek = kek;
        _tenants = tenants;
        _audit = audit;
        _logger = logger;
        _modules = modules;
    }

    public async Task RunCycleAsync(CancellationToken ct)
    {
        foreach (var tenantId in await _tenants.GetActiveTenantIdsAsync(ct))
        {
            var due = await _vault.GetEntriesDueForRotationAsync(tenantId, BatchSize, ct);
            foreach (var entry in due)
            {
                // Another node, or an earlier cycle still running, holds the entry.
                if (!await _vault.TryClaimForRotationAsync(entry.Id, entry.NextRotationAt, tenantId, ct))
                    continue;

                string? error;
                try
                {
                    error = await RotateAsync(entry, tenantId, ct);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    error = ex.Message;
                }

                if (error is not null)
                    await RecordFailureAsync(entry, error, tenantId, ct);
            }
        }
    }

    /// <summary>Rotates one claimed entry; returns null on success, else why it failed.</summary>
    private async Task<string?> RotateAsync(VaultEntry entry, string tenantId, CancellationToken ct)
    {
        var resource = entry.ResourceId is { } resourceId ? await _resources.GetResourceAsync(resourceId, tenantId, ct) : null;
        if (resource is null)
            return "The entry has no resource to rotate the credential on.";
        if (_modules is null)
            return $"No module host is running for module '{resource.ModuleId}'.";

        var profile = resource.CredentialProfile;
        var secret = RandomNumberGenerator.GetString(PasswordChars, profile?.PasswordLength ?? DefaultPasswordLength);

        // The module receives the resource's metadata with the account and its new secret.
        var metadata = JsonNode.Parse(string.IsNullOrEmpty(resource.MetadataJson) ? "{}" : resource.MetadataJson) as JsonObject ?? [];
        metadata["vaultEntryName"] = entry.EntryName;
        metadata["username"] = entry.Username;
        metadata["newCredential"] = secret;
        var result = await _modules.ExecuteModuleOperation(new ExecuteModuleOperationRequest
        {
            Actor = new ActorContext { TenantId = tenantId, DisplayName = "system" },
            ModuleId = resource.ModuleId,
            Operation = ModuleOperationType.ModuleOpRotateCredential,
            ResourceId = resource.Id.ToString(),
            UserId = entry.Username ?? string.Empty,
            ResourceMetadataJson = metadata.ToJsonString(),
        }, null!);
        if (result.Status != ZenneRelStatus.Ok)
            return $"{result.Status}: {result.ErrorDetail}";

        // The target now holds the new secret: store it under a new DEK, as VaultController does.
        var (_, oldDek) = await _vault.GetEntryWithDekAsync(entry.Id, tenantId, ct);
        var kek = await _kek.GetKekAsync(tenantId, ct);
        var dek = VaultCrypto.GenerateDek();
        var dekId = Guid.NewGuid();
        var credentialEnc = VaultCrypto.EncryptCredential(secret, dek, entry.Id.ToString(), dekId.ToString());
        var dekEnc = VaultCrypto.EncryptDek(dek, kek, tenantId, entry.Id.ToString());
        Array.Clear(dek, 0, dek.Length);

        var now = DateTime.UtcNow;
        var newDek = new VaultDekStore
        {
            Id = dekId,
            DekEnc = dekEnc,
            DekVersion = (oldDek?.DekVersion ?? 0) + 1,
            Algorithm = "AES-256-GCM",
            CreatedAt = now,
            UpdatedAt = now,
        };
        await _vault.RecordRotationSuccessAsync(entry.Id, credentialEnc, VaultCrypto.MaskCredential(secret), dekId, newDek,
            entry.DekId, now, NextRotationAt(entry.RotationPolicy, profile?.RotationFrequency, now), tenantId, ct);

        await _audit.WriteAuditAsync(tenantId, "vault_action", "CREDENTIAL_ROTATED", "system", "success",
            resourceId: resource.Id, resourceDisplay: resource.DisplayName,
            detail: $"Vault entry '{entry.EntryName}' rotated: {result.ActionSummary}", ct: ct);
        _logger.LogInformation("Vault entry '{Name}' (id={Id}) rotated for tenant {TenantId}.", entry.EntryName, entry.Id, tenantId);
        return null;
    }

    private async Task RecordFailureAsync(VaultEntry entry, string error, string tenantId, CancellationToken ct)
    {
        // The claim stays on the entry, so it is due again once the claim lapses.
        var failures = await _vault.RecordRotationFailureAsync(entry.Id, error, tenantId, ct);
        _logger.LogWarning("Rotation of vault entry '{Name}' (id={Id}) failed ({Failures} in a row): {Error}",
            entry.EntryName, entry.Id, failures, error);

        await _audit.WriteAuditAsync(tenantId, "vault_action", "CREDENTIAL_ROTATION_FAILED", "system", "failure",
            resourceId: entry.ResourceId, detail: $"Vault entry '{entry.EntryName}': {error}", ct: ct);
        if (failures >= AlertThreshold)
            await _audit.WriteSecurityAsync(tenantId, "CREDENTIAL_ROTATION_FAILED", "critical",
                $"Vault entry '{entry.EntryName}' failed to rotate {failures} times in a row: {error}",
                "vault_entry", entry.Id.ToString(), alertRequired: true, ct: ct);
    }

    /// <summary>
    /// Scheduled entries come due again after their credential profile's rotation frequency
    /// (monthly without a profile); other policies leave the schedule, as does a "manual" profile.
    /// </summary>
    private static DateTime? NextRotationAt(string rotationPolicy, string? frequency, DateTime rotatedAt)
    {
        if (rotationPolicy != "scheduled") return null;
        return (frequency ?? "monthly") switch
        {
            "daily" => rotatedAt.AddDays(1),
            "weekly" => rotatedAt.AddDays(7),
            "monthly" => rotatedAt.AddMonths(1),
            "quarterly" => rotatedAt.AddMonths(3),
            _ => null,
        };
    }
}
