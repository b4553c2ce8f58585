using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Infrastructure.Security.Backends;

namespace Privetec.ZenneRel.Tests.Infrastructure;

public sealed class SecurityTests
{
    [Fact]
    public void PasswordHasher_verifies_its_hash_and_flags_other_costs()
    {
        var hash = PasswordHasher.HashPassword("S3cret!pass");

        Assert.StartsWith("$argon2id$v=19$m=65536,t=3,p=1$", hash);
        Assert.True(PasswordHasher.VerifyPassword("S3cret!pass", hash));
        Assert.False(PasswordHasher.VerifyPassword("S3cret!pasS", hash));
        Assert.False(PasswordHasher.VerifyPassword("S3cret!pass", "not a phc string"));
        Assert.False(PasswordHasher.NeedsRehash(hash));
        Assert.True(PasswordHasher.NeedsRehash(hash.Replace("m=65536", "m=19456")));
        Assert.True(PasswordHasher.NeedsRehash("not a phc string"));

        // A hash stored under other costs verifies with its own m, t and p.
        var salt = new byte[16];
        using var argon2 = new Konscious.Security.Cryptography.Argon2id(Encoding.UTF8.GetBytes("S3cret!pass"))
            { Salt = salt, MemorySize = 19456, Iterations = 2, DegreeOfParallelism = 1 };
        var older = $"$argon2id$v=19$m=19456,t=2,p=1${Convert.ToBase64String(salt).TrimEnd('=')}${Convert.ToBase64String(argon2.GetBytes(32)).TrimEnd('=')}";
        Assert.True(PasswordHasher.VerifyPassword("S3cret!pass", older));
    }

    // RFC 6238 appendix B, SHA-1 seed; the 6-digit code is the last six digits of the 8-digit vector.
    private static readonly byte[] RfcSecret = Encoding.ASCII.GetBytes("12345678901234567890");

    [Fact]
    public void Totp_matches_rfc6238_and_accepts_one_window_of_skew()
    {
        Assert.Equal("287082", TotpService.ComputeCode(RfcSecret, DateTimeOffset.FromUnixTimeSeconds(59)));
        Assert.Equal("081804", TotpService.ComputeCode(RfcSecret, DateTimeOffset.FromUnixTimeSeconds(1111111109)));

        var now = DateTimeOffset.FromUnixTimeSeconds(1111111109);
        var code = TotpService.ComputeCode(RfcSecret, now);
        Assert.True(TotpService.ValidateCode(RfcSecret, code, now.AddSeconds(30), "u1", []));
        Assert.False(TotpService.ValidateCode(RfcSecret, code, now.AddSeconds(90), "u1", []));
        Assert.False(TotpService.ValidateCode(RfcSecret, "000000", now, "u1", []));
    }

    [Fact]
    public async Task Totp_replay_store_accepts_a_code_once_per_user()
    {
        var now = DateTimeOffset.UtcNow;
        var code = TotpService.ComputeCode(RfcSecret, now);
        var used = new HashSet<string>();
        Assert.True(TotpService.ValidateCode(RfcSecret, code, now, "u1", used));
        Assert.False(TotpService.ValidateCode(RfcSecret, code, now, "u1", used));
        Assert.True(TotpService.ValidateCode(RfcSecret, code, now, "u2", used));

        var store = new ConcurrentDictionary<string, bool>();
        Task<bool> TryMarkUsed(string key) => Task.FromResult(store.TryAdd(key, true));
        Assert.True(await TotpService.ValidateCodeAsync(RfcSecret, code, now, "u1", TryMarkUsed));
        Assert.False(await TotpService.ValidateCodeAsync(RfcSecret, code, now, "u1", TryMarkUsed));
    }

