/*
 * Installs a Root CA certificate from a PEM file into the host trust store, and removes it again.
 * On Windows the PEM is decoded and the certificate added to the LocalMachine Root store unless
 * one with the same thumbprint is already there. On Linux the file is copied into whichever distro
 * anchor directory exists and that distro's refresh tool is run. Removal works by thumbprint on
 * Windows, but on Linux it deletes both known anchor files and runs both refresh tools. Other
 * systems get only a warning on install and no action on removal.
 */
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Infrastructure.Mtls;

/// <summary>
/// Installs the ZENNEREL self-signed Root CA into the host OS trust store.
/// Uses platform-native certificate management APIs (no shell exec for cert push).
/// </summary>
public static class TrustStoreInstaller
{
    private const string CertName = "zennerel-self-signed-ca";

    /// <summary>
    /// Installs the CA certificate into the OS trust store.
    /// Idempotent - skips if already installed with the same thumbprint.
    /// </summary>
    public static void InstallCaCert(string caCertPemPath, ILogger? logger = null)
    {
        if (!File.Exists(caCertPemPath))
            throw new FileNotFoundException($"CA certificate not found: {caCertPemPath}");

        // Windows is tested before Linux, and any other platform falls through to a warning rather
        // than an exception, so callers can't tell from the return whether anything was installed.
        if (OperatingSystem.IsWindows())
            InstallWindows(caCertPemPath, logger);
        else if (OperatingSystem.IsLinux())
            InstallLinux(caCertPemPath, logger);
        else
        {
            logger?.LogWarning(
                "Unsupported OS for trust store installation. Manually install {CaCert} into your OS trust store.",
                caCertPemPath);
        }
    }

    /// <summary>
    /// Removes the CA certificate from the OS trust store.
    /// </summary>
    public static void RemoveCaCert(string thumbprint, ILogger? logger = null)
    {
        // The thumbprint is used only on Windows; Linux removal goes by fixed file paths, and any
        // other platform returns without doing anything.
        if (OperatingSystem.IsWindows())
            RemoveWindows(thumbprint, logger);
        else if (OperatingSystem.IsLinux())
            RemoveLinux(logger);
    }

    private static void InstallWindows(string caCertPemPath, ILogger? logger)
    {
        var pemContent = File.ReadAllText(caCertPemPath);
        // Removing the armor lines and line breaks leaves one base64 block, so this expects a file
        // holding a single certificate.
        var b64 = pemContent
            .Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
            .Replace("\r", "").Replace("\n", "");
        var certBytes = Convert.FromBase64String(b64);
        using var caCert = X509CertificateLoader.LoadCertificate(certBytes);
        // Writing to the machine-wide Root store needs elevated rights; opening it read-write
        // fails without them.
        using var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadWrite);

        // Passing false for validOnly means a matching certificate counts as installed even if it
        // is expired or not trusted.
        var existing = store.Certificates.Find(X509FindType.FindByThumbprint, caCert.Thumbprint, false);
        if (existing.Count > 0)
        {
            // Only the first 16 of the thumbprint's 40 hex characters are logged.
            logger?.LogInformation("CA certificate already in trust store (thumbprint: {Thumbprint})", caCert.Thumbprint[..16] + "...");
            return;
        }

        store.Add(caCert);
        logger?.LogInformation("CA certificate installed in Windows trust store. Thumbprint: {Thumbprint}", caCert.Thumbprint[..16] + "...");
    }

    private static void RemoveWindows(string thumbprint, ILogger? logger)
    {
        using var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadWrite);
        var existing = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
        foreach (var cert in existing)
        {
            store.Remove(cert);
            logger?.LogInformation("CA certificate removed from Windows trust store.");
        }
    }

    private static void InstallLinux(string caCertPemPath, ILogger? logger)
    {
        var destPath = "";
        var trustCommand = "";

        // If both directories exist, the Debian-style path is used because it is checked first.
        if (Directory.Exists("/usr/local/share/ca-certificates"))
        {
            destPath = "/usr/local/share/ca-certificates/zennerel-self-signed-ca.crt";
            trustCommand = "update-ca-certificates";
        }
        else if (Directory.Exists("/etc/pki/ca-trust/source/anchors"))
        {
            destPath = "/etc/pki/ca-trust/source/anchors/zennerel-self-signed-ca.crt";
            trustCommand = "update-ca-trust";
        }
        else
        {
            logger?.LogWarning(
                "Could not determine Linux distro CA trust path. Manually install {CaCert} into your OS trust store.",
                caCertPemPath);
            return;
        }

        // Overwriting means a repeated install replaces the file instead of checking a thumbprint
        // as the Windows path does.
        File.Copy(caCertPemPath, destPath, overwrite: true);
        var psi = new System.Diagnostics.ProcessStartInfo
        {
            FileName = trustCommand,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        var proc = System.Diagnostics.Process.Start(psi);
        proc?.WaitForExit(30_000);
        // A null process or a nonzero exit code both lead to the warning, and the anchor file
        // stays copied either way.
        if (proc?.ExitCode == 0)
            logger?.LogInformation("CA certificate installed in Linux trust store via {Command}", trustCommand);
        else
            logger?.LogWarning("Failed to update Linux trust store. Run '{Command}' manually.", trustCommand);
    }

    private static void RemoveLinux(ILogger? logger)
    {
        // The distro isn't detected here, so both possible anchor files are checked.
        string[] paths =
        [
            "/usr/local/share/ca-certificates/zennerel-self-signed-ca.crt",
            "/etc/pki/ca-trust/source/anchors/zennerel-self-signed-ca.crt",
        ];
        foreach (var p in paths)
        {
            if (File.Exists(p))
            {
                File.Delete(p);
                logger?.LogInformation("Removed CA certificate: {Path}", p);
            }
        }
        // Both refresh tools are tried; one that isn't installed throws, and the empty catch skips
        // it.
        foreach (var cmd in new[] { "update-ca-certificates", "update-ca-trust" })
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = cmd,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };
                System.Diagnostics.Process.Start(psi)?.WaitForExit(30_000);
            }
            catch { }
        }
    }
}
