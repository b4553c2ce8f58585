/*
 * Validates setup for the "ssh-module" type, reading the sshHost and sshPort keys rather than host
 * and port. The first prerequisite is tested by a plain TCP connect. That shows the port accepts
 * connections, but it performs no SSH handshake or authentication. ValidateConfigAsync checks the
 * host and reports the port.
 */
namespace Privetec.ZenneRel.Services;
using System.Net.Sockets;
using System.Text.Json;

public sealed class SshSetupValidator : IModuleSetupValidator
{
    public string ModuleType => "ssh-module";

    public IReadOnlyList<PreRequisiteItem> GetPreRequisites() => new[]
    {
        new PreRequisiteItem { Title = "Target Host", Description = "SSH server reachable on the configured port.", CanTest = true, TestButtonLabel = "Test SSH Connectivity" },
        new PreRequisiteItem { Title = "SSH Credentials", Description = "Username and password or private key for authentication.", CanTest = false }
    };

    public async Task<ValidationCheckResult> TestPreRequisiteAsync(int index, string configJson, CancellationToken ct)
    {
        // Only index 0, the Target Host item, has a test; the credentials item and any other index
        // return Fail.
        if (index != 0) return new ValidationCheckResult { CheckName = "test", Status = ValidationStatus.Fail, Detail = "Test not available." };
        using var doc = JsonDocument.Parse(configJson);
        var host = doc.RootElement.TryGetProperty("sshHost", out var h) ? h.GetString() : "";
        // The port defaults to 22 when sshPort is missing, the same default ValidateConfigAsync
        // uses.
        var port = doc.RootElement.TryGetProperty("sshPort", out var p) ? p.GetInt32() : 22;
        // Exceptions, cancellation included, are returned as Fail results carrying their message.
        try { using var tcp = new TcpClient(); await tcp.ConnectAsync(host!, port, ct);
            return new ValidationCheckResult { CheckName = "SSH Connectivity", Status = ValidationStatus.Pass, Detail = $"{host}:{port} reachable" };
        } catch (Exception ex) { return new ValidationCheckResult { CheckName = "SSH Connectivity", Status = ValidationStatus.Fail, Detail = ex.Message }; }
    }

    public Task<IReadOnlyList<ValidationCheckResult>> ValidateConfigAsync(string configJson, CancellationToken ct)
    {
        var results = new List<ValidationCheckResult>();
        var doc = JsonDocument.Parse(configJson);
        var host = doc.RootElement.TryGetProperty("sshHost", out var h) ? h.GetString() : "";
        if (string.IsNullOrEmpty(host)) results.Add(new ValidationCheckResult { CheckName = "Host", Status = ValidationStatus.Fail, Detail = "SSH host not configured." });
        else results.Add(new ValidationCheckResult { CheckName = "Host", Status = ValidationStatus.Pass, Detail = host });
        var port = doc.RootElement.TryGetProperty("sshPort", out var p) ? p.GetInt32() : 22;
        // The port check never fails: both branches Pass and differ only in detail. For example,
        // sshPort 2222 gives "Non-standard port: 2222", and a missing key gives "Standard port
        // 22".
        if (port != 22) results.Add(new ValidationCheckResult { CheckName = "Port", Status = ValidationStatus.Pass, Detail = $"Non-standard port: {port}" });
        else results.Add(new ValidationCheckResult { CheckName = "Port", Status = ValidationStatus.Pass, Detail = "Standard port 22" });
        return Task.FromResult<IReadOnlyList<ValidationCheckResult>>(results);
    }
}
