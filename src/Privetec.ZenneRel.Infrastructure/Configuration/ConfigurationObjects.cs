using Privetec.ZenneRel.Infrastructure.Configuration;

namespace Privetec.ZenneRel.Infrastructure.Configuration
{
    /// <summary>
    /// Session proxy configuration. Controls Guacamole web provisioning
    /// and SSH/WebSocket proxy behaviour.
    /// </summary>
    public sealed class SessionProxyConfig
    {
        /// <summary>
        /// Whether the built-in session proxy is enabled on this node.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Maximum concurrent sessions per node.
        /// </summary>
        public int MaxConcurrentSessions { get; set; } = 50;

        /// <summary>
        /// SSH connection timeout in seconds.
        /// </summary>
        public int SshConnectTimeoutSeconds { get; set; } = 15;

        /// <summary>
        /// SSH keep-alive interval in seconds.
        /// </summary>
        public int SshKeepAliveSeconds { get; set; } = 30;

        /// <summary>
        /// SSH idle session timeout in minutes.
        /// </summary>
        public int SshIdleTimeoutMinutes { get; set; } = 30;

        /// <summary>
        /// Path to the guacd binary.
        /// </summary>
        public string GuacdPath { get; set; } =
            OperatingSystem.IsWindows()
                ? @"C:\Program Files\Privetec\ZENNEREL\bin\guacd.exe"
                : "/opt/zennerel/bin/guacd";

        /// <summary>
        /// Host address on which guacd listens (defaults to loopback).
        /// </summary>
        public string GuacdListenAddress { get; set; } = "127.0.0.1";

        /// <summary>
        /// TCP port on which guacd listens.
        /// </summary>
        public int GuacdPort { get; set; } = 4822;

        /// <summary>
        /// RDP recording frame rate (frames per second).
        /// </summary>
        public int RdpRecordingFps { get; set; } = 2;

        /// <summary>
        /// Maximum RDP desktop width in pixels.
        /// </summary>
        public int RdpMaxWidth { get; set; } = 1920;

        /// <summary>
        /// Maximum RDP desktop height in pixels.
        /// </summary>
        public int RdpMaxHeight { get; set; } = 1080;

        /// <summary>
        /// RDP colour depth in bits per pixel.
        /// </summary>
        public int RdpColorDepth { get; set; } = 24;

        /// <summary>
        /// WebSocket ping interval in seconds.
        /// </summary>
        public int WebSocketPingIntervalSeconds { get; set; } = 15;

        /// <summary>
        /// Maximum WebSocket message size in bytes.
        /// </summary>
        public int WebSocketMaxMessageSize { get; set; } = 65536;
    }

    /// <summary>
    /// SIEM integration configuration. Controls where audit events are
    /// forwarded for SIEM ingestion.
    /// </summary>
    public sealed class SiemConfig
    {
        /// <summary>
        /// Whether SIEM forwarding is enabled.
        /// </summary>
        public bool Enabled { get; set; } = false;

        /// <summary>
        /// The SIEM target type (e.g. "http").
        /// </summary>
        public string TargetType { get; set; } = "http";

        /// <summary>
        /// The SIEM endpoint URL or connection string.
        /// </summary>
        public string Endpoint { get; set; } = string.Empty;

        /// <summary>
        /// Authentication token or API key for the SIEM endpoint.
        /// </summary>
        public string AuthToken { get; set; } = string.Empty;

        /// <summary>
        /// Microsoft Sentinel: the Log Analytics workspace id the events
        /// are ingested into.
        /// </summary>
        public string? SentinelWorkspaceId { get; set; }

        /// <summary>
        /// Microsoft Sentinel: the custom log type the events are written as.
        /// </summary>
        public string SentinelLogType { get; set; } = "ZenneRelAudit";

        /// <summary>
        /// HTTP request timeout in seconds.
        /// </summary>
        public int HttpTimeoutSeconds { get; set; } = 10;

        /// <summary>
        /// Number of audit records per batch send.
        /// </summary>
        public int BatchSize { get; set; } = 50;
    }
}
