/*
 * Gives a module its configuration, either as a whole JSON document or as a single string looked
 * up by key path.
 */
namespace Privetec.ZenneRel.Services;

public interface IModuleConfigReader
{
    Task<string> GetConfigJsonAsync(CancellationToken ct);
    Task<string?> GetStringAsync(string keyPath, CancellationToken ct);
}
