using Npgsql;

namespace Privetec.ZenneRel.Tests.Data;

/// <summary>
/// A fresh, empty PostgreSQL database for one test class, dropped afterwards. The server comes from
/// ZENNEREL_TEST_PG (what .ci/setup starts).
/// </summary>
public sealed class PgDatabase : IAsyncLifetime
{
    private static readonly string Server = Environment.GetEnvironmentVariable("ZENNEREL_TEST_PG")
        ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";

    private readonly string _name = "zr_test_" + Guid.NewGuid().ToString("N");

    public string ConnectionString => new NpgsqlConnectionStringBuilder(Server) { Database = _name, Pooling = false }.ConnectionString;

    public Task InitializeAsync() => ExecuteOnServerAsync($"CREATE DATABASE {_name}");

    public Task DisposeAsync() => ExecuteOnServerAsync($"DROP DATABASE IF EXISTS {_name} WITH (FORCE)");

    private static async Task ExecuteOnServerAsync(string sql)
    {
        await using var conn = new NpgsqlConnection(Server);
        await conn.OpenAsync();
        await using var cmd = new NpgsqlCommand(sql, conn);
        await cmd.ExecuteNonQueryAsync();
    }
}
