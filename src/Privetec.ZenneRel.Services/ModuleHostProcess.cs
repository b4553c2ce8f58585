/*
 * Starts a separate host executable for one module and tenant, then talks to it by writing one
 * JSON message per line to its standard input and reading one JSON line back from its standard
 * output. StartAsync must run first: it launches the process, sends standard error lines to the
 * log and waits for a "ready" line. Every later request goes through ExchangeAsync, whose one-slot
 * semaphore keeps each write paired with its own read. Replies of an unexpected type, such as
 * "error", become exceptions carrying the payload, while health and operation payloads are JSON
 * decoded into the result types.
 */
using System.Diagnostics;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// One running zennerel-module-host process: it runs one module for one tenant and answers one
/// ModuleIpcMessage (a JSON line) on its standard output for each one written to its standard
/// input: "health" gives a ModuleHealthResult, "execute" runs a ModuleOperationRequest and gives a
/// ModuleOperationResult, "shutdown" ends it. Its first line is "ready", or "error" when the module
/// fails to load or initialise; its standard error goes to the log.
/// </summary>
public sealed class ModuleHostProcess : IAsyncDisposable
{
    private readonly string _modulePath;
    private readonly string _entryAssembly;
    private readonly string _entryType;
    private readonly string _tenantId;
    private readonly string _moduleHostExe;
    private readonly ILogger _logger;
    /// <summary>
    /// Replies carry no id, so the next line read is taken as the answer to the message just
    /// written; one request/reply pair at a time keeps that true.
    /// </summary>
    private readonly SemaphoreSlim _exchange = new(1, 1);
    /// <summary>
    /// Null until StartAsync runs; ExchangeAsync and ReceiveAsync dereference it with !, so they
    /// need a started host.
    /// </summary>
    private Process? _process;

    public ModuleHostProcess(string moduleId, string modulePath, string entryAssembly, string entryType,
        string tenantId, string moduleHostExe, ILogger logger)
    {
        ModuleId = moduleId;
        _modulePath = modulePath;
        _entryAssembly = entryAssembly;
        _entryType = entryType;
        _tenantId = tenantId;
        _moduleHostExe = moduleHostExe;
        _logger = logger;
    }

    public string ModuleId { get; }

    /// <summary>
    /// False both before StartAsync and after the process has exited.
    /// </summary>
    public bool IsAlive => _process is { HasExited: false };

    /// <summary>Starts the host and waits until the module is initialised.</summary>
    public async Task StartAsync(CancellationToken ct)
    {
        var start = new ProcessStartInfo(_moduleHostExe)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        // ArgumentList passes each value as its own argument, so paths containing spaces need no
        // quoting.
        foreach (var arg in new[] { "--module-id", ModuleId, "--tenant-id", _tenantId, "--module-path", _modulePath,
            "--entry-assembly", _entryAssembly, "--entry-type", _entryType })
            start.ArgumentList.Add(arg);

        _process = Process.Start(start) ?? throw new InvalidOperationException($"Could not start '{_moduleHostExe}'.");
        // Standard error is read through events, apart from the awaited standard output reads, so
        // its lines are logged as they arrive.
        _process.ErrorDataReceived += (_, e) =>
        {
            // A null Data marks the end of the stream and is skipped.
            if (e.Data is not null) _logger.LogInformation("[module-host:{ModuleId}] {Line}", ModuleId, e.Data);
        };
        _process.BeginErrorReadLine();

        // Only standard output decides readiness; an "error" first line or a closed stream makes
        // ReceiveAsync throw, and StartAsync passes that exception on.
        await ReceiveAsync("ready", ct);
        _logger.LogInformation("Module host for '{ModuleId}' (tenant {TenantId}) started, pid {Pid}.", ModuleId, _tenantId, _process.Id);
    }

    public async Task<ModuleHealthResult> CheckHealthAsync(CancellationToken ct)
    {
        // A host that is not running gets a "failed" result here instead of a write to its pipe.
        if (!IsAlive)
            return ModuleHealthResult.Failed("Module host process is not running.");
        var reply = await ExchangeAsync(new ModuleIpcMessage { Type = "health" }, "health", ct);
        // The "health" payload is itself JSON, so the reply is decoded twice: the message line in
        // ReceiveAsync, then the payload here.
        return JsonSerializer.Deserialize<ModuleHealthResult>(reply)!;
    }

    public async Task<ModuleOperationResult> ExecuteOperationAsync(ModuleOperationRequest request, CancellationToken ct)
    {
        // The request is serialized into the payload string, so it travels as JSON nested inside
        // the JSON message line; the host answers with type "result".
        var reply = await ExchangeAsync(
            new ModuleIpcMessage { Type = "execute", Payload = JsonSerializer.Serialize(request) }, "result", ct);
        return JsonSerializer.Deserialize<ModuleOperationResult>(reply)!;
    }

