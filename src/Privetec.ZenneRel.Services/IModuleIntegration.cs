/*
 * Defines the contract a module implements: an id, setup with an SDK context, operation execution,
 * health checks and shutdown.
 */
namespace Privetec.ZenneRel.Services;

public interface IModuleIntegration
{
    string ModuleId { get; }

    Task InitializeAsync(IModuleSdkContext context, CancellationToken ct);
    Task<ModuleOperationResult> ExecuteOperationAsync(ModuleOperationRequest request, CancellationToken ct);
    Task<ModuleHealthResult> CheckHealthAsync(CancellationToken ct);
    Task ShutdownAsync(CancellationToken ct);
}
