/*
 * Unpacks an existing package file into a directory and replaces any files already there. The
 * directory is created when it is missing, and the file's existence is checked first.
 */
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace Privetec.ZenneRel.Packaging;

/// <summary>Extracts a <c>.rppkg</c> archive to a target directory.</summary>
public sealed class PackageExtractor
{
    /// <summary>
    /// Extracts all entries from <paramref name="rppkgPath"/> into
    /// <paramref name="targetDirectory"/>. Creates the target directory when absent.
    /// </summary>
    public async Task ExtractAsync(string rppkgPath, string targetDirectory, CancellationToken ct = default)
    {
        // Throws before any directory is created.
        if (!File.Exists(rppkgPath))
            throw new FileNotFoundException($"Package file not found: {rppkgPath}", rppkgPath);

        Directory.CreateDirectory(targetDirectory);

        await Task.Run(() =>
        {
            // The synchronous extraction runs on the thread pool. The token can only prevent it
            // from starting, not stop it once it is under way.
            ZipFile.ExtractToDirectory(rppkgPath, targetDirectory, overwriteFiles: true);
        }, ct);
    }
}
