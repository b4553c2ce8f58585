namespace Privetec.ZenneRel.Services;

/// <summary>
/// Pre-requisite and configuration validation contract for a module type.
/// </summary>
public interface IModuleSetupValidator
{
    /// <summary>Short module type id.</summary>
    string ModuleType { get; }

    /// <summary>
    /// Returns the ordered list of pre-requisite items.
    /// </summary>
    IReadOnlyList<PreRequisiteItem> GetPreRequisites();

    /// <summary>
    /// Run the automated test for the pre-requisite at <paramref name="index"/>,
    /// using the supplied <paramref name="configJson"/> as context.
    /// Returns a pass/fail result with a human-readable detail.
    /// </summary>
    Task<ValidationCheckResult> TestPreRequisiteAsync(int index, string? configJson, CancellationToken ct);

    /// <summary>
    /// Validate the full module configuration JSON. Returns one result per check.
    /// </summary>
    Task<IReadOnlyList<ValidationCheckResult>> ValidateConfigAsync(string configJson, CancellationToken ct);
}
