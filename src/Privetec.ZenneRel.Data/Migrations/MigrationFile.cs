// =============================================================================
// ZENNEREL :: Privetec.ZenneRel.Data
// File    : Migrations/MigrationFile.cs
// Spec    : CDDP ZENNEREL (In-Repo) | XSD v1.0
// Phase   : C3a | Task P3-02
// Layer   : L5 Data & Schema
// -----------------------------------------------------------------------------
// Parses a single .sql migration file, extracting header metadata
// and splitting the file into its functional blocks:
//   UP, DOWN, POST_VALIDATE.
// =============================================================================

using System.Text;

namespace Privetec.ZenneRel.Data.Migrations;

/// <summary>
/// Represents a fully parsed migration file with all its functional blocks.
/// </summary>
public sealed class MigrationFile
{
    /// <summary>
    /// Version / migration ID derived from the file header.
    /// E.g. "001_initial" or "R021_pam_schema_v2".
    /// </summary>
    public string MigrationId   { get; init; } = string.Empty;

    /// <summary>Human-readable description from the file header.</summary>
    public string Description   { get; init; } = string.Empty;

    /// <summary>Minimum app version required to apply this migration.</summary>
    public string MinAppVersion { get; init; } = "1.0.0";

    /// <summary>"global" or "tenant".</summary>
    public string Scope         { get; init; } = string.Empty;

    /// <summary>SHA-256 checksum declared in the file header for UP block validation.</summary>
    public string ChecksumUp    { get; init; } = string.Empty;

    /// <summary>SHA-256 checksum declared for DOWN block (empty if no rollback).</summary>
    public string ChecksumDown  { get; init; } = string.Empty;

    /// <summary>SQL content of the UP block. Executed during migration application.</summary>
    public string UpSql         { get; init; } = string.Empty;

    /// <summary>SQL content of the DOWN block. Executed during rollback.</summary>
    public string DownSql       { get; init; } = string.Empty;

    /// <summary>
    /// SQL content of the POST_VALIDATE block.
    /// Executed after UP. Must return a scalar INT equal to ExpectedResult on success.
    /// Empty means no validation gate.
    /// </summary>
    public string PostValidateSql { get; init; } = string.Empty;

    /// <summary>
    /// Expected scalar integer returned by PostValidateSql.
    /// Default is 1 (one row modified / one row found).
    /// </summary>
    public int    ExpectedResult  { get; init; } = 1;

    // ── VERSION PARSING ────────────────────────────────────────────────────

    /// <summary>
    /// Numeric version string used for ordering, extracted from MigrationId.
    /// E.g. "003" from "003_tenant_initial".
    /// </summary>
    public string Version =>
        MigrationId.Contains('_')
            ? MigrationId[..MigrationId.IndexOf('_')]
            : MigrationId;

    // ── PARSING ────────────────────────────────────────────────────────────

    /// <summary>
    /// Parses a migration file from its text content.
    /// </summary>
    /// <param name="content">Full text content of the .sql file.</param>
    /// <param name="filename">Filename for error messages (not path).</param>
    public static MigrationFile Parse(string content, string filename)
    {
        if (string.IsNullOrWhiteSpace(content))
            throw new MigrationParseException(filename, "Migration file is empty.");

        // Splitting on '\n' leaves a trailing '\r' on CRLF files; every consumer trims it or keeps
        // it in the SQL.
        var lines   = content.Split('\n');
        var headers = ParseHeaders(lines, filename);
        // Headers and sections are scanned independently over the same text.
        var blocks  = ParseSections(content, filename);

        string upSql  = blocks.TryGetValue("UP", out var upBlock)
                        ? upBlock.Trim()
                        : string.Empty;

        string downSql = blocks.TryGetValue("DOWN", out var downBlock)
                        ? downBlock.Trim()
                        : string.Empty;

        var (postValSql, expectedResult) = ParsePostValidate(
            blocks.TryGetValue("POST_VALIDATE", out var pvBlock) ? pvBlock.Trim() : string.Empty);

        return new MigrationFile
        {
            MigrationId   = GetRequired(headers, "MIGRATION", filename),
            Description   = GetRequired(headers, "DESCRIPTION", filename),
            MinAppVersion = headers.TryGetValue("MIN_APP_VERSION", out var v) ? v : "1.0.0",
            Scope         = GetRequired(headers, "SCOPE", filename),
            ChecksumUp    = GetRequired(headers, "CHECKSUM_UP", filename),
            ChecksumDown  = headers.TryGetValue("CHECKSUM_DOWN", out var cd) ? cd : string.Empty,
            UpSql         = upSql,
            DownSql       = downSql,
            PostValidateSql = postValSql,
            ExpectedResult  = expectedResult
        };
    }

