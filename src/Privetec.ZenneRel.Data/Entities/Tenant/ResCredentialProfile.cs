namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Reusable password policy and complexity requirements applied to credentials
/// used by resources. Defines rotation frequency, verification post-rotation, and
/// character set / length constraints. Assigned via <see cref="ResResource.CredentialProfileId"/>.
/// </summary>
public sealed class ResCredentialProfile : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }


    /// <summary>
    /// Human-readable name of the credential policy (e.g. "Server SSH Rotation").
    /// Free-form string; must be unique per tenant.
    /// </summary>
    public string ProfileName { get; set; } = string.Empty;

    /// <summary>
    /// How often credentials produced using this profile should be rotated. Valid values:
    /// "manual" | "daily" | "weekly" | "monthly" | "quarterly". Default "manual".
    /// </summary>
    public string RotationFrequency { get; set; } = string.Empty;

    /// <summary>
    /// Minimum password length for newly generated credentials. Default 64.
    /// Must be between 16 and 1024 per NIST SP 800-63B.
    /// </summary>
    public int PasswordLength { get; set; } = 64;

    /// <summary>
    /// JSON structure defining password policy rules: required character classes (uppercase,
    /// lowercase, digits, symbols), distinct state requirement, history depth, etc.
    /// Stored as jsonb in PostgreSQL; nvarchar(max) in SQL Server.
    /// </summary>
    public string PasswordComplexityJson { get; set; } = "{}";

    /// <summary>
    /// When true, automatically test newly rotated credentials against the target resource
    /// and verify they can authenticate. Failures are logged and may trigger alerts.
    /// Default true.
    /// </summary>
    public bool VerifyAfterRotation { get; set; } = true;

    /// <summary>
    /// User identifier of the principal who created this policy. Indexes operator accountability; FK to the global user registry.
    /// </summary>
    public Guid CreatedBy { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
