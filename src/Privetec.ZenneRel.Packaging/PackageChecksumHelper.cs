/*
 * Builds the manifest fingerprint that PackageBuilder stores and PackageValidator recomputes.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Privetec.ZenneRel.Packaging;

/// <summary>Computes the deterministic checksum used in <see cref="PackageManifest.Checksum"/>.</summary>
internal static class PackageChecksumHelper
{
    /// <summary>
    /// Computes a SHA-256 hex digest from the stable fields of <paramref name="manifest"/>.
    /// The Checksum field itself is excluded to avoid circular dependency.
    /// </summary>
    internal static string ComputeManifestChecksum(PackageManifest manifest)
    {
        // Stable, order-independent fingerprint input.
        var componentChecksums = manifest.Components
            .OrderBy(c => c.Filename, StringComparer.Ordinal)
            .Select(c => c.Checksum);

        // For package "core", version "1.0", an empty MinVersion and one component checksum "ab",
        // the input is "core|1.0||ab". Sorting by filename makes component order irrelevant, while
        // component names, versions and layers do not affect the result.
        var raw = string.Join("|",
            new[] { manifest.PackageName, manifest.Version, manifest.MinVersion }
            .Concat(componentChecksums));

        var bytes = Encoding.UTF8.GetBytes(raw);
        var hash = SHA256.HashData(bytes);
        // Lowercase hex, matching the component checksums.
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}
