/*
 * Registers and applies three parts of the portal's HTTP pipeline: a named CORS policy for one
 * portal origin, a middleware that adds security headers to every response, and a middleware that
 * turns the session cookie into a Bearer Authorization header. AddPortalCors must run on the
 * service collection before UsePortalCors can look the policy up by name. The cookie bridge only
 * works if it runs before authentication reads the Authorization header.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Privetec.ZenneRel.Services.Api;

public static class PortalSecurityExtensions
{
    private const string CookieName = "zennerel_session";
    private const string PortalCorsPolicyName = "PortalCors";

    public static IServiceCollection AddPortalCors(this IServiceCollection services, string portalOrigin = "http://localhost:5173")
    {
        services.AddCors(options =>
        {
            options.AddPolicy(PortalCorsPolicyName, policy =>
            {
                // Credentials are allowed so the browser sends the session cookie on cross-origin
                // calls. ASP.NET Core rejects credentials combined with any-origin, so the policy
                // names one origin.
                policy.WithOrigins(portalOrigin)
                      .AllowAnyHeader()
                      .AllowAnyMethod()
                      .AllowCredentials();
            });
        });
        return services;
    }

    public static IApplicationBuilder UsePortalCors(this IApplicationBuilder app) => app.UseCors(PortalCorsPolicyName);

    public static IApplicationBuilder UsePortalSecurityHeaders(this IApplicationBuilder app)
    {
        return app.Use(async (context, next) =>
        {
            // The headers are set before calling next because they cannot be changed once the
            // response has started.
            context.Response.Headers["Content-Security-Policy"] = "default-src 'self'; script-src 'self'; style-src 'self' 'unsafe-inline'; img-src 'self' data:; connect-src 'self'; frame-ancestors 'none'; form-action 'self';";
            context.Response.Headers["X-Content-Type-Options"] = "nosniff";
            context.Response.Headers["X-Frame-Options"] = "DENY";
            context.Response.Headers["Referrer-Policy"] = "strict-origin-when-cross-origin";
            context.Response.Headers["Permissions-Policy"] = "camera=(), microphone=(), geolocation=()";
            await next();
        });
    }

    /// <summary>
    /// Reads the HttpOnly session cookie and maps it to a Bearer token for
    /// the JwtBearer auth scheme. No-op when an explicit Authorization header
    /// is already present.
    /// </summary>
    public static IApplicationBuilder UseCookieToJwtBridge(this IApplicationBuilder app)
    {
        return app.Use(async (context, next) =>
        {
            // An explicit Authorization header takes priority, and a missing or empty cookie
            // leaves the request unchanged.
            if (!context.Request.Headers.ContainsKey("Authorization") &&
                context.Request.Cookies.TryGetValue(CookieName, out var token) &&
                !string.IsNullOrEmpty(token))
            {
                context.Request.Headers.Authorization = $"Bearer {token}";
            }
            await next();
        });
    }
}
