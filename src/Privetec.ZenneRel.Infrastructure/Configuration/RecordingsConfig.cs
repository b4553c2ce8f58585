/*
 * Holds recording storage settings and builds paths from them. A relative path from
 * GenerateRelativePath is joined to the resolved local base, and also to the shared path when one
 * is set.
 */
namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class RecordingsConfig
{
    public string StorageBasePath { get; set; } = "auto";
    public string SharedStoragePath { get; set; } = string.Empty;
    public string S3Region { get; set; } = string.Empty;
    public int DefaultRetentionDays { get; set; } = 90;
    public int ChunkSizeBytes { get; set; } = 65536;
    public int MaxRecordingFileSizeMb { get; set; } = 500;
    public bool AsyncSharedStorageCopy { get; set; } = true;

    public bool HasSharedStorage => !string.IsNullOrEmpty(SharedStoragePath);
    public bool IsS3SharedStorage => SharedStoragePath.StartsWith("s3://", StringComparison.OrdinalIgnoreCase);

    public string ResolvedBasePath =>
        StorageBasePath == "auto"
            ? (OperatingSystem.IsWindows()
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Privetec", "ZENNEREL", "Recordings")
                : "/var/lib/zennerel/recordings")
            : StorageBasePath;

    public string ResolveLocalPath(string relativePath) => Path.Combine(ResolvedBasePath, relativePath);
    /// <summary>
    /// Returns null when no shared path is set, so callers must handle a local-only setup.
    /// </summary>
    public string? ResolveSharedPath(string relativePath) =>
        HasSharedStorage ? Path.Combine(SharedStoragePath, relativePath) : null;

    /// <summary>
    /// Example: tenant t1 gives t1, then a folder named by the current UTC year and month, then the
    /// session Guid plus .enc. The month is read from the clock, so the path must be stored rather
    /// than rebuilt later.
    /// </summary>
    public static string GenerateRelativePath(string tenantId, Guid sessionId, string extension = ".enc")
    {
        var timestamp = DateTime.UtcNow.ToString("yyyy-MM");
        return Path.Combine(tenantId, timestamp, $"{sessionId}{extension}");
    }
}
