using System.Security.Cryptography;
using System.Text;
using Konscious.Security.Cryptography;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Argon2id password hasher outputting PHC-format strings.
///
/// Parameters (locked-down baseline):
///   - m  = 65536 KiB (64 MiB)
///   - t  = 3 iterations
///   - p  = 1 lane
///   - Salt = 16 bytes random
///   - Hash = 32 bytes
///
/// PHC format:
///   $argon2id$v=19$m=65536,t=3,p=1$&lt;base64(salt)&gt;$&lt;base64(hash)&gt;
///
/// This class is pure crypto — it has no DI dependencies, no log output,
/// and no environment coupling.
/// </summary>
public static class PasswordHasher
{
    private const int MemorySize = 65536;   // KiB
    private const int Iterations = 3;
    private const int Parallelism = 1;       // lanes
    private const int SaltSize = 16;         // bytes
    private const int HashSize = 32;         // bytes
    /// <summary>
    /// Only written into new strings; the parser accepts any v= segment and NeedsRehash ignores it.
    /// </summary>
    private const int ArgonVersion = 19;     // 0x13 — what we always emit

    /// <summary>
    /// Hashes a password with Argon2id using a fresh 16-byte random salt.
    /// Output is a self-describing PHC string.
    /// </summary>
    public static string HashPassword(string password)
    {
        if (password is null) throw new ArgumentNullException(nameof(password));

        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        // The password is hashed as UTF-8, so the same text always yields the same input bytes no
        // matter how it was typed.
        var hash = ComputeHash(Encoding.UTF8.GetBytes(password), salt);

        return BuildPhcString(salt, hash);
    }

    /// <summary>
    /// Verifies a password against a stored PHC hash string.
    /// Constant-time byte comparison — never returns early on length mismatch
    /// in a way that leaks information about partial matches.
    /// </summary>
    public static bool VerifyPassword(string password, string storedHash)
    {
        if (password is null) throw new ArgumentNullException(nameof(password));
        if (storedHash is null) throw new ArgumentNullException(nameof(storedHash));

        // The stored m, t and p are used here, so hashes made under earlier costs still verify
        // and can then be flagged by NeedsRehash.
        if (!TryParsePhcString(storedHash, out var salt, out var expectedHash, out var m, out var t, out var p))
            return false;

        var computedHash = ComputeHash(Encoding.UTF8.GetBytes(password), salt, m, t, p);

        // FixedTimeEquals returns false for unequal lengths without short-circuiting on byte mismatch
        return CryptographicOperations.FixedTimeEquals(computedHash, expectedHash);
    }

    /// <summary>
    /// Determines whether a stored PHC hash uses the current memory-cost tier.
    ///
    /// Returns <c>true</c> when ANY of the three cost parameters (m, t, p)
    /// or the algorithm variant differs from <see cref="HashPassword"/>'s
    /// output. Returns <c>true</c> on parse failure.
    /// </summary>
    public static bool NeedsRehash(string storedHash)
    {
        if (storedHash is null) throw new ArgumentNullException(nameof(storedHash));

        if (!TryParsePhcString(storedHash, out _, out _, out var storedM, out var storedT, out var storedP))
            return true;

        // Only the three cost numbers are compared; salt length, hash length and the version are
        // not checked.
        return storedM != MemorySize
            || storedT != Iterations
            || storedP != Parallelism;
    }

    // ── Hash computation ────────────────────────────────────────────────────

    private static byte[] ComputeHash(byte[] passwordBytes, byte[] salt)
        => ComputeHash(passwordBytes, salt, MemorySize, Iterations, Parallelism);

    private static byte[] ComputeHash(byte[] passwordBytes, byte[] salt, int m, int t, int p)
    {
        // Konscious rejects zero-length password inside the constructor.
        // Substitute a one-byte zero sentinel so an empty password doesn't throw.
        var safeBytes = passwordBytes.Length == 0 ? new byte[] { 0x00 } : passwordBytes;

        // m is in KiB: 65536 KiB equals 64 MiB per hash, a cost paid again on every verify.
        using var argon2 = new Argon2id(safeBytes)
        {
            Salt = salt,
            MemorySize = m,
            Iterations = t,
            DegreeOfParallelism = p,
        };

        return argon2.GetBytes(HashSize);
    }

    // ── PHC string serialization ─────────────────────────────────────────────

    private static string BuildPhcString(byte[] salt, byte[] hash)
    {
        var saltB64 = Base64NoPad(salt);
        var hashB64 = Base64NoPad(hash);

        return $"$argon2id$v={ArgonVersion}$m={MemorySize},t={Iterations},p={Parallelism}${saltB64}${hashB64}";
    }

    /// <summary>
    /// Parses a PHC-format argon2id string.  Returns false on any structural
    /// problem rather than throwing so callers can return a clean false.
    ///
    /// Expected segments after splitting on '$':
    ///   [0] ""  (empty — leading '$' precedes "argon2id")
    ///   [1] "argon2id"
    ///   [2] "v=19"
    ///   [3] "m=65536,t=3,p=1"
    ///   [4] base64(salt)
    ///   [5] base64(hash)
    /// </summary>
    private static bool TryParsePhcString(
        string phc,
        out byte[] salt,
        out byte[] hash,
        out int m, out int t, out int p)
    {
        salt = Array.Empty<byte>();
        hash = Array.Empty<byte>();
        m = t = p = 0;

        if (string.IsNullOrEmpty(phc))
            return false;

        // A leading '$' makes parts[0] empty; a trailing '$' or a '$' inside a segment changes the
        // count and fails the parse.
        var parts = phc.Split('$');
        if (parts.Length != 6)
            return false;

        if (!string.Equals(parts[1], "argon2id", StringComparison.Ordinal))
            return false;

        // parts[2] is "v=N" — we accept any version, we don't check it

        var kvParts = parts[3].Split(',');
        if (kvParts.Length != 3)
            return false;

        if (!TryParseParam(kvParts[0], 'm', out m)) return false;
        if (!TryParseParam(kvParts[1], 't', out t)) return false;
        if (!TryParseParam(kvParts[2], 'p', out p)) return false;

        try
        {
            salt = FromBase64NoPad(parts[4]);
            hash = FromBase64NoPad(parts[5]);
        }
        catch (FormatException)
        {
            return false;
        }

        // Empty salt or empty hash segments are rejected, so an empty stored hash can never match.
        return salt.Length > 0 && hash.Length > 0;
    }

    private static bool TryParseParam(string segment, char key, out int value)
    {
        value = 0;
        // Needs at least key, '=' and one digit, e.g. "m=1"; int.TryParse also accepts a sign, so
        // "t=-1" parses.
        if (segment.Length < 3) return false;
        if (segment[0] != key || segment[1] != '=') return false;
        return int.TryParse(segment[2..], out value);
    }

    // Base64 without '=' padding — PHC strips padding
    private static string Base64NoPad(byte[] bytes)
        => Convert.ToBase64String(bytes).TrimEnd('=');

    private static byte[] FromBase64NoPad(string b64)
    {
        // Restores the padding that was stripped: a 22-character salt needs (4 - 22 % 4) % 4 = 2
        // '=' characters.
        var padding = (4 - b64.Length % 4) % 4;
        return Convert.FromBase64String(b64 + new string('=', padding));
    }
}
