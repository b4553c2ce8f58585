namespace Privetec.ZenneRel.Services.Api;

/// <summary>
/// Request body for extending a requestor's own active grant.
/// </summary>
public sealed class ExtensionRequest
{
    /// <summary>Additional minutes to grant from now.</summary>
    public int ExtensionMinutes { get; set; } = 60;

    /// <summary>Optional reason for the extension.</summary>
    public string? Reason { get; set; }
}
