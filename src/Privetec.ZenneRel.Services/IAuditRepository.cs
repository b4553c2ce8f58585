/*
 * Appends one entry to the audit, authentication or security log for a tenant; each call returns
 * the Guid of the new row.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IAuditRepository
{
    Task<Guid> AddAuditLogAsync(AuditLog entry, string tenantId, CancellationToken ct);
    Task<Guid> AddAuthLogAsync(AuthLog entry, string tenantId, CancellationToken ct);
    Task<Guid> AddSecurityLogAsync(SecurityLog entry, string tenantId, CancellationToken ct);
}
