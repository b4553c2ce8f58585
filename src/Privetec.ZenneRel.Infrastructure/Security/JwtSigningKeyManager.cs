using System.Security.Cryptography;

using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;

using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security.Backends;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Default <see cref="IJwtSigningKeyManager"/> implementation.
/// Generates and persists a 2048-bit RSA key pair on first startup, loads it on subsequent starts.
///
/// Key storage precedence:
///   1. OS key store (Windows Credential Manager / Linux kernel keyring) — preferred, secret protected at rest.
///   2. Key file fallback at <c>{KeyDirectory}/jwt-signing.key</c> — used only when no OS key store backend is registered.
///
/// When an OS key store is in use, the on-disk key file is no longer the source of truth. If a stale key file exists from a prior deployment and the OS key store holds no key, it is loaded once, migrated to the OS key store, and the file left in place for operator cleanup.
/// </summary>
public sealed class JwtSigningKeyManager : IJwtSigningKeyManager
{
	/// <summary>
	/// Changing the size affects only newly generated keys; stored keys are imported at whatever
	/// size they were saved with.
	/// </summary>
	private const int RsaKeySize = 2048;
	private const string KeyFileName = "jwt-signing.key";

	private readonly AuthConfig _config;
	private readonly ILogger<JwtSigningKeyManager> _logger;
	private readonly string _keyFilePath;
	private readonly ICekKeyStoreBackend? _keyStoreBackend;
	private readonly SemaphoreSlim _lock = new(1, 1);

	private RsaSecurityKey? _currentKey;
	/// <summary>
	/// Holds only one previous key; a second rotation inside the overlap window drops the older key
	/// from validation.
	/// </summary>
	private (RsaSecurityKey Key, DateTime ExpiresAt)? _previousKey;

	public JwtSigningKeyManager(
		AuthConfig config,
		ILogger<JwtSigningKeyManager> logger,
		string? keyDirectory = null,
		ICekKeyStoreBackend? keyStoreBackend = null)
	{
		_config = config;
		_logger = logger;
		_keyStoreBackend = keyStoreBackend;
		_keyFilePath = Path.Combine(
			keyDirectory ?? GetDefaultKeyDirectory(),
			KeyFileName);
	}

	/// <summary>
	/// Creates a production-configured instance using the platform's JWT key-store backend.
	/// </summary>
	public static JwtSigningKeyManager Create(
		AuthConfig config,
		ILogger<JwtSigningKeyManager> logger)
	{
		ICekKeyStoreBackend backend = OperatingSystem.IsWindows()
			? new WindowsJwtKeyBackend()
			: new LinuxJwtKeyBackend();
		return new JwtSigningKeyManager(config, logger, keyStoreBackend: backend);
	}

	/// <inheritdoc />
	public async Task InitialiseAsync(CancellationToken ct = default)
	{
		await _lock.WaitAsync(ct);
		try
		{
			_currentKey = await LoadOrGenerateKeyAsync(ct);
			_logger.LogInformation(
				"JWT signing key initialised. Key ID: {KeyId}.",
				_currentKey.KeyId);
		}
		finally
		{
			_lock.Release();
		}
	}

	/// <inheritdoc />
	public RsaSecurityKey GetCurrentSigningKey()
	{
		// Read without the lock, so a concurrent rotation may return either the old or new key.
		if (_currentKey is null)
		{
			throw new InvalidOperationException("JwtSigningKeyManager has not been initialised. Call InitialiseAsync before issuing tokens.");
		}

		return _currentKey;
	}

	/// <inheritdoc />
	public IEnumerable<SecurityKey> GetValidationKeys()
	{
		if (_currentKey is null)
		{
			throw new InvalidOperationException("JwtSigningKeyManager has not been initialised.");
		}

		yield return _currentKey;

		// Expiry is checked on every enumeration, so the previous key drops out once its overlap
		// window passes.
		if (_previousKey.HasValue && _previousKey.Value.ExpiresAt > DateTime.UtcNow)
		{
			yield return _previousKey.Value.Key;
		}
	}

	/// <inheritdoc />
	public async Task RotateSigningKeyAsync(CancellationToken ct = default)
	{
		await _lock.WaitAsync(ct);
		try
		{
			_logger.LogInformation("JWT signing key rotation started.");

			// Move current key to previous with overlap window.
			if (_currentKey is not null)
			{
				// The overlap window comes from configuration; a value of zero or less makes the
				// previous key invalid immediately.
				_previousKey = (
					_currentKey,
					DateTime.UtcNow.AddMinutes(_config.KeyRotationOverlapMinutes));
			}

			// If generation or saving throws, the previous key has already been replaced while the
			// current key is unchanged.
			_currentKey = await GenerateAndSaveKeyAsync(ct);

			_logger.LogInformation(
				"JWT signing key rotated. New key ID: {KeyId}. Previous key valid until: {ExpiresAt}.",
				_currentKey.KeyId,
				_previousKey?.ExpiresAt.ToString("u"));
		}
		finally
		{
			_lock.Release();
		}
	}

