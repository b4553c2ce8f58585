using System;
using System.Security.Cryptography;
using System.Text;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// AES-256-GCM helpers for the vault tier.
/// Provides DEK generation, KEK wrapping/unwrapping, and per-credential
/// encrypt/decrypt operations.
/// </summary>
public static class VaultCrypto
{
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private const int DekSize = 32;

    // Unicode black circle; mask shows the last 3 characters of the plaintext.
    private const char MaskChar = '●';
    /// <summary>
    /// Suffix length used by MaskCredential; strings of this length or shorter are masked
    /// completely, so no characters are revealed.
    /// </summary>
    private const int MaskVisibleSuffix = 3;

    // ── DEK generation ─────────────────────────────────────────────────────

    /// <summary>
    /// Generates a random 32-byte DEK.
    /// </summary>
    public static byte[] GenerateDek()
    {
        return RandomNumberGenerator.GetBytes(DekSize);
    }

    // ── KEK operations ─────────────────────────────────────────────────────

    /// <summary>
    /// Encrypts a DEK with the supplied KEK using AES-256-GCM.
    /// AAD = tenantId + ":" + vaultEntryId.
    /// Output payload (base64): nonce(12) ‖ ciphertext(32) ‖ tag(16) = 60 bytes.
    /// </summary>
    /// <param name="dek">Raw 32-byte DEK to protect.</param>
    /// <param name="kek">Raw 32-byte KEK held in memory.</param>
    /// <param name="tenantId">Tenant identifier (part of AAD).</param>
    /// <param name="vaultEntryId">Vault entry identifier (part of AAD).</param>
    public static string EncryptDek(byte[] dek, byte[] kek, string tenantId, string vaultEntryId)
    {
        if (dek == null || dek.Length != DekSize)
            throw new ArgumentException($"DEK must be exactly {DekSize} bytes.", nameof(dek));
        if (kek == null || kek.Length != DekSize)
            throw new ArgumentException($"KEK must be exactly {DekSize} bytes.", nameof(kek));
        if (string.IsNullOrEmpty(tenantId))
            throw new ArgumentException("tenantId must not be empty.", nameof(tenantId));
        if (string.IsNullOrEmpty(vaultEntryId))
            throw new ArgumentException("vaultEntryId must not be empty.", nameof(vaultEntryId));

        // A new random nonce per call; reusing a nonce under the same KEK would break GCM, so it
        // is never taken from the caller.
        byte[] nonce   = RandomNumberGenerator.GetBytes(NonceSize);
        byte[] cipher  = new byte[DekSize];
        byte[] tag     = new byte[TagSize];
        byte[] aad     = BuildAad(tenantId, vaultEntryId);

        using var gcm = new AesGcm(kek, TagSize);
        gcm.Encrypt(nonce, dek, cipher, tag, aad);

        // 12 + 32 + 16 = 60 bytes, encoded as an 80-character base64 string.
        return BuildPayload(nonce, cipher, tag);
    }

    /// <summary>
    /// Decrypts a DEK that was protected by <see cref="EncryptDek"/>.
    /// Expected input payload (base64): nonce(12) ‖ ciphertext(32) ‖ tag(16) = 60 bytes.
    /// </summary>
    /// <param name="encryptedDek">Base64 ciphertext payload.</param>
    /// <param name="kek">Raw 32-byte KEK held in memory.</param>
    /// <param name="tenantId">Tenant identifier (part of AAD).</param>
    /// <param name="vaultEntryId">Vault entry identifier (part of AAD).</param>
    public static byte[] DecryptDek(string encryptedDek, byte[] kek, string tenantId, string vaultEntryId)
    {
        if (string.IsNullOrEmpty(encryptedDek))
            throw new ArgumentException("encryptedDek must not be empty.", nameof(encryptedDek));
        if (kek == null || kek.Length != DekSize)
            throw new ArgumentException($"KEK must be exactly {DekSize} bytes.", nameof(kek));
        if (string.IsNullOrEmpty(tenantId))
            throw new ArgumentException("tenantId must not be empty.", nameof(tenantId));
        if (string.IsNullOrEmpty(vaultEntryId))
            throw new ArgumentException("vaultEntryId must not be empty.", nameof(vaultEntryId));

        var (nonce, cipher, tag) = ParsePayload(encryptedDek);
        // GCM ciphertext length equals plaintext length, so the output buffer is sized from the
        // parsed ciphertext: 32 bytes for a well-formed wrapped DEK.
        byte[] plaintext = new byte[cipher.Length];
        byte[] aad       = BuildAad(tenantId, vaultEntryId);

        using var gcm = new AesGcm(kek, TagSize);
        // Must receive the same tenantId and vaultEntryId used in EncryptDek, because they form
        // the AAD; moving a wrapped DEK to another tenant or entry makes the tag check throw.
        gcm.Decrypt(nonce, cipher, tag, plaintext, aad);

        return plaintext;
    }

