namespace Privetec.ZenneRel.Services.Diagnostics;

/// <summary>Check result status.</summary>
public enum DiagnosticStatus
{
    /// <summary>Check passed.</summary>
    Pass,
    /// <summary>Check produced a warning.</summary>
    Warning,
    /// <summary>Check failed.</summary>
    Fail
}
