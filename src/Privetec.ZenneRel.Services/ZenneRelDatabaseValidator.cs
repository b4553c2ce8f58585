/*
 * Validates setup for the "zennerel-database" module type without touching the network. The
 * testable prerequisite only confirms that a connection string is present. ValidateConfigAsync
 * checks that dbType names a supported engine.
 */
namespace Privetec.ZenneRel.Services;
using System.Net.Sockets;
using System.Text.Json;

public sealed class ZenneRelDatabaseValidator : IModuleSetupValidator
{
    public string ModuleType => "zennerel-database";

    public IReadOnlyList<PreRequisiteItem> GetPreRequisites() => new[]
    {
        new PreRequisiteItem { Title = "Database Server", Description = "PostgreSQL 14+ or MSSQL 2019+ reachable.", CanTest = true, TestButtonLabel = "Test Connection" },
        new PreRequisiteItem { Title = "Database Created", Description = "Empty database created for ZENNEREL.", CanTest = false }
    };

    public async Task<ValidationCheckResult> TestPreRequisiteAsync(int index, string configJson, CancellationToken ct)
    {
        if (index != 0) return new ValidationCheckResult { CheckName = "test", Status = ValidationStatus.Fail, Detail = "Test not available." };
        using var doc = JsonDocument.Parse(configJson);
        // Only emptiness is checked. A missing, null or empty connectionString fails, while any
        // non-empty text, even whitespace, passes with no connection attempt.
        if (string.IsNullOrEmpty(doc.RootElement.TryGetProperty("connectionString", out var cs) ? cs.GetString() : ""))
            return new ValidationCheckResult { CheckName = "Connection", Status = ValidationStatus.Fail, Detail = "Connection string not provided." };
        return new ValidationCheckResult { CheckName = "Connection", Status = ValidationStatus.Pass, Detail = "Connection string provided." };
    }

    public Task<IReadOnlyList<ValidationCheckResult>> ValidateConfigAsync(string configJson, CancellationToken ct)
    {
        var results = new List<ValidationCheckResult>();
        var doc = JsonDocument.Parse(configJson);
        var dbType = doc.RootElement.TryGetProperty("dbType", out var t) ? t.GetString() : "";
        // The match is exact and case-sensitive, so "MSSQL" or "postgres" fail. A missing key
        // produces the detail "Unsupported: " with nothing after it.
        if (dbType is not ("mssql" or "postgresql"))
            results.Add(new ValidationCheckResult { CheckName = "Database Type", Status = ValidationStatus.Fail, Detail = $"Unsupported: {dbType}" });
        else
            results.Add(new ValidationCheckResult { CheckName = "Database Type", Status = ValidationStatus.Pass, Detail = dbType });
        return Task.FromResult<IReadOnlyList<ValidationCheckResult>>(results);
    }
}
