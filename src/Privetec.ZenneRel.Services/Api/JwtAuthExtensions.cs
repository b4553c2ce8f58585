/*
 * Registers bearer-token authentication for the REST API. Tokens are checked for issuer, audience,
 * lifetime and signature against keys from the signing key manager. Once a token validates, the
 * caller's role codes are read from the user repository and added as role claims. Unauthenticated
 * and forbidden requests get small JSON error bodies instead of the default empty responses.
 */
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;

namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// JWT authentication middleware configuration for REST endpoints (ZenneRel §11.2).
/// Validates access tokens against the configured issuer, audience and signing keys.
/// </summary>
public static class JwtAuthExtensions
{
    /// <summary>
    /// Registers JWT bearer authentication and authorization policies.
    /// Call from Program.cs before app.UseAuthentication().
    /// </summary>
    public static IServiceCollection AddZenneRelJwtAuth(
        this IServiceCollection services,
        AuthConfig authConfig)
    {
        services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
            .AddJwtBearer(options =>
            {
                // Keep the tenant claim under the name SessionTokenService writes it ("tid"); the
                // default inbound map would rename it.
                foreach (var handler in options.TokenHandlers.OfType<JsonWebTokenHandler>())
                    handler.InboundClaimTypeMap.Remove("tid");

                // ClockSkew is narrowed from the library's five-minute default to 30 seconds, so
                // an expired token is rejected soon after its exp time.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = true,
                    ValidIssuer = authConfig.JwtIssuer,
                    ValidateAudience = true,
                    ValidAudience = authConfig.JwtAudience,
                    ValidateLifetime = true,
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKeyResolver = (string token, SecurityToken secToken, string kid, TokenValidationParameters parameters) =>
                    {
                        // Runs on each token validation and returns every current validation key
                        // regardless of kid, so a token signed with any of them passes. The key
                        // manager is resolved from a provider built from the service collection.
                        var keyManager = services.BuildServiceProvider().GetRequiredService<IJwtSigningKeyManager>();
                        return keyManager.GetValidationKeys();
                    },
                    ClockSkew = TimeSpan.FromSeconds(30)
                };

                options.Events = new JwtBearerEvents
                {
                    // The token carries no roles: the user's role codes are added on each request,
                    // so that [Authorize(Roles = ...)] sees them as they stand.
                    OnTokenValidated = async ctx =>
                    {
                        var identity = (ClaimsIdentity)ctx.Principal!.Identity!;
                        // If the NameIdentifier claim is missing or not a Guid, no roles are
                        // added. The token still authenticates, but every role-restricted endpoint
                        // then answers 403.
                        if (!Guid.TryParse(identity.FindFirst(ClaimTypes.NameIdentifier)?.Value, out var userId)) return;
                        var users = ctx.HttpContext.RequestServices.GetRequiredService<IUserRepository>();
                        // This repository call runs on every authenticated request. An absent
                        // tenant claim is looked up as "default".
                        var roles = await users.GetUserRoleCodesAsync(userId, identity.FindFirst("tid")?.Value ?? "default", ctx.HttpContext.RequestAborted);
                        identity.AddClaims(roles.Select(role => new Claim(ClaimTypes.Role, role)));
                    },
                    OnChallenge = ctx =>
                    {
                        // HandleResponse stops the handler's default challenge handling, so the
                        // status, content type and body set here are the whole response.
                        ctx.HandleResponse();
                        ctx.Response.StatusCode = 401;
                        ctx.Response.ContentType = "application/json";
                        return ctx.Response.WriteAsync("{\"error\":\"unauthenticated\",\"detail\":\"A valid JWT is required.\"}");
                    },
                    OnForbidden = ctx =>
                    {
                        ctx.Response.StatusCode = 403;
                        ctx.Response.ContentType = "application/json";
                        return ctx.Response.WriteAsync("{\"error\":\"forbidden\",\"detail\":\"Insufficient permissions.\"}");
                    }
                };
            });

        services.AddAuthorization();

        return services;
    }
}
