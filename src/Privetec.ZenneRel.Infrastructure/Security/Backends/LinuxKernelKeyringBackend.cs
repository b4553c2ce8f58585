using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Privetec.ZenneRel.Infrastructure.Security.Backends;

/// <summary>
/// Linux CEK backend: keeps the key as a "user" key in the service account's kernel keyring (the
/// user keyring, keyutils(7)), through libkeyutils.
/// </summary>
public class LinuxKernelKeyringBackend : OsKeyStoreBackend
{
	private const string Lib = "libkeyutils.so.1";
	private const string KeyType = "user";
	private const int UserKeyring = -4; // KEY_SPEC_USER_KEYRING

	public LinuxKernelKeyringBackend() : this("zennerel:cek") { }

	protected LinuxKernelKeyringBackend(string name) : base(name) { }

	[DllImport(Lib, SetLastError = true)]
	private static extern int add_key(string type, string description, byte[] payload, nint plen, int keyring);

	[DllImport(Lib, SetLastError = true)]
	private static extern long keyctl_search(int keyring, string type, string description, int destKeyring);

	[DllImport(Lib, SetLastError = true)]
	private static extern long keyctl_read_alloc(int key, out nint buffer);

	[DllImport(Lib, SetLastError = true)]
	private static extern long keyctl_unlink(int key, int keyring);

	protected override byte[]? Read(string secretName)
	{
		var key = Find(secretName);
		if (key is null) return null;

		var length = keyctl_read_alloc(key.Value, out var buffer);
		if (length < 0) throw Failure("read", secretName);
		try
		{
			var bytes = new byte[length];
			Marshal.Copy(buffer, bytes, 0, (int)length);
			return bytes;
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
	}

	/// <summary>add_key replaces the payload of a key already stored under the same description.</summary>
	protected override void Write(string secretName, byte[] secret)
	{
		if (add_key(KeyType, secretName, secret, secret.Length, UserKeyring) < 0)
			throw Failure("write", secretName);
	}

	protected override void Remove(string secretName)
	{
		var key = Find(secretName);
		if (key is not null && keyctl_unlink(key.Value, UserKeyring) < 0)
			throw Failure("unlink", secretName);
	}

	private static int? Find(string secretName)
	{
		var key = keyctl_search(UserKeyring, KeyType, secretName, 0);
		if (key >= 0) return (int)key;

		const int ENOKEY = 126, EKEYEXPIRED = 127, EKEYREVOKED = 128;
		if (Marshal.GetLastPInvokeError() is ENOKEY or EKEYEXPIRED or EKEYREVOKED) return null;
		throw Failure("search", secretName);
	}

	private static CryptographicException Failure(string operation, string secretName) =>
		new($"Kernel keyring {operation} of '{secretName}' failed: {Marshal.GetLastPInvokeErrorMessage()}");
}

/// <summary>Linux backend for the JWT signing key (PKCS#8 bytes) in the kernel keyring.</summary>
public sealed class LinuxJwtKeyBackend() : LinuxKernelKeyringBackend("zennerel:jwt-signing-key");

/// <summary>Linux per-tenant KEK backend: one kernel keyring key per tenant.</summary>
public sealed class LinuxKekKeyringBackend() : LinuxKernelKeyringBackend("zennerel:kek");
