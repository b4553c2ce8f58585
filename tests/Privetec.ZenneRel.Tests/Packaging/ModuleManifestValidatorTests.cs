/*
 * Builds module packages in memory as ZIP archives holding a manifest, an empty signature.sig and
 * a fixed entry assembly. It checks that ModuleManifestValidator accepts a well-formed package and
 * returns its manifest. Each broken variant is refused with exactly one reason and no manifest. A
 * valid checksum is the lowercase hex SHA-256 of the assembly bytes.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Privetec.ZenneRel.Packaging;

namespace Privetec.ZenneRel.Tests.Packaging;

public sealed class ModuleManifestValidatorTests
{
    /// <summary>
    /// Fixed bytes, so the valid test can compute the matching checksum ahead of time.
    /// </summary>
    private static readonly byte[] Assembly = Encoding.UTF8.GetBytes("module assembly bytes");

    /// <summary>
    /// The $$ raw string keeps single braces literal for the JSON. Defaults give an empty checksum,
    /// one capability "grant" and the display name "Sample".
    /// </summary>
    private static string Manifest(string checksum = "", string capabilities = "\"grant\"", string displayName = "Sample") => $$"""
        { "moduleId": "sample", "displayName": "{{displayName}}", "version": "1.0.0", "publisherType": "customer",
          "entryAssembly": "Sample.dll", "entryType": "Sample.Module", "capabilities": [{{capabilities}}],
          "checksum": "{{checksum}}" }
        """;

    private static byte[] Rmod(string? manifest, bool signature = true, bool assembly = true)
    {
        using var ms = new MemoryStream();
        // leaveOpen keeps the MemoryStream alive after the archive is disposed. Disposing the
        // archive before ToArray writes its central directory.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, leaveOpen: true))
        {
            void Add(string name, byte[] data) { using var s = zip.CreateEntry(name).Open(); s.Write(data); }
            if (manifest is not null) Add("module.manifest.json", Encoding.UTF8.GetBytes(manifest));
            // The entry has no content; presence is all the valid case needs from it.
            if (signature) Add("signature.sig", []);
            if (assembly) Add("Sample.dll", Assembly);
        }
        return ms.ToArray();
    }

    [Fact]
    public async Task Valid_module_returns_its_manifest()
    {
        var checksum = Convert.ToHexString(SHA256.HashData(Assembly)).ToLowerInvariant();

        var (result, manifest) = await new ModuleManifestValidator().ValidateAsync(Rmod(Manifest(checksum)));

        Assert.True(result.IsValid, string.Join("; ", result.FailureReasons));
        Assert.Equal("sample", manifest!.ModuleId);
        Assert.Equal(["grant"], manifest.Capabilities);
    }

    /// <summary>
    /// Each case breaks one thing. Manifest() leaves the checksum empty, yet the signature and
    /// assembly cases report their own reasons, so those checks run before the checksum comparison.
    /// </summary>
    public static TheoryData<byte[], string> Refused => new()
    {
        { [], "Package bytes are empty." },
        { Encoding.UTF8.GetBytes("not a zip"), "Package is not a valid ZIP" },
        { Rmod(null), "Missing 'module.manifest.json' in package." },
        { Rmod("{ not json"), "Failed to parse 'module.manifest.json'" },
        { Rmod(Manifest(capabilities: "", displayName: "")), "Missing required manifest fields: displayName, capabilities." },
        { Rmod(Manifest(), signature: false), "Missing 'signature.sig' in package." },
        { Rmod(Manifest(), assembly: false), "Entry assembly 'Sample.dll' not found in package." },
        { Rmod(Manifest("00ff")), "Assembly checksum mismatch. Expected=00ff" },
    };

    [Theory]
    [MemberData(nameof(Refused))]
    public async Task Broken_module_is_refused_with_its_reason(byte[] rmod, string reason)
    {
        var (result, manifest) = await new ModuleManifestValidator().ValidateAsync(rmod);

        Assert.False(result.IsValid);
        Assert.Null(manifest);
        // StartsWith because some reasons carry detail, such as a parse error or the actual
        // checksum, after a fixed prefix.
        Assert.StartsWith(reason, Assert.Single(result.FailureReasons));
    }
}
