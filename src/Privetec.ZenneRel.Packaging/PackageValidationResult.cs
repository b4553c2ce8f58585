using System.Collections.Generic;
using System.Linq;

namespace Privetec.ZenneRel.Packaging;

/// <summary>Result of validating a <c>.rppkg</c> archive.</summary>
public sealed class PackageValidationResult
{
    /// <summary><c>true</c> when all validation checks pass.</summary>
    public bool IsValid { get; init; }

    /// <summary>Human-readable descriptions of each validation failure.</summary>
    public IReadOnlyList<string> FailureReasons { get; init; } = [];

    /// <summary>Creates a passing validation result.</summary>
    public static PackageValidationResult Valid() => new() { IsValid = true };

    /// <summary>Creates a failing validation result with one or more reasons.</summary>
    public static PackageValidationResult Invalid(params string[] reasons) =>
        new() { IsValid = false, FailureReasons = reasons };

    /// <summary>Creates a failing validation result from an enumerable of reasons.</summary>
    public static PackageValidationResult Invalid(IEnumerable<string> reasons) =>
        new() { IsValid = false, FailureReasons = reasons.ToArray() };
}
