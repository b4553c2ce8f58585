using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Privetec.ZenneRel.Infrastructure.Configuration;
using System.IdentityModel.Tokens.Jwt;

namespace Privetec.ZenneRel.Infrastructure.Security;

/// <summary>
/// Validation result for a session token.
/// </summary>
public sealed class SessionValidationResult
{
    public bool IsValid { get; init; }
    public string? RevokeReason { get; init; }
    public Guid? UserId { get; init; }
    public Guid? SessionId { get; init; }
    public string? TenantId { get; init; }
    public bool MfaSatisfied { get; init; }

    public static SessionValidationResult Valid(Guid userId, Guid sessionId, string tenantId, bool mfaSatisfied) =>
        new() { IsValid = true, UserId = userId, SessionId = sessionId, TenantId = tenantId, MfaSatisfied = mfaSatisfied };

    public static SessionValidationResult Invalid(string reason) =>
        new() { IsValid = false, RevokeReason = reason };
}

/// <summary>
/// Service for issuing and verifying RS256-signed session tokens.
/// </summary>
public sealed class SessionTokenService
{
    private static readonly JwtSecurityTokenHandler _handler = new();

    private readonly IJwtSigningKeyManager _keyManager;
    private readonly AuthConfig _config;
    private readonly ILogger<SessionTokenService> _logger;
    /// <summary>
    /// The injected clock drives both issue times and the lifetime check, so tests can pin the time
    /// without touching the system clock.
    /// </summary>
    private readonly Func<DateTimeOffset> _clock;

    public SessionTokenService(
        IJwtSigningKeyManager keyManager,
        AuthConfig config,
        ILogger<SessionTokenService> logger,
        Func<DateTimeOffset>? clock = null)
    {
        _keyManager = keyManager;
        _config = config;
        _logger = logger;
        _clock = clock ?? (() => DateTimeOffset.UtcNow);
    }

    /// <summary>
    /// Issues a signed RS256 session JWT carrying the claims set:
    /// sub, jti, tid, mfa. Caller supplies the already-decided mfa flag.
    /// </summary>
    public string IssueToken(Guid userId, Guid sessionId, string tenantId, bool mfaSatisfied)
    {
        var now = _clock();
        // With an expiry of 15 minutes, a token issued at 12:00:00 UTC is rejected from 12:15:00
        // on, since there is no clock skew allowance.
        var expires = now.AddMinutes(_config.SessionTokenExpiryMinutes);

        var claims = new List<Claim>
        {
            new("sub", userId.ToString()),
            new("jti", sessionId.ToString()),
            new("tid", tenantId),
            new("mfa", mfaSatisfied ? "true" : "false")
        };

        // New tokens are signed with the current key only, while validation accepts the whole set
        // from GetValidationKeys, so older keys keep working during rotation.
        var key = _keyManager.GetCurrentSigningKey();
        var credentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256);

        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(claims),
            IssuedAt = now.UtcDateTime,
            NotBefore = now.UtcDateTime,
            Expires = expires.UtcDateTime,
            Issuer = _config.JwtIssuer,
            Audience = _config.JwtAudience,
            SigningCredentials = credentials
        };

        var securityToken = _handler.CreateToken(tokenDescriptor);
        return _handler.WriteToken(securityToken);
    }

    /// <summary>
    /// Validates the JWT signature, issuer, audience and expiry, reading the
    /// current time from the injected clock.
    /// Returns (true, null, parsed) on success, or (false, reason, null).
    /// Reasons: "expired", "invalid_token".
    /// </summary>
    public (bool ok, string? reason, JwtSecurityToken? parsed) ValidateSignature(string jwt)
    {
        var validationParams = new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true,
            IssuerSigningKeys = _keyManager.GetValidationKeys(),
            ValidateIssuer = true,
            ValidIssuer = _config.JwtIssuer,
            ValidateAudience = true,
            ValidAudience = _config.JwtAudience,
            ValidateLifetime = true,
            ClockSkew = TimeSpan.Zero,
            // Custom lifetime validator so the library never reads the system clock.
            LifetimeValidator = (notBefore, expires, token, parameters) =>
            {
                // nbf is not checked here; only exp matters, and a token without exp is rejected.
                var now = _clock().UtcDateTime;
                // Strictly greater than: a token is already expired at the exact instant of exp.
                return expires.HasValue && expires.Value > now;
            }
        };

        try
        {
            // ValidateToken throws for expired tokens — treat as invalid immediately
            _handler.ValidateToken(jwt, validationParams, out var validatedToken);
            return (true, null, (JwtSecurityToken)validatedToken);
        }
        catch (SecurityTokenExpiredException)
        {
            return (false, "expired", null);
        }
        catch (SecurityTokenInvalidLifetimeException)
        {
            return (false, "expired", null);
        }
        catch (Exception ex)
        {
            // Details go to the debug log only; the caller gets a generic reason that does not
            // reveal why validation failed.
            _logger.LogDebug(ex, "JWT validation failed.");
            return (false, "invalid_token", null);
        }
    }

    /// <summary>
    /// Returns the SHA-256 hex hash of the raw JWT string.
    /// </summary>
    public static string HashToken(string jwt)
    {
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(jwt));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

    /// <summary>
    /// Extracts the jti claim (session id) from a parsed JWT.
    /// </summary>
    public static Guid ExtractSessionId(JwtSecurityToken token)
    {
        var jti = token.Claims.FirstOrDefault(c => c.Type == "jti")?.Value;
        // A missing or malformed id yields Guid.Empty, not an exception, so callers have to check
        // for Empty.
        if (!Guid.TryParse(jti, out var id)) return Guid.Empty;
        return id;
    }

    /// <summary>
    /// Extracts the sub claim (user id) from a parsed JWT.
    /// </summary>
    public static Guid ExtractUserId(JwtSecurityToken token)
    {
        var sub = token.Claims.FirstOrDefault(c => c.Type == "sub")?.Value;
        if (!Guid.TryParse(sub, out var id)) return Guid.Empty;
        return id;
    }

    /// <summary>
    /// Extracts the tid claim (tenant id) from a parsed JWT.
    /// </summary>
    public static string? ExtractTenantId(JwtSecurityToken token)
    {
        return token.Claims.FirstOrDefault(c => c.Type == "tid")?.Value;
    }

    /// <summary>
    /// Extracts the mfa claim indicating whether MFA was completed in this session.
    /// </summary>
    public static bool ExtractMfaSatisfied(JwtSecurityToken token)
    {
        var mfa = token.Claims.FirstOrDefault(c => c.Type == "mfa")?.Value;
        // Comparison is case-sensitive, so only the exact lowercase "true" counts as satisfied.
        return mfa == "true";
    }
}
