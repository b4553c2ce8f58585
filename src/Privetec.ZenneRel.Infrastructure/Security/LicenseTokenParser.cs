using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Exception thrown when a license token is malformed or has an invalid signature.
/// </summary>
public sealed class LicenseTokenException : Exception
{
    public LicenseTokenException(string message) : base(message) { }
    public LicenseTokenException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Validates and parses Privetec PAM license tokens (signed JWTs).
/// Verifies signature against an embedded or provided public key and extracts all claims.
/// </summary>
public static class LicenseTokenParser
{
    /// <summary>
    /// The key is loaded on first use only; if the embedded resource is missing or not valid PEM,
    /// the exception surfaces from the first Parse call that relies on it.
    /// </summary>
    private static readonly Lazy<RsaSecurityKey> _embeddedKey =
        new(LoadEmbeddedKey);

    /// <summary>
    /// One shared handler serves every call, so per-call settings go through the validation
    /// parameters rather than through handler state.
    /// </summary>
    private static readonly JwtSecurityTokenHandler _handler = new();

    /// <summary>
    /// Returns the embedded license public key as an RsaSecurityKey.
    /// </summary>
    public static RsaSecurityKey EmbeddedPublicKey => _embeddedKey.Value;

    /// <summary>
    /// Validates and parses a raw JWT token string using the provided public key.
    /// </summary>
    /// <param name="tokenRaw">The raw JWT string.</param>
    /// <param name="publicKey">The public key used to verify the signature.</param>
    /// <returns>Parsed and validated license claims.</returns>
    /// <exception cref="LicenseTokenException">Thrown when the token is malformed or signature is invalid.</exception>
    public static LicenseClaims Parse(string tokenRaw, RsaSecurityKey publicKey)
    {
        if (string.IsNullOrEmpty(tokenRaw))
        {
            throw new LicenseTokenException("Token must not be null or empty.");
        }

        if (publicKey is null)
        {
            throw new ArgumentNullException(nameof(publicKey));
        }

        // Validate the JWT signature using the public key
        var validationParams = new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true,
            IssuerSigningKey = publicKey,
            ValidateIssuer = false,
            ValidateAudience = false,
            ValidateLifetime = false,
            ClockSkew = TimeSpan.Zero
        };

        JwtSecurityToken jwt;
        try
        {
            // Only the signature is checked here: issuer, audience and lifetime are all switched
            // off, so the expiry and valid_from returned must be enforced by the caller.
            _handler.ValidateToken(tokenRaw, validationParams, out var validatedToken);
            jwt = (JwtSecurityToken)validatedToken;
        }
        catch (SecurityTokenSignatureKeyNotFoundException ex)
        {
            throw new LicenseTokenException("Invalid license token signature.", ex);
        }
        catch (SecurityTokenMalformedException ex)
        {
            throw new LicenseTokenException("Malformed license token.", ex);
        }
        catch (Exception ex) when (ex is not LicenseTokenException)
        {
            throw new LicenseTokenException($"License token validation failed: {ex.Message}", ex);
        }

        return ExtractClaims(jwt, tokenRaw);
    }

    /// <summary>
    /// Validates and parses a raw JWT token string using the embedded public key.
    /// </summary>
    /// <param name="tokenRaw">The raw JWT string.</param>
    /// <returns>Parsed and validated license claims.</returns>
    /// <exception cref="LicenseTokenException">Thrown when the token is malformed or signature is invalid.</exception>
    public static LicenseClaims Parse(string tokenRaw)
    {
        return Parse(tokenRaw, EmbeddedPublicKey);
    }

