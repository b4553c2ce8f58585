using System.Formats.Asn1;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace System.Security.Cryptography;

/// <summary>
/// The PEM exports that .NET 5 and later have and .NET Framework 4.8 lacks, for Infrastructure's
/// SelfSignedCertificateGenerator compiled into this program: a certificate, and an RSA private key
/// as PKCS#1 RSAPrivateKey.
/// </summary>
internal static class PemExports
{
    public static string ExportCertificatePem(this X509Certificate2 certificate) =>
        Pem("CERTIFICATE", certificate.RawData);

    public static string ExportRSAPrivateKeyPem(this RSA rsa)
    {
        var p = rsa.ExportParameters(true);
        var writer = new AsnWriter(AsnEncodingRules.DER);
        using (writer.PushSequence())
        {
            writer.WriteInteger(0);
            foreach (var value in new[] { p.Modulus, p.Exponent, p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ })
            {
                // DER integers take no leading zero bytes, which the fixed-size parameters may have.
                var start = 0;
                while (start < value!.Length - 1 && value[start] == 0) start++;
                writer.WriteIntegerUnsigned(value.AsSpan(start));
            }
        }
        return Pem("RSA PRIVATE KEY", writer.Encode());
    }

    /// <summary>
    /// RFC 7468 text: base64 in lines of 64 characters between the label lines, without a final
    /// line break.
    /// </summary>
    private static string Pem(string label, byte[] der)
    {
        var b64 = Convert.ToBase64String(der);
        var sb = new StringBuilder($"-----BEGIN {label}-----\n");
        for (var i = 0; i < b64.Length; i += 64)
            sb.Append(b64, i, Math.Min(64, b64.Length - i)).Append('\n');
        return sb.Append($"-----END {label}-----").ToString();
    }
}
