using System.Text.RegularExpressions;

namespace Privetec.ZenneRel.Data.Migrations;

/// <summary>
/// Translates T-SQL migration scripts (the canonical format) to the target dialect.
///
/// MSSQL is the canonical source — all migration files are written in T-SQL.
/// PostgreSQL and MySQL translations are applied at runtime using this adapter.
///
/// Key dialect differences handled:
///   UNIQUEIDENTIFIER    → UUID (Postgres) / CHAR(36) (MySQL)
///   NVARCHAR(MAX)       → TEXT (Postgres) / LONGTEXT (MySQL)
///   BIT                 → BOOLEAN (Postgres) / TINYINT(1) (MySQL)
///   DATETIME2           → TIMESTAMP (Postgres) / DATETIME (MySQL)
///   ISJSON(col)         → pg_try_cast_to_jsonb(col) (Postgres) / JSON_VALID(col) (MySQL)
///   GETUTCDATE()        → NOW() AT TIME ZONE 'UTC' (Postgres) / UTC_TIMESTAMP(3) (MySQL)
///   NEWID()             → gen_random_uuid() (Postgres) / UUID() (MySQL)
///   [identifier]        → "identifier" (PG) / `identifier` (MySQL)
///   NVARCHAR(n)         → VARCHAR(n)
/// </summary>
public static class MigrationDialectAdapter
{
    /// <summary>
    /// Translates a T-SQL script to the target dialect.
    /// </summary>
    /// <param name="sql">The T-SQL source script (canonical format).</param>
    /// <param name="dbType">Target dialect: "mssql", "postgresql", or "mysql".</param>
    /// <returns>The translated script ready for the target dialect.</returns>
    public static string Translate(string sql, string dbType)
    {
        // Matching is case-insensitive. Any unrecognised value, like "mssql", returns the script
        // unchanged rather than throwing, so a typo passes T-SQL through silently.
        return dbType.ToLowerInvariant() switch
        {
            "postgresql" => TranslateToPostgresql(sql),
            "mysql"      => TranslateToMysql(sql),
            "mssql"      => sql,
            _            => sql
        };
    }

    /// <summary>
    /// Translates T-SQL to PostgreSQL dialect.
    /// </summary>
    public static string TranslateToPostgresql(string sql)
    {
        // Order matters: NVARCHAR(MAX) must be replaced before the generic NVARCHAR( rule,
        // otherwise it would become VARCHAR(MAX); DATETIME2(3) must precede bare DATETIME2 so the
        // precision is kept.
        // NTEXT and TIMESTAMP_UTC are matched as whole words, so identifiers such as context_json
        // and signed_timestamp_utc keep their names.
        return Regex.Replace(Regex.Replace(sql, @"\bNTEXT\b", "TEXT", RegexOptions.IgnoreCase),
                @"\bTIMESTAMP_UTC\b", "TIMESTAMP WITH TIME ZONE", RegexOptions.IgnoreCase)
            // Type translations
            .Replace("UNIQUEIDENTIFIER", "UUID", StringComparison.OrdinalIgnoreCase)
            .Replace("NVARCHAR(MAX)", "TEXT", StringComparison.OrdinalIgnoreCase)
            .Replace("NVARCHAR(", "VARCHAR(", StringComparison.OrdinalIgnoreCase)
            .Replace("BIT ", "BOOLEAN ", StringComparison.OrdinalIgnoreCase)
            .Replace("BIT,", "BOOLEAN,", StringComparison.OrdinalIgnoreCase)
            .Replace("BIT)", "BOOLEAN)", StringComparison.OrdinalIgnoreCase)
            .Replace("DATETIME2(3)", "TIMESTAMP(3) WITHOUT TIME ZONE", StringComparison.OrdinalIgnoreCase)
            .Replace("DATETIME2", "TIMESTAMP WITHOUT TIME ZONE", StringComparison.OrdinalIgnoreCase)
            .Replace("ISJSON(", "pg_try_cast_to_jsonb(", StringComparison.OrdinalIgnoreCase)
            // Function translations
            .Replace("NEWID()", "gen_random_uuid()", StringComparison.OrdinalIgnoreCase)
            .Replace("GETUTCDATE()", "NOW() AT TIME ZONE 'UTC'", StringComparison.OrdinalIgnoreCase)
            // T-SQL square brackets → PostgreSQL double-quotes
            .Replace("[", "\"")
            .Replace("]", "\"");
    }

    /// <summary>
    /// Translates T-SQL to MySQL dialect.
    /// </summary>
    public static string TranslateToMysql(string sql)
    {
        // Same rule order and substring behaviour as the PostgreSQL path; UUID values are stored
        // as 36-character text.
        return Regex.Replace(Regex.Replace(sql, @"\bNTEXT\b", "LONGTEXT", RegexOptions.IgnoreCase),
                @"\bTIMESTAMP_UTC\b", "DATETIME(3)", RegexOptions.IgnoreCase)
            // Type translations
            .Replace("UNIQUEIDENTIFIER", "CHAR(36)", StringComparison.OrdinalIgnoreCase)
            .Replace("NVARCHAR(MAX)", "LONGTEXT", StringComparison.OrdinalIgnoreCase)
            .Replace("NVARCHAR(", "VARCHAR(", StringComparison.OrdinalIgnoreCase)
            .Replace("BIT ", "TINYINT(1) ", StringComparison.OrdinalIgnoreCase)
            .Replace("BIT,", "TINYINT(1),", StringComparison.OrdinalIgnoreCase)
            .Replace("BIT)", "TINYINT(1))", StringComparison.OrdinalIgnoreCase)
            .Replace("DATETIME2(3)", "DATETIME(3)", StringComparison.OrdinalIgnoreCase)
            .Replace("DATETIME2", "DATETIME", StringComparison.OrdinalIgnoreCase)
            .Replace("ISJSON(", "JSON_VALID(", StringComparison.OrdinalIgnoreCase)
            // Function translations
            .Replace("NEWID()", "UUID()", StringComparison.OrdinalIgnoreCase)
            .Replace("GETUTCDATE()", "UTC_TIMESTAMP(3)", StringComparison.OrdinalIgnoreCase)
            // T-SQL square brackets → MySQL backticks
            .Replace("[", "`")
            .Replace("]", "`");
    }
}
