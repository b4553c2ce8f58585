/*
 * Registers an anonymous GET liveness route whose handler returns status "ok" and the current UTC
 * time without touching any other service; Map must run during startup for the route to exist.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Privetec.ZenneRel.Host;

/// <summary>
/// Anonymous diagnostic endpoint for verifying basic host liveness.
/// Returns HTTP 200 with a minimal status payload.
/// </summary>
public static class HealthPingEndpoint
{
    private static readonly string[] _tags = ["health", "system"];

    public static void Map(Microsoft.AspNetCore.Builder.WebApplication app)
    {
        app.MapGet("/system/health/ping", Handle)
           .WithName("HealthPing")
           .WithTags(_tags)
           .AllowAnonymous()
           .Produces<HealthPingResponse>(StatusCodes.Status200OK);
    }

    /// <summary>
    /// The timestamp has whole-second precision, and the T and Z in the format string are copied as
    /// literal characters.
    /// </summary>
    private static Microsoft.AspNetCore.Http.IResult Handle() =>
        Microsoft.AspNetCore.Http.Results.Ok(new HealthPingResponse
        {
            Status    = "ok",
            Timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
        });

    private sealed record HealthPingResponse
    {
        public string Status    { get; init; } = string.Empty;
        public string Timestamp { get; init; } = string.Empty;
    }
}
