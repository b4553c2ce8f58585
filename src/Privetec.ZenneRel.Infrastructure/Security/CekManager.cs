using System.Security.Cryptography;
using System.Text;

using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Thrown when no CEK is found in the OS key store at startup.
/// Run the zennerel-config-encrypt script with --init-cek.
/// </summary>
public sealed class CekNotFoundException : Exception
{
	public CekNotFoundException()
		: base("No Configuration Encryption Key (CEK) was found in the OS key store. " +
			   "Run 'scripts/zennerel-config-encrypt.ps1 --init-cek' (Windows) or " +
			   "'scripts/zennerel-config-encrypt.sh --init-cek' (Linux) to initialise the CEK.")
	{
	}

	public CekNotFoundException(string detail)
		: base($"No Configuration Encryption Key (CEK) was found in the OS key store: {detail} " +
			   "Run 'scripts/zennerel-config-encrypt.ps1 --init-cek' to initialise the CEK.")
	{
	}

	public CekNotFoundException(string detail, Exception inner)
		: base($"Failed to load Configuration Encryption Key (CEK) from OS key store: {detail}", inner)
	{
	}
}

/// <summary>
/// Thrown when a config value appears to be encrypted but decryption fails.
/// Most likely cause: CEK changed since zennerel.config was last encrypted.
/// </summary>
public sealed class ConfigDecryptionException : Exception
{
	public string ConfigKey { get; }

	public ConfigDecryptionException(string configKey, string reason)
		: base($"Failed to decrypt configuration value for key '{configKey}': {reason}")
	{
		ConfigKey = configKey;
	}

	public ConfigDecryptionException(string configKey, Exception inner)
		: base($"Failed to decrypt configuration value for key '{configKey}'. " +
			   "Verify the CEK has not been rotated without re-encrypting zennerel.config.", inner)
	{
		ConfigKey = configKey;
	}
}

/// <summary>
/// Default <see cref="ICekManager"/> implementation.
/// Reads the CEK from the OS key store using the platform-appropriate backend.
/// </summary>
public sealed class CekManager : ICekManager
{
	private const int CekSizeBytes = 32; // AES-256 key

	private readonly Backends.ICekKeyStoreBackend _backend;
	private readonly ILogger<CekManager> _logger;

	// Pinned heap allocation (POH) — stable GC address enforced by the CLR.
	private byte[]? _pinnedCek;
	private bool _initialised;

	public CekManager(
		Backends.ICekKeyStoreBackend backend,
		ILogger<CekManager> logger)
	{
		_backend = backend;
		_logger = logger;
	}

	/// <summary>
	/// Creates a CekManager using the platform-appropriate backend.
	/// </summary>
	public static CekManager Create(ILogger<CekManager> logger)
	{
		var backend = OperatingSystem.IsWindows()
			? (Backends.ICekKeyStoreBackend)new Backends.WindowsCredentialManagerBackend()
			: new Backends.LinuxKernelKeyringBackend();

		return new CekManager(backend, logger);
	}

	public bool IsInitialised => _initialised;

	public async Task InitialiseAsync(CancellationToken ct = default)
	{
		_logger.LogDebug("CekManager: loading CEK from OS key store.");

		var rawCek = await _backend.TryLoadAsync(ct);
		if (rawCek is null)
			throw new CekNotFoundException($"OS: {(OperatingSystem.IsWindows() ? "Windows Credential Manager" : "Linux kernel keyring")}");

		// A key of any other length is rejected and zeroed before throwing, so a wrong-sized
		// secret never stays in memory.
		if (rawCek.Length != CekSizeBytes)
		{
			CryptographicOperations.ZeroMemory(rawCek);
			throw new CekNotFoundException(
				$"CEK has unexpected length {rawCek.Length} bytes (expected {CekSizeBytes}). " +
				$"Re-initialise the CEK using the zennerel-config-encrypt script.");
		}

		// Pin the CEK so the GC cannot move or copy it.
		// POH (Pinned Object Heap) guarantees a stable native address.
		_pinnedCek = GC.AllocateArray<byte>(CekSizeBytes, pinned: true);
		// The raw buffer is zeroed after copying so only the pinned copy holds the key.
		rawCek.CopyTo(_pinnedCek, 0);
		CryptographicOperations.ZeroMemory(rawCek);

		_initialised = true;
		_logger.LogInformation("CekManager: CEK loaded successfully.");
	}
	/// <summary>
	/// Returns the pinned array itself, not a copy; callers must not modify or zero it, and it is
	/// zeroed by ZeroCek and RotateCekAsync.
	/// </summary>
	public byte[] GetCek()
	{
		if (!_initialised || _pinnedCek is null)
			throw new InvalidOperationException(
				"CekManager has not been initialised. Call InitialiseAsync() before calling GetCek().");

		return _pinnedCek;
	}

