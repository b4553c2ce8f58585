/*
 * Offers one write method per log kind. Each method requires only the tenant id and the strings
 * that define the event; every other field is optional and defaults to null, false or an empty
 * token.
 */
namespace Privetec.ZenneRel.Services;

public interface IAuditWriter
{
    /// <summary>
    /// Result is a free string. Before and after state, when given, are passed as JSON text, so
    /// callers serialize them first.
    /// </summary>
    Task WriteAuditAsync(
        string tenantId,
        string category,
        string action,
        string actorDisplay,
        string result,
        Guid? actorId = null,
        Guid? resourceId = null,
        string? resourceDisplay = null,
        Guid? grantId = null,
        Guid? sessionId = null,
        string? detail = null,
        string? beforeStateJson = null,
        string? afterStateJson = null,
        string? ipAddress = null,
        CancellationToken ct = default);

    /// <summary>
    /// UsernameAttempted is separate from userId so that an event can be recorded without a
    /// resolved user id.
    /// </summary>
    Task WriteAuthAsync(
        string tenantId,
        string eventType,
        Guid? userId = null,
        string? usernameAttempted = null,
        string? ipAddress = null,
        string? mfaMethodType = null,
        Guid? sessionId = null,
        string? detail = null,
        CancellationToken ct = default);

    /// <summary>
    /// Severity is a plain string, and alertRequired defaults to false unless the caller sets it.
    /// </summary>
    Task WriteSecurityAsync(
        string tenantId,
        string eventType,
        string severity,
        string? detail = null,
        string? affectedEntityType = null,
        string? affectedEntityId = null,
        bool alertRequired = false,
        CancellationToken ct = default);
}
