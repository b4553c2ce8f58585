/*
 * Adds NodeId, TenantId and, when set, CorrelationId to every log event. The node comes from the
 * constructor, and the other two come from static state that is kept per async flow. BeginScope
 * sets that state, and disposing the scope puts back the previous values.
 */
using Serilog.Core;
using Serilog.Events;

namespace Privetec.ZenneRel.Infrastructure.Logging;

public sealed class ZenneRelLogEnricher : ILogEventEnricher
{
    /// <summary>
    /// AsyncLocal values flow into awaited and child work, but a change made inside a child flow is
    /// not seen by its caller.
    /// </summary>
    private static readonly AsyncLocal<string> _tenantIdContext = new();
    private static readonly AsyncLocal<string> _correlationIdContext = new();

    private readonly string _nodeId;

    public ZenneRelLogEnricher(string nodeId)
    {
        _nodeId = nodeId ?? string.Empty;
    }

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        // AddPropertyIfAbsent keeps any property the event already carries, so an explicit
        // TenantId in a log call wins over the ambient one. TenantId is added even when it is
        // empty.
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("NodeId", _nodeId));
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("TenantId", CurrentTenantId));

        var correlationId = CurrentCorrelationId;
        if (!string.IsNullOrEmpty(correlationId))
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("CorrelationId", correlationId));
        }
    }

    public static string CurrentTenantId
    {
        get => _tenantIdContext.Value ?? string.Empty;
        set => _tenantIdContext.Value = value ?? string.Empty;
    }

    public static string CurrentCorrelationId
    {
        get => _correlationIdContext.Value ?? string.Empty;
        set => _correlationIdContext.Value = value ?? string.Empty;
    }

    public static LoggingScope BeginScope(string tenantId, string correlationId)
    {
        return new LoggingScope(tenantId, correlationId);
    }

    public sealed class LoggingScope : IDisposable
    {
        private readonly string _previousTenantId;
        private readonly string _previousCorrelationId;

        /// <summary>
        /// Scopes must be disposed in reverse order. Inside scope A and then scope B, disposing B
        /// restores A's values, and disposing A restores whatever was set before A.
        /// </summary>
        internal LoggingScope(string tenantId, string correlationId)
        {
            _previousTenantId = CurrentTenantId;
            _previousCorrelationId = CurrentCorrelationId;

            CurrentTenantId = tenantId;
            CurrentCorrelationId = correlationId;
        }

        public void Dispose()
        {
            CurrentTenantId = _previousTenantId;
            CurrentCorrelationId = _previousCorrelationId;
        }
    }
}
