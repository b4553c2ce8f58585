/*
 * Records and reads check-in history for a tenant. Unlike most repositories here, it identifies
 * the tenant by Guid rather than string.
 */
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Services;

public interface ILvsCheckinRepository
{
    Task<Guid> CreateCheckinAsync(SysLvsCheckin checkin, CancellationToken ct);
    Task<IReadOnlyList<SysLvsCheckin>> GetRecentCheckinsAsync(Guid tenantId, int count, CancellationToken ct);
    /// <summary>
    /// Returns null when no successful check-in is recorded.
    /// </summary>
    Task<DateTime?> GetLastSuccessfulCheckinAsync(Guid tenantId, CancellationToken ct);
}
