/*
 * Reports and manages leadership among nodes: a renewable acquire attempt, an explicit release,
 * and the current state.
 */
namespace Privetec.ZenneRel.Services;

public interface ILeaderElectionService
{
    bool IsLeader { get; }
    string? CurrentLeader { get; }
    Task<bool> TryAcquireOrRenewAsync(CancellationToken ct);
    Task ReleaseAsync(CancellationToken ct);
}
