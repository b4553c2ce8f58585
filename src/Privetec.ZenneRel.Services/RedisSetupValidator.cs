/*
 * Validates setup for the "redis" module type. Its single prerequisite is tested by a TCP connect
 * to the configured host and port. ValidateConfigAsync reports whether a host and an AUTH password
 * are set.
 */
namespace Privetec.ZenneRel.Services;
using System.Net.Sockets;
using System.Text.Json;

public sealed class RedisSetupValidator : IModuleSetupValidator
{
    public string ModuleType => "redis";

    public IReadOnlyList<PreRequisiteItem> GetPreRequisites() => new[]
    {
        new PreRequisiteItem { Title = "Redis Server", Description = "Redis 6.2+ reachable on the configured port.", CanTest = true, TestButtonLabel = "Test Connection" }
    };

    /// <summary>
    /// The index is not checked, so every index runs the same connectivity test.
    /// </summary>
    public async Task<ValidationCheckResult> TestPreRequisiteAsync(int index, string configJson, CancellationToken ct)
    {
        using var doc = JsonDocument.Parse(configJson);
        // A missing host falls back to localhost and a missing port to 6379. This test can
        // therefore pass while ValidateConfigAsync still fails the Host check for the same config.
        var host = doc.RootElement.TryGetProperty("host", out var h) ? h.GetString() : "localhost";
        var port = doc.RootElement.TryGetProperty("port", out var p) ? p.GetInt32() : 6379;
        // Any exception from the connect, including cancellation, becomes a Fail result carrying
        // its message.
        try { using var tcp = new TcpClient(); await tcp.ConnectAsync(host!, port, ct);
            return new ValidationCheckResult { CheckName = "Redis Connectivity", Status = ValidationStatus.Pass, Detail = $"{host}:{port} reachable" };
        } catch (Exception ex) { return new ValidationCheckResult { CheckName = "Redis Connectivity", Status = ValidationStatus.Fail, Detail = ex.Message }; }
    }

    public Task<IReadOnlyList<ValidationCheckResult>> ValidateConfigAsync(string configJson, CancellationToken ct)
    {
        var results = new List<ValidationCheckResult>();
        var doc = JsonDocument.Parse(configJson);
        var host = doc.RootElement.TryGetProperty("host", out var h) ? h.GetString() : "";
        if (string.IsNullOrEmpty(host)) results.Add(new ValidationCheckResult { CheckName = "Host", Status = ValidationStatus.Fail, Detail = "Redis host not configured." });
        else results.Add(new ValidationCheckResult { CheckName = "Host", Status = ValidationStatus.Pass, Detail = host });
        // A missing, empty or JSON null password gives a Warning, not a Fail.
        var pwd = doc.RootElement.TryGetProperty("password", out var pw) ? pw.GetString() : "";
        if (string.IsNullOrEmpty(pwd))
            results.Add(new ValidationCheckResult { CheckName = "Authentication", Status = ValidationStatus.Warning, Detail = "No password configured.", Recommendation = "Set a Redis AUTH password for production." });
        else results.Add(new ValidationCheckResult { CheckName = "Authentication", Status = ValidationStatus.Pass, Detail = "Password configured" });
        // Returns a completed task, because nothing above needs awaiting.
        return Task.FromResult<IReadOnlyList<ValidationCheckResult>>(results);
    }
}
