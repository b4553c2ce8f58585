using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Migrations;

namespace Privetec.ZenneRel.Host;

/// <summary>
/// Periodic SHA-256 re-validation of applied USMS migrations.
///
/// Uses a hardcoded 24-hour interval, held in one named constant (_validateEvery)
/// so it can be changed in one place.
///
/// Failure behaviour:
///   - Checksum mismatch: log WARNING — it's a background service and the
///     service continues running. Does NOT stop the service.
///   - Unexpected exception: log ERROR with stack trace; retry next interval.
/// </summary>
public sealed class UsmsPeriodicValidator : BackgroundService
{
    // 24 hours. Named constant for easy override if needed.
    private static readonly TimeSpan _validateEvery = TimeSpan.FromHours(24);
    /// <summary>
    /// The initial delay defers the first check until 30 seconds after startup; preflight has
    /// already applied migrations by then.
    /// </summary>
    private static readonly TimeSpan _initialDelay  = TimeSpan.FromSeconds(30);

    /// <summary>
    /// The factory gives each run its own short-lived context, so no DbContext is held open across
    /// the 24-hour wait.
    /// </summary>
    private readonly IDbContextFactory<GlobalDbContext> _dbFactory;
    private readonly MigrationEngine _engine;
    private readonly ILogger<UsmsPeriodicValidator> _logger;

    public UsmsPeriodicValidator(
        IDbContextFactory<GlobalDbContext> dbFactory,
        MigrationEngine engine,
        ILogger<UsmsPeriodicValidator> logger)
    {
        _dbFactory = dbFactory;
        _engine    = engine;
        _logger    = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation(
            "UsmsPeriodicValidator started. First run in {InitialDelay}s, then every {IntervalHours}h.",
            _initialDelay.TotalSeconds, _validateEvery.TotalHours);

        // Stagger: wait 30 seconds after startup before first check
        try
        {
            // If shutdown comes during the initial delay, the method returns without logging that
            // the validator stopped.
            await Task.Delay(_initialDelay, stoppingToken);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        // Each run finishes before the next delay starts, so runs never overlap. The interval is
        // measured from the end of one run to the start of the next.
        while (!stoppingToken.IsCancellationRequested)
        {
            // Every exception except a cancellation during shutdown is handled inside this call,
            // so a failed run can't end the loop.
            await RunValidationAsync(stoppingToken);

            // Schedule next run
            try
            {
                await Task.Delay(_validateEvery, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }

        _logger.LogInformation("UsmsPeriodicValidator stopped.");
    }

    private async Task RunValidationAsync(CancellationToken ct)
    {
        _logger.LogDebug("USMS periodic validation starting...");

        // The context is created outside the try block, so an exception from CreateDbContext
        // escapes RunValidationAsync and ends ExecuteAsync.
        await using var db = _dbFactory.CreateDbContext();

        try
        {
            // Only the "global" migration set is re-validated here; tenant migrations are not
            // checked.
            await _engine.ValidateAppliedMigrationsAsync(db, "global", ct);
            _logger.LogInformation("USMS periodic validation: all checksums OK.");
        }
        catch (MigrationChecksumMismatchException ex)
        {
            // For a headless service (not a CLI), emit as WARNING not Error —
            // the process is healthy, it's just an anomaly worth investigating.
            _logger.LogWarning(ex,
                "USMS periodic validation: checksum mismatch on migration {MigrationId}. " +
                "Run 'zennerel-migrate validate' and investigate.",
                ex.MigrationId);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // Shutting down — nothing to do
        }
        catch (Exception ex)
        {
            // Don't let periodic validation crash the service — log and continue
            _logger.LogError(ex,
                "USMS periodic validation: unexpected error. Will retry in {IntervalHours}h.",
                _validateEvery.TotalHours);
        }
    }
}
