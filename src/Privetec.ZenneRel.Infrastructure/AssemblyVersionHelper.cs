using System.Reflection;

namespace Privetec.ZenneRel.Infrastructure;

/// <summary>
/// Reports the version of the entry assembly, so the result reflects the host process rather than
/// this library.
/// </summary>
public static class AssemblyVersionHelper
{
	/// <summary>
	/// Prefers <see cref="AssemblyInformationalVersionAttribute"/>; falls back to <see cref="AssemblyName.Version"/>.
	/// </summary>
	public static string GetEntryAssemblyVersion()
	{
		// GetEntryAssembly can be null in hosted or test runners; each step then falls through to
		// "0.0.0".
		var asm = Assembly.GetEntryAssembly();
		return asm?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
			?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString()
			?? "0.0.0";
	}
}
