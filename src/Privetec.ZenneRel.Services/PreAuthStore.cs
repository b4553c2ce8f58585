using System.Security.Cryptography;
using System.Text.Json;

using Microsoft.Extensions.Logging;

using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Short-lived, single-use pre-authentication tokens issued after a successful
/// password when MFA is still required. Tokens are bound to the originating
/// tenant + IP and live in the database-backed distributed cache so
/// they survive API restarts and mobile lock/unlock.
/// </summary>
public sealed class PreAuthStore(
    IDistributedCacheProvider cache,
    AuthConfig config,
    ILogger<PreAuthStore> logger)
{
    private const string KeyPrefix = "preauth";

    /// <summary>Issues a new single-use pre-auth token bound to <paramref name="userId"/>/<paramref name="tenantId"/>.</summary>
    public async Task<string> IssueAsync(
        Guid userId,
        string tenantId,
        string ipAddress,
        CancellationToken ct = default)
    {
        // 32 random bytes from the cryptographic generator become 64 lowercase hex characters, and
        // that string is the cache key suffix.
        string token = GenerateToken();
        var entry = new PreAuthEntry
        {
            UserId = userId,
            TenantId = tenantId,
            IpAddress = ipAddress,
            ExpiresAt = DateTime.UtcNow.AddMinutes(config.PreAuthTokenExpiryMinutes),
        };

        string serialized = JsonSerializer.Serialize(entry);
        // Same length as ExpiresAt, so the cache TTL and the stored expiry normally end at about
        // the same moment.
        var ttl = TimeSpan.FromMinutes(config.PreAuthTokenExpiryMinutes);
        await cache.SetAsync(CacheKey(token), serialized, ttl, ct);

        logger.LogDebug("PreAuthStore: issued token for user {UserId}.", userId);
        return token;
    }

    /// <summary>
    /// Atomically consumes a pre-auth token (single-use). Returns null when the
    /// token is unknown, expired, or already consumed.
    /// </summary>
    public async Task<PreAuthEntry?> ConsumeAsync(string token, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(token))
        {
            return null;
        }

        // GetAndDeleteAsync is atomic on every backend, so concurrent callers
        // cannot replay the same token — exactly one caller receives the
        // entry. Expiry is additionally re-checked locally: the TTL set in
        // IssueAsync is enforced by the cache, but the expires-at check keeps
        // the contract independent of backend TTL fidelity.
        string? serialized = await cache.GetAndDeleteAsync(CacheKey(token), ct);
        // Null covers unknown, cache-expired and already-consumed tokens alike; callers cannot
        // tell them apart.
        if (serialized is null)
        {
            return null;
        }

        try
        {
            PreAuthEntry? entry = JsonSerializer.Deserialize<PreAuthEntry>(serialized);
            // The entry has already been deleted by this point, so an expired token cannot be
            // retried.
            if (entry is null || entry.ExpiresAt <= DateTime.UtcNow)
            {
                return null;
            }

            return entry;
        }
        catch (JsonException ex)
        {
            logger.LogWarning(ex, "PreAuthStore: failed to deserialize token entry.");
            // A malformed entry is also gone after the read, so the same token yields null on
            // every later call.
            return null;
        }
    }

    /// <summary>
    /// The prefix keeps these keys apart from other entries in the shared cache.
    /// </summary>
    private static string CacheKey(string token) => $"{KeyPrefix}:{token}";

    private static string GenerateToken()
    {
        byte[] bytes = RandomNumberGenerator.GetBytes(32);
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }
}

/// <summary>Pre-authentication entry stored between password verification and MFA challenge.</summary>
public sealed class PreAuthEntry
{
    public Guid UserId { get; init; }
    public string TenantId { get; init; } = string.Empty;
    public string IpAddress { get; init; } = string.Empty;
    public DateTime ExpiresAt { get; init; }
}
