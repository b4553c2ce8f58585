namespace Privetec.ZenneRel.Services;

using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Infrastructure;
using Privetec.ZenneRel.Infrastructure.Configuration;

/// <summary>
/// Registers this node in the node table on startup and marks it decommissioned on graceful
/// shutdown. Nodes are matched by NodeName, so two hosts sharing a name update the same record.
/// </summary>
public sealed class NodeRegistrationService : IHostedService
{
    private readonly INodeRepository                          _repo;
    private readonly ZenneRelConfig                              _config;
    private readonly SchemaVersion                            _schemaVersion;
    private readonly IHostApplicationLifetime                 _lifetime;
    private readonly ILogger<NodeRegistrationService>         _logger;

    /// <summary>
    /// Guid.Empty means registration never completed; StopAsync uses it to skip the shutdown
    /// update.
    /// </summary>
    private Guid _nodeId = Guid.Empty;

    public NodeRegistrationService(
        INodeRepository                       repo,
        ZenneRelConfig                           config,
        SchemaVersion                         schemaVersion,
        IHostApplicationLifetime              lifetime,
        ILogger<NodeRegistrationService>      logger)
    {
        _repo          = repo;
        _config        = config;
        _schemaVersion = schemaVersion;
        _lifetime      = lifetime;
        _logger        = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation(
            "Step 7: Registering node in sys_nodes. NodeName: {NodeName}.",
            _config.Node.NodeName);

        // ── Compute placeholder fingerprint and cert thumbprint ───────────────
        // Stable placeholder values are derived from the node name via SHA-256.
        string fingerprintHash  = ComputePlaceholderHash(_config.Node.NodeName);
        // The "-cert" suffix keeps the thumbprint different from the fingerprint while both stay
        // the same for a given node name across restarts.
        string certThumbprint   = ComputePlaceholderHash(_config.Node.NodeName + "-cert");

        // ── Idempotent registration: find existing or insert new ──────────────
        var existing = await _repo.FindNodeByNameAsync(_config.Node.NodeName, cancellationToken);

        // Find-then-insert is not atomic; two nodes starting with the same name at once could both
        // take the insert path.
        if (existing is null)
        {
            // First-time boot: INSERT a new node record.
            var node = new SysNode
            {
                Id               = Guid.NewGuid(),
                NodeName         = _config.Node.NodeName,
                Hostname         = System.Environment.MachineName,
                GrpcPort         = _config.Node.GrpcPortBase,
                NodeRole         = "primary",
                FingerprintHash  = fingerprintHash,
                CertThumbprint   = certThumbprint,
                Status           = "active",
                LastHeartbeatAt  = DateTime.UtcNow,
                JoinedAt         = DateTime.UtcNow,
                CreatedAt        = DateTime.UtcNow,
                UpdatedAt        = DateTime.UtcNow,
            };

            await _repo.InsertNodeAsync(node, cancellationToken);
            // _nodeId is set only after the insert succeeds, so a failed insert leaves StopAsync
            // with nothing to update.
            _nodeId = node.Id;

            _logger.LogInformation(
                "Node registered (new). NodeId: {NodeId}. NodeName: {NodeName}.",
                _nodeId, _config.Node.NodeName);
        }
        else
        {
            // Restart path: update status to active and refresh heartbeat timestamp.
            _nodeId = existing.Id;

            // On a restart the stored hostname, port, role and hashes are left as they were; only
            // status and heartbeat are refreshed.
            await _repo.UpdateNodeStatusAsync(_nodeId, "active", DateTime.UtcNow, cancellationToken);
            await _repo.UpdateLastHeartbeatAsync(_nodeId, DateTime.UtcNow, cancellationToken);

            _logger.LogInformation(
                "Node registration updated (restart). NodeId: {NodeId}. NodeName: {NodeName}.",
                _nodeId, _config.Node.NodeName);
        }

        // ── Startup complete log via IHostApplicationLifetime ─────────────────
        // Registered in StartAsync so the callback is attached before the host
        // finishes starting. Fires once the host has fully launched all hosted services.
        _lifetime.ApplicationStarted.Register(LogStartupComplete);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Nothing was registered, so there is no record to mark.
        if (_nodeId == Guid.Empty)
        {
            return;
        }

        _logger.LogInformation(
            "Graceful shutdown: marking node {NodeId} ({NodeName}) as decommissioned.",
            _nodeId, _config.Node.NodeName);

        try
        {
            // If cancellationToken fires here, the resulting exception is caught below and only
            // logged.
            await _repo.UpdateNodeStatusAsync(_nodeId, "decommissioned", DateTime.UtcNow, cancellationToken);
            _logger.LogInformation("Node {NodeId} marked decommissioned.", _nodeId);
        }
        catch (Exception ex)
        {
            // Log but do not rethrow — shutdown must continue even if the DB update fails.
            _logger.LogWarning(ex,
                "Failed to mark node {NodeId} decommissioned during shutdown. HA subsystem will reconcile via missed heartbeats.",
                _nodeId);
        }
    }

    // ── Private helpers ───────────────────────────────────────────────────────

    /// <summary>
    /// Logs the node startup completion message with resolved version and schema info.
    /// Called from the IHostApplicationLifetime.ApplicationStarted callback.
    /// </summary>
    private void LogStartupComplete()
    {
        _logger.LogInformation(
            "ZENNEREL node {NodeName} started successfully. Version: {Version}. Schema: {SchemaVersion}. NodeId: {NodeId}.",
            _config.Node.NodeName,
            AssemblyVersionHelper.GetEntryAssemblyVersion(),
            _schemaVersion.Value,
            _nodeId);
    }

    /// <summary>
    /// Computes a deterministic 64-char lowercase hex SHA-256 hash of the given input.
    /// Used as a stable placeholder value.
    /// </summary>
    private static string ComputePlaceholderHash(string input)
    {
        var bytes = System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes(input));
        // 32 hash bytes become 64 uppercase hex characters, which ToLowerInvariant then
        // lowercases.
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }
}
