using System.Buffers.Binary;
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Services;

/// <summary>Time validation service.</summary>
public interface ITimeValidationService
{
    /// <summary>Query an NTP server and return the clock offset.</summary>
    Task<TimeOffset> QueryNtpAsync(string ntpServer, CancellationToken ct);

    /// <summary>Query the LVS endpoint and return the clock offset.</summary>
    Task<TimeOffset> QueryLvsAsync(string lvsEndpoint, CancellationToken ct);

    /// <summary>Perform a full time validation across all configured sources.</summary>
    Task<TimeValidationResult> GetValidatedTimeAsync(CancellationToken ct);
}

/// <summary>Time validation status indicator.</summary>
public enum ValidationStatus
{
    /// <summary>Time validation passed.</summary>
    Pass,
    /// <summary>Time validation produced a warning.</summary>
    Warning,
    /// <summary>Time validation failed.</summary>
    Fail
}

/// <summary>One time source's reading: whether it answered and how far the local clock is from it.</summary>
public sealed class TimeOffset
{
    /// <summary>The source asked, e.g. the NTP server or the LVS endpoint.</summary>
    public string Source { get; init; } = string.Empty;
    public bool Reached { get; init; }
    /// <summary>Source time minus local time, in whole seconds.</summary>
    public int OffsetSeconds { get; init; }
}

/// <summary>The validated time and the drift each source showed.</summary>
public sealed class TimeValidationResult
{
    public DateTime ValidatedUtc { get; init; }
    public int NtpDriftSeconds { get; init; }
    public int LvsDriftSeconds { get; init; }
    /// <summary>Set when the sources disagree beyond the allowed drift.</summary>
    public bool TimeMismatchAlert { get; init; }
    /// <summary>The sources that answered, comma-separated.</summary>
    public string SourcesUsed { get; init; } = string.Empty;
}


/// <summary>
/// Checks the local clock against the configured NTP server (an SNTP query) and the licence
/// server (the Date of its answer on GET /v1/time, the hosted endpoint, else the mirror).
/// </summary>
public sealed class TimeValidationService : ITimeValidationService
{
    /// <summary>Largest gap, in seconds, allowed between the local clock and each source, and between the sources.</summary>
    private const int AllowedDriftSeconds = 300;

    private static readonly TimeSpan QueryTimeout = TimeSpan.FromSeconds(5);
    private static readonly DateTime NtpEpoch = new(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private readonly LvsConfig _config;
    private readonly ILogger<TimeValidationService> _logger;
    private readonly HttpClient _http = new() { Timeout = QueryTimeout };

    public TimeValidationService(LvsConfig config, ILogger<TimeValidationService> logger)
    {
        _config = config;
        _logger = logger;
    }

    public async Task<TimeOffset> QueryNtpAsync(string ntpServer, CancellationToken ct)
    {
        try
        {
            using var udp = new UdpClient();
            udp.Connect(ntpServer, 123);
            // Version 4, mode 3 (client); every other field of the request stays zero.
            var request = new byte[48];
            request[0] = 0x23;
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(QueryTimeout);
            var sent = DateTime.UtcNow;
            await udp.SendAsync(request, timeout.Token);
            var reply = (await udp.ReceiveAsync(timeout.Token)).Buffer;
            var received = DateTime.UtcNow;

            // A server reply (mode 4) with a stratum; stratum 0 is a refusal ("kiss of death").
            if (reply.Length < 48 || (reply[0] & 0x7) != 4 || reply[1] == 0)
                return new TimeOffset { Source = ntpServer };
            // Offset = ((server receive - sent) + (server transmit - received)) / 2.
            var offset = ((NtpTime(reply, 32) - sent) + (NtpTime(reply, 40) - received)) / 2;
            return new TimeOffset { Source = ntpServer, Reached = true, OffsetSeconds = (int)Math.Round(offset.TotalSeconds) };
        }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            _logger.LogWarning("Time validation: NTP server {Server} not reached ({Reason}).", ntpServer, ex.Message);
            return new TimeOffset { Source = ntpServer };
        }
    }

    public async Task<TimeOffset> QueryLvsAsync(string lvsEndpoint, CancellationToken ct)
    {
        try
        {
            var sent = DateTime.UtcNow;
            using var response = await _http.GetAsync($"{lvsEndpoint.TrimEnd('/')}/v1/time", ct);
            var midway = sent + (DateTime.UtcNow - sent) / 2;
            if (!response.IsSuccessStatusCode || response.Headers.Date is not { } date)
            {
                _logger.LogWarning("Time validation: licence server {Endpoint} answered {Status}.", lvsEndpoint, (int)response.StatusCode);
                return new TimeOffset { Source = lvsEndpoint };
            }
            return new TimeOffset { Source = lvsEndpoint, Reached = true, OffsetSeconds = (int)Math.Round((date.UtcDateTime - midway).TotalSeconds) };
        }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            _logger.LogWarning("Time validation: licence server {Endpoint} not reached ({Reason}).", lvsEndpoint, ex.Message);
            return new TimeOffset { Source = lvsEndpoint };
        }
    }

    public async Task<TimeValidationResult> GetValidatedTimeAsync(CancellationToken ct)
    {
        var ntp = string.IsNullOrEmpty(_config.NtpServer) ? null : await QueryNtpAsync(_config.NtpServer, ct);
        TimeOffset? lvs = null;
        foreach (var endpoint in new[] { _config.HostedEndpoint, _config.MirrorEndpoint })
        {
            if (!string.IsNullOrEmpty(endpoint) && (lvs = await QueryLvsAsync(endpoint, ct)).Reached)
                break;
        }

        var ntpDrift = ntp is { Reached: true } ? ntp.OffsetSeconds : 0;
        var lvsDrift = lvs is { Reached: true } ? lvs.OffsetSeconds : 0;
        var sources = new List<string>();
        if (ntp is { Reached: true }) sources.Add("ntp");
        if (lvs is { Reached: true }) sources.Add("lvs");

        // The licence server's time wins, then NTP; with neither, the local clock stands alone.
        var offset = lvs is { Reached: true } ? lvsDrift : ntpDrift;
        return new TimeValidationResult
        {
            ValidatedUtc = DateTime.UtcNow.AddSeconds(offset),
            NtpDriftSeconds = ntpDrift,
            LvsDriftSeconds = lvsDrift,
            TimeMismatchAlert = Math.Abs(ntpDrift) > AllowedDriftSeconds || Math.Abs(lvsDrift) > AllowedDriftSeconds
                || (sources.Count == 2 && Math.Abs(ntpDrift - lvsDrift) > AllowedDriftSeconds),
            SourcesUsed = string.Join(",", sources),
        };
    }

    /// <summary>An NTP timestamp: seconds since 1900 and a 32-bit fraction, big-endian.</summary>
    private static DateTime NtpTime(byte[] packet, int offset) =>
        NtpEpoch.AddSeconds(BinaryPrimitives.ReadUInt32BigEndian(packet.AsSpan(offset))
            + BinaryPrimitives.ReadUInt32BigEndian(packet.AsSpan(offset + 4)) / 4294967296.0);
}
