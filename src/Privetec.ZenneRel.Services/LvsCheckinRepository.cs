/*
 * Stores and reads licence check-in rows in the global database, and turns the time since the last
 * successful check-in into a licence state. Each repository call opens and disposes its own
 * context from the factory, so the instance holds no database state between calls. LvsStateMachine
 * is pure: LicenseServiceImpl feeds it the repository's last success time and stores its string
 * form with each new row.
 */
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// §5.6 — Global database SysLvsCheckin repository.
/// </summary>
public sealed class LvsCheckinRepository : ILvsCheckinRepository
{
    private readonly IDbContextFactory<GlobalDbContext> _factory;

    public LvsCheckinRepository(IDbContextFactory<GlobalDbContext> factory)
    {
        _factory = factory;
    }

    /// <inheritdoc />
    public async Task<Guid> CreateCheckinAsync(SysLvsCheckin checkin, CancellationToken ct)
    {
        // The context lives only for this call. The row is committed before its id is returned,
        // and that id is whatever the caller set.
        await using var db = await _factory.CreateDbContextAsync(ct);
        db.SysLvsCheckins.Add(checkin);
        await db.SaveChangesAsync(ct);
        return checkin.Id;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<SysLvsCheckin>> GetRecentCheckinsAsync(
        Guid tenantId, int count, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        // Rows come newest first, and the count is clamped to 1–100, so 0 returns one row and 500
        // returns 100.
        return await db.SysLvsCheckins
            .Where(c => c.TenantId == tenantId)
            .OrderByDescending(c => c.AttemptedAt)
            .Take(Math.Clamp(count, 1, 100))
            .ToListAsync(ct);
    }

    /// <inheritdoc />
    public async Task<DateTime?> GetLastSuccessfulCheckinAsync(Guid tenantId, CancellationToken ct)
    {
        await using var db = await _factory.CreateDbContextAsync(ct);
        // Casting to DateTime? makes an empty result null rather than DateTime.MinValue, and
        // ComputeState treats null as OnHold. Only rows whose Result is exactly "success" count.
        return await db.SysLvsCheckins
            .Where(c => c.TenantId == tenantId && c.Result == "success")
            .OrderByDescending(c => c.AttemptedAt)
            .Select(c => (DateTime?)c.AttemptedAt)
            .FirstOrDefaultAsync(ct);
    }
}

/// <summary>
/// §3.5 — Pure state machine for LVS check-in results.
/// </summary>
public static class LvsStateMachine
{
    /// <summary>
    /// Day limits measured from the last successful check-in; each bound is inclusive.
    /// </summary>
    private const int W1ThresholdDays = 7;
    private const int W2ThresholdDays = 14;
    private const int HoldThresholdDays = 21;

    /// <summary>
    /// Computes the new license state based on elapsed time since last successful check-in.
    /// </summary>
    public static Privetec.ZenneRel.V1.LicenseState ComputeState(
        DateTime? lastSuccessUtc, DateTime now)
    {
        // A tenant with no successful check-in at all is on hold at once.
        if (lastSuccessUtc is null)
            return Privetec.ZenneRel.V1.LicenseState.OnHold;

        // Fractional days are compared, so exactly 7.0 days is still Valid and 7.1 days is
        // WarningW1. 15 days gives WarningW2, and 21.5 days gives OnHold.
        var elapsed = (now - lastSuccessUtc.Value).TotalDays;

        if (elapsed <= W1ThresholdDays) return Privetec.ZenneRel.V1.LicenseState.Valid;
        if (elapsed <= W2ThresholdDays) return Privetec.ZenneRel.V1.LicenseState.WarningW1;
        if (elapsed <= HoldThresholdDays) return Privetec.ZenneRel.V1.LicenseState.WarningW2;
        return Privetec.ZenneRel.V1.LicenseState.OnHold;
    }

    /// <summary>Returns true if the state blocks login and feature access.</summary>
    public static bool IsBlocking(Privetec.ZenneRel.V1.LicenseState state) =>
        state == Privetec.ZenneRel.V1.LicenseState.OnHold;

    /// <summary>Converts a LicenseState enum to the DB string representation.</summary>
    public static string StateToString(Privetec.ZenneRel.V1.LicenseState state) => state switch
    {
        Privetec.ZenneRel.V1.LicenseState.Valid => "valid",
        Privetec.ZenneRel.V1.LicenseState.WarningW1 => "warning_week1",
        Privetec.ZenneRel.V1.LicenseState.WarningW2 => "warning_week2",
        Privetec.ZenneRel.V1.LicenseState.OnHold => "on_hold",
        Privetec.ZenneRel.V1.LicenseState.Expired => "expired",
        _ => "unspecified",
    };

    /// <summary>Converts a DB string representation to a LicenseState enum.</summary>
    public static Privetec.ZenneRel.V1.LicenseState StringToState(string s) => s switch
    {
        "valid" => Privetec.ZenneRel.V1.LicenseState.Valid,
        "warning_week1" => Privetec.ZenneRel.V1.LicenseState.WarningW1,
        "warning_week2" => Privetec.ZenneRel.V1.LicenseState.WarningW2,
        "on_hold" => Privetec.ZenneRel.V1.LicenseState.OnHold,
        "expired" => Privetec.ZenneRel.V1.LicenseState.Expired,
        _ => Privetec.ZenneRel.V1.LicenseState.Unspecified,
    };
}
