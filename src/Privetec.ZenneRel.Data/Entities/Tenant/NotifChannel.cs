namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A notification channel (webhook, Slack, e-mail …) that alerts are delivered to.
/// </summary>
public sealed class NotifChannel : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    public string ChannelName { get; set; } = string.Empty;

    /// <summary>Channel kind, which decides how <see cref="ConfigJson"/> is read.</summary>
    public string ChannelType { get; set; } = string.Empty;

    /// <summary>The channel's settings as JSON (URL, headers …).</summary>
    public string ConfigJson { get; set; } = "{}";

    public bool IsActive { get; set; } = true;

    public DateTime? LastTestAt { get; set; }

    public string? LastTestResult { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }
}
