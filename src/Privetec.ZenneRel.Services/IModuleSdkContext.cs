/*
 * Carries what a module receives from the host: its id, the tenant, a config reader and a logger.
 */
namespace Privetec.ZenneRel.Services;

public interface IModuleSdkContext
{
    string ModuleId { get; }
    string TenantId { get; }
    IModuleConfigReader Config { get; }
    IModuleLogger Logger { get; }
}
