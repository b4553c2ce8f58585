// A sample plug-in module, not part of the product: the tests and tries install it (the .rmod its
// build packs) and run it in zennerel-module-host. It grants and revokes nothing real; it records
// each operation it is asked for as one JSON line (the ModuleOperationRequest) in operations.log
// beside its assembly, and logs it through the SDK.
using System.Text.Json;
using Privetec.ZenneRel.Services;

namespace ZenneRel.SampleModule;

public sealed class RecordingModule : IModuleIntegration
{
    private IModuleSdkContext? _context;

    public string ModuleId => "sample.recording";

    public static string RecordPath =>
        Path.Combine(Path.GetDirectoryName(typeof(RecordingModule).Assembly.Location)!, "operations.log");

    public Task InitializeAsync(IModuleSdkContext context, CancellationToken ct)
    {
        _context = context;
        return Task.CompletedTask;
    }

    public async Task<ModuleOperationResult> ExecuteOperationAsync(ModuleOperationRequest request, CancellationToken ct)
    {
        await File.AppendAllTextAsync(RecordPath, JsonSerializer.Serialize(request) + "\n", ct);
        _context!.Logger.Info($"{request.OperationType} for user {request.UserId} recorded.", grantId: request.GrantId);
        return ModuleOperationResult.Ok($"{request.OperationType} recorded for {request.UserId}");
    }

    public Task<ModuleHealthResult> CheckHealthAsync(CancellationToken ct) =>
        Task.FromResult(ModuleHealthResult.Healthy($"Recording for tenant {_context!.TenantId}."));

    public Task ShutdownAsync(CancellationToken ct) => Task.CompletedTask;
}