    private static Dictionary<string, string> ParseHeaders(string[] lines, string filename)
    {
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var line in lines)
        {
            // Header lines are single-dash comments: -- KEY: VALUE
            // Stop parsing headers once we see a section marker: -- [ NAME ]
            var trimmed = line.Trim();
            // Header scanning stops at the first non-comment line or the first section marker, so
            // headers must come before any SQL. A blank line also ends the header block.
            if (!trimmed.StartsWith("--", StringComparison.Ordinal) || trimmed.StartsWith("-- [", StringComparison.Ordinal))
                break;

            var content = trimmed[2..].Trim();
            var colonIdx = content.IndexOf(':');
            // Comment lines without a colon are skipped rather than ending the header block.
            if (colonIdx < 0) continue;
            var key   = content[..colonIdx].Trim();
            var value = content[(colonIdx + 1)..].Trim();
            // A repeated key keeps its last value, and keys match case-insensitively.
            if (!string.IsNullOrEmpty(key)) headers[key] = value;
        }
        return headers;
    }

    private static Dictionary<string, string> ParseSections(string content, string filename)
    {
        var sections    = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var lines       = content.Split('\n');
        string? current = null;
        var buffer      = new StringBuilder();

        foreach (var line in lines)
        {
            var trimmed = line.Trim();
            // A marker must be a trimmed line shaped like "-- [ NAME ]"; text before the first
            // marker is discarded. A repeated section name overwrites the earlier one.
            if (trimmed.StartsWith("-- [", StringComparison.Ordinal) && trimmed.EndsWith("]", StringComparison.Ordinal))
            {
                if (current != null) sections[current] = buffer.ToString();
                // Example: "-- [ UP ]" yields "UP" after removing the four-character prefix and
                // the closing bracket.
                current = trimmed[4..^1].Trim();
                buffer.Clear();
            }
            else if (current != null)
            {
                // The untrimmed line is appended, so any '\r' survives until the caller trims the
                // block.
                buffer.AppendLine(line);
            }
        }
        if (current != null) sections[current] = buffer.ToString();
        return sections;
    }

    private static (string sql, int expectedResult) ParsePostValidate(string raw)
    {
        // A missing POST_VALIDATE block yields an expected value of 0, but it is ignored because
        // the SQL is empty and the gate is skipped.
        if (string.IsNullOrWhiteSpace(raw)) return (string.Empty, 0);

        var lines   = raw.Split('\n');
        var sql     = new List<string>();
        int expected = 1;

        foreach (var line in lines)
        {
            var t = line.Trim();
            // The comparison is already case-insensitive, so the second check matches nothing new.
            // Example: "-- Expected: 3" sets the expected value to 3; a non-integer leaves it at
            // 1.
            if (t.StartsWith("-- Expected", StringComparison.OrdinalIgnoreCase) ||
                t.StartsWith("-- expected", StringComparison.OrdinalIgnoreCase))
            {
                var colonIdx = t.IndexOf(':');
                if (colonIdx >= 0 && int.TryParse(t[(colonIdx + 1)..].Trim(), out var n))
                    expected = n;
            }
            else
            {
                sql.Add(line);
            }
        }

        return (string.Join('\n', sql).Trim(), expected);
    }

    private static string GetRequired(
        Dictionary<string, string> headers, string key, string filename)
    {
        // A header that is present but only whitespace counts as missing.
        if (headers.TryGetValue(key, out var v) && !string.IsNullOrWhiteSpace(v))
            return v;
        throw new MigrationParseException(filename, $"Required header '{key}' is missing or empty.");
    }
}
