/*
 * Generates and checks credentials for three break-glass tiers on a node: a monitor account, an
 * emergency account and vendor support sessions. Passwords come from GenerateSecurePassword. At
 * login they are hashed by HashPassword and compared with a hash the caller supplies, so a stored
 * hash must have been made in that exact form. An emergency login that passes the enabled, IP,
 * FIDO2 and password checks becomes an EmergencySession in an in-memory dictionary guarded by
 * _sessionLock, which IsSessionValid and TerminateSession read and prune. That activation is then
 * logged, sent as an alert when a dispatcher was injected, and written to the audit log; vendor
 * sessions are only returned.
 */
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;
using System.Security.Cryptography;

namespace Privetec.ZenneRel.Services;

public sealed class BreakGlassAccountService
{
    private readonly BreakGlassConfig _config;
    private readonly IAuditWriter _audit;
    /// <summary>
    /// Optional; when null, emergency activation still logs and audits but sends no alert.
    /// </summary>
    private readonly INotifDispatcher? _notif;
    private readonly NodeConfig _nodeConfig;
    private readonly ILogger<BreakGlassAccountService> _logger;
    /// <summary>
    /// Emergency sessions keyed by SessionId, held only in this instance's memory, so another
    /// instance or a restarted process does not see them; entries leave only through IsSessionValid
    /// finding them expired or TerminateSession.
    /// </summary>
    private readonly Dictionary<string, EmergencySession> _activeSessions = new();
    /// <summary>
    /// Guards every read and write of _activeSessions.
    /// </summary>
    private readonly object _sessionLock = new();

    public BreakGlassAccountService(
        BreakGlassConfig config,
        IAuditWriter audit,
        NodeConfig nodeConfig,
        ILogger<BreakGlassAccountService> logger,
        INotifDispatcher? notif = null)
    {
        _config = config; _audit = audit;
        _nodeConfig = nodeConfig; _logger = logger;
        _notif = notif;
    }

    // ── Tier 2: Monitor Account ───────────────────────────────────────────────

    public MonitorAccountCredentials GenerateMonitorCredentials()
    {
        // 64 characters drawn from the 70-character alphabet in GenerateSecurePassword.
        var password = GenerateSecurePassword(64);
        // Rotation window from config in days, counted from now in UTC.
        var expiresAt = DateTime.UtcNow.AddDays(_config.MonitorPasswordRotationDays);

        _logger.LogInformation(
            "BreakGlass: Tier 2 monitor credentials generated for node {Node}. Expires: {Expires}.",
            _nodeConfig.NodeName, expiresAt);

        return new MonitorAccountCredentials
        {
            Username    = "zennerel-monitor",
            Password    = password,
            AllowedIps  = _config.MonitorAllowedIps.Split(',', StringSplitOptions.TrimEntries),
            ExpiresAt   = expiresAt,
            NodeName    = _nodeConfig.NodeName,
        };
    }

    public bool ValidateMonitorLogin(
        string password, string sourceIp, string storedPasswordHash)
    {
        // Checks run in order (enabled flag, source IP, password), and the first failure logs a
        // warning and returns false.
        if (!_config.MonitorAccountEnabled)
        {
            _logger.LogWarning("BreakGlass: Tier 2 login rejected — monitor account disabled.");
            return false;
        }

        if (!IsIpAllowed(sourceIp, _config.MonitorAllowedIps))
        {
            _logger.LogWarning(
                "BreakGlass: Tier 2 login rejected — source IP {Ip} not in allowed list.", sourceIp);
            return false;
        }

        // storedPasswordHash must be the lowercase hex SHA-256 of the UTF-8 password that
        // HashPassword yields; the same digest written in uppercase hex would not match this
        // byte-wise fixed-time comparison.
        var hashed = HashPassword(password);
        var matches = CryptographicOperations.FixedTimeEquals(
            System.Text.Encoding.UTF8.GetBytes(hashed),
            System.Text.Encoding.UTF8.GetBytes(storedPasswordHash));

        if (!matches)
            _logger.LogWarning("BreakGlass: Tier 2 login rejected — invalid password.");

        return matches;
    }

    // ── Tier 3: Emergency Account ─────────────────────────────────────────────

    public EmergencyCredentials GenerateEmergencyCredentials()
    {
        // The raw password and its hash are both returned, so the caller decides where each is
        // kept; PasswordHash is the value to pass back later as storedPasswordHash.
        var password = GenerateSecurePassword(32);
        var hash = HashPassword(password);

        _logger.LogInformation(
            "BreakGlass: Tier 3 emergency credentials generated for node {Node}.",
            _nodeConfig.NodeName);

        return new EmergencyCredentials
        {
            Username    = "zennerel-emergency",
            RawPassword = password,
            PasswordHash = hash,
            GeneratedAt = DateTime.UtcNow,
            NodeName    = _nodeConfig.NodeName,
            RequiresFido2 = _config.RequireHardwareKey,
        };
    }

