using System.Security.Cryptography;
using System.Text;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// RFC 6238 TOTP (HMAC-SHA1, 6 digits, 30 s window) plus ±1 step tolerance
/// and replay protection.
///
/// Pure crypto — no DI dependencies. Replay protection records a
/// <c>"{userId}:{code}:{windowIndex}"</c> key, either in a caller-supplied
/// HashSet or through a caller-supplied asynchronous predicate.
/// </summary>
public static class TotpService
{
    private const int SecretSize = 20;     // bytes
    private const int Digits = 6;
    private const int Period = 30;         // seconds
    private const int Tolerance = 1;       // ±1 window

    /// <summary>
    /// Generates a fresh 20-byte CSPRNG secret.
    /// </summary>
    public static byte[] GenerateSecret()
    {
        return RandomNumberGenerator.GetBytes(SecretSize);
    }

    /// <summary>
    /// Computes the 6-digit code for a specific timestamp without consulting
    /// any state.
    /// </summary>
    public static string ComputeCode(byte[] secret, DateTimeOffset timestamp)
    {
        if (secret is null || secret.Length <= 0)
        {
            throw new ArgumentException("Secret must not be null or empty.", nameof(secret));
        }

        // Integer division floors to 30-second steps, e.g. 59 s gives counter 1 and 60 s gives
        // counter 2.
        var counter = timestamp.ToUnixTimeSeconds() / Period;
        return Hotp(secret, counter);
    }