	// -------------------------------------------------------------------------
	// Private Methods
	// -------------------------------------------------------------------------
	/// <summary>
	/// Loads the signing key from the OS key store if available, otherwise from the on-disk key file. Generates and persists a new key if neither source has one. When the key is loaded from the file and the OS key store is also configured, it is migrated to the OS key store.
	/// </summary>
	private async Task<RsaSecurityKey> LoadOrGenerateKeyAsync(CancellationToken ct)
	{
		// 1. Prefer the OS key store.
		if (_keyStoreBackend is not null)
		{
			// A key present in the OS key store always wins over the file, even when the file
			// holds a different key.
			var pkcsFromStore = await _keyStoreBackend.TryLoadAsync(ct);
			if (pkcsFromStore is not null)
			{
				var keyFromStore = ImportKey(pkcsFromStore);
				_logger.LogDebug("JWT signing key loaded from OS key store.");
				return keyFromStore;
			}
		}

		// 2. Fall back to file if present (legacy deployment or no backend registered).
		if (File.Exists(_keyFilePath))
		{
			// Any failure in reading, importing or migrating falls through to generating a new
			// key, which invalidates tokens signed with the file's key.
			try
			{
				var privateKeyBytes = await File.ReadAllBytesAsync(_keyFilePath, ct);
				var key = ImportKey(privateKeyBytes);
				_logger.LogDebug(
					"JWT signing key loaded from {Path}.",
					_keyFilePath);

				// Migrate to OS key store if a backend is registered.
				if (_keyStoreBackend is not null)
				{
					// The file is left in place after migration, so later starts load from the
					// store and ignore the file.
					await _keyStoreBackend.SaveAsync(privateKeyBytes, ct);
					_logger.LogInformation(
						"JWT signing key migrated from file to OS key store. The file at {Path} can be removed.",
						_keyFilePath);
				}

				return key;
			}
			catch (Exception ex)
			{
				_logger.LogWarning(
					ex,
					"Failed to load JWT signing key from {Path}. Generating a new key.",
					_keyFilePath);
			}
		}

		// 3. Generate a new key and persist to whichever store is active.
		return await GenerateAndSaveKeyAsync(ct);
	}

	/// <summary>
	/// Generates a fresh 2048-bit RSA key and persists it to the OS key store (preferred) or to a private file (when no OS key store is registered).
	/// </summary>
	private async Task<RsaSecurityKey> GenerateAndSaveKeyAsync(CancellationToken ct)
	{
		using var rsa = RSA.Create(RsaKeySize);
		var privateKeyBytes = rsa.ExportPkcs8PrivateKey();

		if (_keyStoreBackend is not null)
		{
			await _keyStoreBackend.SaveAsync(privateKeyBytes, ct);
			_logger.LogInformation("JWT signing key generated and saved to OS key store.");
		}
		else
		{
			EnsureKeyDirectory();
			// The file is created owner-only where supported, and its permissions are restricted
			// and confirmed before the key is written.
			var fileOptions = new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write };
			if (!OperatingSystem.IsWindows())
			{
				fileOptions.UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite;
			}

			await using (var stream = new FileStream(_keyFilePath, fileOptions))
			{
				SetRestrictivePermissions(_keyFilePath);
				if (!OperatingSystem.IsWindows()
					&& (File.GetUnixFileMode(_keyFilePath) & ~(UnixFileMode.UserRead | UnixFileMode.UserWrite)) != 0)
				{
					throw new UnauthorizedAccessException(
						$"Could not restrict permissions on {_keyFilePath}.");
				}

				await stream.WriteAsync(privateKeyBytes, ct);
			}
			_logger.LogInformation(
				"JWT signing key generated and saved to {Path}.", _keyFilePath);
		}

		return ImportKey(privateKeyBytes);
	}

	private static RsaSecurityKey ImportKey(byte[] pkcs8Bytes)
	{
		// The RSA instance is not disposed here because the returned RsaSecurityKey keeps using
		// it.
		var rsa = RSA.Create();
		rsa.ImportPkcs8PrivateKey(pkcs8Bytes, out _);
		return new RsaSecurityKey(rsa) { KeyId = ComputeKeyId(pkcs8Bytes) };
	}

	private void EnsureKeyDirectory()
	{
		var directory = Path.GetDirectoryName(_keyFilePath);
		if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
	}

	/// <summary>
	/// Sets restrictive file permissions on Linux (600 — owner read/write only). On Windows, the called path should reside in a directory where inheritance defaults are acceptable to the deployment topology.
	/// </summary>
	private static void SetRestrictivePermissions(string filePath)
	{
		if (!OperatingSystem.IsWindows())
		{
			try
			{
				File.SetUnixFileMode(
					filePath,
					UnixFileMode.UserRead | UnixFileMode.UserWrite);
			}
			catch (PlatformNotSupportedException)
			{
				// Platform does not support file mode changes - acceptable fallback.
			}
			catch (UnauthorizedAccessException)
			{
				// Insufficient privilege to set UNIX mode - operator must chown the path before handing the service to the service account.
			}
		}
	}

	/// <summary>
	/// Computes a stable identifier for the signing key, used as the JWT <c>kid</c> header value.
	/// </summary>
	private static string ComputeKeyId(byte[] privateKeyBytes)
	{
		// Key ID is the first 8 bytes of the SHA-256 hash of the PKCS#8 bytes as 16 lowercase hex
		// characters, so the same key always gets the same ID.
		var hash = SHA256.HashData(privateKeyBytes);
		return Convert.ToHexString(hash[..8]).ToLowerInvariant();
	}

	private static string GetDefaultKeyDirectory()
	{
		if (OperatingSystem.IsWindows())
		{
			return Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"Privetec", "ZENNEREL", "Keys");
		}

		return "/var/lib/zennerel/keys";
	}
}
