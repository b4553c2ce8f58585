namespace Privetec.ZenneRel.Services;

public sealed class ModuleOperationRequest
{
    public string OperationType { get; init; } = string.Empty;
    public string GrantId { get; init; } = string.Empty;
    public string ResourceId { get; init; } = string.Empty;
    public string UserId { get; init; } = string.Empty;
    public string ResourceMetadataJson { get; init; } = string.Empty;
    public string ActorUserId { get; init; } = string.Empty;
    public string TenantId { get; init; } = string.Empty;
}

public sealed class ModuleOperationResult
{
    public bool Success { get; init; }
    public string ActionSummary { get; init; } = string.Empty;
    public string OutputJson { get; init; } = string.Empty;
    public string ErrorDetail { get; init; } = string.Empty;
    public bool Retryable { get; init; }

    public static ModuleOperationResult Ok(string summary, string outputJson = "") =>
        new() { Success = true, ActionSummary = summary, OutputJson = outputJson };

    public static ModuleOperationResult Fail(string errorDetail, bool retryable = false) =>
        new() { Success = false, ErrorDetail = errorDetail, Retryable = retryable };
}

public sealed class ModuleHealthResult
{
    public string Status { get; init; } = "unknown";
    public string Detail { get; init; } = string.Empty;

    public static ModuleHealthResult Healthy(string detail = "") =>
        new() { Status = "healthy", Detail = detail };

    public static ModuleHealthResult Degraded(string detail) =>
        new() { Status = "degraded", Detail = detail };

    public static ModuleHealthResult Failed(string detail) =>
        new() { Status = "failed", Detail = detail };
}

public sealed class ModuleIpcMessage
{
    public string Type { get; init; } = string.Empty;
    public string Payload { get; init; } = string.Empty;
}
