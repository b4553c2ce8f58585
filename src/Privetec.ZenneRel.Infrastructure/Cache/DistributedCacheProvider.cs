using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Infrastructure.Cache;

/// <summary>
/// Abstraction over the distributed short-lived state store.
/// Implemented by a Redis-backed provider and by an in-process
/// <see cref="ConcurrentDictionary{TKey,TValue}"/> fallback.
/// </summary>
public interface IDistributedCacheProvider
{
    /// <summary>
    /// Retrieves a string value by key, or null if the key does not exist
    /// or has expired.
    /// </summary>
    Task<string?> GetAsync(string key, CancellationToken ct = default);

    /// <summary>
    /// Stores a string value with the given TTL.
    /// </summary>
    Task SetAsync(string key, string value, TimeSpan ttl, CancellationToken ct = default);

    /// <summary>
    /// Deletes a key. Returns true if the key existed.
    /// </summary>
    Task<bool> DeleteAsync(string key, CancellationToken ct = default);

    /// <summary>
    /// Stores a string value with a given TTL only if the key does not
    /// already exist. Returns true if the value was stored.
    /// </summary>
    Task<bool> SetIfNotExistsAsync(string key, string value, TimeSpan ttl,
        CancellationToken ct = default);

    /// <summary>
    /// Retrieves and deletes a key's value in a single operation.
    /// Returns the value if the key existed and was deleted, or null
    /// if the key did not exist.
    /// </summary>
    Task<string?> GetAndDeleteAsync(string key, CancellationToken ct = default);
}

/// <summary>
/// In-process fallback cache. Contents are lost on restart.
/// </summary>
public sealed class InMemoryCacheProvider : IDistributedCacheProvider
{
    private readonly ConcurrentDictionary<string, Entry> _store = new();

    /// <inheritdoc />
    public Task<string?> GetAsync(string key, CancellationToken ct = default)
    {
        // Expiry is enforced on read rather than by a timer, so stale entries stay in memory until
        // read, taken or overwritten.
        if (_store.TryGetValue(key, out var entry) && entry.ExpiresAt > DateTime.UtcNow)
        {
            return Task.FromResult<string?>(entry.Value);
        }

        // Expired or missing — clean up.
        if (_store.TryGetValue(key, out _))
        {
            // A value that was refreshed between the two lookups can be removed here, so a
            // concurrent Set may be lost.
            _store.TryRemove(key, out _);
        }

        return Task.FromResult<string?>(null);
    }

    /// <inheritdoc />
    public Task SetAsync(string key, string value, TimeSpan ttl, CancellationToken ct = default)
    {
        // A zero or negative TTL stores an entry that is already expired, and Get returns null for
        // it.
        _store[key] = new Entry(value, DateTime.UtcNow.Add(ttl));
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task<bool> DeleteAsync(string key, CancellationToken ct = default)
        => Task.FromResult(_store.TryRemove(key, out _));

    /// <inheritdoc />
    public Task<bool> SetIfNotExistsAsync(string key, string value, TimeSpan ttl,
        CancellationToken ct = default)
    {
        var newEntry = new Entry(value, DateTime.UtcNow.Add(ttl));

        // Looping retries lost races; each pass ends in an add, an update against the exact entry
        // seen, a rejection, or a retry.
        while (true)
        {
            // Fast path: key doesn't exist — atomic add wins.
            if (_store.TryAdd(key, newEntry))
            {
                return Task.FromResult(true);
            }

            // Key exists — check whether the existing entry has expired.
            if (_store.TryGetValue(key, out var existing))
            {
                // An expired entry counts as absent, matching Redis, where an expired key does not
                // exist.
                if (existing.ExpiresAt > DateTime.UtcNow)
                {
                    // Still valid — reject.
                    return Task.FromResult(false);
                }

                // Expired — atomically swap it for the new entry.
                // If another thread beat us, retry from the top.
                if (_store.TryUpdate(key, newEntry, existing))
                {
                    return Task.FromResult(true);
                }
            }
            // Key vanished between our Try calls — loop and try TryAdd again.
        }
    }

    /// <inheritdoc />
    public Task<string?> GetAndDeleteAsync(string key, CancellationToken ct = default)
    {
        // Removal happens first so only one caller can take a value; an expired entry is still
        // removed but reported as missing.
        if (_store.TryRemove(key, out var entry))
        {
            return entry.ExpiresAt > DateTime.UtcNow
                ? Task.FromResult<string?>(entry.Value)
                : Task.FromResult<string?>(null);
        }
        return Task.FromResult<string?>(null);
    }

    private sealed record Entry(string Value, DateTime ExpiresAt);
}

/// <summary>
/// Redis-backed distributed cache provider. Uses StackExchange.Redis under
/// the hood.
/// </summary>
public sealed class RedisCacheProvider : IDistributedCacheProvider
{
    /// <summary>
    /// Redis errors never reach callers: each operation logs and returns null, false, or nothing.
    /// </summary>
    private readonly StackExchange.Redis.IConnectionMultiplexer _mux;
    private readonly string _keyPrefix;
    private readonly Microsoft.Extensions.Logging.ILogger<RedisCacheProvider> _logger;

