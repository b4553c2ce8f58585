namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A log line written by a plug-in module through its SDK logger.
/// </summary>
public sealed class ModOperationLog : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    public string ModuleId { get; set; } = string.Empty;

    /// <summary>"debug", "info", "warning" or "error".</summary>
    public string Level { get; set; } = string.Empty;

    public string Message { get; set; } = string.Empty;

    /// <summary>Structured context as JSON, if the module gave any.</summary>
    public string? ContextJson { get; set; }

    /// <summary>Grant the operation was for, if any.</summary>
    public Guid? GrantId { get; set; }

    public DateTime OccurredAt { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
