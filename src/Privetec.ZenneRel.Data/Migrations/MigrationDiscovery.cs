using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Privetec.ZenneRel.Data.Migrations;

/// <summary>
/// Discovers migration files from the Migrations/Global/ and Migrations/Tenant/ folders.
/// Migration files are loaded from the assembly's embedded resources.
/// </summary>
public sealed class MigrationDiscovery
{
    private readonly Assembly _assembly;
    private readonly string _resourcePrefix;

    /// <summary>
    /// Initialises a new MigrationDiscovery for the specified assembly.
    /// Uses the current assembly by default.
    /// </summary>
    public MigrationDiscovery()
        : this(typeof(MigrationDiscovery).Assembly)
    {
    }

    /// <summary>
    /// Initialises a new MigrationDiscovery for the specified assembly.
    /// </summary>
    public MigrationDiscovery(Assembly assembly)
    {
        _assembly = assembly;
        // Embedded resource names start with the assembly name; the fallback is used only when the
        // assembly reports no name.
        _resourcePrefix = assembly.GetName().Name ?? "Privetec.ZenneRel.Data";
    }

    /// <summary>
    /// Discovers all migration files from the specified scope (global or tenant),
    /// returning them ordered by version (lexicographic ascending — rely on
    /// the timestamp + name format YYYYMMDDHHmmss_ModuleName_Description).
    /// </summary>
    /// <param name="scope">Either "global" or "tenant".</param>
    /// <returns>Ordered list of migration files.</returns>
    public IReadOnlyList<MigrationFile> Discover(string scope)
    {
        // Scope comparison is case-sensitive: "Tenant" is rejected.
        if (scope != "global" && scope != "tenant")
        {
            throw new ArgumentException(
                $"Scope must be 'global' or 'tenant', not '{scope}'.",
                nameof(scope));
        }

        var folder = scope == "global" ? "Global" : "Tenant";
        // For example "Privetec.ZenneRel.Data.Migrations.Tenant." — the trailing dot stops Tenant
        // from matching a sibling folder such as TenantX.
        var resourcePrefix = $"{_resourcePrefix}.Migrations.{folder}.";

        var migrations = new List<MigrationFile>();

        foreach (var resourceName in _assembly.GetManifestResourceNames()
            .Where(n => n.StartsWith(resourcePrefix, StringComparison.OrdinalIgnoreCase)
                     && n.EndsWith(".migration", StringComparison.OrdinalIgnoreCase))
            .OrderBy(n => n))
        {
            using var stream = _assembly.GetManifestResourceStream(resourceName);
            if (stream is null)
            {
                // A missing stream is skipped silently, so that file simply does not appear in the
                // result.
                continue;
            }

            using var reader = new StreamReader(stream);
            var content = reader.ReadToEnd();
            // The relative path is the resource name after the prefix, e.g.
            // "20250101120000_Pam_Init.migration".
            var relativePath = resourceName[resourcePrefix.Length..];

            migrations.Add(MigrationFile.Parse(content, relativePath));
        }

        // The final order is by parsed Version; the name ordering above only fixes the read order.
        // Two files with equal versions keep name order because OrderBy is stable.
        return migrations.OrderBy(m => m.Version).ToList().AsReadOnly();
    }

    /// <summary>
    /// Computes the SHA-256 checksum of an UP script.
    /// The script is trimmed before hashing.
    /// </summary>
    /// <param name="upSql">The UP section of the migration file.</param>
    /// <returns>SHA-256 hex string prefixed with "sha256:".</returns>
    public static string ComputeChecksumUp(string upSql)
    {
        // Trim leading and trailing whitespace
        var normalized = upSql.Trim();

        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(normalized));
        // Yields "sha256:" followed by 64 lowercase hex characters.
        return "sha256:" + Convert.ToHexString(bytes).ToLowerInvariant();
    }

    /// <summary>
    /// Verifies that a migration file's stored checksum matches a freshly computed one.
    /// Returns false if the checksum differs (indicating a modified migration).
    /// </summary>
    /// <param name="migration">The migration file to verify.</param>
    /// <returns>True if the checksum matches; false if tampered.</returns>
    public static bool VerifyChecksum(MigrationFile migration)
    {
        var computed = ComputeChecksumUp(migration.UpSql);
        // Comparison ignores case, so a stored checksum in upper-case hex still matches.
        return string.Equals(
            migration.ChecksumUp,
            computed,
            StringComparison.OrdinalIgnoreCase);
    }
}
