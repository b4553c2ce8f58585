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
