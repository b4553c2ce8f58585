/*
 * Checks MigrationDiscovery and MigrationFile against the embedded migration files and against
 * small inline files. The inline files cover which headers Parse requires and how it splits the
 * UP, DOWN and POST_VALIDATE blocks. A further test checks how MigrationDialectAdapter rewrites
 * T-SQL constructs for PostgreSQL and passes mssql input through unchanged. None of these tests
 * touch a database.
 */
using Privetec.ZenneRel.Data.Migrations;

namespace Privetec.ZenneRel.Tests.Data;

public sealed class MigrationFileTests
{
    [Fact]
    public void Every_embedded_migration_parses_with_the_checksum_its_header_declares()
    {
        var discovery = new MigrationDiscovery();
        // There are five files across both scopes, which matches the two global and three tenant
        // migrations that MigrationTests counts after applying them.
        var all = discovery.Discover("global").Concat(discovery.Discover("tenant")).ToList();

        Assert.Equal(5, all.Count);
        Assert.All(all, m => Assert.True(MigrationDiscovery.VerifyChecksum(m), m.MigrationId));
        var roles = all.Single(m => m.MigrationId == "20260101000200_core_tenant_roles");
        Assert.Equal(("tenant", "20260101000200", 5), (roles.Scope, roles.Version, roles.ExpectedResult));
        Assert.StartsWith("DELETE FROM pam_roles", roles.DownSql);
        // Scope names are matched by exact case, so "Tenant" throws ArgumentException instead of
        // returning an empty list.
        Assert.Throws<ArgumentException>(() => discovery.Discover("Tenant"));
    }

    /// <summary>
    /// Each case expects the first rule its content breaks. Content that is only whitespace counts
    /// as empty, and a header with a blank value counts as missing.
    /// </summary>
    [Theory]
    [InlineData("  \n", "Migration file is empty.")]
    [InlineData("-- MIGRATION: 001_x\n-- SCOPE: global\n-- CHECKSUM_UP: sha256:0\n-- [ UP ]\nSELECT 1", "Required header 'DESCRIPTION' is missing or empty.")]
    [InlineData("-- MIGRATION: 001_x\n-- DESCRIPTION: d\n-- SCOPE: \n-- CHECKSUM_UP: sha256:0\n-- [ UP ]\nSELECT 1", "Required header 'SCOPE' is missing or empty.")]
    // A header after the first SQL line is not read.
    [InlineData("-- MIGRATION: 001_x\nSELECT 1\n-- DESCRIPTION: d\n-- SCOPE: global\n-- CHECKSUM_UP: sha256:0", "Required header 'DESCRIPTION' is missing or empty.")]
    public void Parse_refuses_files_without_their_required_headers(string content, string reason)
    {
        var ex = Assert.Throws<MigrationParseException>(() => MigrationFile.Parse(content, "bad.migration"));
        Assert.Equal($"Failed to parse migration file 'bad.migration': {reason}", ex.Message);
    }

    [Fact]
    public void Parse_splits_the_blocks_and_reads_the_expected_result()
    {
        // The blank line after the headers and the trailing newline are trimmed from each block.
        // The '-- Expected: 3' line under POST_VALIDATE becomes ExpectedResult rather than part of
        // PostValidateSql.
        var m = MigrationFile.Parse(
            "-- MIGRATION: 002_add\n-- DESCRIPTION: d\n-- SCOPE: tenant\n-- CHECKSUM_UP: sha256:0\n\n" +
            "-- [ UP ]\nCREATE TABLE t (id INT);\n-- [ DOWN ]\nDROP TABLE t;\n-- [ POST_VALIDATE ]\nSELECT 3\n-- Expected: 3\n",
            "002_add.migration");

        // Version is the part of the MIGRATION id before the first underscore, so '002_add' gives
        // '002'.
        Assert.Equal(("002", "CREATE TABLE t (id INT);", "DROP TABLE t;"), (m.Version, m.UpSql, m.DownSql));
        Assert.Equal(("SELECT 3", 3), (m.PostValidateSql, m.ExpectedResult));
        // No MinAppVersion header is given, so this is the value Parse fills in by default.
        Assert.Equal("1.0.0", m.MinAppVersion);
    }

    [Fact]
    public void Dialect_adapter_turns_the_migrations_constructs_into_postgresql()
    {
        const string tsql =
            "CREATE TABLE [mod_operation_logs] (\n" +
            "    id UNIQUEIDENTIFIER NOT NULL DEFAULT (NEWID()),\n" +
            "    context_json NVARCHAR(MAX) NULL,\n" +
            "    notes NTEXT NULL,\n" +
            "    code NVARCHAR(64) NOT NULL,\n" +
            "    is_active BIT NOT NULL DEFAULT ('false'),\n" +
            "    signed_timestamp_utc TIMESTAMP_UTC NULL,\n" +
            "    updated_at TIMESTAMP_UTC NOT NULL DEFAULT (GETUTCDATE()),\n" +
            "    legacy_at DATETIME2(3) NULL\n" +
            ");";

        // Each column line shows one rewrite. Bracketed names become double-quoted.
        // UNIQUEIDENTIFIER and NEWID() become UUID and gen_random_uuid(). NVARCHAR(MAX) and NTEXT
        // become TEXT, and NVARCHAR(64) becomes VARCHAR(64). BIT becomes BOOLEAN, while its
        // 'false' default is kept. TIMESTAMP_UTC becomes TIMESTAMP WITH TIME ZONE, GETUTCDATE()
        // becomes NOW() in UTC, and DATETIME2(3) becomes TIMESTAMP(3) WITHOUT TIME ZONE.
        Assert.Equal(
            "CREATE TABLE \"mod_operation_logs\" (\n" +
            "    id UUID NOT NULL DEFAULT (gen_random_uuid()),\n" +
            "    context_json TEXT NULL,\n" +
            "    notes TEXT NULL,\n" +
            "    code VARCHAR(64) NOT NULL,\n" +
            "    is_active BOOLEAN NOT NULL DEFAULT ('false'),\n" +
            "    signed_timestamp_utc TIMESTAMP WITH TIME ZONE NULL,\n" +
            "    updated_at TIMESTAMP WITH TIME ZONE NOT NULL DEFAULT (NOW() AT TIME ZONE 'UTC'),\n" +
            "    legacy_at TIMESTAMP(3) WITHOUT TIME ZONE NULL\n" +
            ");",
            MigrationDialectAdapter.Translate(tsql, "postgresql"));
        Assert.Equal(tsql, MigrationDialectAdapter.Translate(tsql, "mssql"));
    }
}