    /// <summary>
    /// Initialises the Redis provider with a connection multiplexer
    /// and key prefix (defaults to "zennerel").
    /// </summary>
    public RedisCacheProvider(
        StackExchange.Redis.IConnectionMultiplexer mux,
        Configuration.RedisConfig config,
        Microsoft.Extensions.Logging.ILogger<RedisCacheProvider> logger)
    {
        _mux = mux;
        // An empty or blank prefix falls back to "zennerel", so keys are never stored without a
        // namespace.
        _keyPrefix = string.IsNullOrWhiteSpace(config.KeyPrefix) ? "zennerel" : config.KeyPrefix;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<string?> GetAsync(string key, CancellationToken ct = default)
    {
        try
        {
            var db = _mux.GetDatabase();
            var val = await db.StringGetAsync(Prefix(key));
            // Redis applies TTL itself, so a missing or expired key both give no value and map to
            // null.
            return val.HasValue ? (string?)val : null;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Redis GET failed for key {Key}.", key);
            return null;
        }
    }

    /// <inheritdoc />
    public async Task SetAsync(string key, string value, TimeSpan ttl, CancellationToken ct = default)
    {
        try
        {
            var db = _mux.GetDatabase();
            await db.StringSetAsync(Prefix(key), value, ttl);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Redis SET failed for key {Key}.", key);
        }
    }

    /// <inheritdoc />
    public async Task<bool> DeleteAsync(string key, CancellationToken ct = default)
    {
        try
        {
            var db = _mux.GetDatabase();
            return await db.KeyDeleteAsync(Prefix(key));
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Redis DEL failed for key {Key}.", key);
            return false;
        }
    }

    /// <inheritdoc />
    public async Task<bool> SetIfNotExistsAsync(string key, string value, TimeSpan ttl,
        CancellationToken ct = default)
    {
        try
        {
            var db = _mux.GetDatabase();
            // A Redis failure yields false, the same result as an existing key, so callers cannot
            // tell the two apart.
            return await db.StringSetAsync(Prefix(key), value, ttl,
                StackExchange.Redis.When.NotExists);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Redis SET NX failed for key {Key}.", key);
            return false;
        }
    }

    /// <inheritdoc />
    public async Task<string?> GetAndDeleteAsync(string key, CancellationToken ct = default)
    {
        try
        {
            var db = _mux.GetDatabase();
            // GETDEL is a single Redis command, so two callers never both receive the same value.
            var val = await db.StringGetDeleteAsync(Prefix(key));
            return val.HasValue ? val.ToString() : null;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Redis GETDEL failed for key {Key}.", key);
            return null;
        }
    }

    /// <summary>
    /// For example, prefix "zennerel" and key "otp:42" give "zennerel:otp:42"; log messages show the
    /// unprefixed key.
    /// </summary>
    private string Prefix(string key) => $"{_keyPrefix}:{key}";
}