    /// <summary>Asks the module to shut down; a host that has not exited after 10 seconds is killed.</summary>
    public async Task StopAsync(CancellationToken ct)
    {
        if (!IsAlive) return;
        try
        {
            // The linked source cancels on the caller's token or after 10 seconds, and that one
            // deadline covers both the shutdown exchange and the wait for exit.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(TimeSpan.FromSeconds(10));
            await ExchangeAsync(new ModuleIpcMessage { Type = "shutdown" }, "stopped", timeout.Token);
            await _process!.WaitForExitAsync(timeout.Token);
        }
        catch (Exception ex)
        {
            // Any failure, including the timeout, an "error" reply or a broken pipe, ends with the
            // host and its child processes being killed.
            _logger.LogWarning(ex, "Module host for '{ModuleId}' did not stop cleanly; killing it.", ModuleId);
            _process!.Kill(entireProcessTree: true);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // StopAsync returns at once for a host that is not alive, so disposing an exited or
        // never-started host only releases handles.
        await StopAsync(CancellationToken.None);
        _process?.Dispose();
        _exchange.Dispose();
    }

    private async Task<string> ExchangeAsync(ModuleIpcMessage message, string replyType, CancellationToken ct)
    {
        // A caller cancelled while waiting here has written nothing, so the pipes stay in step.
        await _exchange.WaitAsync(ct);
        try
        {
            await _process!.StandardInput.WriteLineAsync(JsonSerializer.Serialize(message).AsMemory(), ct);
            // Flushing sends the line to the host before the reply is awaited.
            await _process.StandardInput.FlushAsync(ct);
            return await ReceiveAsync(replyType, ct);
        }
        finally
        {
            _exchange.Release();
        }
    }

    /// <summary>Reads the next message; "error" or an ended stream throws.</summary>
    private async Task<string> ReceiveAsync(string expectedType, CancellationToken ct)
    {
        // ReadLineAsync yields null once the host closes standard output, which is reported as the
        // host having exited.
        var line = await _process!.StandardOutput.ReadLineAsync(ct)
            ?? throw new IOException($"Module host for '{ModuleId}' exited.");
        var reply = JsonSerializer.Deserialize<ModuleIpcMessage>(line)!;
        // For any other type, for example "error", the payload becomes the exception message.
        return reply.Type == expectedType
            ? reply.Payload
            : throw new InvalidOperationException($"Module '{ModuleId}': {reply.Payload}");
    }
}

/// <summary>
/// Input for one "execute" message; every field defaults to an empty string rather than null.
/// </summary>
public sealed class ModuleOperationRequest
{
    public string OperationType { get; init; } = string.Empty;
    public string GrantId { get; init; } = string.Empty;
    public string ResourceId { get; init; } = string.Empty;
    public string UserId { get; init; } = string.Empty;
    public string ResourceMetadataJson { get; init; } = string.Empty;
    public string ActorUserId { get; init; } = string.Empty;
    public string TenantId { get; init; } = string.Empty;
}

public sealed class ModuleOperationResult
{
    public bool Success { get; init; }
    public string ActionSummary { get; init; } = string.Empty;
    public string OutputJson { get; init; } = string.Empty;
    public string ErrorDetail { get; init; } = string.Empty;
    public bool Retryable { get; init; }

    public static ModuleOperationResult Ok(string summary, string outputJson = "") =>
        new() { Success = true, ActionSummary = summary, OutputJson = outputJson };

    /// <summary>
    /// Retryable is only ever set through Fail; Ok leaves it false.
    /// </summary>
    public static ModuleOperationResult Fail(string errorDetail, bool retryable = false) =>
        new() { Success = false, ErrorDetail = errorDetail, Retryable = retryable };
}

public sealed class ModuleHealthResult
{
    /// <summary>
    /// "unknown" until set; the factories use "healthy", "degraded" or "failed".
    /// </summary>
    public string Status { get; init; } = "unknown";
    public string Detail { get; init; } = string.Empty;

    public static ModuleHealthResult Healthy(string detail = "") =>
        new() { Status = "healthy", Detail = detail };

    public static ModuleHealthResult Degraded(string detail) =>
        new() { Status = "degraded", Detail = detail };

    public static ModuleHealthResult Failed(string detail) =>
        new() { Status = "failed", Detail = detail };
}

/// <summary>
/// One line of the host protocol; Payload stays empty for messages that need none, such as "health"
/// and "shutdown".
/// </summary>
public sealed class ModuleIpcMessage
{
    public string Type { get; init; } = string.Empty;
    public string Payload { get; init; } = string.Empty;
}
