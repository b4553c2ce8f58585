/*
 * Checks an in-memory module package (a ZIP archive) and returns the parsed manifest only when
 * every check passes. The checks run in a fixed order and stop at the first failure: non-empty
 * bytes, a readable ZIP, a parseable manifest entry, required fields, a signature entry, the entry
 * assembly, and an optional checksum over all DLL entries. Each failure returns a single reason
 * paired with a null manifest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Privetec.ZenneRel.Packaging;

public sealed class ModuleManifestValidator
{
    /// <summary>
    /// With case-insensitive binding, JSON keys such as "moduleId" fill ModuleId.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };
    private const string ManifestEntry = "module.manifest.json";
    private const string SignatureEntry = "signature.sig";

    public async Task<(PackageValidationResult Result, ModuleManifest? Manifest)> ValidateAsync(
        byte[] rmodBytes, CancellationToken ct = default)
    {
        // Null and zero-length input both give an invalid result instead of an exception.
        if (rmodBytes is null || rmodBytes.Length == 0)
            return (PackageValidationResult.Invalid("Package bytes are empty."), null);

        using var ms = new MemoryStream(rmodBytes);
        ZipArchive zip;
        try
        {
            // With leaveOpen true, disposing the archive does not close ms, which its own using
            // statement releases.
            zip = new ZipArchive(ms, ZipArchiveMode.Read, leaveOpen: true);
        }
        catch (Exception ex)
        {
            // Any exception from the ZIP reader becomes a failure reason that carries the
            // exception's message.
            return (PackageValidationResult.Invalid("Package is not a valid ZIP: " + ex.Message), null);
        }

        using (zip)
        {
            var manifestEntry = zip.GetEntry(ManifestEntry);
            if (manifestEntry is null)
                return (PackageValidationResult.Invalid($"Missing '{ManifestEntry}' in package."), null);

            ModuleManifest? manifest;
            try
            {
                await using var manifestStream = manifestEntry.Open();
                manifest = await JsonSerializer.DeserializeAsync<ModuleManifest>(manifestStream, JsonOpts, ct);
            }
            catch (Exception ex)
            {
                return (PackageValidationResult.Invalid($"Failed to parse '{ManifestEntry}': " + ex.Message), null);
            }

            if (manifest is null)
                return (PackageValidationResult.Invalid($"'{ManifestEntry}' deserialised to null."), null);

            // Missing fields are gathered so that one message names all of them, e.g. "Missing
            // required manifest fields: moduleId, capabilities.". Author, MinCoreVersion,
            // Dependencies and IsCore are never required.
            var missing = new List<string>();
            if (string.IsNullOrEmpty(manifest.ModuleId))         missing.Add("moduleId");
            if (string.IsNullOrEmpty(manifest.DisplayName))      missing.Add("displayName");
            if (string.IsNullOrEmpty(manifest.Version))          missing.Add("version");
            if (string.IsNullOrEmpty(manifest.PublisherType))    missing.Add("publisherType");
            if (string.IsNullOrEmpty(manifest.EntryAssembly))    missing.Add("entryAssembly");
            if (string.IsNullOrEmpty(manifest.EntryType))        missing.Add("entryType");
            // The null test matters because an explicit JSON null replaces the empty default list.
            if (manifest.Capabilities is null || manifest.Capabilities.Count == 0) missing.Add("capabilities");

            if (missing.Count > 0)
                return (PackageValidationResult.Invalid($"Missing required manifest fields: {string.Join(", ", missing)}."), null);

            // Only the signature entry's presence is checked, and its content is never read.
            if (zip.GetEntry(SignatureEntry) is null)
                return (PackageValidationResult.Invalid($"Missing '{SignatureEntry}' in package."), null);

            // EntryAssembly must match an entry's full path inside the archive exactly.
            if (zip.GetEntry(manifest.EntryAssembly) is null)
                return (PackageValidationResult.Invalid($"Entry assembly '{manifest.EntryAssembly}' not found in package."), null);

            if (!string.IsNullOrEmpty(manifest.Checksum))
            {
                var computed = await ComputeAssemblyChecksumAsync(zip, ct);
                // The computed hash is lowercase hex, so the comparison ignores case to accept an
                // uppercase checksum in the manifest.
                if (!string.Equals(computed, manifest.Checksum, StringComparison.OrdinalIgnoreCase))
                    return (PackageValidationResult.Invalid(
                        $"Assembly checksum mismatch. Expected={manifest.Checksum} Actual={computed}"), null);
            }

            return (PackageValidationResult.Valid(), manifest);
        }
    }

    /// <summary>
    /// Concatenates, with no separators, every entry whose name ends in ".dll" in any case. They
    /// are sorted by full name ignoring case, so "b.dll" and "A.dll" hash as A.dll then b.dll, and
    /// the result is lowercase SHA-256 hex. With no DLL entries, the result is the hash of empty
    /// input.
    /// </summary>
    private static async Task<string> ComputeAssemblyChecksumAsync(ZipArchive zip, CancellationToken ct)
    {
        var assemblyEntries = zip.Entries
            .Where(e => e.FullName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            .OrderBy(e => e.FullName, StringComparer.OrdinalIgnoreCase)
            .ToList();

        using var combined = new MemoryStream();
        foreach (var entry in assemblyEntries)
        {
            await using var s = entry.Open();
            await s.CopyToAsync(combined, ct);
        }

        // Rewinding is required, because the copies leave the position at the end and hashing from
        // there would hash nothing.
        combined.Position = 0;
        var hash = await SHA256.HashDataAsync(combined, ct);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}
