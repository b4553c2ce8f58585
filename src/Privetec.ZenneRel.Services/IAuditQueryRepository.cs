/*
 * Declares the read side of the audit trail. The three paged queries each return one page plus the
 * total match count across all pages. StreamAuditLogAsync yields audit entries for a time range as
 * an async sequence without paging. GetRecentCountsByCategoryAsync returns counts keyed by
 * category name for the last given number of days.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IAuditQueryRepository
{
    /// <summary>
    /// Category is an int filter here, while actorId and resourceId are passed as strings.
    /// </summary>
    Task<(IReadOnlyList<AuditLog> Items, int TotalCount)> QueryAuditLogAsync(string tenantId, int? category, string? actorId, string? resourceId, DateTime? fromTime, DateTime? toTime, int pageSize, int offset, CancellationToken ct);
    Task<(IReadOnlyList<AuthLog> Items, int TotalCount)> QueryAuthLogAsync(string tenantId, string? userId, string? ipAddress, DateTime? fromTime, DateTime? toTime, int pageSize, int offset, CancellationToken ct);
    Task<(IReadOnlyList<SecurityLog> Items, int TotalCount)> QuerySecurityLogAsync(string tenantId, string? severity, DateTime? fromTime, DateTime? toTime, int pageSize, int offset, CancellationToken ct);
    IAsyncEnumerable<AuditLog> StreamAuditLogAsync(string tenantId, DateTime? fromTime, DateTime? toTime, CancellationToken ct);
    Task<IReadOnlyDictionary<string, int>> GetRecentCountsByCategoryAsync(string tenantId, int days, CancellationToken ct);
}
