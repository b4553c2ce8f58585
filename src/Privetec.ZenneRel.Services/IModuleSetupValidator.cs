namespace Privetec.ZenneRel.Services;

/// <summary>A single pre-requisite that must be satisfied before module configuration.</summary>
public sealed class PreRequisiteItem
{
    /// <summary>
    /// Shown to the user as the heading of the prerequisite.
    /// </summary>
    public required string Title { get; init; }
    public required string Description { get; init; }
    public bool CanTest { get; init; }
    /// <summary>
    /// Only meaningful when CanTest is true.
    /// </summary>
    public string? TestButtonLabel { get; init; }
}

/// <summary>Result of a single validation check.</summary>
public sealed class ValidationCheckResult
{
    public required string CheckName { get; init; }
    /// <summary>
    /// Pass, Warning or Fail for this check.
    /// </summary>
    public required ValidationStatus Status { get; init; }
    public string? Detail { get; init; }
    /// <summary>
    /// Optional advice shown alongside a failing or warning result.
    /// </summary>
    public string? Recommendation { get; init; }
}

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
