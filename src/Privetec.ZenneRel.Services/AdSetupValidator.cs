using System.Net.Sockets;
using System.Text.Json;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Setup validator for the Active Directory integration module.
/// Pre-requisites: reachable DCs (LDAPS 636), DRA/PA service accounts, CA certificate chain.
/// </summary>
public sealed class AdSetupValidator : IModuleSetupValidator
{
    /// <summary>
    /// Key used to pair this validator with module records of this type.
    /// </summary>
    public string ModuleType => "integration-activedirectory";

    public IReadOnlyList<PreRequisiteItem> GetPreRequisites() =>
    [
        new PreRequisiteItem
        {
            Title = "Domain Controller",
            Description = "A reachable DC with LDAPS (port 636) enabled.",
            CanTest = true, TestButtonLabel = "Test LDAPS Connectivity"
        },
        new PreRequisiteItem
        {
            Title = "DRA Service Account",
            Description = "Directory Reader Account created in the delegated OU with read-only permissions.",
            CanTest = false
        },
        new PreRequisiteItem
        {
            Title = "PA Service Account",
            Description = "Provisioning Account created with write permissions to the delegated OU.",
            CanTest = false
        },
        new PreRequisiteItem
        {
            Title = "CA Certificate",
            Description = "CA certificate (.crt or .pem) for validating the DC's LDAPS certificate.",
            CanTest = false
        }
    ];

    public async Task<ValidationCheckResult> TestPreRequisiteAsync(int index, string configJson, CancellationToken ct)
    {
        // Only the first prerequisite, the domain controller, has a live test.
        if (index != 0)
            return new ValidationCheckResult { CheckName = "test", Status = ValidationStatus.Fail, Detail = "Test not available for this item." };

        var config = JsonDocument.Parse(configJson).RootElement;
        var host = config.TryGetProperty("ldapHost", out var h) ? h.GetString() : "";
        // A missing port defaults to 636; a non-numeric value throws rather than falling back.
        var port = config.TryGetProperty("ldapPort", out var p) ? p.GetInt32() : 636;

        if (string.IsNullOrEmpty(host))
            return new ValidationCheckResult { CheckName = "LDAPS Connectivity", Status = ValidationStatus.Fail, Detail = "No host specified." };

        try
        {
            using var tcp = new TcpClient();
            // This is a plain TCP connect, so it proves the port is open but not that TLS or LDAP
            // responds.
            await tcp.ConnectAsync(host, port, ct);
            return new ValidationCheckResult { CheckName = "LDAPS Connectivity", Status = ValidationStatus.Pass, Detail = $"Connected to {host}:{port}" };
        }
        catch (Exception ex)
        {
            // Connection errors become a Fail result instead of escaping to the caller.
            return new ValidationCheckResult { CheckName = "LDAPS Connectivity", Status = ValidationStatus.Fail, Detail = $"Cannot reach {host}:{port}: {ex.Message}" };
        }
    }

    public async Task<IReadOnlyList<ValidationCheckResult>> ValidateConfigAsync(string configJson, CancellationToken ct)
    {
        var results = new List<ValidationCheckResult>();
        // Invalid JSON throws here rather than producing a Fail result.
        var doc = JsonDocument.Parse(configJson);
        var root = doc.RootElement;

        var host = root.TryGetProperty("ldapHost", out var h) ? h.GetString() : "";
        var port = root.TryGetProperty("ldapPort", out var p) ? p.GetInt32() : 636;
        // A missing useSsl counts as false and produces the plain-LDAP warning.
        var useSsl = root.TryGetProperty("useSsl", out var s) && s.GetBoolean();

        // Test connectivity
        try
        {
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(host, port, ct);
            results.Add(new ValidationCheckResult { CheckName = "Connectivity", Status = ValidationStatus.Pass, Detail = $"{host}:{port} reachable" });
        }
        catch (Exception ex)
        {
            results.Add(new ValidationCheckResult { CheckName = "Connectivity", Status = ValidationStatus.Fail, Detail = ex.Message });
            // Later checks are skipped, so an unreachable host yields exactly one result.
            return results; // No point in continuing if unreachable
        }

        // Check LDAPS
        if (!useSsl)
        {
            results.Add(new ValidationCheckResult
            {
                CheckName = "LDAPS",
                Status = ValidationStatus.Warning,
                Detail = "LDAP (plain text) is configured. LDAPS is required for production.",
                Recommendation = "Set useSsl: true and use port 636."
            });
        }
        else
        {
            results.Add(new ValidationCheckResult { CheckName = "LDAPS", Status = ValidationStatus.Pass, Detail = "TLS enabled" });
        }

        // Check DRA account configured
        var draDn = root.TryGetProperty("draDn", out var draEl) ? draEl.GetString() : "";
        // An empty or missing DRA DN fails; the account itself is not bound or verified.
        if (string.IsNullOrEmpty(draDn))
        {
            results.Add(new ValidationCheckResult { CheckName = "DRA Account", Status = ValidationStatus.Fail, Detail = "DRA bind DN not configured." });
        }
        else
        {
            results.Add(new ValidationCheckResult { CheckName = "DRA Account", Status = ValidationStatus.Pass, Detail = $"DN: {draDn}" });
        }

        // Check domain config
        var baseDn = root.TryGetProperty("domainBaseDn", out var bdEl) ? bdEl.GetString() : "";
        // Only these two substrings trigger the warning; any other base DN passes, including an
        // empty one.
        if (baseDn.Contains("DC=corp,DC=local", StringComparison.OrdinalIgnoreCase) ||
            baseDn.Contains("dc=example", StringComparison.OrdinalIgnoreCase))
        {
            results.Add(new ValidationCheckResult
            {
                CheckName = "Domain Scope",
                Status = ValidationStatus.Warning,
                Detail = "Base DN appears to be a placeholder or lab domain.",
                Recommendation = "Verify this is the correct production domain."
            });
        }
        else
        {
            results.Add(new ValidationCheckResult { CheckName = "Domain Scope", Status = ValidationStatus.Pass, Detail = $"Base DN: {baseDn}" });
        }

        return results;
    }
}
