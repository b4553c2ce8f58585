/*
 * Runs a fixed series of health checks against local ports, configuration, files and disk space,
 * and gathers the results into one DiagnosticReport. RunFullDiagnosticAsync awaits each check in
 * turn and appends its DiagnosticCheck in that order. The Redis, LVS and session-proxy checks run
 * only when the matching configuration section enables them. Once all checks have run, their Pass,
 * Warning and Fail counts are tallied, and the worst status found becomes the overall result. The
 * TCP, Redis, database, LVS and disk checks catch exceptions and turn them into results.
 */
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services.Diagnostics;

/// <summary>
/// Health check diagnostic that verifies the dependencies and
/// capabilities of the ZENNEREL platform.
/// </summary>
public sealed class DiagnosticEngine
{
    /// <summary>
    /// Configuration read on every run, across the Node, Database, Redis, Lvs, SessionProxy and
    /// Recordings sections.
    /// </summary>
    private readonly ZenneRelConfig _config;
    private readonly ILogger<DiagnosticEngine> _logger;

    public DiagnosticEngine(ZenneRelConfig config, ILogger<DiagnosticEngine> logger)
    {
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// The checks run one after another, so the worst-case runtime adds up. That is up to 5 s for
    /// each TCP probe and 10 s for LVS. ct reaches only the network checks.
    /// </summary>
    public async Task<DiagnosticReport> RunFullDiagnosticAsync(CancellationToken ct)
    {
        var report = new DiagnosticReport
        {
            NodeName = _config.Node.NodeName,
            Hostname = Environment.MachineName,
            Timestamp = DateTime.UtcNow,
            Platform = OperatingSystem.IsWindows() ? "Windows" : "Linux",
        };

        // ── Core Services ────────────────────────────────────────────────
        report.Checks.Add(await CheckTcpPortAsync("ZENNEREL gRPC (7100)", "127.0.0.1", 7100, ct));
        report.Checks.Add(await CheckTcpPortAsync("ZENNEREL REST API (7101)", "127.0.0.1", 7101, ct));
        report.Checks.Add(await CheckTcpPortAsync("ZENNEREL Management (7102)", "127.0.0.1", 7102, ct));

        // ── Database ─────────────────────────────────────────────────────
        report.Checks.Add(await CheckDatabaseAsync(ct));

        // ── Redis ────────────────────────────────────────────────────────
        if (_config.Redis?.Enabled == true)
            report.Checks.Add(await CheckRedisAsync(ct));

        // ── LVS ─────────────────────────────────────────────────────────
        if (!string.IsNullOrEmpty(_config.Lvs?.HostedEndpoint))
            report.Checks.Add(await CheckLvsAsync(ct));

        // ── Encryption Keys ──────────────────────────────────────────────
        report.Checks.Add(CheckEncryptionKeys());

        // ── guacd ────────────────────────────────────────────────────────
        if (_config.SessionProxy?.Enabled == true)
        {
            // The missing-binary case yields a Warning, while an unreachable guacd port yields a
            // Fail through CheckTcpPortAsync.
            report.Checks.Add(CheckGuacd());
            report.Checks.Add(await CheckTcpPortAsync(
                "guacd (4822)", "127.0.0.1",
                _config.SessionProxy.GuacdPort, ct));
        }

        // ── Storage ──────────────────────────────────────────────────────
        report.Checks.Add(CheckDiskSpace("Recording storage", _config.Recordings.ResolvedBasePath));
        // The backup location is fixed per operating system and is not read from configuration.
        report.Checks.Add(CheckDiskSpace("Backup storage", OperatingSystem.IsWindows()
            ? @"C:\ProgramData\Privetec\ZENNEREL\Backups"
            : "/var/lib/zennerel/backups"));

        // ── Certificates ────────────────────────────────────────────────
        report.Checks.Add(CheckCertificateExpiry());

        // ── Summary ──────────────────────────────────────────────────────
        report.TotalChecks = report.Checks.Count;
        report.PassedChecks = report.Checks.Count(c => c.Status == DiagnosticStatus.Pass);
        report.WarningChecks = report.Checks.Count(c => c.Status == DiagnosticStatus.Warning);
        report.FailedChecks = report.Checks.Count(c => c.Status == DiagnosticStatus.Fail);
        // Fail outranks Warning. For example, 9 passes, 2 warnings and 1 fail give "FAIL". 11
        // passes and 1 warning give "WARNING".
        report.OverallStatus = report.FailedChecks > 0 ? "FAIL"
            : report.WarningChecks > 0 ? "WARNING"
            : "PASS";

        return report;
    }

    // ─── Individual Check Implementations ────────────────────────────────

    private static async Task<DiagnosticCheck> CheckTcpPortAsync(
        string name, string host, int port, CancellationToken ct)
    {
        // Any exception becomes a Fail whose detail carries the exception message. This includes
        // the 5 s timeout and a cancellation from the caller.
        try
        {
            using var tcp = new TcpClient();
            // A linked source lets either the caller's token or the local 5 s deadline abort the
            // connect.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(TimeSpan.FromSeconds(5));

            // Pass means only that a TCP connection was accepted. No protocol is spoken on it.
            await tcp.ConnectAsync(host, port, timeout.Token);
            return DiagnosticCheck.Pass(name, $"{host}:{port} reachable");
        }
        catch (Exception ex)
        {
            return DiagnosticCheck.Fail(name, $"{host}:{port} unreachable: {ex.Message}");
        }
    }

    /// <summary>
    /// No connection is opened here. The check only confirms that a type and a connection string
    /// are configured, and the method has no await, so it completes synchronously.
    /// </summary>
    private async Task<DiagnosticCheck> CheckDatabaseAsync(CancellationToken ct)
    {
        var dbType = _config.Database.DbType;
        if (string.IsNullOrEmpty(dbType))
            return DiagnosticCheck.Fail("Database", "Database type not configured.");

        try
        {
            // A null connection string is coalesced to empty, so null and empty both reach the
            // same Fail.
            var connStr = _config.Database.GlobalConnectionString ?? "";
            if (string.IsNullOrEmpty(connStr))
                return DiagnosticCheck.Fail("Database", "Connection string not configured.");

            // Only the length of the connection string goes into the detail, not its contents.
            return DiagnosticCheck.Pass("Database", $"{dbType} connection string configured ({connStr.Length} chars)");
        }
        catch (Exception ex)
        {
            return DiagnosticCheck.Fail("Database", ex.Message);
        }
    }

    private async Task<DiagnosticCheck> CheckRedisAsync(CancellationToken ct)
    {
        try
        {
            var connStr = _config.Redis?.ConnectionString ?? "";
            // Only the first comma-separated segment is parsed. For "cache01:6380,ssl=true" the
            // host is "cache01" and the port is 6380. For "cache01" there is no colon, so the port
            // is 6379, and an unparsable port also falls back to 6379.
            var host = connStr.Split(',')[0].Split(':')[0];
            var port = connStr.Contains(':')
                ? int.TryParse(connStr.Split(',')[0].Split(':').Last(), out var p) ? p : 6379
                : 6379;

            using var tcp = new TcpClient();
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(TimeSpan.FromSeconds(5));
            await tcp.ConnectAsync(host, port, timeout.Token);

            return DiagnosticCheck.Pass("Redis", $"{host}:{port} reachable");
        }
        catch (Exception ex)
        {
            return DiagnosticCheck.Fail("Redis", $"Redis unreachable: {ex.Message}");
        }
    }

    /// <summary>
    /// LVS problems are reported as Warning, never Fail, so this check alone cannot make the report
    /// FAIL.
    /// </summary>
    private async Task<DiagnosticCheck> CheckLvsAsync(CancellationToken ct)
    {
        try
        {
            // A new client is made on each call, and its 10 s timeout applies alongside ct.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            // Trimming the trailing slash makes an endpoint given as "X/" or "X" both produce
            // "X/v1/health".
            var url = $"{_config.Lvs.HostedEndpoint.TrimEnd('/')}/v1/health";
            var response = await http.GetAsync(url, ct);

            // Any non-success status code downgrades the check to a Warning that quotes the code.
            return response.IsSuccessStatusCode
                ? DiagnosticCheck.Pass("LVS", $"LVS healthy at {_config.Lvs.HostedEndpoint}")
                : DiagnosticCheck.Warning("LVS", $"LVS returned {response.StatusCode}. Check-in may be disrupted.");
        }
        catch (Exception ex)
        {
            return DiagnosticCheck.Warning("LVS", $"LVS unreachable: {ex.Message}. License check-in may be disrupted.");
        }
    }

    /// <summary>
    /// Counts only the files directly inside the fixed key directory. No key contents are read or
    /// validated.
    /// </summary>
    private DiagnosticCheck CheckEncryptionKeys()
    {
        var keyPath = OperatingSystem.IsWindows()
            ? @"C:\ProgramData\Privetec\ZENNEREL\Keys"
            : "/var/lib/zennerel/keys";

        // A missing key directory is a Fail, unlike the missing storage or certificate
        // directories, which give only a Warning.
        if (!Directory.Exists(keyPath))
            return DiagnosticCheck.Fail("Encryption Keys", $"Key directory not found: {keyPath}");

        var keyCount = Directory.GetFiles(keyPath).Length;
        if (keyCount == 0)
            return DiagnosticCheck.Fail("Encryption Keys", "No key files found. Run zennerel-migrate to initialize keys.");

        return DiagnosticCheck.Pass("Encryption Keys", $"{keyCount} key file(s) found in {keyPath}");
    }

    private DiagnosticCheck CheckGuacd()
    {
        // A null or empty path also yields the Warning, with an empty path shown in its message.
        var path = _config.SessionProxy?.GuacdPath ?? "";
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return DiagnosticCheck.Warning("guacd", $"guacd binary not found at {path}. RDP browser sessions unavailable.");

        return DiagnosticCheck.Pass("guacd", $"Binary found at {path}");
    }

    /// <summary>
    /// Thresholds are applied to whole gigabytes. Below 1 is a Fail, 1 to 9 is a Warning, and 10 or
    /// more is a Pass.
    /// </summary>
    private static DiagnosticCheck CheckDiskSpace(string name, string path)
    {
        try
        {
            if (!Directory.Exists(path))
                return DiagnosticCheck.Warning(name, $"Directory not found: {path}. Will be created on first use.");

            // The mount that holds the path is the one with the longest root that the path lies under.
            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // A separator is appended on both sides so that "/var" cannot match "/variant". With
            // drives "/" and "/var", the path "/var/lib/x/" matches both, and "/var" wins as the
            // longer name. If no drive matches, the drive for the path's root is used.
            var drive = DriveInfo.GetDrives()
                .Where(d => fullPath.StartsWith(d.Name.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                .MaxBy(d => d.Name.Length) ?? new DriveInfo(Path.GetPathRoot(path) ?? path);
            // Integer division truncates, so 9.9 GB free reads as 9 (a Warning) and 0.8 GB reads
            // as 0 (a Fail).
            var freeGb = drive.AvailableFreeSpace / (1024 * 1024 * 1024);

            if (freeGb < 1)
                return DiagnosticCheck.Fail(name, $"{path} — CRITICAL: only {freeGb} GB free");

            if (freeGb < 10)
                return DiagnosticCheck.Warning(name, $"{path} — {freeGb} GB free (low)");

            return DiagnosticCheck.Pass(name, $"{path} — {freeGb} GB free");
        }
        catch (Exception ex)
        {
            // Any error while resolving the drive or reading its space is reported as a Warning,
            // not a Fail.
            return DiagnosticCheck.Warning(name, $"Cannot check: {ex.Message}");
        }
    }

    /// <summary>
    /// Only counts .crt and .pem files in the fixed directory. No certificate is opened and no
    /// expiry date is read.
    /// </summary>
    private DiagnosticCheck CheckCertificateExpiry()
    {
        var certPath = OperatingSystem.IsWindows()
            ? @"C:\ProgramData\Privetec\ZENNEREL\certs"
            : "/var/lib/zennerel/certs";

        if (!Directory.Exists(certPath))
            return DiagnosticCheck.Warning("Certificates", "Certificate directory not found. Using default certificates.");

        // The two pattern searches are concatenated, so the count is the number of .crt files plus
        // the number of .pem files.
        var certFiles = Directory.GetFiles(certPath, "*.crt").Concat(Directory.GetFiles(certPath, "*.pem")).ToArray();
        if (certFiles.Length == 0)
            return DiagnosticCheck.Warning("Certificates", "No certificate files found.");

        return DiagnosticCheck.Pass("Certificates", $"{certFiles.Length} certificate file(s) found");
    }
}

/// <summary>
/// The identity fields are fixed at construction. The counts and OverallStatus are filled in by
/// RunFullDiagnosticAsync after every check has run, and until then OverallStatus stays "UNKNOWN".
/// </summary>
public sealed class DiagnosticReport
{
    public string NodeName { get; init; } = string.Empty;
    public string Hostname { get; init; } = string.Empty;
    public string Platform { get; init; } = string.Empty;
    public DateTime Timestamp { get; init; }

    /// <summary>
    /// The list reference is get-only, but callers append to it in place, and its order matches the
    /// order the checks ran in.
    /// </summary>
    public List<DiagnosticCheck> Checks { get; } = new();
    public int TotalChecks { get; set; }
    public int PassedChecks { get; set; }
    public int WarningChecks { get; set; }
    public int FailedChecks { get; set; }
    public string OverallStatus { get; set; } = "UNKNOWN";
}

/// <summary>
/// One check result. The static factories fix Status, so callers choose the status by choosing a
/// factory.
/// </summary>
public sealed class DiagnosticCheck
{
    public string Name { get; init; } = string.Empty;
    public DiagnosticStatus Status { get; init; }
    public string Detail { get; init; } = string.Empty;
    public string? Recommendation { get; init; }

    public static DiagnosticCheck Pass(string name, string detail) =>
        new() { Name = name, Status = DiagnosticStatus.Pass, Detail = detail };

    public static DiagnosticCheck Warning(string name, string detail, string? recommendation = null) =>
        new() { Name = name, Status = DiagnosticStatus.Warning, Detail = detail, Recommendation = recommendation };

    public static DiagnosticCheck Fail(string name, string detail, string? recommendation = null) =>
        new() { Name = name, Status = DiagnosticStatus.Fail, Detail = detail, Recommendation = recommendation };
}
