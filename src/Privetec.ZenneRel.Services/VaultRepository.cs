/*
 * Provides tenant-scoped reads and writes for vault entries, their VaultDekStore key rows, service
 * accounts, access grants and audit logs. No tracked entity outlives a call, so the only shared
 * state is the factory and logger. Writes that touch several rows (creating an entry with its key,
 * swapping keys during rotation) run in an explicit transaction wrapped in the provider's
 * execution strategy. Scheduled rotation is a call sequence: GetEntriesDueForRotationAsync finds
 * candidates, TryClaimForRotationAsync claims one by moving its NextRotationAt forward, then
 * RecordRotationSuccessAsync or RecordRotationFailureAsync records the outcome. List pages are
 * addressed by base64 offset tokens.
 */
namespace Privetec.ZenneRel.Services;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Data-access layer for the Vault.
/// Each method creates a fresh TenantDbContext.
/// </summary>
public sealed class VaultRepository : IVaultRepository
{
    /// <summary>
    /// Every query's tenant is chosen by the tenantId argument passed to this factory; the
    /// repository itself keeps no tenant.
    /// </summary>
    private readonly TenantDbContextFactory _factory;
    private readonly ILogger<VaultRepository> _logger;

    public VaultRepository(TenantDbContextFactory factory, ILogger<VaultRepository> logger)
    {
        _factory = factory;
        _logger  = logger;
    }

    // ── Create ───────────────────────────────────────────────────────────────

