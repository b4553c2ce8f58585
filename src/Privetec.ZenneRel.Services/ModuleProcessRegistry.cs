/*
 * Keeps at most one running module host per tenant and module pair, starting it on first use and
 * replacing it once its process has exited. Each pair has its own semaphore, so starts for
 * different pairs run in parallel while concurrent callers for one pair wait and then reuse the
 * host the first caller started.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Tenant-aware in-memory registry of running ModuleHost processes.
/// Keys are (tenantId, moduleId) to isolate module instances per tenant.
/// </summary>
public sealed class ModuleProcessRegistry : IAsyncDisposable
{
    private readonly ConcurrentDictionary<string, ModuleHostProcess> _processes = new();
    /// <summary>
    /// One semaphore per key, created on first use and kept; it serializes the check, dispose and
    /// start sequence for that key.
    /// </summary>
    private readonly ConcurrentDictionary<string, SemaphoreSlim> _startLocks = new();
    private readonly ILogger<ModuleProcessRegistry> _logger;

    public ModuleProcessRegistry(ILogger<ModuleProcessRegistry> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// For example, tenant "t1" and module "m1" give the key "t1:m1".
    /// </summary>
    private static string Key(string tenantId, string moduleId) => $"{tenantId}:{moduleId}";

    public async Task<ModuleHostProcess> GetOrStartAsync(
        string tenantId,
        string moduleId,
        string modulePath,
        string entryAssembly,
        string entryType,
        string moduleHostExe,
        CancellationToken ct)
    {
        string key = Key(tenantId, moduleId);

        var gate = _startLocks.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync(ct);
        try
        {
            if (_processes.TryGetValue(key, out var existing))
            {
                if (existing.IsAlive)
                    return existing;

                // A dead host is removed and disposed before its replacement starts, so Get stops
                // returning it and its handles are freed.
                _processes.TryRemove(key, out _);
                try { await existing.DisposeAsync(); }
                catch (Exception ex) { _logger.LogWarning(ex, "Error disposing module process '{ModuleId}'.", existing.ModuleId); }
            }

            var process = new ModuleHostProcess(moduleId, modulePath, entryAssembly, entryType,
                tenantId, moduleHostExe, _logger);

            await process.StartAsync(ct);
            // The host is stored only after StartAsync succeeds; if StartAsync throws, nothing is
            // stored and the next call tries again.
            _processes[key] = process;
            return process;
        }
        finally
        {
            gate.Release();
        }
    }

    /// <summary>
    /// IsAlive is not checked here, so the returned host may have exited.
    /// </summary>
    public ModuleHostProcess? Get(string tenantId, string moduleId) =>
        _processes.TryGetValue(Key(tenantId, moduleId), out var p) ? p : null;

    public async Task StopAsync(string tenantId, string moduleId, CancellationToken ct)
    {
        string key = Key(tenantId, moduleId);
        // Removing before stopping makes later GetOrStartAsync calls start a fresh host rather
        // than reuse this one; this path takes no start lock.
        if (_processes.TryRemove(key, out var process))
            await process.StopAsync(ct);
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var (_, process) in _processes)
        {
            // Each host is disposed in turn and failures are only logged, so one failing host does
            // not stop the rest from being disposed.
            try { await process.DisposeAsync(); }
            catch (Exception ex) { _logger.LogWarning(ex, "Error disposing module process '{ModuleId}'.", process.ModuleId); }
        }
        _processes.Clear();
    }
}