    // ── Credential operations ──────────────────────────────────────────────

    /// <summary>
    /// Encrypts a plaintext credential with a raw 32-byte DEK.
    /// AAD = vaultEntryId + ":" + dekId.
    /// Output payload (base64): nonce(12) ‖ ciphertext(n) ‖ tag(16).
    /// </summary>
    /// <param name="plaintext">The credential string to encrypt.</param>
    /// <param name="dek">Raw 32-byte DEK.</param>
    /// <param name="vaultEntryId">Vault entry identifier (part of AAD).</param>
    /// <param name="dekId">DEK identifier (part of AAD).</param>
    public static string EncryptCredential(string plaintext, byte[] dek, string vaultEntryId, string dekId)
    {
        // Empty strings are accepted and produce a 28-byte payload; only null is rejected.
        if (plaintext == null)
            throw new ArgumentNullException(nameof(plaintext));
        if (dek == null || dek.Length != DekSize)
            throw new ArgumentException($"DEK must be exactly {DekSize} bytes.", nameof(dek));
        if (string.IsNullOrEmpty(vaultEntryId))
            throw new ArgumentException("vaultEntryId must not be empty.", nameof(vaultEntryId));
        if (string.IsNullOrEmpty(dekId))
            throw new ArgumentException("dekId must not be empty.", nameof(dekId));

        byte[] plain   = Encoding.UTF8.GetBytes(plaintext);
        byte[] nonce   = RandomNumberGenerator.GetBytes(NonceSize);
        byte[] cipher  = new byte[plain.Length];
        byte[] tag     = new byte[TagSize];
        // This AAD binds the ciphertext to its entry and to the DEK identifier, not to the tenant;
        // the tenant binding sits on the wrapped DEK.
        byte[] aad     = BuildAad(vaultEntryId, dekId);

        using var gcm = new AesGcm(dek, TagSize);
        gcm.Encrypt(nonce, plain, cipher, tag, aad);

        // Payload size is 28 + UTF-8 byte count; a 3-byte credential gives 31 bytes, i.e. 44
        // base64 characters.
        return BuildPayload(nonce, cipher, tag);
    }

    /// <summary>
    /// Decrypts a credential that was produced by <see cref="EncryptCredential"/>.
    /// AAD = vaultEntryId + ":" + dekId.
    /// The DEK buffer is zeroed before this method returns (success or failure)
    /// to minimise in-memory key exposure.
    /// Expected input payload (base64): nonce(12) ‖ ciphertext(n) ‖ tag(16).
    /// </summary>
    /// <param name="ciphertextB64">Base64 ciphertext payload.</param>
    /// <param name="dek">Raw 32-byte DEK (zeroed on return).</param>
    /// <param name="vaultEntryId">Vault entry identifier (part of AAD).</param>
    /// <param name="dekId">DEK identifier (part of AAD).</param>
    public static string DecryptCredential(string ciphertextB64, byte[] dek, string vaultEntryId, string dekId)
    {
        if (string.IsNullOrEmpty(ciphertextB64))
            throw new ArgumentException("ciphertextB64 must not be empty.", nameof(ciphertextB64));
        if (dek == null || dek.Length != DekSize)
            throw new ArgumentException($"DEK must be exactly {DekSize} bytes.", nameof(dek));
        if (string.IsNullOrEmpty(vaultEntryId))
            throw new ArgumentException("vaultEntryId must not be empty.", nameof(vaultEntryId));
        if (string.IsNullOrEmpty(dekId))
            throw new ArgumentException("dekId must not be empty.", nameof(dekId));

        try
        {
            var (nonce, cipher, tag) = ParsePayload(ciphertextB64);
            byte[] plain = new byte[cipher.Length];
            byte[] aad   = BuildAad(vaultEntryId, dekId);

            using var gcm = new AesGcm(dek, TagSize);
            // A wrong key, altered bytes or a different vaultEntryId/dekId pair fails the tag
            // check and throws a CryptographicException, so no plaintext is returned.
            gcm.Decrypt(nonce, cipher, tag, plain, aad);

            return Encoding.UTF8.GetString(plain);
        }
        finally
        {
            // Zero the DEK buffer regardless of outcome.
            CryptographicOperations.ZeroMemory(dek);
        }
    }