    public async Task CreateEntryAsync(
        VaultEntry               entry,
        VaultDekStore            dek,
        string                   tenantId,
        CancellationToken        ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // The provider retries on transient failures, so the transaction runs through its execution
        // strategy as one unit.
        await db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            // The key row and the entry go through a single SaveChangesAsync inside the
            // transaction, so a failure leaves neither row behind.
            await using var tx = await db.Database.BeginTransactionAsync(ct);
            db.VaultDekStores.Add(dek);
            db.VaultEntries.Add(entry);
            await db.SaveChangesAsync(ct);
            await tx.CommitAsync(ct);
        });
    }

    // ── Read (with DEK) ───────────────────────────────────────────────────────

    public async Task<(VaultEntry? Entry, VaultDekStore? Dek)> GetEntryWithDekAsync(
        Guid              entryId,
        string            tenantId,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // Include loads the key through the entry's navigation in the same query; when no entry
        // matches, both tuple items are null.
        var entry = await db.VaultEntries
            .Include(e => e.Dek)
            .FirstOrDefaultAsync(e => e.Id == entryId, ct);

        return (entry, entry?.Dek);
    }

    // ── Read (without DEK) ────────────────────────────────────────────────────

    public async Task<VaultEntry?> GetEntryAsync(
        Guid              entryId,
        string            tenantId,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // No Include here and the context is new, so the returned entry's Dek navigation is not
        // loaded.
        return await db.VaultEntries.FirstOrDefaultAsync(e => e.Id == entryId, ct);
    }

    // ── List ─────────────────────────────────────────────────────────────────

    public async Task<(IReadOnlyList<VaultEntry> Entries, string? NextPageToken, int TotalCount)> ListEntriesAsync(
        string    tenantId,
        string?   entryTypeFilter,
        Guid?     resourceId,
        int       pageSize,
        string?   pageToken,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        var query = db.VaultEntries.AsQueryable();

        // Null and empty filters both mean no filtering by entry type.
        if (!string.IsNullOrEmpty(entryTypeFilter))
            query = query.Where(e => e.EntryType == entryTypeFilter);

        if (resourceId.HasValue)
            query = query.Where(e => e.ResourceId == resourceId.Value);

        // The count runs on the filtered query before paging, so TotalCount covers every match,
        // not just this page; it is a separate round trip from the page fetch.
        var total  = await query.CountAsync(ct);
        var offset = DecodePageToken(pageToken);
        // Zero or negative sizes fall back to 20 and larger ones are capped at 100; for example
        // 250 becomes 100 and 50 stays 50.
        var effective = pageSize > 0 ? Math.Min(pageSize, 100) : 20;

        // Ordering by CreatedAt and then Id gives a total order, so offsets land on the same rows
        // between calls when timestamps tie, as long as the matching set has not changed.
        var entries = await query
            .OrderBy(e => e.CreatedAt).ThenBy(e => e.Id)
            .Skip(offset)
            .Take(effective)
            .ToListAsync(ct);

        // With total 45, offset 40 and size 20, 60 is not below 45, so there is no next token;
        // with offset 0 the token encodes 20.
        var nextToken  = (offset + effective) < total ? EncodePageToken(offset + effective) : null;

        return (entries, nextToken, total);
    }

    // ── Delete ────────────────────────────────────────────────────────────────

    public async Task<bool> SoftDeleteEntryAsync(Guid entryId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // An entry that is already soft-deleted is still found, gets a newer DeletedAt and the
        // method returns true.
        var entry = await db.VaultEntries.FirstOrDefaultAsync(e => e.Id == entryId, ct);
        if (entry is null) return false;

        entry.DeletedAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
        return true;
    }

    // ── Update credential (rotation) ──────────────────────────────────────────

    public async Task<bool> UpdateCredentialAsync(
        Guid         entryId,
        string       credentialEnc,
        string       credentialMasked,
        Guid         newDekId,
        VaultDekStore newDek,
        Guid         oldDekId,
        string       tenantId,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // The provider retries on transient failures, so the transaction runs through its execution
        // strategy as one unit.
        return await db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            // Returning false from inside the lambda leaves the transaction uncommitted, so
            // disposing it discards everything.
            await using var tx = await db.Database.BeginTransactionAsync(ct);

            var entry = await db.VaultEntries.FirstOrDefaultAsync(e => e.Id == entryId, ct);
            if (entry is null) return false;

            // The old key row is kept and only stamped as deprecated; a missing old key does not
            // stop the update.
            var oldDek = await db.VaultDekStores.FirstOrDefaultAsync(d => d.Id == oldDekId, ct);
            if (oldDek is not null)
                oldDek.DeprecatedAt = DateTime.UtcNow;

            db.VaultDekStores.Add(newDek);

            entry.CredentialEnc     = credentialEnc;
            entry.CredentialMasked  = credentialMasked;
            // DekId comes from newDekId, not from newDek, and NextRotationAt, UpdatedAt and
            // LastRotationError are left as they were, unlike the scheduled success path.
            entry.DekId             = newDekId;
            entry.LastRotatedAt     = DateTime.UtcNow;
            entry.RotationFailureCount = 0;

            await db.SaveChangesAsync(ct);
            await tx.CommitAsync(ct);
            return true;
        });
    }

    // ── Checkout tracking ─────────────────────────────────────────────────────

    public async Task RecordCheckoutAsync(Guid entryId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        var entry = await db.VaultEntries.FirstOrDefaultAsync(e => e.Id == entryId, ct);
        // A missing entry is ignored without error; otherwise each call adds one checkout and
        // stamps its time.
        if (entry is null) return;

        entry.CheckoutCount++;
        entry.LastCheckoutAt = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }

    // ── Access grants ─────────────────────────────────────────────────────────

    public async Task<AccessGrant?> GetGrantAsync(Guid grantId, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Returns null when no grant has this id.
        return await db.AccessGrants.FirstOrDefaultAsync(g => g.Id == grantId, ct);
    }

    // ── Audit log ─────────────────────────────────────────────────────────────

    public async Task WriteAuditLogAsync(AuditLog entry, string tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        db.AuditLogs.Add(entry);
        await db.SaveChangesAsync(ct);
    }

    // ── Health check ──────────────────────────────────────────────────────────

    public async Task<bool> IsDbReachableAsync(string tenantId, CancellationToken ct)
    {
        try
        {
            // Creating the context sits inside the try, so failures from the factory, and a
            // cancelled token, also come back as false instead of throwing.
            await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
            return await db.Database.CanConnectAsync(ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "VaultRepository: DB reachability check failed.");
            return false;
        }
    }

    // ── Service accounts ─────────────────────────────────────────────────────

    public async Task<(VaultEntry? Entry, VaultDekStore? Dek, VaultServiceAccount? ServiceAccount)> GetServiceAccountByRoleAsync(
        string            accountRole,
        string            tenantId,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // Takes the first service account with this role and loads its entry in the same query;
        // the key is then fetched by the entry's DekId in a second query, so Dek can be null even
        // when the entry is present.
        var sa = await db.VaultServiceAccounts
            .Include(s => s.VaultEntry)
            .FirstOrDefaultAsync(s => s.AccountRole == accountRole, ct);

        // No matching account and an account without an entry both give three nulls.
        if (sa?.VaultEntry is null)
            return (null, null, null);

        var dek = await db.VaultDekStores
            .FirstOrDefaultAsync(d => d.Id == sa.VaultEntry.DekId, ct);

        return (sa.VaultEntry, dek, sa);
    }

    public async Task CreateServiceAccountEntryAsync(
        VaultEntry           entry,
        VaultDekStore        dek,
        VaultServiceAccount  serviceAccount,
        string               tenantId,
        CancellationToken    ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // The provider retries on transient failures, so the transaction runs through its execution
        // strategy as one unit.
        await db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var tx = await db.Database.BeginTransactionAsync(ct);

            // The key, entry and service account are saved together, so none of the three exists
            // without the others.
            db.VaultDekStores.Add(dek);
            db.VaultEntries.Add(entry);
            db.VaultServiceAccounts.Add(serviceAccount);
            await db.SaveChangesAsync(ct);
            await tx.CommitAsync(ct);
        });
    }

    public async Task<IReadOnlyList<VaultEntry>> GetEntriesDueForRotationAsync(
        string            tenantId,
        int               maxCount,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // An entry with a null NextRotationAt fails the comparison and is never returned;
        // manual-policy and soft-deleted entries are skipped, and the longest-overdue entries come
        // first, up to maxCount.
        return await db.VaultEntries
            .Where(e => e.NextRotationAt <= DateTime.UtcNow
                     && e.RotationPolicy != "manual"
                     && e.DeletedAt == null)
            .OrderBy(e => e.NextRotationAt)
            .Take(maxCount)
            .ToListAsync(ct);
    }

    public async Task<bool> TryClaimForRotationAsync(
        Guid              entryId,
        DateTime?         originalNextRotationAt,
        string            tenantId,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // The claim is a compare-and-set: one UPDATE runs straight against the database and
        // matches only if NextRotationAt still equals the value the caller read. A second worker
        // holding the same old value then updates zero rows and gets false. Moving NextRotationAt
        // ten minutes ahead also hides the entry from the due query, so if the claimer never
        // records an outcome, the entry becomes due again after those ten minutes.
        var lockExpiry = DateTime.UtcNow.AddMinutes(10);
        var rows = await db.VaultEntries
            .Where(e => e.Id == entryId && e.NextRotationAt == originalNextRotationAt)
            .ExecuteUpdateAsync(s =>
                s.SetProperty(e => e.NextRotationAt, lockExpiry),
                ct);

        return rows == 1;
    }

    public async Task RecordRotationSuccessAsync(
        Guid              entryId,
        string            credentialEnc,
        string            credentialMasked,
        Guid              newDekId,
        VaultDekStore     newDek,
        Guid              oldDekId,
        DateTime          rotatedAt,
        DateTime?         nextRotationAt,
        string            tenantId,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // The provider retries on transient failures, so the transaction runs through its execution
        // strategy as one unit.
        await db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var tx = await db.Database.BeginTransactionAsync(ct);

            // A missing entry ends the lambda without committing.
            var entry = await db.VaultEntries.FirstOrDefaultAsync(e => e.Id == entryId, ct);
            if (entry is null) return;

            var oldDek = await db.VaultDekStores.FirstOrDefaultAsync(d => d.Id == oldDekId, ct);
            if (oldDek is not null)
                oldDek.DeprecatedAt = DateTime.UtcNow;

            db.VaultDekStores.Add(newDek);

            entry.CredentialEnc       = credentialEnc;
            entry.CredentialMasked    = credentialMasked;
            entry.DekId               = newDekId;
            // LastRotatedAt takes the caller's time, while DeprecatedAt and UpdatedAt use the
            // current clock. Writing nextRotationAt replaces the claim value, and null takes the
            // entry out of scheduled rotation.
            entry.LastRotatedAt       = rotatedAt;
            entry.NextRotationAt      = nextRotationAt;
            entry.RotationFailureCount = 0;
            entry.LastRotationError   = null;
            entry.UpdatedAt           = DateTime.UtcNow;

            await db.SaveChangesAsync(ct);
            await tx.CommitAsync(ct);
        });
    }

    public async Task<int> RecordRotationFailureAsync(
        Guid              entryId,
        string            errorMessage,
        string            tenantId,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // Returns 0 only when the entry is missing, since a found entry is incremented to at least
        // 1, so callers can compare the result against their own limit.
        var entry = await db.VaultEntries.FirstOrDefaultAsync(e => e.Id == entryId, ct);
        if (entry is null) return 0;

        // NextRotationAt is not touched, so after a failed attempt the entry keeps its claim value
        // and comes due again once the ten-minute claim passes.
        entry.RotationFailureCount++;
        entry.LastRotationError = errorMessage;
        entry.UpdatedAt         = DateTime.UtcNow;

        await db.SaveChangesAsync(ct);
        return entry.RotationFailureCount;
    }

    public async Task UpdateServiceAccountVerificationAsync(
        string            accountRole,
        string            tenantId,
        DateTime          verifiedAt,
        string            result,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);

        // Does nothing when no account has this role.
        var sa = await db.VaultServiceAccounts
            .FirstOrDefaultAsync(s => s.AccountRole == accountRole, ct);

        if (sa is not null)
        {
            sa.LastVerifiedAt       = verifiedAt;
            sa.LastVerificationResult = result;
            sa.UpdatedAt            = DateTime.UtcNow;
            await db.SaveChangesAsync(ct);
        }
    }

    // ── Page token helpers ────────────────────────────────────────────────────

    private static string EncodePageToken(int offset) =>
        Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(offset.ToString()));

    /// <summary>
    /// Tokens are base64 over the decimal text of an offset, such as "20" for offset 20. Bad
    /// base64, non-numeric text and negative numbers all decode to 0, so a bad token restarts at
    /// the first page instead of failing.
    /// </summary>
    private static int DecodePageToken(string? token)
    {
        if (string.IsNullOrEmpty(token)) return 0;
        try
        {
            var bytes = Convert.FromBase64String(token);
            var str   = System.Text.Encoding.UTF8.GetString(bytes);
            return int.TryParse(str, out var n) ? Math.Max(0, n) : 0;
        }
        catch
        {
            return 0;
        }
    }

    // ── Export ────────────────────────────────────────────────────────────

    public async Task<IReadOnlyList<VaultEntry>> GetAllEntriesAsync(
        string            tenantId,
        int               pageSize,
        int               offset,
        CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextForTenantAsync(tenantId, ct);
        // Soft-deleted entries are left out and rows are ordered by name; the size is clamped to 1
        // through 1000, so 0 becomes 1 and 5000 becomes 1000, while the offset goes to Skip
        // unchanged.
        return await db.VaultEntries
            .Where(e => e.DeletedAt == null)
            .OrderBy(e => e.EntryName)
            .Skip(offset)
            .Take(Math.Clamp(pageSize, 1, 1000))
            .ToListAsync(ct);
    }
}