    /// <summary>
    /// Each failed check returns Rejected with a reason instead of throwing; only a full pass
    /// stores a session, logs at critical level, alerts and audits.
    /// </summary>
    public async Task<EmergencyLoginResult> ValidateEmergencyLoginAsync(
        string password,
        string sourceIp,
        string storedPasswordHash,
        bool fido2Verified,
        CancellationToken ct)
    {
        if (!_config.EmergencyAccountEnabled)
            return EmergencyLoginResult.Rejected("Emergency account disabled.");

        if (!IsIpAllowed(sourceIp, _config.EmergencyAllowedIps))
            return EmergencyLoginResult.Rejected(
                $"Source IP {sourceIp} not allowed.");

        // Hardware-key verification is checked before the password and only when config requires
        // it; fido2Verified comes from the caller and is recorded in the session and logs either
        // way.
        if (_config.RequireHardwareKey && !fido2Verified)
            return EmergencyLoginResult.Rejected(
                "FIDO2 hardware key verification required but not provided.");

        var hashed = HashPassword(password);
        var valid = CryptographicOperations.FixedTimeEquals(
            System.Text.Encoding.UTF8.GetBytes(hashed),
            System.Text.Encoding.UTF8.GetBytes(storedPasswordHash));

        if (!valid)
            return EmergencyLoginResult.Rejected("Invalid password.");

        // SessionId is 32 hex digits with no dashes ("N" format); with a 30-minute timeout,
        // ExpiresAt lands 30 minutes after StartedAt.
        var session = new EmergencySession
        {
            SessionId   = Guid.NewGuid().ToString("N"),
            NodeName    = _nodeConfig.NodeName,
            SourceIp    = sourceIp,
            StartedAt   = DateTime.UtcNow,
            ExpiresAt   = DateTime.UtcNow.AddMinutes(
                              _config.EmergencySessionTimeoutMinutes),
            Fido2Used   = fido2Verified,
        };

        // Stored under the lock before any logging or notification, so IsSessionValid accepts the
        // ID as soon as the caller receives it.
        lock (_sessionLock)
            _activeSessions[session.SessionId] = session;

        _logger.LogCritical(
            "BREAK-GLASS ACTIVATED: Tier 3 emergency login on node {Node} from {Ip}. " +
            "Session {SessionId} expires at {Expires}. FIDO2: {Fido2}.",
            _nodeConfig.NodeName, sourceIp, session.SessionId,
            session.ExpiresAt, fido2Verified);

        // Sent only when a dispatcher was injected, with the expiry in universal sortable ("u")
        // format.
        _notif?.SendAlert("global", "breakglass_activated", "critical",
            $"BREAK-GLASS: Emergency login on {_nodeConfig.NodeName}",
            $"Tier 3 emergency account activated from {sourceIp}. " +
            $"Session expires: {session.ExpiresAt:u}. FIDO2: {fido2Verified}.",
            _nodeConfig.NodeName);

        // Awaited with the caller's token before Success is returned.
        await _audit.WriteSecurityAsync(
            "global", "BREAKGLASS_ACTIVATED", "critical",
            $"node={_nodeConfig.NodeName} ip={sourceIp} " +
            $"session={session.SessionId} fido2={fido2Verified}",
            null, null, false, ct);

        return EmergencyLoginResult.Success(session);
    }

