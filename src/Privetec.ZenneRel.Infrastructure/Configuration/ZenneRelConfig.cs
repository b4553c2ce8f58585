/*
 * Defines the settings tree that the loader binds from JSON and environment variables.
 * ZenneRelConfig is the root, and each of its properties names a section whose class holds that
 * section's keys with their defaults.
 */
namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class ZenneRelConfig
{
    public NodeConfig Node { get; set; } = new();
    public DatabaseConfig Database { get; set; } = new();
    public PkiConfig Pki { get; set; } = new();
    public LoggingConfig Logging { get; set; } = new();
    public LvsConfig Lvs { get; set; } = new();
    public AuthConfig Auth { get; set; } = new();
    public ModulesConfig Modules { get; set; } = new();
    public RecordingsConfig Recordings { get; set; } = new();
    public NotifConfig Notif { get; set; } = new();
    public RedisConfig Redis { get; set; } = new();
    public ClusterConfig Cluster { get; set; } = new();
    public SiemConfig Siem { get; set; } = new();
    public AiConfig Ai { get; set; } = new();
    public BreakGlassConfig BreakGlass { get; set; } = new();
    public DatabaseSyncConfig DatabaseSync { get; set; } = new();
    public SessionProxyConfig SessionProxy { get; set; } = new();
    /// <summary>
    /// Setup is the only section with no default instance, so it stays null unless the
    /// configuration contains a Setup section.
    /// </summary>
    public SetupConfig? Setup { get; set; }
}

public sealed class SetupConfig
{
    public string AdminUsername { get; set; } = "admin";
    public string AdminDisplayName { get; set; } = "Administrator";
    public string AdminEmail { get; set; } = string.Empty;
    public string AdminPasswordHash { get; set; } = string.Empty;
}

public sealed class ClusterConfig
{
    /// <summary>
    /// The default renewal interval of 3 seconds sits inside the 10-second TTL, so about three
    /// renewals fall within one TTL.
    /// </summary>
    public int LeaderLockTtlSeconds { get; set; } = 10;
    public int LeaderRenewalIntervalSeconds { get; set; } = 3;
    public int OutboxPollIntervalSeconds { get; set; } = 10;
    public int HeartbeatIntervalSeconds { get; set; } = 5;
    /// <summary>
    /// Null by default. VipInterface defaults to eth0 whether or not a virtual IP is set.
    /// </summary>
    public string? VirtualIp { get; set; }
    public string VipInterface { get; set; } = "eth0";
}

public sealed class NodeConfig
{
    public string NodeName { get; set; } = "zennerel-node-01";
    public int GrpcPortBase { get; set; } = 7001;
    /// <summary>
    /// Address the server's REST port (7101) and gRPC ports listen on; 0.0.0.0 is every interface.
    /// </summary>
    public string ListenAddress { get; set; } = "0.0.0.0";
}

public sealed class DatabaseConfig
{
    public string GlobalConnectionString { get; set; } = string.Empty;
    /// <summary>
    /// DbType is a free string that defaults to mssql; nothing in this class restricts its value.
    /// </summary>
    public string DbType { get; set; } = "mssql";
}

public sealed class PkiConfig
{
    public string CaCertPath { get; set; } = string.Empty;
    public string IntermediateThumbprint { get; set; } = string.Empty;
    public string ServiceCertBasePath { get; set; } = string.Empty;
    /// <summary>
    /// All four PKI values default to empty strings, including PkiMode.
    /// </summary>
    public string PkiMode { get; set; } = string.Empty;
}

public sealed class LoggingConfig
{
    public string LogBasePath { get; set; } = "auto";
    public string MinLevel { get; set; } = "Information";
    public bool ConsoleOutput { get; set; } = true;
}

public sealed class LvsConfig
{
    public string HostedEndpoint { get; set; } = string.Empty;
    public string? MirrorEndpoint { get; set; }
    /// <summary>
    /// Defaults to a check-in every 7 days, with OfflineMode off and no mirror endpoint.
    /// </summary>
    public int CheckInIntervalDays { get; set; } = 7;
    public bool OfflineMode { get; set; } = false;
    /// <summary>NTP server the licence time check also asks (SNTP, UDP 123); empty asks none.</summary>
    public string NtpServer { get; set; } = string.Empty;
}

public sealed class AuthConfig
{
    /// <summary>
    /// By default session tokens last 60 minutes and pre-auth tokens last 5, and the key rotation
    /// overlap is also 5 minutes.
    /// </summary>
    public int SessionTokenExpiryMinutes { get; set; } = 60;
    public string JwtIssuer { get; set; } = "zennerel";
    public string JwtAudience { get; set; } = "zennerel-api";
    public int PreAuthTokenExpiryMinutes { get; set; } = 5;
    public int KeyRotationOverlapMinutes { get; set; } = 5;
    /// <summary>Wrong passwords in a row that lock the account for <see cref="LockoutMinutes"/>.</summary>
    public int MaxFailedLoginAttempts { get; set; } = 5;
    public int LockoutMinutes { get; set; } = 15;
}

public sealed class RedisConfig
{
    /// <summary>
    /// Redis is off by default. TLS is a separate switch that is also off by default, and the
    /// connection string defaults to localhost:6379.
    /// </summary>
    public bool Enabled { get; set; } = false;
    public string ConnectionString { get; set; } = "localhost:6379";
    public string KeyPrefix { get; set; } = "zennerel";
    public bool TlsEnabled { get; set; } = false;
}
