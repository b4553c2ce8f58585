/*
 * Serves the gRPC module-management calls for the tenant named by the request's actor. It keeps
 * three stores of state in step: module rows and configs in the repository, extracted package
 * folders under the configured modules base path, and running ModuleHost processes held by the
 * process registry. Install validates the package, refuses a duplicate, extracts it, writes the
 * row and then starts the host, and it removes the row again if the start fails. Enable and
 * disable move the enabled flag and the host together, while health checks and operation routing
 * only reach hosts the registry currently holds. Every handler catches its own exceptions and
 * answers with a status code instead of a gRPC fault.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json;
using Google.Protobuf;
using Grpc.Core;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Packaging;
using Privetec.ZenneRel.V1;
using TenantModConfiguration = Privetec.ZenneRel.Data.Entities.Tenant.ModConfiguration;
using TenantModOperationLog = Privetec.ZenneRel.Data.Entities.Tenant.ModOperationLog;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// gRPC ModuleManagerService implementation that orchestrates module lifecycle:
/// manifest validation, install, uninstall, enable, disable, health checks, and config.
/// Spawns and manages ModuleHost processes via ModuleProcessRegistry.
/// </summary>
public sealed class ModuleManagerServiceImpl : ModuleManagerService.ModuleManagerServiceBase, IModuleOperationExecutor
{
    private readonly IModuleRepository _repo;
    private readonly ModuleProcessRegistry _processRegistry;
    private readonly ModuleManifestValidator _validator;
    private readonly IAuditWriter _auditWriter;
    private readonly ModulesConfig _config;
    /// <summary>
    /// May be null, and then GetModuleConfig returns the stored configuration JSON with no
    /// credentials merged in.
    /// </summary>
    private readonly IModuleCredentialService? _credentialService;
    private readonly ILogger<ModuleManagerServiceImpl> _logger;
    /// <summary>
    /// Resolved once when the service is constructed, so an executable placed next to the process
    /// afterwards is not picked up by this instance.
    /// </summary>
    private readonly string _moduleHostExe;

    public ModuleManagerServiceImpl(
        IModuleRepository repo,
        ModuleProcessRegistry processRegistry,
        IAuditWriter auditWriter,
        ModulesConfig config,
        IModuleCredentialService? vaultProxy,
        ILogger<ModuleManagerServiceImpl> logger)
    {
        _repo = repo;
        _processRegistry = processRegistry;
        // Created here instead of injected. It is the only check a package passes before it is
        // extracted to disk.
        _validator = new ModuleManifestValidator();
        _auditWriter = auditWriter;
        _config = config;
        _credentialService = vaultProxy;
        _logger = logger;
        // Resolve the ModuleHost executable path: same directory as the current process.
        _moduleHostExe = ResolveModuleHostExe();
    }

    public override async Task<InstallModuleResponse> InstallModule(
        InstallModuleRequest request, ServerCallContext context)
    {
        // A null context falls back to a token that never cancels. Every handler below repeats
        // this pattern.
        var ct = context?.CancellationToken ?? CancellationToken.None;

        // Rejected before any validation work, with InvalidRequest instead of ModuleError.
        if (request.RmodPackage.IsEmpty)
        {
            return new InstallModuleResponse
            {
                Status = ZenneRelStatus.InvalidRequest,
                ErrorDetail = "rmod_package bytes are required"
            };
        }

        // A missing actor gives an empty tenant id, which is passed unchanged to the repository,
        // the registry and the audit writer.
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            var rmodBytes = request.RmodPackage.ToByteArray();

            // Validate package structure, hashes, and manifest fields.
            var (result, manifest) = await _validator.ValidateAsync(rmodBytes, ct);
            // A null manifest counts as invalid even when the result reports success. All failure
            // reasons are joined with "; " into both the log line and the response.
            if (!result.IsValid || manifest is null)
            {
                _logger.LogWarning("InstallModule: invalid package -- {Reasons}", string.Join("; ", result.FailureReasons));
                return new InstallModuleResponse
                {
                    Status = ZenneRelStatus.ModuleError,
                    ErrorDetail = string.Join("; ", result.FailureReasons)
                };
            }

            // Check for duplicate installation (same module_id + tenant).
            var existing = await _repo.GetModuleAsync(manifest.ModuleId, tenantId, ct);
            // Duplicates are checked by module id and tenant only, so a different version of an
            // installed module is also refused with AlreadyExists.
            if (existing is not null)
            {
                return new InstallModuleResponse
                {
                    Status = ZenneRelStatus.AlreadyExists,
                    ErrorDetail = $"Module '{manifest.ModuleId}' is already installed."
                };
            }

            // Extract package to disk.
            string moduleDir = GetModuleDirectory(manifest.ModuleId, manifest.Version);
            // Each version gets its own folder, base/moduleId/version. EnableModule later rebuilds
            // this same path from the stored row to find the manifest.
            Directory.CreateDirectory(moduleDir);

            using var ms = new MemoryStream(rmodBytes);
            using var zip = new ZipArchive(ms, ZipArchiveMode.Read);
            // With overwriteFiles, extracting into a folder that already holds files replaces them
            // instead of failing on the first file that exists.
            zip.ExtractToDirectory(moduleDir, overwriteFiles: true);

            // Persist registry record.
            var now = DateTime.UtcNow;
            // The row is saved as enabled with health "starting" before any host exists.
            // InstalledBy falls back to Guid.Empty when the actor's user id is missing or not a
            // GUID. CapabilitiesJson holds the manifest capabilities as JSON, which ToSummary
            // reads back as a string list.
            var row = new ModRegistry
            {
                Id = Guid.NewGuid(),
                ModuleId = manifest.ModuleId,
                DisplayName = manifest.DisplayName,
                Version = manifest.Version,
                PublisherType = manifest.PublisherType,
                Author = manifest.Author,
                SignatureThumbprint = string.Empty,
                CapabilitiesJson = JsonSerializer.Serialize(manifest.Capabilities),
                MinCoreVersion = manifest.MinCoreVersion,
                IsEnabled = true,
                InstalledAt = now,
                InstalledBy = Guid.TryParse(request.Actor?.UserId, out var uid) ? uid : Guid.Empty,
                LastHealthStatus = "starting",
                CreatedAt = now,
                UpdatedAt = now,
            };

            await _repo.CreateModuleAsync(row, tenantId, ct);

            // Start the module host for this tenant.
            try
            {
                // The host is started only after the row is saved. If the start throws, the inner
                // catch soft-deletes that row before rethrowing.
                await _processRegistry.GetOrStartAsync(
                    tenantId: tenantId,
                    moduleId: manifest.ModuleId,
                    modulePath: moduleDir,
                    entryAssembly: manifest.EntryAssembly,
                    entryType: manifest.EntryType,
                    moduleHostExe: _moduleHostExe,
                    ct: ct);
            }
            catch
            {
                // Passing CancellationToken.None keeps this cleanup running even when the
                // request's cancellation caused the failure. The rethrow reaches the outer catch,
                // which answers InternalError.
                await _repo.SoftDeleteModuleAsync(manifest.ModuleId, tenantId, CancellationToken.None);
                throw;
            }

            // The audit entry is written only after the host has started, so a failed install
            // leaves no MODULE_INSTALLED record.
            await _auditWriter.WriteAuditAsync(
                tenantId: tenantId,
                category: "module_action",
                action: "MODULE_INSTALLED",
                actorDisplay: request.Actor?.DisplayName ?? "system",
                result: "success",
                resourceDisplay: manifest.ModuleId,
                ct: ct);

            _logger.LogInformation("Module '{ModuleId}' v{Version} installed for tenant {TenantId}.",
                manifest.ModuleId, manifest.Version, tenantId);

            return new InstallModuleResponse
            {
                Status = ZenneRelStatus.Ok,
                Module = ToSummary(row)
            };
        }
        catch (Exception ex)
        {
            // Every failure ends here, whether from validation, extraction, the repository or the
            // host start, and the caller gets InternalError with no detail.
            _logger.LogError(ex, "InstallModule failed.");
            return new InstallModuleResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<UninstallModuleResponse> UninstallModule(
        UninstallModuleRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        // The host is stopped before the row is soft-deleted. If stopping throws, the row stays
        // and no audit entry is written.
        try
        {
            // Stop module host process if running.
            await _processRegistry.StopAsync(tenantId, request.ModuleId, ct);

            // Soft-delete module registry row.
            await _repo.SoftDeleteModuleAsync(request.ModuleId, tenantId, ct);

            await _auditWriter.WriteAuditAsync(
                tenantId: tenantId,
                category: "module_action",
                action: "MODULE_UNINSTALLED",
                actorDisplay: request.Actor?.DisplayName ?? "system",
                result: "success",
                resourceDisplay: request.ModuleId,
                ct: ct);

            return new UninstallModuleResponse { Status = ZenneRelStatus.Ok };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "UninstallModule failed.");
            return new UninstallModuleResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<EnableModuleResponse> EnableModule(
        EnableModuleRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            // The flag is saved before the host starts. A failure while reading the manifest or
            // starting the host therefore leaves the row enabled even though the call answers
            // InternalError.
            await _repo.SetEnabledAsync(request.ModuleId, true, tenantId, ct);

            // Start its module host again (DisableModule stopped it), from the manifest extracted at install.
            var row = await _repo.GetModuleAsync(request.ModuleId, tenantId, ct);
            // When no row is found, nothing is started, yet the call still answers Ok.
            if (row is not null)
            {
                var moduleDir = GetModuleDirectory(row.ModuleId, row.Version);
                // The manifest is read back, case-insensitively, from module.manifest.json in the
                // extracted folder. This recovers the entry assembly and entry type, which the row
                // does not store.
                var manifest = JsonSerializer.Deserialize<ModuleManifest>(
                    await File.ReadAllBytesAsync(Path.Combine(moduleDir, "module.manifest.json"), ct),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
                await _processRegistry.GetOrStartAsync(tenantId, row.ModuleId, moduleDir,
                    manifest.EntryAssembly, manifest.EntryType, _moduleHostExe, ct);
            }
            return new EnableModuleResponse { Status = ZenneRelStatus.Ok };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "EnableModule failed.");
            return new EnableModuleResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<DisableModuleResponse> DisableModule(
        DisableModuleRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            // This is the reverse of enable: the host stops first and the flag is cleared after,
            // so a failed stop leaves the module marked enabled.
            await _processRegistry.StopAsync(tenantId, request.ModuleId, ct);
            await _repo.SetEnabledAsync(request.ModuleId, false, tenantId, ct);
            return new DisableModuleResponse { Status = ZenneRelStatus.Ok };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "DisableModule failed.");
            return new DisableModuleResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<GetModuleResponse> GetModule(
        GetModuleRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            // A missing row answers NotFound with no summary attached.
            var row = await _repo.GetModuleAsync(request.ModuleId, tenantId, ct);
            if (row is null)
                return new GetModuleResponse { Status = ZenneRelStatus.NotFound };

            return new GetModuleResponse { Status = ZenneRelStatus.Ok, Module = ToSummary(row) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetModule failed.");
            return new GetModuleResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<ListModulesResponse> ListModules(
        ListModulesRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            // A missing page, or a page size of zero or less, gives 20 rows.
            int pageSize = request.Page?.PageSize > 0 ? request.Page.PageSize : 20;
            // The page token is read as a plain row offset. For example, "40" skips 40 rows, while
            // an empty or non-numeric token starts at 0.
            int offset = request.Page?.PageToken is { Length: > 0 } token && int.TryParse(token, out var t) ? t : 0;

            var rows = await _repo.ListModulesAsync(tenantId, pageSize, offset, ct);

            var response = new ListModulesResponse { Status = ZenneRelStatus.Ok };
            response.Modules.AddRange(rows.Select(ToSummary));
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ListModules failed.");
            return new ListModulesResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<CheckModuleHealthResponse> CheckModuleHealth(
        CheckModuleHealthRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            // Only the in-memory registry is checked. An installed module whose host is not held
            // there reports NotFound with "not_running", and its stored health is left unchanged.
            var process = _processRegistry.Get(tenantId, request.ModuleId);
            if (process is null)
                return new CheckModuleHealthResponse { Status = ZenneRelStatus.NotFound, HealthStatus = "not_running" };

            var result = await process.CheckHealthAsync(ct);
            // The host's status string is saved as the row's last health status, replacing the
            // "starting" value written at install.
            await _repo.UpdateHealthAsync(request.ModuleId, result.Status, tenantId, ct);

            return new CheckModuleHealthResponse
            {
                Status = ZenneRelStatus.Ok,
                HealthStatus = result.Status,
                Detail = result.Detail
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CheckModuleHealth failed.");
            return new CheckModuleHealthResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    /// <summary>
    /// Routes an operation from the Core backend to the correct running ModuleHost process.
    /// </summary>
    public override async Task<ExecuteModuleOperationResponse> ExecuteModuleOperation(
        ExecuteModuleOperationRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            var process = _processRegistry.Get(tenantId, request.ModuleId);
            if (process is null)
            {
                return new ExecuteModuleOperationResponse
                {
                    Status = ZenneRelStatus.NotFound,
                    ErrorDetail = $"Module '{request.ModuleId}' is not running."
                };
            }

            // The operation enum is passed on as its name from ToString, and the tenant comes from
            // the actor instead of the request body.
            var opRequest = new Privetec.ZenneRel.Services.ModuleOperationRequest
            {
                OperationType = request.Operation.ToString(),
                GrantId = request.GrantId,
                ResourceId = request.ResourceId,
                UserId = request.UserId,
                ResourceMetadataJson = request.ResourceMetadataJson,
                ActorUserId = request.Actor?.UserId ?? string.Empty,
                TenantId = tenantId,
            };

            var result = await process.ExecuteOperationAsync(opRequest, ct);

            // A failure reported by the host maps to ModuleError and keeps the host's own detail
            // and retryable flag.
            return new ExecuteModuleOperationResponse
            {
                Status = result.Success ? ZenneRelStatus.Ok : ZenneRelStatus.ModuleError,
                ActionSummary = result.ActionSummary,
                OutputJson = result.OutputJson,
                ErrorDetail = result.ErrorDetail,
                Retryable = result.Retryable,
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ExecuteModuleOperation failed for module {ModuleId}.", request.ModuleId);
            // Exceptions from the host call return InternalError with the exception message, and
            // they are always marked retryable.
            return new ExecuteModuleOperationResponse
            {
                Status = ZenneRelStatus.InternalError,
                ErrorDetail = ex.Message,
                Retryable = true,
            };
        }
    }

    public override async Task<WriteModuleLogResponse> WriteModuleLog(
        WriteModuleLogRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        try
        {
            // Unlike the other handlers, the tenant comes from the request's own TenantId field
            // instead of an actor. An empty ContextJson is stored as null, and a GrantId that is
            // not a GUID is stored as no grant.
            var log = new TenantModOperationLog
            {
                Id = Guid.NewGuid(),
                ModuleId = request.ModuleId,
                Level = request.Level,
                Message = request.Message,
                ContextJson = string.IsNullOrEmpty(request.ContextJson) ? null : request.ContextJson,
                GrantId = Guid.TryParse(request.GrantId, out var gid) ? gid : null,
                OccurredAt = DateTime.UtcNow,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow,
            };

            await _repo.WriteLogAsync(log, request.TenantId, ct);
            return new WriteModuleLogResponse { Status = ZenneRelStatus.Ok };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "WriteModuleLog failed.");
            return new WriteModuleLogResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<GetModuleConfigResponse> GetModuleConfig(
        GetModuleConfigRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            var config = await _repo.GetConfigAsync(request.ModuleId, tenantId, ct);
            // With no stored configuration, the reply carries "{}" with IsValid false, and
            // credentials are still merged into that empty object.
            var configJson = await InjectVaultCredentialsAsync(config?.ConfigJson ?? "{}", tenantId, ct);

            return new GetModuleConfigResponse
            {
                Status = ZenneRelStatus.Ok,
                ConfigJson = configJson,
                IsValid = config?.IsValid ?? false
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetModuleConfig failed.");
            return new GetModuleConfigResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    public override async Task<SetModuleConfigResponse> SetModuleConfig(
        SetModuleConfigRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;
        var tenantId = request.Actor?.TenantId ?? string.Empty;

        try
        {
            // Only JSON well-formedness is checked. Malformed input is still saved with IsValid
            // false, and the call answers Ok.
            bool isValid = IsValidJson(request.ConfigJson);

            // A new Id and CreatedAt are built on every call, and UpsertConfigAsync decides
            // whether an existing row for the module is updated.
            var entity = new TenantModConfiguration
            {
                Id = Guid.NewGuid(),
                ModuleId = request.ModuleId,
                ConfigJson = request.ConfigJson,
                IsValid = isValid,
                LastValidatedAt = DateTime.UtcNow,
                CreatedBy = Guid.TryParse(request.Actor?.UserId, out var uid) ? uid : Guid.Empty,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow,
            };

            await _repo.UpsertConfigAsync(entity, tenantId, ct);
            return new SetModuleConfigResponse { Status = ZenneRelStatus.Ok, IsValid = isValid };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "SetModuleConfig failed.");
            return new SetModuleConfigResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    private async Task<string> InjectVaultCredentialsAsync(string configJson, string tenantId, CancellationToken ct)
    {
        // Without a credential service, the stored text is returned untouched even if it is not
        // valid JSON.
        if (_credentialService is null) return configJson;

        try
        {
            using var doc = JsonDocument.Parse(configJson);
            // Each property value is kept as raw JSON text, so nested objects, arrays and numbers
            // pass through unchanged when the object is rebuilt.
            var dict = doc.RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetRawText());

            // Each lookup, by "dra" and then "pa", adds keys only when it returns a value.
            // Injected keys overwrite any stored keys with the same name.
            var draCreds = await _credentialService.GetServiceAccountCredentialsAsync(tenantId, "dra", ct);
            if (draCreds is not null)
            {
                // Values are serialized as JSON strings so that quotes and backslashes are
                // escaped, and a null part becomes an empty string.
                dict["draDn"] = JsonSerializer.Serialize(draCreds.Value.Item1 ?? string.Empty);
                dict["draPassword"] = JsonSerializer.Serialize(draCreds.Value.Item2 ?? string.Empty);
            }

            var paCreds = await _credentialService.GetServiceAccountCredentialsAsync(tenantId, "pa", ct);
            if (paCreds is not null)
            {
                dict["paDn"] = JsonSerializer.Serialize(paCreds.Value.Item1 ?? string.Empty);
                dict["paPassword"] = JsonSerializer.Serialize(paCreds.Value.Item2 ?? string.Empty);
            }

            // Keys are serialized again to quote them, then joined with commas. For example, a
            // stored {"host":"h"} with "dra" credentials becomes
            // {"host":"h","draDn":"…","draPassword":"…"}, with properties in dictionary order.
            var pairs = dict.Select(kv => $"{JsonSerializer.Serialize(kv.Key)}:{kv.Value}");
            return "{" + string.Join(",", pairs) + "}";
        }
        catch (Exception ex)
        {
            // Three failures land here: a root that is not an object, a duplicate property name
            // that makes ToDictionary throw, or a failed credential lookup. In each case the
            // stored text is returned without credentials.
            _logger.LogWarning(ex, "InjectVaultCredentials failed for tenant {TenantId}; using stored config as-is.", tenantId);
            return configJson;
        }
    }

    /// <summary>
    /// Shared by install and enable so that both resolve the same folder for a given module id and
    /// version.
    /// </summary>
    private string GetModuleDirectory(string moduleId, string version) =>
        Path.Combine(_config.ResolvedModulesBasePath, moduleId, version);

    private static ModuleSummary ToSummary(ModRegistry m)
    {
        // InstalledAt is converted to UTC first because Timestamp.FromDateTime only accepts
        // DateTime values of UTC kind.
        var summary = new ModuleSummary
        {
            ModuleId = m.ModuleId,
            DisplayName = m.DisplayName,
            Version = m.Version,
            PublisherType = m.PublisherType,
            Author = m.Author,
            IsEnabled = m.IsEnabled,
            LastHealthStatus = m.LastHealthStatus ?? string.Empty,
            InstalledAt = Timestamp.FromDateTime(m.InstalledAt.ToUniversalTime()),
        };
        // Capabilities that do not parse as a string list leave the summary's list empty instead
        // of failing the whole call.
        try
        {
            var caps = JsonSerializer.Deserialize<List<string>>(m.CapabilitiesJson);
            if (caps is not null) summary.Capabilities.AddRange(caps);
        }
        catch { /* ignore malformed capabilities JSON */ }
        return summary;
    }

    private static bool IsValidJson(string json)
    {
        // The parsed document is discarded, since only whether parsing throws matters. Any JSON
        // value, including a bare number or string, counts as valid.
        try { JsonDocument.Parse(json); return true; }
        catch { return false; }
    }

    /// <summary>
    /// Chooses the executable name for the current platform and prefers a copy in the application's
    /// base directory.
    /// </summary>
    private static string ResolveModuleHostExe()
    {
        // Look for ModuleHost in the same output directory.
        var baseDir = AppContext.BaseDirectory;
        var exeName = OperatingSystem.IsWindows() ? "zennerel-module-host.exe" : "zennerel-module-host";
        var path = Path.Combine(baseDir, exeName);
        return File.Exists(path) ? path : exeName; // fall back to PATH lookup
    }
}
