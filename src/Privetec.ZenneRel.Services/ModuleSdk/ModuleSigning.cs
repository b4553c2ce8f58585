/*
 * Signs .rmod module packages and later checks them before install. Each signing method reads the
 * package bytes and the manifest inside the zip. It builds a payload from the manifest's id and
 * version plus a lowercase SHA-256 of the whole file, signs the payload's compact JSON with RSA
 * PKCS#1 v1.5 over SHA-256, and writes the result next to the package as the path plus ".sig".
 * CoSignModule must follow a customer signing: it reads that .sig, re-checks the hash, changes the
 * type to "co-signed" and adds a second signature over the payload and the customer signature.
 * ValidateModule records every finding as a check instead of throwing, and Finalize turns the list
 * of checks into one verdict.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Privetec.ZenneRel.Services.ModuleSdk;

// ============================================================================
// MODULE SIGNING — Two-stage trust pipeline for ZENNEREL modules
//
// Stage 1 (Signing):
//   CUSTOMER signs:    "I submit this module — here is who I am"
//     pending-cosign:  awaiting Privetec code review
//     dev:             72-hour dev expiry
//   PRIVETEC signs:  "I reviewed this code, it's safe + certified"
//     official module, certified by Privetec, co-signed
//
// Stage 2 (Validation — at install time):
//   Verify SHA-256 hash matches (no tampering)
//   Verify Privetec + Customer signatures
//   Verify license fingerprint matches this installation
//   Verify package version matches signed version (version lock)
// ============================================================================

// ────────────────────────────── Signing Service ────────────────────────────

/// <summary>
/// Lifecycle management for ZENNEREL module signatures.
/// </summary>
public sealed class ModuleSigningService
{
    /// <summary>
    /// Window added to the signing time for "dev" payloads; ValidateDevModule fails a check once
    /// ExpiresAt has passed, and its message text spells out 72 hours separately from this
    /// constant.
    /// </summary>
    public const int DevModuleExpiryHours = 72;

    /// <summary>
    /// Sign a module for development use.
    /// Creates a time-limited signature (72 hours).
    /// </summary>
    public ModuleSignatureInfo SignForDevelopment(
        string rmodPath, string customerOrgName, string licenseFingerprint, RSA customerSigningKey)
    {
        // The hash covers the whole file exactly as it is on disk, so any later rewrite of the
        // archive, even with identical entries, gives a different hash and fails the integrity
        // check.
        var packageBytes = File.ReadAllBytes(rmodPath);
        // Throws if the file is not a readable zip or lacks module.manifest.json, before any .sig
        // is written.
        var manifest = ReadManifestFromRmod(rmodPath);

        // SignedAt and ExpiresAt read the clock separately, so ExpiresAt is 72 hours after
        // SignedAt give or take a few ticks; validation only ever reads ExpiresAt.
        var payload = new ModuleSignaturePayload
        {
            ModuleId = manifest.ModuleId,
            Version = manifest.Version,
            SignatureType = "dev",
            PublisherType = "private",
            LicenseFingerprint = licenseFingerprint,
            CustomerOrgName = customerOrgName,
            PackageHash = ComputeSha256(packageBytes),
            SignedAt = DateTime.UtcNow,
            ExpiresAt = DateTime.UtcNow.AddHours(DevModuleExpiryHours)
        };

        // The signed bytes are this compact default serialization, not the indented .sig text;
        // verifiers re-serialize the payload with the same default options and must get identical
        // bytes, so property names and order in ModuleSignaturePayload are part of the signature
        // format.
        var payloadJson = JsonSerializer.Serialize(payload);
        var sig = customerSigningKey.SignData(
            Encoding.UTF8.GetBytes(payloadJson),
            HashAlgorithmName.SHA256,
            RSASignaturePadding.Pkcs1);

        var sigInfo = new ModuleSignatureInfo
        {
            Payload = payload,
            CustomerSignature = Convert.ToBase64String(sig),
            PrivetecSignature = null
        };

        // Overwrites any existing .sig for this package, including one that was already co-signed.
        WriteSigFile(rmodPath, sigInfo);
        return sigInfo;
    }

    /// <summary>
    /// Sign a module for submission to Privetec for code review.
    /// </summary>
    public ModuleSignatureInfo SignForSubmission(
        string rmodPath, string customerOrgName, string licenseFingerprint, RSA customerSigningKey)
    {
        // Same steps as SignForDevelopment; only the type "pending-cosign" and a null ExpiresAt
        // differ, and ValidateCoSignedModule uses that null to tell which of the two payloads the
        // customer signed.
        var packageBytes = File.ReadAllBytes(rmodPath);
        var manifest = ReadManifestFromRmod(rmodPath);

        var payload = new ModuleSignaturePayload
        {
            ModuleId = manifest.ModuleId,
            Version = manifest.Version,
            SignatureType = "pending-cosign",
            PublisherType = "private",
            LicenseFingerprint = licenseFingerprint,
            CustomerOrgName = customerOrgName,
            PackageHash = ComputeSha256(packageBytes),
            SignedAt = DateTime.UtcNow,
            ExpiresAt = null
        };

        var payloadJson = JsonSerializer.Serialize(payload);
        var sig = customerSigningKey.SignData(
            Encoding.UTF8.GetBytes(payloadJson),
            HashAlgorithmName.SHA256,
            RSASignaturePadding.Pkcs1);

        var sigInfo = new ModuleSignatureInfo
        {
            Payload = payload,
            CustomerSignature = Convert.ToBase64String(sig),
            PrivetecSignature = null
        };

        WriteSigFile(rmodPath, sigInfo);
        return sigInfo;
    }

    /// <summary>
    /// Add Privetec's co-signature. Called by Privetec after code review.
    /// Upgrades "pending-cosign" (or "dev") to "co-signed".
    /// </summary>
    public ModuleSignatureInfo CoSignModule(string rmodPath, RSA privetecSigningKey)
    {
        // Works in place on the .sig written by a customer signing method; the package itself is
        // only read.
        var sigPath = rmodPath + ".sig";
        if (!File.Exists(sigPath))
            throw new InvalidOperationException("No signature file found. Customer must sign first.");

        // A .sig whose JSON is the literal null yields null here and is reported as invalid;
        // malformed JSON throws JsonException from the call itself.
        var sigInfo = JsonSerializer.Deserialize<ModuleSignatureInfo>(File.ReadAllText(sigPath))
            ?? throw new InvalidOperationException("Invalid signature file.");

        // Both customer-signed types are accepted; a .sig that is already "co-signed", or of the
        // single-signature official type, is rejected, so a package is never co-signed twice.
        if (sigInfo.Payload.SignatureType != "pending-cosign" &&
            sigInfo.Payload.SignatureType != "dev")
        {
            throw new InvalidOperationException(
                $"Module signature type is '{sigInfo.Payload.SignatureType}', expected 'pending-cosign'.");
        }

        // Re-hashing here ensures the second signature is only ever added for the exact bytes the
        // customer signed.
        var packageBytes = File.ReadAllBytes(rmodPath);
        var currentHash = ComputeSha256(packageBytes);
        if (currentHash != sigInfo.Payload.PackageHash)
            throw new InvalidOperationException("Package hash mismatch — the .rmod file has been modified since the customer signed it.");

        // The type and CoSignedAt change; ExpiresAt stays as the customer signed it, so that
        // validation can restore the customer's payload (see ValidateCoSignedModule).
        sigInfo.Payload.SignatureType = "co-signed";
        sigInfo.Payload.CoSignedAt = DateTime.UtcNow;

        // The second signature covers the updated payload together with the customer's Base64
        // signature string, so replacing either one breaks it; ValidateCoSignedModule rebuilds
        // this anonymous object with the same property names and order.
        var combinedPayload = JsonSerializer.Serialize(new
        {
            payload = sigInfo.Payload,
            customerSignature = sigInfo.CustomerSignature
        });
        var rpSig = privetecSigningKey.SignData(
            Encoding.UTF8.GetBytes(combinedPayload),
            HashAlgorithmName.SHA256,
            RSASignaturePadding.Pkcs1);

        sigInfo.PrivetecSignature = Convert.ToBase64String(rpSig);
        WriteSigFile(rmodPath, sigInfo);

        return sigInfo;
    }

    /// <summary>
    /// Sign a Privetec official module. Called during build/packaging.
    /// </summary>
    public ModuleSignatureInfo SignAsPrivetec(
        string rmodPath, string publisherType, string originCompany, RSA privetecSigningKey)
    {
        var packageBytes = File.ReadAllBytes(rmodPath);
        var manifest = ReadManifestFromRmod(rmodPath);

        // Official packages get no customer signature and no LicenseFingerprint, so their
        // validation checks one signature and never a license binding; SignedAt and CoSignedAt
        // come from two separate clock reads.
        var payload = new ModuleSignaturePayload
        {
            ModuleId = manifest.ModuleId,
            Version = manifest.Version,
            SignatureType = "privetec",
            PublisherType = publisherType,
            LicenseFingerprint = null,
            CustomerOrgName = originCompany,
            PackageHash = ComputeSha256(packageBytes),
            SignedAt = DateTime.UtcNow,
            CoSignedAt = DateTime.UtcNow
        };

        var payloadJson = JsonSerializer.Serialize(payload);
        var sig = privetecSigningKey.SignData(
            Encoding.UTF8.GetBytes(payloadJson),
            HashAlgorithmName.SHA256,
            RSASignaturePadding.Pkcs1);

        var sigInfo = new ModuleSignatureInfo
        {
            Payload = payload,
            CustomerSignature = null,
            PrivetecSignature = Convert.ToBase64String(sig)
        };

        WriteSigFile(rmodPath, sigInfo);
        return sigInfo;
    }

    /// <summary>
    /// Validate a module package fully before extraction/installation.
    /// </summary>
    public ModuleValidationResult ValidateModule(
        string rmodPath,
        string expectedLicenseFingerprint,
        RSA privetecVerificationKey,
        RSA? customerVerificationKey = null,
        bool allowDevModules = false)
    {
        // Checks run in a fixed order. The first three stop early through Finalize because later
        // steps need the file and a parsed .sig; every later failure is recorded and validation
        // continues, so one call can report several failures.
        var result = new ModuleValidationResult { RmodPath = rmodPath };

        if (!File.Exists(rmodPath))
        {
            result.Checks.Add(ValidationCheck.Fail("Package File", "File not found."));
            return Finalize(result);
        }
        result.Checks.Add(ValidationCheck.Pass("Package File", Path.GetFileName(rmodPath)));

        var sigPath = rmodPath + ".sig";
        if (!File.Exists(sigPath))
        {
            result.Checks.Add(ValidationCheck.Fail("Signature File", "No .sig file found. Module must be signed before installation."));
            return Finalize(result);
        }

        ModuleSignatureInfo sigInfo;
        try
        {
            // The ! only silences the compiler: a .sig containing JSON null gives null, and
            // reading Payload on the next line then throws inside this try, so it still ends as a
            // failed parse.
            sigInfo = JsonSerializer.Deserialize<ModuleSignatureInfo>(File.ReadAllText(sigPath))!;
            result.Checks.Add(ValidationCheck.Pass("Signature Parse", $"Type: {sigInfo.Payload.SignatureType}, Publisher: {sigInfo.Payload.PublisherType}"));
        }
        catch (Exception ex)
        {
            result.Checks.Add(ValidationCheck.Fail("Signature Parse", ex.Message));
            return Finalize(result);
        }

        // A mismatch is recorded but does not stop validation; the signatures are still checked
        // and the overall result is FAIL either way. The comparison is ordinal, so the stored hash
        // must be lowercase hex as ComputeSha256 produces.
        var currentHash = ComputeSha256(File.ReadAllBytes(rmodPath));
        result.Checks.Add(currentHash == sigInfo.Payload.PackageHash
            ? ValidationCheck.Pass("Package Integrity", "SHA-256 hash matches. No tampering.")
            : ValidationCheck.Fail("Package Integrity", "SHA-256 hash MISMATCH. Package tampered."));

        // The type string comes from the .sig itself and selects which checks run;
        // "pending-cosign" is never installable and an unrecognised type fails.
        switch (sigInfo.Payload.SignatureType)
        {
            case "privetec":
                ValidatePrivetecModule(result, sigInfo, privetecVerificationKey);
                break;
            case "co-signed":
                ValidateCoSignedModule(result, sigInfo, privetecVerificationKey,
                    customerVerificationKey, expectedLicenseFingerprint);
                break;
            case "dev":
                ValidateDevModule(result, sigInfo, customerVerificationKey, allowDevModules);
                break;
            case "pending-cosign":
                result.Checks.Add(ValidationCheck.Fail("Signature Type",
                    "Module is customer-signed but awaiting Privetec co-signature. " +
                    "Submit to Privetec for review before installing."));
                break;
            default:
                result.Checks.Add(ValidationCheck.Fail("Signature Type",
                    $"Unknown signature type: {sigInfo.Payload.SignatureType}"));
                break;
        }

        try
        {
            var manifest = ReadManifestFromRmod(rmodPath);
            // Reads the manifest from the package again and requires both its id and version to
            // equal the signed ones; an unreadable manifest becomes a "Manifest Read" failure
            // rather than an exception.
            result.Checks.Add(
                manifest.ModuleId == sigInfo.Payload.ModuleId &&
                manifest.Version == sigInfo.Payload.Version
                    ? ValidationCheck.Pass("Version Match", $"{manifest.ModuleId} v{manifest.Version}")
                    : ValidationCheck.Fail("Version Match", "Manifest does not match signed version. Version swapping detected."));
        }
        catch (Exception ex)
        {
            result.Checks.Add(ValidationCheck.Fail("Manifest Read", ex.Message));
        }

        return Finalize(result);
    }

    // ── Type-specific validation ─────────────────────────────────

    private static void ValidatePrivetecModule(
        ModuleValidationResult result, ModuleSignatureInfo sigInfo, RSA? rpKey)
    {
        // An empty string counts as missing. The order is: missing signature, then missing key,
        // then the actual RSA verification over the compact payload JSON.
        if (string.IsNullOrEmpty(sigInfo.PrivetecSignature))
        {
            result.Checks.Add(ValidationCheck.Fail("Privetec Signature", "MISSING. Module may not be genuine."));
        }
        else if (rpKey == null)
        {
            result.Checks.Add(ValidationCheck.Fail("Privetec Signature", "No Privetec verification key available."));
        }
        else
        {
            // Verified against the payload exactly as stored; for this type nothing has been
            // changed since signing, so nothing is reconstructed, unlike the co-signed path.
            var payloadJson = JsonSerializer.Serialize(sigInfo.Payload);
            var valid = rpKey.VerifyData(
                Encoding.UTF8.GetBytes(payloadJson),
                Convert.FromBase64String(sigInfo.PrivetecSignature),
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);
            result.Checks.Add(valid
                ? ValidationCheck.Pass("Privetec Signature", "Verified. Official Privetec module.")
                : ValidationCheck.Fail("Privetec Signature", "INVALID. Module may not be genuine."));
        }
        // Adds an extra informational pass only for "community"; other publisher types add nothing
        // here.
        if (sigInfo.Payload.PublisherType == "community")
        {
            result.Checks.Add(ValidationCheck.Pass("Origin",
                $"Community module. Originally by: {sigInfo.Payload.CustomerOrgName ?? "unknown"}. Certified by Privetec."));
        }
    }

    /// <summary>
    /// Checks the customer signature, the co-signature and then the license binding. A customer
    /// check is added only when a customer signature exists and customerKey is given; with a null
    /// customerKey and a present signature, no customer check appears at all.
    /// </summary>
    private static void ValidateCoSignedModule(
        ModuleValidationResult result, ModuleSignatureInfo sigInfo,
        RSA? rpKey, RSA? customerKey, string? expectedFingerprint)
    {
        if (string.IsNullOrEmpty(sigInfo.CustomerSignature))
        {
            result.Checks.Add(ValidationCheck.Fail("Customer Signature", "MISSING."));
        }
        else if (customerKey != null)
        {
            // The customer signed the payload before co-signing: a "dev" one (it has an expiry)
            // or a "pending-cosign" one, without CoSignedAt.
            var customerPayload = JsonSerializer.Deserialize<ModuleSignaturePayload>(JsonSerializer.Serialize(sigInfo.Payload))!;
            // Working on a JSON copy leaves sigInfo.Payload as it was when co-signed, which the
            // co-signature check below needs. Example: a SignForSubmission payload has ExpiresAt
            // null, so its type goes back to "pending-cosign"; a SignForDevelopment payload kept
            // its ExpiresAt and goes back to "dev".
            customerPayload.SignatureType = customerPayload.ExpiresAt.HasValue ? "dev" : "pending-cosign";
            customerPayload.CoSignedAt = null;
            var payloadJson = JsonSerializer.Serialize(customerPayload);
            var valid = customerKey.VerifyData(
                Encoding.UTF8.GetBytes(payloadJson),
                Convert.FromBase64String(sigInfo.CustomerSignature),
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);
            result.Checks.Add(valid
                ? ValidationCheck.Pass("Customer Signature", $"Verified. Signed by: {sigInfo.Payload.CustomerOrgName}")
                : ValidationCheck.Fail("Customer Signature", "INVALID."));
        }

        if (string.IsNullOrEmpty(sigInfo.PrivetecSignature))
        {
            result.Checks.Add(ValidationCheck.Fail("Privetec Co-Signature", "MISSING."));
        }
        else if (rpKey == null)
        {
            result.Checks.Add(ValidationCheck.Fail("Privetec Co-Signature", "No Privetec verification key available."));
        }
        else
        {
            // Rebuilt exactly as in CoSignModule from the stored co-signed payload and customer
            // signature, so the bytes match those that were signed.
            var combinedPayload = JsonSerializer.Serialize(new
            {
                payload = sigInfo.Payload,
                customerSignature = sigInfo.CustomerSignature
            });
            var valid = rpKey.VerifyData(
                Encoding.UTF8.GetBytes(combinedPayload),
                Convert.FromBase64String(sigInfo.PrivetecSignature),
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);
            result.Checks.Add(valid
                ? ValidationCheck.Pass("Privetec Co-Signature", "Verified. Module reviewed and approved by Privetec.")
                : ValidationCheck.Fail("Privetec Co-Signature", "INVALID."));
        }

        // The binding is checked only when an expected fingerprint is supplied; the comparison is
        // exact and case-sensitive, and a payload without a fingerprint fails against any
        // non-empty expectation.
        if (!string.IsNullOrEmpty(expectedFingerprint))
        {
            result.Checks.Add(
                sigInfo.Payload.LicenseFingerprint == expectedFingerprint
                    ? ValidationCheck.Pass("License Binding", "Module is locked to this installation.")
                    : ValidationCheck.Fail("License Binding", "Module was signed for a different installation. Cannot install here."));
        }

        // Always added as a pass for co-signed packages; no registration happens in this method.
        result.Checks.Add(ValidationCheck.Pass("LVS Registration",
            "Module ident will be registered with LVS on first install."));
    }

    private static void ValidateDevModule(
        ModuleValidationResult result, ModuleSignatureInfo sigInfo,
        RSA? customerKey, bool allowDevModules)
    {
        // When dev modules are disallowed the method returns at once, so neither expiry nor
        // signature is examined and this single failure decides the result.
        if (!allowDevModules)
        {
            result.Checks.Add(ValidationCheck.Fail("Development Mode",
                "Development modules are not allowed on this installation. " +
                "Set modules.allowDevModules: true in zennerel.config (test environments only)."));
            return;
        }

        // A dev payload without ExpiresAt gets no expiry check at all.
        if (sigInfo.Payload.ExpiresAt.HasValue)
        {
            var remaining = sigInfo.Payload.ExpiresAt.Value - DateTime.UtcNow;
            // Example: ExpiresAt 10:00 UTC at 04:30 leaves 5.5 hours, reported as 5 because the
            // int cast truncates; at 09:59:30 the 0.5 minutes left still count as unexpired and
            // show as 0 hours.
            if (remaining.TotalMinutes <= 0)
            {
                result.Checks.Add(ValidationCheck.Fail("Dev Expiry",
                    $"Development module expired at {sigInfo.Payload.ExpiresAt:yyyy-MM-dd HH:mm} UTC. " +
                    "Re-sign with your customer key to get another 72-hour window."));
            }
            else
            {
                // Even an unexpired dev package yields a warning rather than a pass here.
                result.Checks.Add(ValidationCheck.Warning("Dev Expiry",
                    $"Development module — expires in {(int)remaining.TotalHours} hours " +
                    $"({sigInfo.Payload.ExpiresAt:yyyy-MM-dd HH:mm} UTC). " +
                    "Module will auto-uninstall at expiry."));
            }
        }

        if (string.IsNullOrEmpty(sigInfo.CustomerSignature))
        {
            result.Checks.Add(ValidationCheck.Fail("Customer Signature", "MISSING."));
        }
        else if (customerKey != null)
        {
            // Verified against the stored payload unchanged, since a dev .sig still holds exactly
            // the payload the customer signed.
            var payloadJson = JsonSerializer.Serialize(sigInfo.Payload);
            var valid = customerKey.VerifyData(
                Encoding.UTF8.GetBytes(payloadJson),
                Convert.FromBase64String(sigInfo.CustomerSignature),
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);
            result.Checks.Add(valid
                ? ValidationCheck.Pass("Customer Signature", $"Verified. Dev-signed by: {sigInfo.Payload.CustomerOrgName}")
                : ValidationCheck.Fail("Customer Signature", "INVALID."));
        }

        // Added on every allowed dev path, so a dev package can never finish as PASS; at best it
        // is WARNING.
        result.Checks.Add(ValidationCheck.Warning("Not Co-Signed",
            "This module has NOT been reviewed by Privetec. For production use, submit for review and co-signing."));
    }

    // ── Utility methods ──────────────────────────────────────────

    private static ModuleManifest ReadManifestFromRmod(string rmodPath)
    {
        // The .rmod is opened as a zip archive, and the manifest must sit at the archive root
        // under exactly this entry name.
        using var zip = ZipFile.OpenRead(rmodPath);
        var entry = zip.GetEntry("module.manifest.json")
            ?? throw new InvalidOperationException("module.manifest.json not found in .rmod.");
        using var stream = entry.Open();
        return JsonSerializer.Deserialize<ModuleManifest>(stream)
            ?? throw new InvalidOperationException("Failed to parse module.manifest.json.");
    }

    /// <summary>
    /// Gives 64 lowercase hex characters; ToHexString returns uppercase, so the lowering is what
    /// lets stored and recomputed hashes compare equal.
    /// </summary>
    private static string ComputeSha256(byte[] data)
        => Convert.ToHexString(SHA256.HashData(data)).ToLowerInvariant();

    private static void WriteSigFile(string rmodPath, ModuleSignatureInfo sigInfo)
    {
        // Indentation only affects how the file reads; no signature covers this text, because
        // every signer and verifier re-serializes the payload compactly.
        File.WriteAllText(rmodPath + ".sig",
            JsonSerializer.Serialize(sigInfo, new JsonSerializerOptions { WriteIndented = true }));
    }

    private static ModuleValidationResult Finalize(ModuleValidationResult result)
    {
        result.TotalChecks = result.Checks.Count;
        result.PassedChecks = result.Checks.Count(c => c.Status == "pass");
        result.FailedChecks = result.Checks.Count(c => c.Status == "fail");
        // Warnings count toward TotalChecks but toward neither PassedChecks nor FailedChecks.
        // Example: 6 passes and 2 warnings give TotalChecks 8, PassedChecks 6, FailedChecks 0 and
        // "WARNING"; any single fail gives "FAIL".
        result.OverallResult = result.FailedChecks > 0 ? "FAIL"
            : result.Checks.Any(c => c.Status == "warning") ? "WARNING" : "PASS";
        return result;
    }
}

// ────────────────────────────── Signature Payload ────────────────────────────

/// <summary>
/// The data that gets signed. Serialized to JSON before signing.
/// Any change to this structure invalidates the signature.
/// </summary>
public sealed class ModuleSignaturePayload
{
    /// <summary>Module ident (e.g., "com.clientname.zennerel-deploy").</summary>
    public string ModuleId { get; init; } = "";

    /// <summary>Semver version. Signature binds to this exact version.</summary>
    public string Version { get; init; } = "";

    /// <summary>Signature type: "privetec", "pending-cosign", "co-signed", "dev".</summary>
    public string SignatureType { get; set; } = "";

    /// <summary>Publisher type: "official", "private", "community".</summary>
    public string PublisherType { get; init; } = "";

    /// <summary>SHA-256 hash of the complete .rmod package. Detects tampering.</summary>
    public string PackageHash { get; init; } = "";

    /// <summary>
    /// License fingerprint that binds this module to a specific installation.
    /// Null for Privetec-signed official modules (they work everywhere).
    /// </summary>
    public string? LicenseFingerprint { get; init; }

    /// <summary>Customer organization name (for private/community modules).</summary>
    public string? CustomerOrgName { get; init; }

    /// <summary>Timestamp when the payload was signed.</summary>
    public DateTime SignedAt { get; init; }

    /// <summary>
    /// Expiry for dev-signed modules (72 hours from signing).
    /// Null for permanent production signatures.
    /// </summary>
    public DateTime? ExpiresAt { get; set; }

    /// <summary>Timestamp when Privetec co-signed (added after customer signature).</summary>
    public DateTime? CoSignedAt { get; set; }
}

/// <summary>
/// The combined signature info stored alongside the .rmod package (as a .sig file).
/// </summary>
public sealed class ModuleSignatureInfo
{
    /// <summary>
    /// Defaults to an empty payload when the .sig JSON has no Payload property.
    /// </summary>
    public ModuleSignaturePayload Payload { get; init; } = new();

    /// <summary>Customer's cryptographic signature (Base64 encoded).</summary>
    public string? CustomerSignature { get; set; }

    /// <summary>
    /// Privetec's cryptographic signature (Base64 encoded).
    /// Null until code review and co-signing.
    /// </summary>
    public string? PrivetecSignature { get; set; }
}

// ────────────────────────────── Module Manifest ────────────────────────────

/// <summary>
/// Module manifest — the metadata required for any ZENNEREL module.
/// Embedded in the .rmod package as module.manifest.json.
/// </summary>
public sealed class ModuleManifest
{
    public string ModuleId { get; init; } = "";
    public string DisplayName { get; init; } = "";
    public string Version { get; init; } = "";
    public string Author { get; init; } = "";
    public string PublisherType { get; init; } = "";  // official, private, community
    public string[] Capabilities { get; init; } = [];
    public string MinCoreVersion { get; init; } = "";
    public string Description { get; init; } = "";
}

// ────────────────────────────── Validation Result ────────────────────────────

/// <summary>
/// Result of running the full validation pipeline on a module package.
/// </summary>
public sealed class ModuleValidationResult
{
    public string RmodPath { get; init; } = "";
    public string OverallResult { get; set; } = "UNKNOWN";
    /// <summary>
    /// Filled in order by ValidateModule; the counters below stay zero until Finalize computes them
    /// from this list.
    /// </summary>
    public List<ValidationCheck> Checks { get; } = new();
    public int TotalChecks { get; set; }
    public int PassedChecks { get; set; }
    public int FailedChecks { get; set; }
}

/// <summary>Individual validation check within the pipeline.</summary>
public sealed class ValidationCheck
{
    public string Name { get; init; } = "";
    /// <summary>
    /// Finalize compares these exact lowercase strings, so any other spelling is counted only in
    /// TotalChecks.
    /// </summary>
    public string Status { get; init; } = "";  // pass, fail, warning
    public string Detail { get; init; } = "";

    public static ValidationCheck Pass(string name, string detail) =>
        new() { Name = name, Status = "pass", Detail = detail };
    public static ValidationCheck Warning(string name, string detail) =>
        new() { Name = name, Status = "warning", Detail = detail };
    public static ValidationCheck Fail(string name, string detail) =>
        new() { Name = name, Status = "fail", Detail = detail };
}
