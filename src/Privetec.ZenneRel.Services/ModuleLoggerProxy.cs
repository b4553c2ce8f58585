using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Module-facing logger that writes to both the system logger and the
/// premium module operation log database.
/// </summary>
public sealed class ModuleLoggerProxy : IModuleLogger
{
    private readonly IModuleRepository _repo;
    private readonly ILogger _sysLog;
    private readonly string _moduleId;
    private readonly string _tenantId;

    public ModuleLoggerProxy(IModuleRepository repo, ILogger sysLog, string moduleId, string tenantId)
    {
        _repo = repo;
        _sysLog = sysLog;
        _moduleId = moduleId;
        _tenantId = tenantId;
    }

    public void Debug(string message, string? contextJson = null, string? grantId = null)
        => WriteLog("debug", message, contextJson, grantId);

    public void Info(string message, string? contextJson = null, string? grantId = null)
        => WriteLog("info", message, contextJson, grantId);

    public void Warning(string message, string? contextJson = null, string? grantId = null)
        => WriteLog("warning", message, contextJson, grantId);

    public void Error(string message, string? contextJson = null, string? grantId = null)
        => WriteLog("error", message, contextJson, grantId);

    private void WriteLog(string level, string message, string? contextJson, string? grantId)
    {
        // Only the four level strings passed by the public methods are expected; any other value
        // maps to Information.
        var logLevel = level switch
        {
            "debug" => LogLevel.Debug,
            "warning" => LogLevel.Warning,
            "error" => LogLevel.Error,
            _ => LogLevel.Information
        };
        // The system log is written synchronously first, so the message survives even if the
        // database write below fails.
        _sysLog.Log(logLevel, "[module:{ModuleId}] {Message}", _moduleId, message);

        // Async DB write (fire-and-forget to avoid blocking module execution)
        _ = Task.Run(async () =>
        {
            try
            {
                // Built inside the task, so timestamps reflect when the write runs, not when the
                // module logged.
                var entry = new ModOperationLog
                {
                    Id = Guid.NewGuid(),
                    ModuleId = _moduleId,
                    Level = level,
                    Message = message,
                    ContextJson = contextJson,
                    GrantId = Guid.TryParse(grantId, out var gid) ? gid : null,
                    OccurredAt = DateTime.UtcNow,
                    CreatedAt = DateTime.UtcNow,
                    UpdatedAt = DateTime.UtcNow
                };
                // CancellationToken.None keeps the write independent of any caller's cancellation,
                // since no caller awaits it.
                await _repo.WriteLogAsync(entry, _tenantId, CancellationToken.None);
            }
            catch (Exception ex)
            {
                // Exceptions must be caught here because nothing observes this task; failures
                // surface only in the system log.
                _sysLog.LogError(ex, "Failed to write module log entry.");
            }
        });
    }
}