	public async Task RotateCekAsync(CancellationToken ct = default)
	{
		_logger.LogInformation("CekManager: rotating CEK.");

		// Generate a fresh 256-bit CEK.
		var newCek = RandomNumberGenerator.GetBytes(CekSizeBytes);

		// The new key is saved before the in-memory key is replaced, so a failed save leaves the
		// old key loaded and usable.
		await _backend.SaveAsync(newCek, ct);

		// Zero the old pinned CEK before replacing.
		if (_pinnedCek is not null)
			CryptographicOperations.ZeroMemory(_pinnedCek);

		// A new pinned array is allocated, so callers still holding the old array see zeros after
		// rotation.
		_pinnedCek = GC.AllocateArray<byte>(CekSizeBytes, pinned: true);
		newCek.CopyTo(_pinnedCek, 0);
		CryptographicOperations.ZeroMemory(newCek);

		// Rotation also initialises the manager, so GetCek works after RotateCekAsync even without
		// InitialiseAsync.
		_initialised = true;

		_logger.LogInformation(
			"CekManager: CEK rotated. Re-encrypt zennerel.config ENC:AES256GCM: values.");
	}

	/// <summary>
	/// Safe to call repeatedly; afterwards GetCek throws until the key is loaded or rotated again.
	/// </summary>
	public void ZeroCek()
	{
		if (_pinnedCek is not null)
		{
			CryptographicOperations.ZeroMemory(_pinnedCek);
			_pinnedCek = null;
		}

		_initialised = false;
		_logger.LogDebug("CekManager: CEK zeroed from memory.");
	}

	// -------------------------------------------------------------------------
	// Static factory methods for use by the zennerel-config-encrypt CLI tool.
	// -------------------------------------------------------------------------

	/// <summary>
	/// Initialises the CEK: generates a random AES-256 key and stores it in the
	/// OS key store via the platform-appropriate backend.
	/// Called by <c>zennerel-config-encrypt --init-cek</c>.
	/// </summary>
	public static async Task InitialiseCekInKeyStoreAsync(
		ILogger<CekManager> logger,
		CancellationToken ct = default)
	{
		var backend = OperatingSystem.IsWindows()
			? (Backends.ICekKeyStoreBackend)new Backends.WindowsCredentialManagerBackend()
			: new Backends.LinuxKernelKeyringBackend();

		var newCek = RandomNumberGenerator.GetBytes(CekSizeBytes);
		try
		{
			await backend.SaveAsync(newCek, ct);
			logger.LogInformation("CekManager: new CEK generated and stored in OS key store.");
		}
		finally
		{
			CryptographicOperations.ZeroMemory(newCek);
		}
	}

	/// <summary>
	/// Encrypts a plaintext string using AES-256-GCM with the current CEK.
	/// Returns a <c>ENC:AES256GCM:{base64}</c> string suitable for storing in zennerel.config.
	/// Called by <c>zennerel-config-encrypt --encrypt</c>.
	/// </summary>
	public static async Task<string> EncryptConfigValueAsync(
		string plaintext,
		string configKeyPath,
		ILogger<CekManager> logger,
		CancellationToken ct = default)
	{
		var backend = OperatingSystem.IsWindows()
			? (Backends.ICekKeyStoreBackend)new Backends.WindowsCredentialManagerBackend()
			: new Backends.LinuxKernelKeyringBackend();

		// Unlike InitialiseAsync, the loaded key's length is not checked here; AesGcm accepts 16,
		// 24 or 32 byte keys.
		var cek = await backend.TryLoadAsync(ct);
		if (cek is null)
			throw new CekNotFoundException("Run --init-cek first.");

		try
		{
			var nonce = RandomNumberGenerator.GetBytes(12);
			var plaintextBytes = Encoding.UTF8.GetBytes(plaintext);
			var ciphertextBytes = new byte[plaintextBytes.Length];
			var tag = new byte[16];
			// The config key path is bound as associated data, so a value decrypts only under the
			// same path it was encrypted for.
			var aad = Encoding.UTF8.GetBytes(configKeyPath);

			using var aesGcm = new AesGcm(cek, tagSizeInBytes: 16);
			aesGcm.Encrypt(nonce, plaintextBytes, ciphertextBytes, tag, aad);

			// Wire format: nonce (12) + ciphertext + tag (16), base64-encoded.
			var combined = new byte[nonce.Length + ciphertextBytes.Length + tag.Length];
			nonce.CopyTo(combined, 0);
			ciphertextBytes.CopyTo(combined, nonce.Length);
			tag.CopyTo(combined, nonce.Length + ciphertextBytes.Length);

			return $"ENC:AES256GCM:{Convert.ToBase64String(combined)}";
		}
		finally
		{
			CryptographicOperations.ZeroMemory(cek);
		}
	}
}
