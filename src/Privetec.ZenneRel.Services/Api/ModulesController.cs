/*
 * Lists and installs modules over REST by calling the module manager gRPC implementation
 * in-process and converting its messages into ModuleSummaryResponse objects. Installation reads
 * the uploaded .rmod into memory and forwards its bytes, file name, and the caller's tenant and
 * user id. The status the service returns decides the HTTP result.
 */
using System.Security.Claims;
using Google.Protobuf;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// REST endpoints for module management (ZenneRel §11.4).
/// Wraps the ModuleManagerServiceImpl gRPC service.
/// </summary>
[ApiController]
[Route("api/v1/modules")]
[Authorize]
public sealed class ModulesController : ControllerBase
{
    private readonly ModuleManagerServiceImpl _modules;
    private readonly ILogger<ModulesController> _logger;

    public ModulesController(ModuleManagerServiceImpl modules, ILogger<ModulesController> logger)
    {
        _modules = modules;
        _logger = logger;
    }

    /// <summary>Returns a paginated list of installed modules for the tenant.</summary>
    [HttpGet]
    public async Task<IActionResult> ListModules(
        [FromQuery] int page = 1,
        [FromQuery] int pageSize = 20,
        CancellationToken ct = default)
    {
        // Offset paging: page 1 or lower gives 0, which is sent as an empty token, and page 4 with
        // pageSize 25 gives 75. The actor here carries only the tenant, with no user id.
        var pageToken = Math.Max(0, page - 1) * Math.Clamp(pageSize, 1, 100);
        var req = new ListModulesRequest
        {
            Actor = new ActorContext { TenantId = User.FindFirstValue("tid") ?? "default" },
            Page = new PageRequest { PageSize = Math.Clamp(pageSize, 1, 100), PageToken = pageToken > 0 ? pageToken.ToString() : string.Empty }
        };
        var response = await _modules.ListModules(req, null!);

        if (response.Status != ZenneRelStatus.Ok)
            return StatusCode(500, ApiError.From("internal_error", null));

        // A module with no install timestamp is reported as DateTime.MinValue here, while the
        // install response falls back to the current time.
        var result = response.Modules.Select(m => new ModuleSummaryResponse
        {
            ModuleId = m.ModuleId,
            DisplayName = m.DisplayName,
            Version = m.Version,
            PublisherType = m.PublisherType,
            Capabilities = m.Capabilities.ToList(),
            IsEnabled = m.IsEnabled,
            LastHealthStatus = m.LastHealthStatus,
            InstalledAt = m.InstalledAt?.ToDateTime() ?? DateTime.MinValue
        }).ToList();

        return Ok(result);
    }

    /// <summary>
    /// Installs a module from a .rmod package upload (multipart/form-data with file field 'rmodFile').
    /// Max size: 50 MB.
    /// </summary>
    [HttpPost]
    [RequestSizeLimit(52_428_800)] // 50 MB
    public async Task<IActionResult> InstallModule(IFormFile rmodFile, CancellationToken ct)
    {
        // Rejects a missing field as well as an empty file. The 52_428_800-byte limit on the
        // action is 50 × 1024 × 1024, and larger bodies are refused before this code runs.
        if (rmodFile is null || rmodFile.Length == 0)
            return BadRequest(ApiError.From("invalid_request", "An .rmod file is required (multipart field: rmodFile)."));

        // Only the name's extension is checked, case-insensitively, so "pkg.RMOD" passes.
        if (!rmodFile.FileName.EndsWith(".rmod", StringComparison.OrdinalIgnoreCase))
            return BadRequest(ApiError.From("invalid_request", "Uploaded file must have a .rmod extension."));

        byte[] packageBytes;
        using (var ms = new MemoryStream())
        {
            await rmodFile.CopyToAsync(ms, ct);
            // The whole file is buffered here and copied again into a ByteString, so up to about
            // twice the upload size is held at once.
            packageBytes = ms.ToArray();
        }

        var actorId = GetActorId();
        var req = new InstallModuleRequest
        {
            Actor = new ActorContext { TenantId = User.FindFirstValue("tid") ?? "default", UserId = actorId.ToString() },
            RmodPackage = ByteString.CopyFrom(packageBytes),
            RmodFilename = rmodFile.FileName
        };
        var response = await _modules.InstallModule(req, null!);

        // Ok returns 201 with a Location pointing at the list endpoint, AlreadyExists returns 409,
        // ModuleError returns 422, and anything else returns 500. Each carries the service's error
        // detail.
        return response.Status switch
        {
            ZenneRelStatus.Ok => CreatedAtAction(nameof(ListModules), null, new ModuleSummaryResponse
            {
                ModuleId = response.Module.ModuleId,
                DisplayName = response.Module.DisplayName,
                Version = response.Module.Version,
                PublisherType = response.Module.PublisherType,
                Capabilities = response.Module.Capabilities.ToList(),
                IsEnabled = response.Module.IsEnabled,
                LastHealthStatus = response.Module.LastHealthStatus,
                InstalledAt = response.Module.InstalledAt?.ToDateTime() ?? DateTime.UtcNow
            }),
            ZenneRelStatus.AlreadyExists => Conflict(ApiError.From("already_exists", response.ErrorDetail)),
            ZenneRelStatus.ModuleError => UnprocessableEntity(ApiError.From("module_error", response.ErrorDetail)),
            _ => StatusCode(500, ApiError.From("internal_error", response.ErrorDetail))
        };
    }

    private Guid GetActorId()
    {
        var claim = User.FindFirst(ClaimTypes.NameIdentifier) ?? User.FindFirst("sub");
        // Checks NameIdentifier before "sub", the reverse of GrantsController's order. Returns
        // Guid.Empty when neither claim parses as a Guid.
        return claim is not null && Guid.TryParse(claim.Value, out var id) ? id : Guid.Empty;
    }
}
