/*
 * Generates a CA and one certificate per service name into a fresh temporary directory, then
 * checks three things: the CA file on disk has the reported thumbprint, each service's cert.pem
 * loads together with its key.pem, and each certificate chains to that CA. The directory is
 * deleted in the finally block whether or not an assertion fails.
 */
using System.Security.Cryptography.X509Certificates;
using Privetec.ZenneRel.Infrastructure.Mtls;

namespace Privetec.ZenneRel.Tests.Infrastructure;

public sealed class SelfSignedCertificateTests
{
    [Fact]
    public void Generated_service_certificates_load_with_their_keys_and_chain_to_the_ca()
    {
        var dir = Directory.CreateTempSubdirectory("zennerel-certs-").FullName;
        try
        {
            var result = SelfSignedCertificateGenerator.Generate("node-a", dir);

            using var ca = X509CertificateLoader.LoadCertificateFromFile(result.CaCertPath);
            Assert.Equal(ca.Thumbprint, result.CaThumbprint);
            foreach (var service in SelfSignedCertificateGenerator.ServiceNames)
            {
                var svcDir = Path.Combine(result.ServiceCertBasePath, service);
                using var cert = X509Certificate2.CreateFromPemFile(Path.Combine(svcDir, "cert.pem"), Path.Combine(svcDir, "key.pem"));
                Assert.True(cert.HasPrivateKey);

                using var chain = new X509Chain();
                // Only the generated CA is trusted as a root, so the machine's own trust store
                // cannot make a chain pass. Revocation checking is off, so the build does not try
                // to reach any revocation source.
                chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                chain.ChainPolicy.CustomTrustStore.Add(ca);
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                // On failure, the message names the service and lists every chain status text, so
                // a broken chain shows which certificate failed and why.
                Assert.True(chain.Build(cert), $"{service}: {string.Join(", ", chain.ChainStatus.Select(s => s.StatusInformation))}");
            }
        }
        finally
        {
            Directory.Delete(dir, recursive: true);
        }
    }
}
