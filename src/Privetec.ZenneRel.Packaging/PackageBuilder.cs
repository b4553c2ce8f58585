/*
 * Writes a new package file that PackageValidator accepts, after checking the options. It builds a
 * manifest with a single stub component, stamps it with PackageChecksumHelper's checksum, and then
 * writes three entries in order: manifest.json, an empty signature.sig, and components/<stub>. The
 * component checksum is the SHA-256 of the exact stub bytes that are written, so the validator's
 * recomputation matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Privetec.ZenneRel.Packaging;

/// <summary>Creates a valid <c>.rppkg</c> package containing a stub component.</summary>
public sealed class PackageBuilder
{
    /// <summary>
    /// Indented output makes manifest.json readable and does not affect the checksum, which is
    /// computed from field values rather than from the JSON text.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new() { WriteIndented = true };

    /// <summary>
    /// Builds a <c>.rppkg</c> archive in the output directory given by <paramref name="options"/>.
    /// Returns the path to the created file.
    /// </summary>
    public async Task<string> CreateAsync(PackageCreateOptions options, CancellationToken ct = default)
    {
        // Throws ArgumentException before anything touches the disk.
        ValidateOptions(options);

        Directory.CreateDirectory(options.OutputDirectory);

        // For example, name "core" and version "1.2.0" give "core-1.2.0.rppkg" in the output
        // directory.
        var filename = $"{options.PackageName}-{options.Version}.rppkg";
        var outputPath = Path.Combine(options.OutputDirectory, filename);

        // Stub component binary — real builds produce actual DLLs.
        var stubFilename = $"{options.PackageName}-{options.Version}.stub";
        var stubContent = Encoding.UTF8.GetBytes(
            $"ZENNEREL Phase 0 stub component: {options.PackageName} v{options.Version}\n" +
            $"This file is a placeholder. Real component binaries are added in Phase 3.");
        // Lowercase hex of the SHA-256 of stubContent, which is the same form PackageValidator
        // computes from the archived entry.
        var stubChecksum = Convert.ToHexString(SHA256.HashData(stubContent)).ToLowerInvariant();

        var manifest = new PackageManifest
        {
            PackageName = options.PackageName,
            Version = options.Version,
            MinVersion = options.MinVersion,
            Components =
            [
                new ComponentEntry
                {
                    // The one component uses the package's name and version, with a fixed layer
                    // value.
                    Name = options.PackageName,
                    Version = options.Version,
                    Layer = "1_platform",
                    Filename = stubFilename,
                    Checksum = stubChecksum
                }
            ],
            Migrations = []
        };

        // Compute the manifest checksum over stable fields (deterministic).
        manifest.Checksum = PackageChecksumHelper.ComputeManifestChecksum(manifest);

        // File.OpenWrite does not truncate an existing file, so replacing a longer file without
        // deleting it first could leave stale trailing bytes.
        if (File.Exists(outputPath))
            File.Delete(outputPath);

        await using var fs = File.OpenWrite(outputPath);
        // The archive is disposed before fs, and disposing it writes the ZIP central directory.
        // This happens before the returned task completes, so the file is whole once CreateAsync
        // finishes.
        await using var archive = new ZipArchive(fs, ZipArchiveMode.Create, leaveOpen: false);

        // 1. manifest.json
        var manifestEntry = archive.CreateEntry("manifest.json", CompressionLevel.Optimal);
        // In Create mode only one entry stream may be open at a time, so each entry stream is
        // closed before the next entry is created.
        await using (var manifestStream = manifestEntry.Open())
        {
            await JsonSerializer.SerializeAsync(manifestStream, manifest, _jsonOptions, ct);
        }

        // 2. signature.sig — empty placeholder.
        _ = archive.CreateEntry("signature.sig", CompressionLevel.NoCompression);

        // 3. components/<stub>
        var componentEntry = archive.CreateEntry($"components/{stubFilename}", CompressionLevel.Optimal);
        await using (var componentStream = componentEntry.Open())
        {
            await componentStream.WriteAsync(stubContent, ct);
        }

        return outputPath;
    }

    /// <summary>
    /// Whitespace-only values count as missing, and every missing option is reported in one
    /// exception. MinVersion is never checked.
    /// </summary>
    private static void ValidateOptions(PackageCreateOptions options)
    {
        var errors = new List<string>();

        if (string.IsNullOrWhiteSpace(options.PackageName))
            errors.Add("--name is required.");
        if (string.IsNullOrWhiteSpace(options.Version))
            errors.Add("--version is required.");
        if (string.IsNullOrWhiteSpace(options.OutputDirectory))
            errors.Add("--output is required.");

        if (errors.Count > 0)
            throw new ArgumentException(string.Join(" ", errors));
    }
}
