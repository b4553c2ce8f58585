namespace Privetec.ZenneRel.Infrastructure.Security.Backends;

/// <summary>
/// What the OS key-store backends share: the CEK or the JWT signing key is stored under one fixed
/// name, a tenant's KEK under that name followed by the tenant id. Each platform's subclass reads,
/// writes and removes a named secret in its own store.
/// </summary>
public abstract class OsKeyStoreBackend(string name) : ICekKeyStoreBackend, IKekKeyStoreBackend
{
	/// <summary>The secret stored under <paramref name="secretName"/>, or <c>null</c> when there is none.</summary>
	protected abstract byte[]? Read(string secretName);

	/// <summary>Stores the secret, replacing any earlier one under that name.</summary>
	protected abstract void Write(string secretName, byte[] secret);

	/// <summary>Removes the secret; a missing one is not an error.</summary>
	protected abstract void Remove(string secretName);

	private string TenantName(string tenantId) => $"{name}:{tenantId}";

	public Task<byte[]?> TryLoadAsync(CancellationToken ct) => Task.FromResult(Read(name));

	public Task SaveAsync(byte[] rawCekBytes, CancellationToken ct)
	{
		Write(name, rawCekBytes);
		return Task.CompletedTask;
	}

	public Task DeleteAsync(CancellationToken ct)
	{
		Remove(name);
		return Task.CompletedTask;
	}

	public Task<byte[]?> TryLoadAsync(string tenantId, CancellationToken ct) => Task.FromResult(Read(TenantName(tenantId)));

	public Task SaveAsync(string tenantId, byte[] rawKekBytes, CancellationToken ct)
	{
		Write(TenantName(tenantId), rawKekBytes);
		return Task.CompletedTask;
	}

	public Task DeleteAsync(string tenantId, CancellationToken ct)
	{
		Remove(TenantName(tenantId));
		return Task.CompletedTask;
	}
}
