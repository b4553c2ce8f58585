using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>Data access interface for vault entries and related entities.</summary>
public interface IVaultRepository
{
    /// <summary>Create a new vault entry and DEK metadata.</summary>
    Task CreateEntryAsync(VaultEntry entry, VaultDekStore dek, string tenantId, CancellationToken ct);

    /// <summary>Get entry paired with its DEK metadata row.</summary>
    Task<(VaultEntry Entry, VaultDekStore Dek)> GetEntryWithDekAsync(Guid entryId, string tenantId, CancellationToken ct);

    /// <summary>Get an entry by ID.</summary>
    Task<VaultEntry?> GetEntryAsync(Guid entryId, string tenantId, CancellationToken ct);

    /// <summary>List entries with optional filters, cursor pagination.</summary>
    Task<(IReadOnlyList<VaultEntry> Entries, string? NextPageToken, int TotalCount)> ListEntriesAsync(
        string tenantId,
        string? entryTypeFilter,
        Guid? resourceId,
        int pageSize,
        string? pageToken,
        CancellationToken ct);

    /// <summary>Soft-delete an entry.</summary>
    Task<bool> SoftDeleteEntryAsync(Guid entryId, string tenantId, CancellationToken ct);

    /// <summary>Update the credential fields (re-encrypt with new DEK).</summary>
    Task<bool> UpdateCredentialAsync(
        Guid entryId,
        string credentialEnc,
        string credentialMasked,
        Guid newDekId,
        VaultDekStore newDek,
        Guid oldDekId,
        string tenantId,
        CancellationToken ct);

    /// <summary>Record a checkout time on an entry.</summary>
    Task RecordCheckoutAsync(Guid entryId, string tenantId, CancellationToken ct);

    /// <summary>Get a grant by ID.</summary>
    Task<AccessGrant?> GetGrantAsync(Guid grantId, string tenantId, CancellationToken ct);

    /// <summary>Write an audit log entry.</summary>
    Task WriteAuditLogAsync(AuditLog entry, string tenantId, CancellationToken ct);

    /// <summary>Check if database is reachable.</summary>
    Task<bool> IsDbReachableAsync(string tenantId, CancellationToken ct);

    /// <summary>Get service account metadata by role, together with vault entry and DEK.</summary>
    Task<(VaultEntry Entry, VaultDekStore Dek, VaultServiceAccount ServiceAccount)> GetServiceAccountByRoleAsync(
        string accountRole, string tenantId, CancellationToken ct);

    /// <summary>Create a service account vault entry plus DEK and service account metadata rows.</summary>
    Task CreateServiceAccountEntryAsync(
        VaultEntry entry,
        VaultDekStore dek,
        VaultServiceAccount serviceAccount,
        string tenantId,
        CancellationToken ct);

    /// <summary>Update service account verification state.</summary>
    Task UpdateServiceAccountVerificationAsync(
        string accountRole,
        string tenantId,
        DateTime verifiedAt,
        string result,
        CancellationToken ct);

    /// <summary>Query entries due for rotation.</summary>
    Task<IReadOnlyList<VaultEntry>> GetEntriesDueForRotationAsync(
        string tenantId,
        int maxCount,
        CancellationToken ct);

    /// <summary>Claim an entry for rotation. Returns true if claimed, false if already claimed or changed.</summary>
    Task<bool> TryClaimForRotationAsync(
        Guid entryId,
        DateTime? originalNextRotationAt,
        string tenantId,
        CancellationToken ct);

    /// <summary>Record a successful rotation: update credential, mark success.</summary>
    Task RecordRotationSuccessAsync(
        Guid entryId,
        string credentialEnc,
        string credentialMasked,
        Guid newDekId,
        VaultDekStore newDek,
        Guid oldDekId,
        DateTime rotatedAt,
        DateTime? nextRotationAt,
        string tenantId,
        CancellationToken ct);

    /// <summary>Record a failed rotation attempt. Returns the new consecutive failure count.</summary>
    Task<int> RecordRotationFailureAsync(
        Guid entryId,
        string errorMessage,
        string tenantId,
        CancellationToken ct);

    /// <summary>Get all vault entries for a tenant (paginated, for bulk operations).</summary>
    Task<IReadOnlyList<VaultEntry>> GetAllEntriesAsync(
        string tenantId,
        int pageSize,
        int offset,
        CancellationToken ct);
}
