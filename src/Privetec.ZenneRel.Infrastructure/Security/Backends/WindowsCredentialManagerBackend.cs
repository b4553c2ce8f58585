/*
 * Stores and retrieves secret bytes as generic credentials in the Windows Credential Manager by
 * calling advapi32 through P/Invoke. The base class calls Read, Write and Remove with a secret
 * name, and that name becomes the credential's target name. Read copies the blob out of the buffer
 * the system returns and always frees that buffer with CredFree. Write places the secret in
 * unmanaged memory for the length of the CredWrite call. A credential that does not exist is not
 * an error: Read returns null and Remove does nothing. The two sealed subclasses differ from the
 * default only in the name they pass to the base class.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Privetec.ZenneRel.Infrastructure.Security.Backends;

/// <summary>
/// Windows CEK backend: keeps the key as a generic credential in the Windows Credential Manager,
/// persisted for the local machine under the service account (advapi32 CredRead / CredWrite / CredDelete).
/// </summary>
public class WindowsCredentialManagerBackend : OsKeyStoreBackend
{
	private const int CredTypeGeneric = 1;
	private const int CredPersistLocalMachine = 2;
	/// <summary>
	/// The Win32 error code checked after CredRead and CredDelete, so that a missing credential is
	/// told apart from a real failure.
	/// </summary>
	private const int ErrorNotFound = 1168;

	public WindowsCredentialManagerBackend() : this("Privetec.ZenneRel:CEK") { }

	/// <summary>
	/// Subclasses use this constructor to keep a different key under their own name.
	/// </summary>
	protected WindowsCredentialManagerBackend(string name) : base(name) { }

	/// <summary>
	/// Field order and types must match the native CREDENTIALW layout, because CredRead's buffer is
	/// read with PtrToStructure and CredWrite receives this struct. Reordering, adding or retyping
	/// a field shifts every field after it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct Credential
	{
		public int Flags;
		public int Type;
		public string TargetName;
		public string? Comment;
		/// <summary>
		/// The native FILETIME is eight bytes, so a long keeps the fields that follow at the right
		/// offsets.
		/// </summary>
		public long LastWritten;
		public int CredentialBlobSize;
		public nint CredentialBlob;
		public int Persist;
		public int AttributeCount;
		public nint Attributes;
		public string? TargetAlias;
		public string? UserName;
	}

	[DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern bool CredRead(string target, int type, int flags, out nint credential);

	[DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern bool CredWrite(ref Credential credential, int flags);

	[DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern bool CredDelete(string target, int type, int flags);

	[DllImport("advapi32.dll")]
	private static extern void CredFree(nint buffer);

	protected override byte[]? Read(string secretName)
	{
		if (!CredRead(secretName, CredTypeGeneric, 0, out var handle))
		{
			// The last error is read right after the call, before any other P/Invoke can overwrite
			// it.
			if (Marshal.GetLastPInvokeError() == ErrorNotFound) return null;
			throw Failure("read", secretName);
		}
		try
		{
			var credential = Marshal.PtrToStructure<Credential>(handle);
			// The blob size decides the array length, so an empty credential yields a zero-length
			// array rather than null.
			var bytes = new byte[credential.CredentialBlobSize];
			Marshal.Copy(credential.CredentialBlob, bytes, 0, bytes.Length);
			return bytes;
		}
		finally
		{
			// The buffer belongs to the Credential Manager, so it goes back through CredFree and
			// not through Marshal. The bytes have already been copied out by this point.
			CredFree(handle);
		}
	}

	protected override void Write(string secretName, byte[] secret)
	{
		// The unmanaged buffer exists only for the CredWrite call, and the finally block frees it
		// whether the write succeeds or throws.
		var blob = Marshal.AllocHGlobal(secret.Length);
		try
		{
			Marshal.Copy(secret, 0, blob, secret.Length);
			var credential = new Credential
			{
				Type = CredTypeGeneric,
				TargetName = secretName,
				CredentialBlobSize = secret.Length,
				CredentialBlob = blob,
				Persist = CredPersistLocalMachine,
				UserName = Environment.UserName
			};
			// CredWrite creates the credential or replaces an existing one with the same target
			// name and type.
			if (!CredWrite(ref credential, 0)) throw Failure("write", secretName);
		}
		finally
		{
			Marshal.FreeHGlobal(blob);
		}
	}

	protected override void Remove(string secretName)
	{
		// Deleting a credential that is already gone counts as success, so Remove can safely be
		// called again.
		if (!CredDelete(secretName, CredTypeGeneric, 0) && Marshal.GetLastPInvokeError() != ErrorNotFound)
			throw Failure("delete", secretName);
	}

	/// <summary>
	/// This must run straight after the failed call, because it takes its message from the last
	/// P/Invoke error.
	/// </summary>
	private static CryptographicException Failure(string operation, string secretName) =>
		new($"Credential Manager {operation} of '{secretName}' failed: {Marshal.GetLastPInvokeErrorMessage()}");
}

/// <summary>Windows backend for the JWT signing key (PKCS#8 bytes) in the Credential Manager.</summary>
public sealed class WindowsJwtKeyBackend() : WindowsCredentialManagerBackend("Privetec.ZenneRel:JwtSigningKey");

/// <summary>Windows per-tenant KEK backend: one generic credential per tenant.</summary>
public sealed class WindowsKekKeyStoreBackend() : WindowsCredentialManagerBackend("Privetec.ZenneRel:KEK");
