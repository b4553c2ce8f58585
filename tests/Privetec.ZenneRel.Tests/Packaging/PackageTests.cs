/*
 * Builds a real package with PackageBuilder into a per-test temporary directory and checks that
 * PackageValidator accepts it. It then copies the package with single entries dropped or altered,
 * and checks each change is refused with its own reason. Rewrite streams every entry of the source
 * ZIP through a callback that returns new bytes, or null to leave the entry out. xUnit creates the
 * class for each test, so every test gets its own directory, which Dispose deletes.
 */
using System.IO.Compression;
using System.Text;
using Privetec.ZenneRel.Packaging;

namespace Privetec.ZenneRel.Tests.Packaging;

public sealed class PackageTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("zennerel-pack-").FullName;

    public void Dispose() => Directory.Delete(_dir, recursive: true);

    private Task<string> CreateAsync() => new PackageBuilder().CreateAsync(new PackageCreateOptions
    {
        PackageName = "acme-core", Version = "2.1.0", MinVersion = "1.5.0", OutputDirectory = _dir
    });

    /// <summary>Copies the package, letting <paramref name="change"/> alter or drop each entry.</summary>
    private string Rewrite(string source, Func<string, byte[], byte[]?> change)
    {
        // A random name lets several rewrites of the same package sit side by side in the
        // directory.
        var target = Path.Combine(_dir, Path.GetRandomFileName() + ".rppkg");
        using (var src = ZipFile.OpenRead(source))
        using (var dst = ZipFile.Open(target, ZipArchiveMode.Create))
        {
            foreach (var entry in src.Entries)
            {
                using var ms = new MemoryStream();
                // Each entry is read fully into memory, so the callback sees the whole content at
                // once.
                using (var s = entry.Open()) s.CopyTo(ms);
                var data = change(entry.FullName, ms.ToArray());
                if (data is null) continue;
                using var o = dst.CreateEntry(entry.FullName).Open();
                o.Write(data);
            }
        }
        return target;
    }

    [Fact]
    public async Task Created_package_validates()
    {
        var path = await CreateAsync();

        // The output file is named after the package name and version.
        Assert.Equal(Path.Combine(_dir, "acme-core-2.1.0.rppkg"), path);
        var result = await new PackageValidator().ValidateAsync(path);
        Assert.True(result.IsValid, string.Join("; ", result.FailureReasons));
    }

    [Fact]
    public async Task Create_refuses_missing_name_and_version()
    {
        var ex = await Assert.ThrowsAsync<ArgumentException>(() =>
            new PackageBuilder().CreateAsync(new PackageCreateOptions { OutputDirectory = _dir }));
        // Both messages appear in one exception, so the builder reports every absent required
        // option together.
        Assert.Contains("--name is required.", ex.Message);
        Assert.Contains("--version is required.", ex.Message);
    }

    [Fact]
    public async Task Changed_component_fails_with_its_reason()
    {
        var path = Rewrite(await CreateAsync(),
            (name, data) => name.StartsWith("components/") ? [.. data, (byte)'x'] : data);

        var result = await new PackageValidator().ValidateAsync(path);

        Assert.False(result.IsValid);
        Assert.Contains(result.FailureReasons, r => r.StartsWith("Component checksum mismatch for 'acme-core'"));
    }

    [Fact]
    public async Task Broken_packages_fail_with_their_reasons()
    {
        var good = await CreateAsync();
        var validator = new PackageValidator();
        // Assert.Single requires each broken package to report exactly one reason.
        async Task<string> Reason(string path) => Assert.Single((await validator.ValidateAsync(path)).FailureReasons);

        Assert.StartsWith("Package file not found", await Reason(Path.Combine(_dir, "none.rppkg")));

        var notZip = Path.Combine(_dir, "junk.rppkg");
        File.WriteAllText(notZip, "not a zip");
        Assert.StartsWith("Package is not a valid ZIP archive", await Reason(notZip));

        Assert.Equal("Package is missing required entry: manifest.json",
            await Reason(Rewrite(good, (name, data) => name == "manifest.json" ? null : data)));
        Assert.StartsWith("Component file missing from archive: components/",
            await Reason(Rewrite(good, (name, data) => name.StartsWith("components/") ? null : data)));
        Assert.StartsWith("Package is missing required entry: signature.sig",
            await Reason(Rewrite(good, (name, data) => name == "signature.sig" ? null : data)));
        // Replacing the minimum version "1.5.0" with "0.1.0" changes the manifest's bytes. This is
        // caught as a manifest checksum mismatch and is the only reason reported.
        Assert.StartsWith("Manifest checksum mismatch", await Reason(Rewrite(good, (name, data) =>
            name == "manifest.json" ? Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(data).Replace("1.5.0", "0.1.0")) : data)));
    }
}
