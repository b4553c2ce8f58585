using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Host;

/// <summary>
/// Loads a service certificate and its private key from PEM files (cert.pem holds the leaf, then
/// the CA). The certificate is loaded once, on first use, and disposed with the loader.
/// </summary>
public sealed class CertificateLoader : IDisposable
{
    private readonly string _certPath;
    private readonly string _keyPath;
    private readonly ILogger<CertificateLoader> _logger;
    private X509Certificate2? _certificate;

    public CertificateLoader(string certPath, string keyPath, ILogger<CertificateLoader> logger)
    {
        _certPath = certPath;
        _keyPath = keyPath;
        _logger = logger;
    }

    /// <summary>The certificate with its private key; throws when a file is missing or the key does not match.</summary>
    public X509Certificate2 GetCertificate()
    {
        if (_certificate is not null) return _certificate;

        _certificate = X509Certificate2.CreateFromPemFile(_certPath, _keyPath);
        _logger.LogInformation("Certificate {Subject} loaded from {Path} (expires {NotAfter:u}).",
            _certificate.Subject, _certPath, _certificate.NotAfter.ToUniversalTime());
        return _certificate;
    }

    public void Dispose() => _certificate?.Dispose();
}
