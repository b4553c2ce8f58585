/*
 * Validates setup for the "database-module" type. Only the first of its two prerequisites can be
 * tested, and the test is a TCP connect to the configured host and port. ValidateConfigAsync reads
 * the same JSON and reports engine, host and admin-account checks.
 */
namespace Privetec.ZenneRel.Services;
using System.Net.Sockets;
using System.Text.Json;

public sealed class DatabaseSetupValidator : IModuleSetupValidator
{
    public string ModuleType => "database-module";

    /// <summary>
    /// Order matters: TestPreRequisiteAsync treats index 0 as the server check, and the credentials
    /// item has CanTest false.
    /// </summary>
    public IReadOnlyList<PreRequisiteItem> GetPreRequisites() => new[]
    {
        new PreRequisiteItem { Title = "Database Server", Description = "PostgreSQL or MSSQL server reachable on the configured port.", CanTest = true, TestButtonLabel = "Test Connectivity" },
        new PreRequisiteItem { Title = "Admin Credentials", Description = "Database login with CREATE USER and GRANT permissions.", CanTest = false }
    };

    public async Task<ValidationCheckResult> TestPreRequisiteAsync(int index, string configJson, CancellationToken ct)
    {
        // Any index other than 0 returns Fail without reading the config.
        if (index != 0) return new ValidationCheckResult { CheckName = "test", Status = ValidationStatus.Fail, Detail = "Test not available." };
        using var doc = JsonDocument.Parse(configJson);
        var host = doc.RootElement.TryGetProperty("host", out var h) ? h.GetString() : "";
        // A missing port falls back to 5432. A non-numeric port makes GetInt32 throw here, outside
        // the try, so that exception reaches the caller.
        var port = doc.RootElement.TryGetProperty("port", out var p) ? p.GetInt32() : 5432;
        // Any exception from the connect, including cancellation, comes back as a Fail result
        // carrying its message.
        try { using var tcp = new TcpClient(); await tcp.ConnectAsync(host!, port, ct);
            return new ValidationCheckResult { CheckName = "DB Connectivity", Status = ValidationStatus.Pass, Detail = $"{host}:{port} reachable" };
        } catch (Exception ex) { return new ValidationCheckResult { CheckName = "DB Connectivity", Status = ValidationStatus.Fail, Detail = ex.Message }; }
    }

    public async Task<IReadOnlyList<ValidationCheckResult>> ValidateConfigAsync(string configJson, CancellationToken ct)
    {
        var results = new List<ValidationCheckResult>();
        var doc = JsonDocument.Parse(configJson);
        // The engine check always passes: a missing dbType is reported as postgresql, and any
        // other value is passed through unchecked.
        var engine = doc.RootElement.TryGetProperty("dbType", out var e) ? e.GetString() : "postgresql";
        results.Add(new ValidationCheckResult { CheckName = "Engine", Status = ValidationStatus.Pass, Detail = engine });
        var host = doc.RootElement.TryGetProperty("host", out var h) ? h.GetString() : "";
        if (string.IsNullOrEmpty(host)) results.Add(new ValidationCheckResult { CheckName = "Host", Status = ValidationStatus.Fail, Detail = "Host not configured." });
        else results.Add(new ValidationCheckResult { CheckName = "Host", Status = ValidationStatus.Pass, Detail = host });
        // A JSON null adminUser becomes an empty string, so the comparisons below never see null.
        var adminUser = doc.RootElement.TryGetProperty("adminUser", out var u) ? u.GetString() ?? "" : "";
        // Only sa and postgres, in any letter case, add a Warning. Any other name, including none,
        // adds no Admin Account result at all.
        if (adminUser.Equals("sa", StringComparison.OrdinalIgnoreCase) || adminUser.Equals("postgres", StringComparison.OrdinalIgnoreCase))
            results.Add(new ValidationCheckResult { CheckName = "Admin Account", Status = ValidationStatus.Warning, Detail = $"Using '{adminUser}' superuser account.", Recommendation = "Create a dedicated service account with only CREATE USER and GRANT permissions." });
        return results;
    }
}