    private static LicenseClaims ExtractClaims(JwtSecurityToken jwt, string tokenRaw)
    {
        // Extract string claims
        var tier = GetClaim(jwt, "tier");
        var orgName = GetClaim(jwt, "org_name");

        // Extract numeric claims (int)
        if (!int.TryParse(GetClaim(jwt, "max_users"), out var maxUsers))
        {
            throw new LicenseTokenException("Missing or invalid max_users claim.");
        }

        if (!int.TryParse(GetClaim(jwt, "max_resources"), out var maxResources))
        {
            throw new LicenseTokenException("Missing or invalid max_resources claim.");
        }

        if (!int.TryParse(GetClaim(jwt, "max_nodes"), out var maxNodes))
        {
            throw new LicenseTokenException("Missing or invalid max_nodes claim.");
        }

        // Extract tenant limit (nullable)
        int? maxTenants = null;
        // Unlike the required limits, a missing, empty or non-numeric max_tenants quietly yields
        // null instead of failing the parse.
        var maxTenantsVal = jwt.Claims.FirstOrDefault(c => c.Type == "max_tenants")?.Value;
        if (!string.IsNullOrEmpty(maxTenantsVal))
        {
            if (int.TryParse(maxTenantsVal, out var t))
            {
                maxTenants = t;
            }
        }

        // Extract validity start (seconds since epoch) and expiration time
        var expUnixStr = GetClaim(jwt, "valid_from");
        // valid_from must be whole Unix seconds, e.g. 1700000000; a non-numeric value makes
        // long.Parse throw a FormatException, which is not wrapped in LicenseTokenException.
        var validFrom = DateTimeOffset.FromUnixTimeSeconds(long.Parse(expUnixStr));
        // A token without an exp claim reports ValidTo as DateTime.MinValue, which is mapped to
        // DateTimeOffset.MaxValue so it reads as never expiring.
        var expiresAt = jwt.ValidTo == DateTime.MinValue 
            ? DateTimeOffset.MaxValue 
            : new DateTimeOffset(jwt.ValidTo, TimeSpan.Zero);

        // Extract modules (list of strings)
        var modules = jwt.Claims
            .Where(c => c.Type == "modules")
            .Select(c => c.Value)
            .ToList();

        // Extract fingerprints of bound nodes
        var nodeFingerprints = jwt.Claims
            .Where(c => c.Type == "node_fingerprints")
            .Select(c => c.Value)
            .ToList();

        // Calculate SHA-256 hash of raw token
        var tokenFingerprint = ComputeFingerprint(tokenRaw);

        // TokenFingerprint hashes the exact raw string, so the same payload with different
        // encoding or whitespace gives a different fingerprint.
        return new LicenseClaims
        {
            OrgName = orgName,
            Tier = tier,
            MaxUsers = maxUsers,
            MaxResources = maxResources,
            MaxNodes = maxNodes,
            MaxTenants = maxTenants,
            ValidFrom = validFrom,
            ExpiresAt = expiresAt,
            Modules = modules,
            NodeFingerprints = nodeFingerprints,
            TokenFingerprint = tokenFingerprint
        };
    }

    private static string GetClaim(JwtSecurityToken jwt, string type)
    {
        // When a claim type appears more than once, the first value wins.
        var value = jwt.Claims.FirstOrDefault(c => c.Type == type)?.Value;
        if (string.IsNullOrEmpty(value))
        {
            throw new LicenseTokenException($"Missing required claim: {type}");
        }
        return value;
    }

    private static string ComputeFingerprint(string tokenRaw)
    {
        byte[] hashBytes = SHA256.HashData(Encoding.UTF8.GetBytes(tokenRaw));
        return Convert.ToHexString(hashBytes).ToLowerInvariant();
    }

    private static RsaSecurityKey LoadEmbeddedKey()
    {
        // An assembly that is already loaded is reused; Assembly.Load runs only when Core is not
        // yet in the AppDomain.
        var assembly = AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(a => a.GetName().Name == "Privetec.ZenneRel.Core") ?? Assembly.Load("Privetec.ZenneRel.Core");

        // The name must match Core's root namespace plus folder path exactly, or the lookup
        // returns null and the next line throws.
        var resourceName = "Privetec.ZenneRel.Core.Resources.privetec_license_pubkey.pem";
        using var stream = assembly.GetManifestResourceStream(resourceName) 
            ?? throw new InvalidOperationException($"Embedded license public key not found: {resourceName}");
        
        using var reader = new StreamReader(stream);
        var pemContent = reader.ReadToEnd();

        // The RSA instance is never disposed, because the key it backs lives for the rest of the
        // process.
        var rsa = RSA.Create();
        rsa.ImportFromPem(pemContent);
        return new RsaSecurityKey(rsa);
    }
}
