using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Infrastructure.Mtls;

/// <summary>
/// Generates a self-signed Root CA and per-service certificates for development/testing.
/// Uses RSA keys; suitable for non-production use.
/// </summary>
public static class SelfSignedCertificateGenerator
{
    /// <summary>
    /// Well-known service names used in certificate generation.
    /// Each service gets its own certificate signed by the same Root CA.
    /// </summary>
    public static readonly string[] ServiceNames =
    [
        "auth-service",
        "vault-service",
        "workflow-service",
        "access-service",
        "audit-service",
        "module-manager-service",
        "session-recording-service",
        "health-service",
        "license-service",
        "notification-service",
        "update-service",
        "msp-service",
    ];
    /// <summary>
    /// Generates a self-signed Root CA and per-service certificates.
    /// </summary>
    /// <param name="nodeName">Logical node name (used in the certificate subject and SAN).</param>
    /// <param name="outputBasePath">Directory to write generated certificates.</param>
    /// <param name="logger">Optional logger.</param>
    /// <returns>Result with the CA thumbprint and service certificate base path.</returns>
    public static SelfSignedCertResult Generate(string nodeName, string outputBasePath, ILogger? logger = null)
    {
        // Resolving to a full path first makes both returned paths absolute whatever the current
        // directory is; Create does nothing if the directory already exists.
        var outDir = new DirectoryInfo(Path.GetFullPath(outputBasePath));
        outDir.Create();
        var outPath = outDir.FullName;

        logger?.LogInformation("Generating self-signed Root CA...");

        // The CA private key is never written to disk, so nothing can be signed by this CA after
        // the method returns; running again makes a new CA, and every service certificate and the
        // installed trust anchor must then be replaced.
        using var caKey = RSA.Create(4096);
        var caReq = new CertificateRequest("CN=ZENNEREL Self-Signed Root CA, O=Privetec", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // Path length 1 allows at most one intermediate below this root; the extension is marked
        // critical, so a verifier that cannot process it must reject the certificate.
        caReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 1, true));
        caReq.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        caReq.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caReq.PublicKey, false));

        // Validity starts one day back so hosts whose clock runs slightly behind still accept the
        // certificate; the CA gets ten years against two for service certificates.
        var caCert = caReq.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));

        string caCertPath, caThumbprint;
        try
        {
            var caDir = Path.Combine(outPath, "ca");
            Directory.CreateDirectory(caDir);
            caCertPath = Path.Combine(caDir, "ca.pem");
            File.WriteAllText(caCertPath, caCert.ExportCertificatePem());

            caThumbprint = caCert.Thumbprint;
            logger?.LogInformation("Root CA generated. Thumbprint: {Thumbprint}", caThumbprint);

            // Generate per-service certificates
            foreach (var service in ServiceNames)
            {
                logger?.LogInformation("Generating certificate for {Service}...", service);
                var subjectName = $"{service}.{nodeName}.zennerel.internal";

                using var svcKey = RSA.Create(2048);
                var svcReq = new CertificateRequest(
                    $"CN={subjectName}", svcKey,
                    HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                // SAN
                var sanBuilder = new SubjectAlternativeNameBuilder();
                sanBuilder.AddDnsName(subjectName);
                sanBuilder.AddDnsName("localhost");
                sanBuilder.AddIpAddress(System.Net.IPAddress.Loopback);
                svcReq.CertificateExtensions.Add(sanBuilder.Build());

                // Basic constraints: not a CA
                svcReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));

                // Key usage
                svcReq.CertificateExtensions.Add(new X509KeyUsageExtension(
                    X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));

                // Extended key usage: server + client auth
                svcReq.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                    [new Oid("1.3.6.1.5.5.7.3.1"), new Oid("1.3.6.1.5.5.7.3.2")],
                    critical: false));

                svcReq.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(svcReq.PublicKey, false));

                // 16 random bytes give a 128-bit serial; clearing the top bit keeps the DER
                // INTEGER positive, since a leading 1 bit would encode a negative serial.
                var serialNumber = new byte[16];
                RandomNumberGenerator.Fill(serialNumber);
                serialNumber[0] &= 0x7F; // Ensure non-negative

                // The same one-day backdating as the CA, taken per certificate, so service
                // certificates start inside the CA's validity window.
                var now = DateTimeOffset.UtcNow;
                using var svcCert = svcReq.Create(
                    caCert,
                    now.AddDays(-1),
                    now.AddYears(2),
                    serialNumber);

                var svcDir = Path.Combine(outPath, service);
                Directory.CreateDirectory(svcDir);

                var certPath = Path.Combine(svcDir, "cert.pem");
                var keyPath = Path.Combine(svcDir, "key.pem");

                // Export with full chain (service cert + CA cert)
                var chainPem = svcCert.ExportCertificatePem() + Environment.NewLine + caCert.ExportCertificatePem();
                // Leaf first, then CA, the order TLS peers expect when the file is sent as a
                // chain.
                File.WriteAllText(certPath, chainPem);
                // The key is written as unencrypted PKCS#1 PEM; the file permissions are its only
                // protection on Unix, so they are narrowed before the key goes in.
                File.WriteAllText(keyPath, string.Empty);
                if (!OperatingSystem.IsWindows())
                    File.SetUnixFileMode(keyPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                File.WriteAllText(keyPath, svcKey.ExportRSAPrivateKeyPem());

                // On Unix, set restrictive file permissions
                if (!OperatingSystem.IsWindows())
                {
                    // Key is owner read/write only (0600, set above); the certificate is public
                    // material and gets 0644.
                    File.SetUnixFileMode(certPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.GroupRead | UnixFileMode.OtherRead);
                }
            }
            logger?.LogInformation("Generated {Count} service certificates at {Path}", ServiceNames.Length, outPath);

            return new SelfSignedCertResult
            {
                CaCertPath = caCertPath,
                CaThumbprint = caThumbprint,
                ServiceCertBasePath = outPath,
            };
        }
        finally
        {
            // The CA is disposed only after the loop because every service certificate is signed
            // with it and its PEM is appended to every chain.
            caCert?.Dispose();
        }
    }

}

/// <summary>
/// Result of self-signed certificate generation.
/// </summary>
public sealed class SelfSignedCertResult
{
    /// <summary>
    /// Path to the generated Root CA certificate PEM file.
    /// </summary>
    public string CaCertPath { get; init; } = "";
    /// <summary>
    /// Thumbprint of the Root CA certificate.
    /// </summary>
    public string CaThumbprint { get; init; } = "";
    /// <summary>
    /// Base directory containing per-service certificate folders.
    /// </summary>
    public string ServiceCertBasePath { get; init; } = "";
}