    /// <summary>
    /// Validates a submitted 6-digit code against the secret at the supplied
    /// timestamp, accepting ±1 window to absorb client/server clock skew.
    /// On the first matching window, adds the composite key
    /// "<c>{userId}:{code}:{windowIndex}</c>" to <paramref name="usedCodes"/>
    /// and returns false if the key was already present.
    /// </summary>
    public static bool ValidateCode(
        byte[] secret,
        string code,
        DateTimeOffset timestamp,
        string userId,
        HashSet<string> usedCodes)
    {
        if (secret is null || secret.Length <= 0)
        {
            throw new ArgumentException("Secret must not be null or empty.", nameof(secret));
        }
        if (code is null) throw new ArgumentNullException(nameof(code));
        if (userId is null) throw new ArgumentNullException(nameof(userId));
        if (usedCodes is null) throw new ArgumentNullException(nameof(usedCodes));

        var baseCounter = timestamp.ToUnixTimeSeconds() / Period;

        // Windows are tried in the order -1, 0, +1, so one code is accepted across a span of about
        // 90 seconds.
        for (var offset = -Tolerance; offset <= Tolerance; offset++)
        {
            var counter = baseCounter + offset;
            var expected = Hotp(secret, counter);

            // Plain ordinal comparison; a code with spaces or missing leading zeros never matches.
            if (!string.Equals(expected, code, StringComparison.Ordinal))
            {
                continue;
            }

            // The key uses the matched counter, not the base one, so the same code replayed in the
            // next window is still caught.
            var replayKey = $"{userId}:{code}:{counter}";
            // HashSet.Add returns true only when the value was not already present.
            // If it returned false we found a replay → treat as failed authentication.
            if (!usedCodes.Add(replayKey))
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Async version: on the first matching window, invokes
    /// <paramref name="tryMarkUsed"/> with the composite key
    /// "<c>{userId}:{code}:{windowIndex}</c>" and returns its result.
    /// </summary>
    public static async Task<bool> ValidateCodeAsync(
        byte[] secret,
        string code,
        DateTimeOffset timestamp,
        string userId,
        Func<string, Task<bool>> tryMarkUsed)
    {
        if (secret is null || secret.Length <= 0)
        {
            throw new ArgumentException("Secret must not be null or empty.", nameof(secret));
        }
        if (code is null) throw new ArgumentNullException(nameof(code));
        if (userId is null) throw new ArgumentNullException(nameof(userId));
        if (tryMarkUsed is null) throw new ArgumentNullException(nameof(tryMarkUsed));

        var baseCounter = timestamp.ToUnixTimeSeconds() / Period;

        for (var offset = -Tolerance; offset <= Tolerance; offset++)
        {
            var counter = baseCounter + offset;
            var expected = Hotp(secret, counter);

            if (!string.Equals(expected, code, StringComparison.Ordinal))
            {
                continue;
            }

            var replayKey = $"{userId}:{code}:{counter}";
            // Only the predicate's result decides success, so replay protection is only as atomic
            // as the store behind tryMarkUsed.
            return await tryMarkUsed(replayKey);
        }

        return false;
    }

    /// <summary>
    /// Builds a Google-Authenticator-compatible <c>otpauth://totp/...</c>
    /// URI for QR-code generation. RFC 6238 standard parameters only.
    /// </summary>
    public static string BuildOtpAuthUri(byte[] secret, string username, string issuer)
    {
        if (secret is null) throw new ArgumentNullException(nameof(secret));
        if (username is null) throw new ArgumentNullException(nameof(username));
        if (issuer is null) throw new ArgumentNullException(nameof(issuer));

        var secretBase32 = ToBase32(secret);
        var encodedIssuer = Uri.EscapeDataString(issuer);
        var encodedUser = Uri.EscapeDataString(username);

        // The label is issuer:user, each percent-encoded separately so that the ':' separator
        // stays unambiguous.
        return $"otpauth://totp/{encodedIssuer}:{encodedUser}?secret={secretBase32}&issuer={encodedIssuer}&algorithm=SHA1" +
               $"&digits={Digits}&period={Period}";
    }

    /// <summary>
    /// RFC 4648 §6 base32 encoding without padding. Pure ASCII output.
    /// Character count = ceil(byte_count * 8 / 5).
    /// </summary>
    public static string ToBase32(byte[] bytes)
    {
        if (bytes is null) throw new ArgumentNullException(nameof(bytes));
        if (bytes.Length == 0) return string.Empty;

        // Size hint is ceil(bits/5): 20 bytes give 160 bits, which is exactly 32 characters.
        var output = new StringBuilder((bytes.Length * 8 + 4) / 5);

        int buffer = bytes[0];
        int bufferedBits = 8;
        int next = 1;

        while (bufferedBits > 0 || next < bytes.Length)
        {
            int index;
            if (bufferedBits < 5)
            {
                if (next < bytes.Length)
                {
                    buffer <<= 8;
                    buffer |= bytes[next++] & 0xFF;
                    bufferedBits += 8;
                }
                else
                {
                    // end of input — pad with zero bits at the right
                    var pad = 5 - bufferedBits;
                    // The leftover bits are shifted left so the last character takes them as its
                    // high bits, with zeros below.
                    buffer <<= pad;
                    bufferedBits = 5;
                }
            }

            index = (buffer >> (bufferedBits - 5)) & 0x1F;
            bufferedBits -= 5;

            output.Append(Base32Alphabet[index]);
        }

        return output.ToString();
    }

    private static string Hotp(byte[] secret, long counter)
    {
        var counterBytes = new byte[8];
        // The counter goes in as 8 bytes, big-endian, as HOTP requires.
        for (var i = 7; i >= 0; i--)
        {
            counterBytes[i] = (byte)(counter & 0xFF);
            counter >>= 8;
        }

        using var hmac = new HMACSHA1(secret);
        var hash = hmac.ComputeHash(counterBytes);

        // Dynamic Truncation: last nibble → 4-byte offset into hash
        var offset = hash[^1] & 0x0F;

        // Masking the top byte with 0x7F keeps the value non-negative, so the modulo below never
        // yields a negative code.
        var binaryCode =
            ((hash[offset] & 0x7F) << 24)
            | ((hash[offset + 1] & 0xFF) << 16)
            | ((hash[offset + 2] & 0xFF) << 8)
            | (hash[offset + 3] & 0xFF);

        // Powers[6] = 1,000,000; D6 keeps leading zeros, e.g. 42 is written as "000042".
        var code = binaryCode % Powers[Digits];
        return code.ToString($"D{Digits}");
    }

    private static readonly int[] Powers = { 1, 10, 100, 1000, 10_000, 100_000, 1_000_000 };

    private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
}
