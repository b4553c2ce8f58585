// Stand-in for the outside receivers that the server posts to: a webhook or Slack-style incoming
// webhook (notification channels) and a SIEM HTTP collector (SIEM targets). It accepts a POST on
// any path, answers 200 and records it (path, the headers a receiver reads, body), printing each
// one; GET /received lists what it holds, oldest first.
// Start: dotnet stubs/WebhookReceiver/bin/Debug/net10.0/WebhookReceiver.dll [url]
// (default http://127.0.0.1:7192); point a channel's "url"/"webhook_url" or a SIEM target's
// "endpoint" at it, e.g. http://127.0.0.1:7192/hooks/ops.
using System.Collections.Concurrent;

namespace Privetec.ZenneRel.Stubs;

public static class WebhookReceiver
{
    private static readonly string[] RecordedHeaders = ["Content-Type", "Authorization", "Log-Type", "x-ms-date"];

    public static void Main(string[] args) => Create(args.Length > 0 ? args[0] : "http://127.0.0.1:7192").Run();

    /// <summary>Builds the receiver listening on <paramref name="url"/> (port 0 takes a free port).</summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var received = new ConcurrentQueue<Received>();

        app.MapGet("/received", () => received.ToArray());
        app.MapPost("/{**path}", async (HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body);
            var item = new Received(
                DateTime.UtcNow,
                request.Path.Value ?? "/",
                RecordedHeaders.Where(h => request.Headers.ContainsKey(h)).ToDictionary(h => h, h => request.Headers[h].ToString()),
                await reader.ReadToEndAsync());
            received.Enqueue(item);
            Console.WriteLine($"{item.ReceivedAt:O} POST {item.Path} {item.Body}");
            return Results.Ok(new { received = received.Count });
        });
        return app;
    }

    public sealed record Received(DateTime ReceivedAt, string Path, Dictionary<string, string> Headers, string Body);
}
