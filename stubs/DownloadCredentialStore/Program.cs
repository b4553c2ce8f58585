// Stand-in for the download server's credential store, which lies outside the product: it keeps the
// download credentials in memory (username, SHA-256 of the password, creation time) and serves the
// HTTP API that SupportOperationsService calls:
//   GET /credentials · POST /credentials {username, password} · PUT /credentials/{username} {password}
//   DELETE /credentials/{username}
// Start: dotnet stubs/DownloadCredentialStore/bin/Debug/net10.0/DownloadCredentialStore.dll [url]
// (default http://127.0.0.1:7190, the support tools' default DownloadStoreEndpoint).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace Privetec.ZenneRel.Stubs;

public static class DownloadCredentialStore
{
    public static void Main(string[] args) => Create(args.Length > 0 ? args[0] : "http://127.0.0.1:7190").Run();

    /// <summary>Builds the store listening on <paramref name="url"/> (port 0 takes a free port).</summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var credentials = new ConcurrentDictionary<string, Credential>();

        app.MapGet("/credentials", () =>
            credentials.Values.OrderBy(c => c.Username).Select(c => new { c.Username, c.CreatedAt }));
        app.MapPost("/credentials", (NewCredential c) =>
            string.IsNullOrWhiteSpace(c.Username) ? Results.BadRequest(new { error = "username is empty" })
            : credentials.TryAdd(c.Username, new Credential(c.Username, Hash(c.Password), DateTime.UtcNow))
                ? Results.Created($"/credentials/{c.Username}", new { c.Username })
                : Results.Conflict(new { error = $"{c.Username} exists" }));
        app.MapPut("/credentials/{username}", (string username, NewPassword p) =>
            credentials.TryGetValue(username, out var c) && credentials.TryUpdate(username, c with { PasswordHash = Hash(p.Password) }, c)
                ? Results.NoContent()
                : Results.NotFound(new { error = $"no credential {username}" }));
        app.MapDelete("/credentials/{username}", (string username) =>
            credentials.TryRemove(username, out _) ? Results.NoContent() : Results.NotFound(new { error = $"no credential {username}" }));
        return app;
    }

    private static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));

    private sealed record Credential(string Username, string PasswordHash, DateTime CreatedAt);
    private sealed record NewCredential(string Username, string Password);
    private sealed record NewPassword(string Password);
}
