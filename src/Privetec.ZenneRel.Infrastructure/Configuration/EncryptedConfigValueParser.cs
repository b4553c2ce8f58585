/*
 * Turns raw configuration strings into usable values. Unprefixed strings pass through unchanged,
 * and ENC:PLAINTEXT: values lose their prefix. ENC:AES256GCM: values are Base64-decoded and
 * decrypted with AES-GCM, using the key from ICekManager. The two static helpers let callers test
 * a value's prefix before calling Parse, for example to learn whether a key will be needed.
 * Malformed Base64, short payloads and failed authentication surface as ConfigDecryptionException,
 * which carries the key path.
 */
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Security;

namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class EncryptedConfigValueParser
{
    private const string PlaintextPrefix = "ENC:PLAINTEXT:";
    private const string Aes256GcmPrefix = "ENC:AES256GCM:";
    private const string EncPrefix = "ENC:";
    private const int NonceSize = 12;
    private const int TagSize = 16;

    private readonly ICekManager _cekManager;
    private readonly ILogger<EncryptedConfigValueParser> _logger;

    public EncryptedConfigValueParser(ICekManager cekManager, ILogger<EncryptedConfigValueParser> logger)
    {
        _cekManager = cekManager;
        _logger = logger;
    }

    public string Parse(string rawValue, string configKeyPath = "")
    {
        if (string.IsNullOrEmpty(rawValue)) return string.Empty;

        // The two specific prefixes are tested before the bare ENC: check below, since both also
        // start with ENC: and would otherwise be caught by it. For example, ENC:PLAINTEXT:abc
        // returns abc.
        if (rawValue.StartsWith(PlaintextPrefix, StringComparison.Ordinal))
        {
            return rawValue[PlaintextPrefix.Length..];
        }

        if (rawValue.StartsWith(Aes256GcmPrefix, StringComparison.Ordinal))
        {
            return DecryptAes256Gcm(rawValue, configKeyPath);
        }

        if (rawValue.StartsWith(EncPrefix, StringComparison.Ordinal))
        {
            // Finds the colon that ends the scheme name, so only the prefix and not the value is
            // logged. ENC:FOO:bar logs ENC:FOO:, and ENC:FOO with no second colon logs just ENC:.
            var prefixEnd = rawValue.IndexOf(':', EncPrefix.Length);
            _logger.LogWarning("Configuration value has an unrecognised ENC: prefix: {Prefix}. Known prefixes are ENC:PLAINTEXT: and ENC:AES256GCM:. Returning raw value.",
                prefixEnd >= 0 ? rawValue[..(prefixEnd + 1)] : EncPrefix);
            return rawValue;
        }

        return rawValue;
    }

    /// <summary>
    /// True only for the AES-GCM prefix, whereas IsEncrypted below is also true for ENC:PLAINTEXT:
    /// and for unknown ENC: schemes.
    /// </summary>
    public static bool RequiresVaultDecryption(string rawValue)
    {
        return !string.IsNullOrEmpty(rawValue) && rawValue.StartsWith(Aes256GcmPrefix, StringComparison.Ordinal);
    }

    public static bool IsEncrypted(string rawValue)
    {
        return !string.IsNullOrEmpty(rawValue) && rawValue.StartsWith(EncPrefix, StringComparison.Ordinal);
    }

    private string DecryptAes256Gcm(string rawValue, string configKeyPath)
    {
        var base64Payload = rawValue[Aes256GcmPrefix.Length..];

        byte[] packedBytes;
        try
        {
            packedBytes = Convert.FromBase64String(base64Payload);
        }
        catch (FormatException ex)
        {
            throw new ConfigDecryptionException(configKeyPath, $"Base64 payload is malformed: {ex.Message}");
        }

        // The packed layout is a 12-byte nonce, then the ciphertext, then a 16-byte tag, so the
        // minimum is 29 bytes. A 28-byte payload is rejected here rather than yielding an empty
        // ciphertext.
        if (packedBytes.Length < NonceSize + 1 + TagSize)
        {
            throw new ConfigDecryptionException(configKeyPath, $"Payload is too short ({packedBytes.Length} bytes). Expected at least {NonceSize + 1 + TagSize} bytes (12 nonce + 1+ ciphertext + 16 tag).");
        }

        var nonce = packedBytes[..NonceSize];
        var tag = packedBytes[^TagSize..];
        var encryptedBytes = packedBytes[NonceSize..^TagSize];
        var plaintext = new byte[encryptedBytes.Length];

        // The key path is the associated data, so a value decrypts only under the same path it was
        // encrypted for. Moving it to another key makes authentication fail, which raises
        // ConfigDecryptionException.
        var aad = System.Text.Encoding.UTF8.GetBytes(configKeyPath);
        var cek = _cekManager.GetCek();

        try
        {
            using var aesGcm = new System.Security.Cryptography.AesGcm(cek, TagSize);
            aesGcm.Decrypt(nonce, encryptedBytes, tag, plaintext, aad);
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
            throw new ConfigDecryptionException(configKeyPath, ex);
        }

        return System.Text.Encoding.UTF8.GetString(plaintext);
    }
}