    /// <summary>
    /// Expiry is enforced lazily: the call that finds ExpiresAt at or before now deletes the entry,
    /// so later calls treat it as unknown; unknown IDs return false.
    /// </summary>
    public bool IsSessionValid(string sessionId)
    {
        lock (_sessionLock)
        {
            if (!_activeSessions.TryGetValue(sessionId, out var session))
                return false;
            if (session.ExpiresAt <= DateTime.UtcNow)
            {
                _activeSessions.Remove(sessionId);
                _logger.LogWarning(
                    "BreakGlass: session {SessionId} expired and auto-locked.", sessionId);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Removes the session whether or not it has expired; unknown or already removed IDs do nothing
    /// and log nothing.
    /// </summary>
    public void TerminateSession(string sessionId)
    {
        lock (_sessionLock)
        {
            if (_activeSessions.Remove(sessionId))
                _logger.LogInformation(
                    "BreakGlass: session {SessionId} manually terminated.", sessionId);
        }
    }

    // ── Tier 4: Vendor Support ────────────────────────────────────────────────

    public VendorSupportSession CreateVendorSupportSession(
        string initiatedBy, string reason)
    {
        // Throws instead of returning a result, and the session created below is not stored in
        // _activeSessions, so IsSessionValid and TerminateSession never see it.
        if (!_config.VendorSupportEnabled)
            throw new InvalidOperationException(
                "Vendor support sessions are disabled.");

        var session = new VendorSupportSession
        {
            SessionId   = Guid.NewGuid().ToString("N"),
            InitiatedBy = initiatedBy,
            Reason      = reason,
            CreatedAt   = DateTime.UtcNow,
            ExpiresAt   = DateTime.UtcNow.AddMinutes(
                              _config.VendorSupportMaxMinutes),
            Scopes      = ["diagnostics:read", "health:read", "logs:read"],
        };

        _logger.LogInformation(
            "BreakGlass: Tier 4 vendor support session created by {User}. " +
            "Session {SessionId} expires at {Expires}.",
            initiatedBy, session.SessionId, session.ExpiresAt);

        return session;
    }

    // ── QR code data generation ───────────────────────────────────────────────

    public static string FormatQrCodeData(EmergencyCredentials creds)
        => $"zennerel-emergency://{creds.NodeName}/{Uri.EscapeDataString(creds.RawPassword)}/{creds.GeneratedAt:O}";

    // ── Helpers ───────────────────────────────────────────────────────────────

    private static string GenerateSecurePassword(int length)
    {
        // One random byte per output character, reduced modulo the alphabet length of 70; byte 200
        // gives 200 % 70 = 60, which is '8'.
        var bytes = RandomNumberGenerator.GetBytes(length);
        const string alphabet =
            "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$%^&*";
        var sb = new System.Text.StringBuilder(length);
        foreach (var b in bytes)
            sb.Append(alphabet[b % alphabet.Length]);
        return sb.ToString();
    }

    private static string HashPassword(string password)
    {
        // Gives 64 lowercase hex characters; both validators compare against exactly this form.
        var bytes = System.Text.Encoding.UTF8.GetBytes(password);
        var hash = SHA256.HashData(bytes);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    private static bool IsIpAllowed(string sourceIp, string allowedList)
    {
        // A null or empty list denies every address, so a tier with no configured IPs rejects all
        // logins.
        if (string.IsNullOrEmpty(allowedList)) return false;
        var cidrs = allowedList.Split(',', StringSplitOptions.TrimEntries);
        foreach (var cidr in cidrs)
        {
            if (cidr.Contains('/'))
            {
                // CIDR range match
                if (System.Net.IPNetwork.TryParse(cidr, out var network) &&
                    System.Net.IPAddress.TryParse(sourceIp, out var address) &&
                    network.Contains(address))
                    return true;
            }
            else if (string.Equals(cidr, sourceIp, StringComparison.Ordinal))
                return true;
        }
        // No entry matched.
        return false;
    }
}

/// <summary>
/// Returned by GenerateMonitorCredentials; it carries the raw password and no hash.
/// </summary>
public sealed class MonitorAccountCredentials
{
    public string Username { get; init; } = "zennerel-monitor";
    public string Password { get; init; } = string.Empty;
    public string[] AllowedIps { get; init; } = [];
    public DateTime ExpiresAt { get; init; }
    public string NodeName { get; init; } = string.Empty;
}

/// <summary>
/// RawPassword feeds FormatQrCodeData, escaped for the URI path; PasswordHash is what
/// ValidateEmergencyLoginAsync expects as storedPasswordHash.
/// </summary>
public sealed class EmergencyCredentials
{
    public string Username { get; init; } = "zennerel-emergency";
    public string RawPassword { get; init; } = string.Empty;
    public string PasswordHash { get; init; } = string.Empty;
    public DateTime GeneratedAt { get; init; }
    public string NodeName { get; init; } = string.Empty;
    public bool RequiresFido2 { get; init; }
}

/// <summary>
/// One activated emergency login; ExpiresAt is what IsSessionValid compares with the current UTC
/// time.
/// </summary>
public sealed class EmergencySession
{
    public string SessionId { get; init; } = string.Empty;
    public string NodeName { get; init; } = string.Empty;
    public string SourceIp { get; init; } = string.Empty;
    public DateTime StartedAt { get; init; }
    public DateTime ExpiresAt { get; init; }
    public bool Fido2Used { get; init; }
}

/// <summary>
/// The two factories set either Error or Session, never both.
/// </summary>
public sealed class EmergencyLoginResult
{
    public bool IsSuccess { get; init; }
    public string? Error { get; init; }
    public EmergencySession? Session { get; init; }

    public static EmergencyLoginResult Success(EmergencySession session) =>
        new() { IsSuccess = true, Session = session };
    public static EmergencyLoginResult Rejected(string error) =>
        new() { IsSuccess = false, Error = error };
}

/// <summary>
/// Created by CreateVendorSupportSession with three fixed read scopes; the service keeps no
/// reference to it.
/// </summary>
public sealed class VendorSupportSession
{
    public string SessionId { get; init; } = string.Empty;
    public string InitiatedBy { get; init; } = string.Empty;
    public string Reason { get; init; } = string.Empty;
    public DateTime CreatedAt { get; init; }
    public DateTime ExpiresAt { get; init; }
    public string[] Scopes { get; init; } = [];
}
