/*
 * Creates and reads resources through IResourceRepository. CreateResource checks the required
 * names, serializes any metadata object to JSON, and sets a new ID, the creator and timestamps. It
 * then stores the resource and returns 201 with a Location built from GetResource. Both actions
 * use the fixed tenant "default", so a resource created here can only be read through that same
 * tenant.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Privetec.ZenneRel.Data.Entities.Tenant;
using System.Text.Json;
using System.Security.Claims;

namespace Privetec.ZenneRel.Services.Api;

[ApiController]
[Route("api/v1/resources")]
[Authorize]
public sealed class ResourcesController : ControllerBase
{
    private readonly IResourceRepository _resources;
    private readonly ILogger<ResourcesController> _logger;

    public ResourcesController(IResourceRepository resources, ILogger<ResourcesController> logger)
    {
        _resources = resources;
        _logger = logger;
    }

    [HttpPost]
    public async Task<IActionResult> CreateResource([FromBody] CreateResourceRequest request, CancellationToken ct)
    {
        // A whitespace-only displayName or moduleId counts as missing, and only DisplayName is
        // trimmed before storage.
        if (string.IsNullOrWhiteSpace(request.DisplayName))
            return BadRequest(ApiError.From("invalid_request", "displayName is required."));
        if (string.IsNullOrWhiteSpace(request.ModuleId))
            return BadRequest(ApiError.From("invalid_request", "moduleId is required."));

        // A null Metadata stays null in MetadataJson rather than becoming the JSON literal null.
        var metadataJson = request.Metadata is null
            ? null
            : JsonSerializer.Serialize(request.Metadata);

        var actorId = GetActorId();
        // One timestamp is used for both fields, so CreatedAt and UpdatedAt are equal on a new
        // resource.
        var now = DateTime.UtcNow;

        var resource = new ResResource
        {
            Id = Guid.NewGuid(),
            DisplayName = request.DisplayName.Trim(),
            ResourceType = request.ResourceType,
            ModuleId = request.ModuleId,
            ConnectionTarget = request.ConnectionTarget,
            MetadataJson = metadataJson,
            CriticalityTier = request.CriticalityTier,
            IsActive = true,
            CreatedBy = actorId,
            CreatedAt = now,
            UpdatedAt = now,
        };

        await _resources.CreateResourceAsync(resource, "default", ct);
        _logger.LogInformation("Resource '{Name}' created (id={Id}) for module '{Module}'.",
            resource.DisplayName, resource.Id, resource.ModuleId);

        // The route value name resourceId must match GetResource's parameter for the Location link
        // to resolve.
        return CreatedAtAction(nameof(GetResource), new { resourceId = resource.Id }, ToResponse(resource));
    }

    [HttpGet("{resourceId:guid}")]
    public async Task<IActionResult> GetResource(Guid resourceId, CancellationToken ct)
    {
        var resource = await _resources.GetResourceAsync(resourceId, "default", ct);
        if (resource is null)
            return NotFound(ApiError.From("not_found", $"Resource '{resourceId}' not found."));
        return Ok(ToResponse(resource));
    }

    /// <summary>
    /// Reads NameIdentifier first and sub second, the reverse of the other controllers. An absent
    /// or non-GUID value makes Guid.Empty the creator.
    /// </summary>
    private Guid GetActorId()
    {
        var sub = User.FindFirst(System.Security.Claims.ClaimTypes.NameIdentifier)
               ?? User.FindFirst("sub");
        return sub is not null && Guid.TryParse(sub.Value, out var id) ? id : Guid.Empty;
    }

    /// <summary>
    /// Maps the entity to the API response with the ID as a string. UpdatedAt and CreatedBy are not
    /// included.
    /// </summary>
    private static ResourceResponse ToResponse(ResResource r) => new()
    {
        ResourceId = r.Id.ToString(),
        DisplayName = r.DisplayName,
        ResourceType = r.ResourceType,
        ModuleId = r.ModuleId,
        ConnectionTarget = r.ConnectionTarget,
        MetadataJson = r.MetadataJson,
        CriticalityTier = r.CriticalityTier,
        IsActive = r.IsActive,
        CreatedAt = r.CreatedAt,
    };
}
