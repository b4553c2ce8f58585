using System.Security.Cryptography;

using Microsoft.Extensions.Logging;

using Privetec.ZenneRel.Infrastructure.Security.Backends;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Default <see cref="IKekManager"/> implementation.
///
/// Per-tenant KEKs are loaded from the OS key store through the platform-appropriate
/// backend and cached in memory after first load. Cached KEKs are stored in
/// pinned heap allocations (POH) so the CLR never relocates them, and zeroed
/// via <see cref="ZeroAllKeks"/>.
///
/// The cache is keyed by tenant identifier. A separate KEK is generated per tenant on
/// first use via <see cref="GetOrCreateKekAsync"/>.
/// </summary>
public sealed class KekManager : IKekManager
{
	private const int KekSizeBytes = 32; // AES-256

	private readonly IKekKeyStoreBackend _backend;
	private readonly ILogger<KekManager> _logger;
	/// <summary>
	/// Ordinal comparison makes tenant IDs case-sensitive; "A" and "a" are separate tenants with
	/// separate keys.
	/// </summary>
	private readonly Dictionary<string, byte[]> _cache = new(StringComparer.Ordinal);
	private readonly SemaphoreSlim _cacheLock = new(1, 1);

	public KekManager(
		IKekKeyStoreBackend backend,
		ILogger<KekManager> logger)
	{
		_backend = backend;
		_logger = logger;
	}

	/// <summary>
	/// Creates a production-configured instance using the platform-appropriate backend.
	/// </summary>
	public static KekManager Create(ILogger<KekManager> logger)
	{
		var backend = OperatingSystem.IsWindows()
			? (IKekKeyStoreBackend)new WindowsKekKeyStoreBackend()
			: new LinuxKekKeyringBackend();

		return new KekManager(backend, logger);
	}

	/// <inheritdoc />
	public async Task<byte[]> GetOrCreateKekAsync(
		string tenantId,
		CancellationToken ct = default)
	{
		ValidateTenantId(tenantId);

		await _cacheLock.WaitAsync(ct);
		try
		{
			// Returns the cached pinned array itself; callers must not modify it, and rotation or
			// deletion zeroes it in place.
			if (_cache.TryGetValue(tenantId, out var cached))
				return cached;

			var rawKek = await _backend.TryLoadAsync(tenantId, ct);
			if (rawKek is null)
			{
				_logger.LogInformation(
					"KekManager: generating new KEK for tenant {TenantId}.", tenantId);
				rawKek = RandomNumberGenerator.GetBytes(KekSizeBytes);
				// A copy is saved because PinAndLoad zeroes rawKek afterwards, and the backend
				// might still hold the array.
				await _backend.SaveAsync(tenantId, rawKek.ToArray(), ct);
			}

			return PinAndLoad(tenantId, rawKek);
		}
		finally
		{
			_cacheLock.Release();
		}
	}

	/// <inheritdoc />
	public async Task<byte[]> GetKekAsync(string tenantId, CancellationToken ct = default)
	{
		ValidateTenantId(tenantId);

		await _cacheLock.WaitAsync(ct);
		try
		{
			// Unlike GetOrCreateKekAsync, a missing key throws rather than generating one.
			if (_cache.TryGetValue(tenantId, out var cached))
				return cached;

			var rawKek = await _backend.TryLoadAsync(tenantId, ct);
			if (rawKek is null)
			{
				throw new KekNotFoundException(tenantId);
			}

			return PinAndLoad(tenantId, rawKek);
		}
		finally
		{
			_cacheLock.Release();
		}
	}

	/// <inheritdoc />
	public async Task<byte[]> RotateKekAsync(string tenantId, CancellationToken ct = default)
	{
		ValidateTenantId(tenantId);

		_logger.LogInformation(
			"KekManager: rotating KEK for tenant {TenantId}.", tenantId);

		// The new key is saved under the lock, so concurrent rotations leave the store and cache
		// holding the same key.
		var newKek = RandomNumberGenerator.GetBytes(KekSizeBytes);

		await _cacheLock.WaitAsync(ct);
		try
		{
			await _backend.SaveAsync(tenantId, newKek.ToArray(), ct);

			// Zero the old pinned KEK before replacing it.
			if (_cache.TryGetValue(tenantId, out var old))
				CryptographicOperations.ZeroMemory(old);

			return PinAndLoad(tenantId, newKek);
		}
		finally
		{
			_cacheLock.Release();
		}
	}

	/// <inheritdoc />
	public async Task DeleteKekAsync(string tenantId, CancellationToken ct = default)
	{
		ValidateTenantId(tenantId);

		// The store entry is deleted first; if that throws, the cached key remains in use.
		await _backend.DeleteAsync(tenantId, ct);

		await _cacheLock.WaitAsync(ct);
		try
		{
			if (_cache.TryGetValue(tenantId, out var cached))
			{
				CryptographicOperations.ZeroMemory(cached);
				_cache.Remove(tenantId);
			}
		}
		finally
		{
			_cacheLock.Release();
		}

		_logger.LogInformation(
			"KekManager: KEK deleted for tenant {TenantId}.", tenantId);
	}

	/// <inheritdoc />
	public void ZeroAllKeks()
	{
		// Synchronous wait on the same lock, so it blocks while an async operation holds the
		// cache.
		_cacheLock.Wait();
		try
		{
			foreach (var kek in _cache.Values)
				CryptographicOperations.ZeroMemory(kek);

			_cache.Clear();
		}
		finally
		{
			_cacheLock.Release();
		}

		_logger.LogDebug("KekManager: all KEKs zeroed from memory.");
	}

	// -------------------------------------------------------------------------
	// Private Methods
	// -------------------------------------------------------------------------

	/// <summary>
	/// Copies <paramref name="rawKek"/> into a pinned heap allocation and caches it.
	/// Zeroes the unpinned copy.
	/// </summary>
	private byte[] PinAndLoad(string tenantId, byte[] rawKek)
	{
		// The array is always 32 bytes; a loaded key of another length is truncated or fails the
		// copy.
		var pinned = GC.AllocateArray<byte>(KekSizeBytes, pinned: true);
		rawKek.CopyTo(pinned, 0);
		CryptographicOperations.ZeroMemory(rawKek);
		_cache[tenantId] = pinned;
		return pinned;
	}

	private static void ValidateTenantId(string tenantId)
	{
		// Rejects null, empty and whitespace-only IDs; other values are passed to the backend
		// unchanged.
		if (string.IsNullOrWhiteSpace(tenantId))
			throw new ArgumentException("Tenant ID must not be null or empty.", nameof(tenantId));
	}
}

/// <summary>
/// Thrown when a KEK does not exist in the OS key store for a tenant.
/// </summary>
public sealed class KekNotFoundException : Exception
{
	public string TenantId { get; }

	public KekNotFoundException(string tenantId)
		: base($"No Key Encryption Key (KEK) was found for tenant '{tenantId}' in the OS key store. " +
			   $"The KEK is generated automatically on first use via IKekManager.GetOrCreateKekAsync. " +
			   $"If the key store has been reset, the tenant's vault entries cannot be decrypted " +
			   $"without a KEK backup.")
	{
		TenantId = tenantId;
	}

	public KekNotFoundException(string tenantId, Exception inner)
		: base($"Failed to load KEK for tenant '{tenantId}' from the OS key store.", inner)
	{
		TenantId = tenantId;
	}
}