    // ── Masking helper ─────────────────────────────────────────────────────

    /// <summary>
    /// Returns a masked representation of a plaintext credential:
    /// all characters replaced with the Unicode black circle character '●',
    /// except the last 3 characters which are kept visible.
    /// For credentials of 3 characters or fewer, returns the full string masked with '●'.
    /// For empty input, returns empty string; null input throws.
    /// </summary>
    public static string MaskCredential(string plaintext)
    {
        if (plaintext == null)
            throw new ArgumentNullException(nameof(plaintext));

        if (plaintext.Length == 0)
            return string.Empty;

        // Short values are masked in full, so a three-character secret is never shown in clear.
        if (plaintext.Length <= MaskVisibleSuffix)
            return new string(MaskChar, plaintext.Length);

        // Length counts UTF-16 code units. Example: "secret42" has length 8, giving 5 mask
        // characters followed by "t42".
        int maskedLen = plaintext.Length - MaskVisibleSuffix;
        string masked = new string(MaskChar, maskedLen);
        string visible = plaintext[maskedLen..];

        return masked + visible;
    }

    // ── Private helpers ────────────────────────────────────────────────────

    private static byte[] BuildAad(string part1, string part2)
    {
        // The ":" separator is placed between the parts; encryption and decryption must build it
        // identically or the tag check fails.
        return Encoding.UTF8.GetBytes(part1 + ":" + part2);
    }

    private static string BuildPayload(byte[] nonce, byte[] ciphertext, byte[] tag)
    {
        byte[] payload = new byte[nonce.Length + ciphertext.Length + tag.Length];
        nonce.CopyTo(payload, 0);
        ciphertext.CopyTo(payload, nonce.Length);
        tag.CopyTo(payload, nonce.Length + ciphertext.Length);
        return Convert.ToBase64String(payload);
    }

    /// <summary>
    /// Splits the raw payload into its three components:
    /// nonce (first 12 bytes), ciphertext (middle), tag (last 16 bytes).
    /// </summary>
    /// <exception cref="FormatException">Thrown when base64Payload is not valid base64 or is too short.</exception>
    private static (byte[] nonce, byte[] ciphertext, byte[] tag) ParsePayload(string base64Payload)
    {
        byte[] data;
        try
        {
            data = Convert.FromBase64String(base64Payload);
        }
        catch (FormatException ex)
        {
            // Re-thrown with a vault-specific message while keeping the original as the inner
            // exception.
            throw new FormatException("Vault ciphertext payload is not valid base64: " + ex.Message, ex);
        }

        // Anything shorter cannot hold both a nonce and a tag, so it is rejected here before
        // AesGcm sees it.
        const int minSize = NonceSize + TagSize; // 28 bytes minimum (empty plaintext)
        if (data.Length < minSize)
            throw new FormatException(
                $"Vault ciphertext payload is too short ({data.Length} bytes). " +
                $"Expected at least {minSize} bytes.");

        byte[] nonce      = data[..NonceSize];
        byte[] tag        = data[^TagSize..];
        // The slice between nonce and tag is the ciphertext; with a 28-byte payload it is empty,
        // which is valid and decrypts to an empty credential.
        byte[] ciphertext = data[NonceSize..^TagSize];

        return (nonce, ciphertext, tag);
    }
}
