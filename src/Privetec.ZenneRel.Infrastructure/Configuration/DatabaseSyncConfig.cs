/*
 * Holds the database sync settings and a nested backup section, both bound with the rest of
 * ZenneRelConfig. PeerEndpoints starts as an empty array rather than null, so code can enumerate
 * it without a null check.
 */
namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class DatabaseSyncConfig
{
    public string Mode { get; set; } = "external-shared";
    public string NodeRole { get; set; } = "standby";
    public string[] PeerEndpoints { get; set; } = Array.Empty<string>();
    public int WriteQuorum { get; set; } = 2;
    public int SyncReplicationTimeoutMs { get; set; } = 5000;

    public BackupConfig Backup { get; set; } = new();
}

public sealed class BackupConfig
{
    public string LocalBackupPath { get; set; } = "auto";
    public string OffsiteBackupPath { get; set; } = string.Empty;
    public int RetainCount { get; set; } = 7;
    public string Schedule { get; set; } = "0 2 * * *"; // cron expression
}
