/*
 * Checks a package file on disk and reports problems in two tiers. Missing files, empty files,
 * unreadable ZIPs, a missing manifest, unparseable JSON and a null components list end validation
 * at once with a single reason. After that, the manifest checksum, each component's presence and
 * hash, and the signature entry are all checked, and every failure is collected. The archive is
 * always released in the finally block, including on early returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Privetec.ZenneRel.Packaging;

/// <summary>
/// Validates a <c>.rppkg</c> archive by checking manifest integrity, checksum,
/// component presence, and signature presence.
/// </summary>
public sealed class PackageValidator
{
    /// <summary>
    /// Case-insensitive binding is a fallback. PackageManifest's attributes already map the
    /// camelCase keys.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// Validates <paramref name="rppkgPath"/>. Returns a result
    /// describing pass or fail with all detected reasons.
    /// </summary>
    public async Task<PackageValidationResult> ValidateAsync(string rppkgPath, CancellationToken ct = default)
    {
        // Collects failures from the later checks so that one result can list them all.
        var failures = new List<string>();

        // --- File existence & non-zero size ---
        if (!File.Exists(rppkgPath))
            return PackageValidationResult.Invalid($"Package file not found: {rppkgPath}");

        var fileInfo = new FileInfo(rppkgPath);
        // An empty file is rejected before any attempt to open it as a ZIP.
        if (fileInfo.Length == 0)
            return PackageValidationResult.Invalid($"Package file is empty: {rppkgPath}");

        // Starts as null so the finally block disposes the archive only if it was actually opened.
        ZipArchive? archive = null;

        try
        {
            // --- Open as ZIP without extracting ---
            try
            {
                archive = ZipFile.OpenRead(rppkgPath);
            }
            catch (InvalidDataException ex)
            {
                // InvalidDataException is the error for bytes that are not a ZIP archive, and any
                // other open error gets the general message below.
                return PackageValidationResult.Invalid(
                    $"Package is not a valid ZIP archive: {ex.Message}");
            }
            catch (Exception ex)
            {
                return PackageValidationResult.Invalid(
                    $"Failed to open package: {ex.Message}");
            }

            // --- Locate manifest.json ---
            var manifestEntry = archive.GetEntry("manifest.json");
            if (manifestEntry is null)
                return PackageValidationResult.Invalid(
                    "Package is missing required entry: manifest.json");

            PackageManifest? manifest;
            Stream manifestStream;

            try
            {
                manifestStream = manifestEntry.Open();
                await using (manifestStream)
                {
                    manifest = await JsonSerializer.DeserializeAsync<PackageManifest>(
                        manifestStream, _jsonOptions, ct);

                    // A JSON document that is the literal null deserialises to a null manifest.
                    if (manifest is null)
                        return PackageValidationResult.Invalid("manifest.json deserialised as null.");
                }
            }
            catch (JsonException ex)
            {
                // Only JSON errors become a result here, and any other exception propagates to the
                // caller after the archive is disposed.
                return PackageValidationResult.Invalid(
                    $"manifest.json is not valid JSON: {ex.Message}");
            }

            // An explicit "components": null replaces the empty default, and the checksum and
            // component loop both need a list.
            if (manifest.Components is null)
                return PackageValidationResult.Invalid("manifest.json has no components list.");

            // --- Verify manifest.Checksum matches a recomputed value ---
            var expectedChecksum = PackageChecksumHelper.ComputeManifestChecksum(manifest);
            // A mismatch is recorded but does not stop validation, so component problems are still
            // reported.
            if (!string.Equals(manifest.Checksum, expectedChecksum, StringComparison.OrdinalIgnoreCase))
                failures.Add(
                    $"Manifest checksum mismatch. " +
                    $"Stored: {manifest.Checksum}, " +
                    $"Computed: {expectedChecksum}");

            // --- Verify each declared component exists and its checksum matches ---
            foreach (var component in manifest.Components)
            {
                // Component filenames are relative to the components/ folder.
                var componentEntryName = $"components/{component.Filename}";
                var componentEntry = archive.GetEntry(componentEntryName);

                if (componentEntry is null)
                {
                    failures.Add($"Component file missing from archive: {componentEntryName}");
                    // Without the entry there is nothing to hash, so this component is skipped and
                    // the rest are still checked.
                    continue;
                }

                // The whole entry is buffered in memory and hashed the same way PackageBuilder
                // hashed the stub.
                await using var cStream = componentEntry.Open();
                using var ms = new MemoryStream();
                await cStream.CopyToAsync(ms, ct);

                var actualChecksum = Convert.ToHexString(
                    SHA256.HashData(ms.ToArray())).ToLowerInvariant();

                if (!string.Equals(component.Checksum, actualChecksum, StringComparison.OrdinalIgnoreCase))
                    failures.Add(
                        $"Component checksum mismatch for '{component.Name}'. " +
                        $"Stored: {component.Checksum}, " +
                        $"Computed: {actualChecksum}");
            }

            // --- Verify signature.sig entry is present (may be empty) ---
            if (archive.GetEntry("signature.sig") is null)
                failures.Add("Package is missing required entry: signature.sig (may be empty in Phase 0).");
        }
        finally
        {
            // Runs on every return path inside the try block, including the early invalid results.
            archive?.Dispose();
        }

        // An empty failure list means every check passed.
        return failures.Count == 0
            ? PackageValidationResult.Valid()
            : PackageValidationResult.Invalid(failures);
    }
}
