/*
 * Builds, for one node, a JSON object that maps each backend service name to the SAN host names
 * allowed to call it, and can write that JSON to disk. GenerateJson forms every SAN from the
 * service name, the given node name and a fixed suffix, so all entries in one output share the
 * same node segment. WriteToFile calls GenerateJson, makes sure the target directory exists, then
 * writes the file. No state is kept between calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Privetec.ZenneRel.Infrastructure.Mtls;

/// <summary>
/// Generates the scope-aware vault caller allowlist JSON file for a single node.
///
/// For each backend service, the allowlist lists the exact SAN names of the services
/// that are permitted to call it.
///
/// SAN format: {serviceName}.{nodeName}.zennerel.internal
/// </summary>
public static class CallerAllowlistGenerator
{
    // Canonical service names.
    private const string ServiceHealth          = "health-service";
    /// <summary>
    /// These constants serve both as dictionary keys and as SAN prefixes, so changing one renames
    /// the JSON key and every SAN built from it at once.
    /// </summary>
    private const string ServiceAuth            = "auth-service";
    private const string ServiceWorkflow        = "workflow-service";
    private const string ServiceVault           = "vault-service";
    private const string ServiceAccess          = "access-service";
    private const string ServiceAudit           = "audit-service";
    private const string ServiceModuleManager   = "module-manager-service";
    private const string ServiceSessionRecording = "session-recording-service";
    private const string ServiceLicense         = "license-service";
    private const string ServiceNotification    = "notification-service";
    private const string ServiceUpdate          = "update-service";
    private const string ServiceMsp             = "msp-service";

    /// <summary>
    /// With nodeName "n1", the SAN for the vault service becomes
    /// "vault-service.n1.zennerel.internal"; nodeName is not checked, and a null value interpolates
    /// as an empty segment.
    /// </summary>
    public static string GenerateJson(string nodeName)
    {
        // This local function captures nodeName, so every SAN in this call carries the same node.
        string San(string service) => $"{service}.{nodeName}.zennerel.internal";

        // Each key is the service being called, and its array lists the services that may call it.
        // All twelve constants appear as keys. The audit and health entries list all eleven other
        // services, and no service lists itself. A repeated key in this initializer would throw at
        // run time.
        var allowlist = new Dictionary<string, string[]>
        {
            {
                ServiceAuth,
                new[] { San(ServiceHealth), San(ServiceLicense), San(ServiceMsp) }
            },
            {
                ServiceVault,
                new[]
                {
                    San(ServiceAuth),
                    San(ServiceAccess),
                    San(ServiceModuleManager),
                    San(ServiceLicense),
                    San(ServiceAudit),
                }
            },
            {
                ServiceWorkflow,
                new[] { San(ServiceAuth), San(ServiceAccess), San(ServiceMsp) }
            },
            {
                ServiceAccess,
                new[]
                {
                    San(ServiceAuth),
                    San(ServiceWorkflow),
                    San(ServiceAudit),
                    San(ServiceHealth),
                }
            },
            {
                ServiceAudit,
                new[]
                {
                    San(ServiceAuth),
                    San(ServiceVault),
                    San(ServiceWorkflow),
                    San(ServiceAccess),
                    San(ServiceModuleManager),
                    San(ServiceSessionRecording),
                    San(ServiceHealth),
                    San(ServiceLicense),
                    San(ServiceNotification),
                    San(ServiceUpdate),
                    San(ServiceMsp),
                }
            },
            {
                ServiceModuleManager,
                new[] { San(ServiceAuth), San(ServiceUpdate), San(ServiceMsp) }
            },
            {
                ServiceSessionRecording,
                new[] { San(ServiceAccess), San(ServiceAudit) }
            },
            {
                ServiceHealth,
                new[]
                {
                    San(ServiceAuth),
                    San(ServiceVault),
                    San(ServiceWorkflow),
                    San(ServiceAccess),
                    San(ServiceAudit),
                    San(ServiceModuleManager),
                    San(ServiceSessionRecording),
                    San(ServiceLicense),
                    San(ServiceNotification),
                    San(ServiceUpdate),
                    San(ServiceMsp),
                }
            },
            {
                ServiceLicense,
                new[] { San(ServiceAuth), San(ServiceHealth), San(ServiceMsp) }
            },
            {
                ServiceNotification,
                new[]
                {
                    San(ServiceAuth),
                    San(ServiceWorkflow),
                    San(ServiceAccess),
                    San(ServiceHealth),
                    San(ServiceLicense),
                    San(ServiceUpdate),
                    San(ServiceMsp),
                }
            },
            {
                ServiceUpdate,
                new[] { San(ServiceHealth), San(ServiceMsp), San(ServiceAuth) }
            },
            {
                ServiceMsp,
                new[] { San(ServiceAuth), San(ServiceHealth) }
            },
        };

        // The indented output makes the file easy to read; the dictionary becomes a JSON object
        // whose values are string arrays.
        return JsonSerializer.Serialize(allowlist, new JsonSerializerOptions { WriteIndented = true });
    }

    /// <summary>
    /// Writes the generated allowlist JSON to <paramref name="outputPath"/>.
    /// Creates the parent directory if it does not already exist.
    /// </summary>
    /// <param name="nodeName">Node name segment used for SAN construction.</param>
    /// <param name="outputPath">Destination path.</param>
    public static void WriteToFile(string nodeName, string outputPath)
    {
        // The JSON is built before any file system work, so a failure here leaves the target path
        // untouched.
        string json = GenerateJson(nodeName);
        // A bare file name gives an empty directory, and a root path gives null; both skip
        // directory creation.
        string? directory = Path.GetDirectoryName(outputPath);
        // CreateDirectory also creates any missing intermediate folders.
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            Directory.CreateDirectory(directory);
        // Any existing file at outputPath is replaced in full.
        File.WriteAllText(outputPath, json);
    }
}