    [Fact]
    public void VaultCrypto_round_trips_through_the_wrapped_dek_and_refuses_a_wrong_key()
    {
        var kek = RandomNumberGenerator.GetBytes(32);
        var dek = VaultCrypto.GenerateDek();
        var wrapped = VaultCrypto.EncryptDek(dek, kek, "tenant-a", "entry-1");
        var secret = VaultCrypto.EncryptCredential("P@ssw0rd-42", dek, "entry-1", "dek-1");

        var unwrapped = VaultCrypto.DecryptDek(wrapped, kek, "tenant-a", "entry-1");
        Assert.Equal("P@ssw0rd-42", VaultCrypto.DecryptCredential(secret, unwrapped, "entry-1", "dek-1"));

        Assert.ThrowsAny<CryptographicException>(() =>
            VaultCrypto.DecryptDek(wrapped, RandomNumberGenerator.GetBytes(32), "tenant-a", "entry-1"));
        Assert.ThrowsAny<CryptographicException>(() => VaultCrypto.DecryptDek(wrapped, kek, "tenant-b", "entry-1"));
        Assert.ThrowsAny<CryptographicException>(() =>
            VaultCrypto.DecryptCredential(secret, VaultCrypto.DecryptDek(wrapped, kek, "tenant-a", "entry-1"), "entry-1", "dek-2"));
    }

    [Fact]
    public void VaultCrypto_masks_all_but_the_last_three_characters()
    {
        Assert.Equal("●●●●●t42", VaultCrypto.MaskCredential("secret42"));
        Assert.Equal("●●●", VaultCrypto.MaskCredential("abc"));
        Assert.Equal("", VaultCrypto.MaskCredential(""));
    }

    [Fact]
    public void LicenseTokenParser_refuses_malformed_and_unverified_tokens()
    {
        using var verifying = RSA.Create(2048);
        var verifyKey = new RsaSecurityKey(verifying);

        Assert.Throws<LicenseTokenException>(() => LicenseTokenParser.Parse("", verifyKey));
        Assert.Throws<LicenseTokenException>(() => LicenseTokenParser.Parse("not-a-token", verifyKey));

        // Signed by a key the parser was not given: the signature must not verify.
        using var other = RSA.Create(2048);
        var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            claims: [new("tier", "enterprise"), new("max_users", "10"), new("max_resources", "10")],
            signingCredentials: new SigningCredentials(new RsaSecurityKey(other), SecurityAlgorithms.RsaSha256)));
        Assert.Throws<LicenseTokenException>(() => LicenseTokenParser.Parse(token, verifyKey));

        // The vendor's public key is not shipped here, so the embedded-key path refuses every token.
        Assert.ThrowsAny<Exception>(() => LicenseTokenParser.Parse(token));
    }

    [Fact]
    public async Task KekManager_keeps_tenant_keys_in_the_kernel_keyring()
    {
        var tenant = "test-" + Guid.NewGuid().ToString("N");
        var created = (await KekManager.Create(NullLogger<KekManager>.Instance).GetOrCreateKekAsync(tenant)).ToArray();

        // A second manager (a restarted process) finds the same key in the keyring.
        var second = KekManager.Create(NullLogger<KekManager>.Instance);
        Assert.Equal(created, await second.GetKekAsync(tenant));

        await second.DeleteKekAsync(tenant);
        await Assert.ThrowsAsync<KekNotFoundException>(() => KekManager.Create(NullLogger<KekManager>.Instance).GetKekAsync(tenant));
    }

    [Fact]
    public async Task Concurrent_KEK_rotations_leave_the_store_and_the_cache_with_the_same_key()
    {
        // The first rotation's save is stored at once but returns late, so the second one's save lands after it.
        var backend = new SlowFirstSaveBackend();
        var manager = new KekManager(backend, NullLogger<KekManager>.Instance);
        await Task.WhenAll(manager.RotateKekAsync("t1"), manager.RotateKekAsync("t1"));
        Assert.Equal(backend.Stored, await manager.GetKekAsync("t1"));
    }

    private sealed class SlowFirstSaveBackend : IKekKeyStoreBackend
    {
        private int _saves;
        public byte[]? Stored { get; private set; }
        public Task<byte[]?> TryLoadAsync(string tenantId, CancellationToken ct) => Task.FromResult(Stored?.ToArray());
        public async Task SaveAsync(string tenantId, byte[] rawKekBytes, CancellationToken ct)
        {
            Stored = rawKekBytes;
            if (Interlocked.Increment(ref _saves) == 1) await Task.Delay(200, ct);
        }
        public Task DeleteAsync(string tenantId, CancellationToken ct) => Task.CompletedTask;
    }
}
