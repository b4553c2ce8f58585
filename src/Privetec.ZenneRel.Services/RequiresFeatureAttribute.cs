namespace Privetec.ZenneRel.Services;

/// <summary>
/// Declarative marker for feature-gated controllers and controller actions.
///
/// Apply directly to a controller method to mark that action:
/// <code>
/// [HttpGet("rules/active")]
/// [RequiresFeature("fileguard")]
/// public async Task&lt;IActionResult&gt; GetActiveRules() { ... }
/// </code>
///
/// The attribute only carries the required feature code; enforcement is done
/// by whatever component reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public sealed class RequiresFeatureAttribute : Attribute
{
    /// <summary>
    /// The feature code that must be licensed for the action to proceed.
    /// </summary>
    public string FeatureCode { get; }

    /// <param name="featureCode">
    /// The feature code to enforce.
    /// Example: <c>"fileguard"</c>, <c>"grm.core"</c>.
    /// </param>
    /// <exception cref="ArgumentException">
    /// Thrown if <paramref name="featureCode"/> is null or whitespace.
    /// </exception>
    public RequiresFeatureAttribute(string featureCode)
    {
        // Rejecting blank codes at construction means any reader can rely on FeatureCode being
        // non-empty.
        if (string.IsNullOrWhiteSpace(featureCode))
            throw new ArgumentException(
                "Feature code must not be null or empty.", nameof(featureCode));

        FeatureCode = featureCode;
    }
}
