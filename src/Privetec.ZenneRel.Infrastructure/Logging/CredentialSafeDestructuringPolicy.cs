using Serilog.Core;
using Serilog.Events;

namespace Privetec.ZenneRel.Infrastructure.Logging;

/// <summary>
/// Serilog destructuring policy that helps redact log event properties whose names match
/// known sensitive patterns.
/// </summary>
public sealed class CredentialSafeDestructuringPolicy : IDestructuringPolicy
{
    public const string RedactedValue = "[REDACTED]";

    public bool TryDestructure(object value, ILogEventPropertyValueFactory propertyValueFactory, out LogEventPropertyValue? result)
    {
        result = null;
        return false;
    }

    /// <summary>
    /// Returns whether a property name matches a known sensitive keyword.
    /// </summary>
    public static bool IsSensitive(string? propertyName)
    {
        if (string.IsNullOrEmpty(propertyName)) return false;
        // Matching is a case-insensitive substring test, so any name containing a keyword is
        // hidden, e.g. "ApiKey", "KeyId" and "AccessTokenExpiry" all count.
        return _sensitiveKeywords.Any(k => propertyName.Contains(k, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Redacts sensitive property names from a log event.
    /// </summary>
    public static LogEvent Apply(LogEvent logEvent)
    {
        // A new event is built rather than the old one changed; property names and order stay,
        // only sensitive values are replaced.
        var properties = new List<LogEventProperty>();
        foreach (var kv in logEvent.Properties)
        {
            if (IsSensitive(kv.Key))
            {
                properties.Add(new LogEventProperty(kv.Key, new ScalarValue(RedactedValue)));
            }
            else
            {
                properties.Add(new LogEventProperty(kv.Key, kv.Value));
            }
        }
        // The message template is kept as is, so rendered messages show the redacted values in
        // place of the originals.
        return new LogEvent(logEvent.Timestamp, logEvent.Level, logEvent.Exception, logEvent.MessageTemplate, properties);
    }

    private static readonly string[] _sensitiveKeywords =
        ["credential", "password", "secret", "token", "key"];
}
