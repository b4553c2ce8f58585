// Stand-in for the licence server (LVS), which lies outside the product. It refuses every call on
// every path with 403 and the reason, so no licence is issued, listed, looked up or checked in here.
// Start: dotnet stubs/LicenseServer/bin/Debug/net10.0/LicenseServer.dll [url]
// (default http://127.0.0.1:7191, the support tools' default LvsEndpoint).
namespace Privetec.ZenneRel.Stubs;

public static class LicenseServer
{
    public static void Main(string[] args) => Create(args.Length > 0 ? args[0] : "http://127.0.0.1:7191").Run();

    /// <summary>Builds the server listening on <paramref name="url"/> (port 0 takes a free port).</summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        app.Run(context =>
        {
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            return context.Response.WriteAsJsonAsync(new { error = "this licence server stand-in refuses every call" });
        });
        return app;
    }
}
