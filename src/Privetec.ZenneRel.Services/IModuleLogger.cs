/*
 * Gives modules four severity levels of logging. Each level takes an optional JSON context string
 * and an optional grant id, which is passed as a string rather than a Guid.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;

namespace Privetec.ZenneRel.Services;

public interface IModuleLogger
{
    void Debug(string message, string? contextJson = null, string? grantId = null);
    void Info(string message, string? contextJson = null, string? grantId = null);
    void Warning(string message, string? contextJson = null, string? grantId = null);
    void Error(string message, string? contextJson = null, string? grantId = null);
}
