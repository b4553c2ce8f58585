/*
 * Runs the access grant lifecycle and the sessions opened under grants, working against
 * tenant-scoped repositories. ProvisionAccess stores a new grant, asks the resource's module to
 * grant access through RunModuleAsync, and then saves the result as active or provision_failed.
 * RevokeAccess and RevokeExpiredGrants both go through EndGrantAsync. That method asks the module
 * to revoke access and, on success, closes the grant's open sessions through CloseSessionAsync.
 * Each module answer is appended to the grant's JSON action log and written to the audit trail.
 * Grant and session states are stored as strings, and the two dictionaries translate them to and
 * from the contract's enums. Every call takes its cancellation token from the context when one is
 * given.
 */
using System.Text.Json.Nodes;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.V1;

using static Privetec.ZenneRel.Services.GrpcCallHelpers;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Access grants and the sessions opened under them. The resource's module grants and revokes the
/// access on the target, through the module host (<see cref="IModuleOperationExecutor"/>); with no
/// module host running, each such step fails with the module error status. The REST API and the
/// workflow call it with a null <see cref="ServerCallContext"/>.
/// </summary>
public sealed class AccessServiceImpl(
    IAccessRepository grants,
    ISessionRepository sessions,
    IResourceRepository resources,
    IAuditWriter audit,
    ILogger<AccessServiceImpl> logger,
    IModuleOperationExecutor? modules = null) : AccessService.AccessServiceBase
{
    /// <summary>
    /// Holding this role lets TerminateSession end sessions that belong to other users.
    /// </summary>
    private const string AdminRole = "pam_admin";

    /// <summary>The stored grant statuses and the contract's names for them.</summary>
    private static readonly Dictionary<string, GrantStatus> GrantStatuses = new()
    {
        ["pending_provisioning"] = GrantStatus.Pending,
        ["active"] = GrantStatus.Active,
        ["revoking"] = GrantStatus.Revoking,
        ["revoked"] = GrantStatus.Revoked,
        ["expired"] = GrantStatus.Expired,
        ["provision_failed"] = GrantStatus.ProvisionFailed,
        ["revoke_failed"] = GrantStatus.RevokeFailed,
    };

    /// <summary>The stored session types ('ssh', 'rdp', 'db', ...) and the contract's names for them.</summary>
    private static readonly Dictionary<SessionType, string> SessionTypes = new()
    {
        [SessionType.Ssh] = "ssh",
        [SessionType.Rdp] = "rdp",
        [SessionType.Database] = "db",
        [SessionType.LocalEndpoint] = "local_endpoint",
        [SessionType.Api] = "api",
    };

    /// <summary>Creates the grant for an approved request item and has the resource's module grant the access.</summary>
    public override async Task<ProvisionAccessResponse> ProvisionAccess(ProvisionAccessRequest request, ServerCallContext context)
    {
        // A null context, as sent by the REST API and the workflow, means the call cannot be
        // cancelled.
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // An unparseable id or a duration of zero or less is rejected before anything is read or
        // stored.
        if (!Guid.TryParse(request.RequestItemId, out var itemId) || !Guid.TryParse(request.UserId, out var userId)
            || !Guid.TryParse(request.ResourceId, out var resourceId) || request.DurationMinutes <= 0)
            return new ProvisionAccessResponse { Status = ZenneRelStatus.InvalidRequest };
        // If the resource is missing, the call stops here and no grant row is created.
        var resource = await resources.GetResourceAsync(resourceId, tenantId, ct);
        if (resource is null)
            return new ProvisionAccessResponse { Status = ZenneRelStatus.NotFound };

        // ExpiresAt and GrantedAt both come from this single timestamp, so a 60-minute grant
        // expires exactly 60 minutes after its GrantedAt.
        var now = DateTime.UtcNow;
        // ProvisionAttempts starts at 1 because the module call below is the first attempt.
        var grant = new AccessGrant
        {
            Id = Guid.NewGuid(),
            RequestItemId = itemId,
            UserId = userId,
            ResourceId = resourceId,
            ExpiresAt = now.AddMinutes(request.DurationMinutes),
            ProvisionAttempts = 1,
        };
        // The grant is stored before the module is called, so even a failed provisioning leaves a
        // row, which the update below then completes.
        await grants.CreateGrantAsync(grant, tenantId, ct);

        // RunModuleAsync returns a NotFound or ModuleError answer instead of throwing when the
        // resource or the module host is missing, so those cases also end up as provision_failed.
        var result = await RunModuleAsync(ModuleOperationType.ModuleOpGrantAccess, grant, resource, request.Actor, tenantId, context);
        grant.ProvisioningActionLog = AppendLog(grant.ProvisioningActionLog, "grant", result);
        // Only an Ok answer activates the grant. Every other status, NotFound included, leaves the
        // grant provision_failed with the module's error.
        if (result.Status == ZenneRelStatus.Ok)
        {
            grant.Status = "active";
            grant.GrantedAt = now;
        }
        else
        {
            grant.Status = "provision_failed";
            grant.LastProvisionError = result.ErrorDetail;
        }
        await grants.UpdateGrantAsync(grant, tenantId, ct);
        logger.LogInformation("Grant {GrantId} on {Resource} for user {UserId}: {Status}.", grant.Id, resource.DisplayName, userId, grant.Status);
        // When ErrorDetail is empty, TrimEnd removes the trailing space from the audit detail.
        await audit.WriteAuditAsync(tenantId, "access_grant", "ACCESS_GRANTED", ActorDisplay(request.Actor), grant.Status == "active" ? "success" : "failure",
            ActorId(request.Actor), resource.Id, resource.DisplayName, grant.Id, detail: $"user={userId} until={grant.ExpiresAt:O} {result.ErrorDetail}".TrimEnd(), ct: ct);

        // Any failure is reported as ModuleError. The dictionary lookup cannot miss, because
        // Status is one of the two keys set above.
        return new ProvisionAccessResponse
        {
            Status = result.Status == ZenneRelStatus.Ok ? ZenneRelStatus.Ok : ZenneRelStatus.ModuleError,
            GrantId = grant.Id.ToString(),
            GrantStatus = GrantStatuses[grant.Status],
        };
    }

    /// <summary>Has the module take the access away; when it fails the grant is left revoke_failed.</summary>
    public override async Task<RevokeAccessResponse> RevokeAccess(RevokeAccessRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // An id that does not parse gets the same NotFound answer as an id that is not stored.
        var grant = Guid.TryParse(request.GrantId, out var grantId) ? await grants.GetGrantAsync(grantId, tenantId, ct) : null;
        if (grant is null)
            return new RevokeAccessResponse { Status = ZenneRelStatus.NotFound };
        // Only revoked and expired are final. A grant in revoke_failed, or in any other state, can
        // be revoked again.
        if (grant.Status is "revoked" or "expired")
            return new RevokeAccessResponse { Status = ZenneRelStatus.InvalidRequest };

        var reason = string.IsNullOrWhiteSpace(request.RevokeReason) ? "manual_revocation" : request.RevokeReason;
        return new RevokeAccessResponse { Status = await EndGrantAsync(grant, request.Actor, "revoked", reason, tenantId, context) };
    }

    /// <summary>Takes away the active grants whose time is up (the outbox's revoke_expired_grant messages).</summary>
    public override async Task<RevokeExpiredGrantsResponse> RevokeExpiredGrants(RevokeExpiredGrantsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var response = new RevokeExpiredGrantsResponse { Status = ZenneRelStatus.Ok };
        // Each grant is ended on its own. A failed revocation is counted and the loop goes on to
        // the next grant.
        foreach (var grant in await grants.GetExpiredActiveGrantsAsync(tenantId, ct))
        {
            if (await EndGrantAsync(grant, request.Actor, "expired", "expired", tenantId, context) == ZenneRelStatus.Ok)
                response.GrantsRevoked++;
            else
                response.GrantsFailed++;
        }
        // The log line is written only when at least one grant was processed, so runs with nothing
        // to do stay silent.
        if (response.GrantsRevoked + response.GrantsFailed > 0)
            logger.LogInformation("Expired grants of tenant {TenantId}: {Revoked} revoked, {Failed} failed.", tenantId, response.GrantsRevoked, response.GrantsFailed);
        return response;
    }

    public override async Task<GetGrantResponse> GetGrant(GetGrantRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var grant = Guid.TryParse(request.GrantId, out var grantId) ? await grants.GetGrantAsync(grantId, tenantId, ct) : null;
        return grant is null
            ? new GetGrantResponse { Status = ZenneRelStatus.NotFound }
            : new GetGrantResponse { Status = ZenneRelStatus.Ok, Grant = Summary(grant) };
    }

    public override async Task<ListGrantsResponse> ListGrants(ListGrantsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // An empty id means no filter, while a non-empty id that does not parse is rejected.
        Guid? userId = Guid.TryParse(request.UserId, out var u) ? u : null;
        Guid? resourceId = Guid.TryParse(request.ResourceId, out var r) ? r : null;
        if ((userId is null && request.UserId.Length > 0) || (resourceId is null && request.ResourceId.Length > 0))
            return new ListGrantsResponse { Status = ZenneRelStatus.InvalidRequest };
        // Unspecified means every status. Any other value is turned back into its stored string by
        // searching the dictionary by value.
        var status = request.FilterStatus == GrantStatus.Unspecified
            ? null
            : GrantStatuses.First(s => s.Value == request.FilterStatus).Key;

        // Paging is offset-based, and the next page is derived from how many rows this page
        // returned.
        var (pageSize, offset) = PageOf(request.Page);
        var list = await grants.ListGrantsAsync(tenantId, userId, resourceId, status, pageSize, offset, ct);
        var response = new ListGrantsResponse { Status = ZenneRelStatus.Ok, Page = NextPage(list.Count, pageSize, offset) };
        response.Grants.AddRange(list.Select(Summary));
        return response;
    }

    /// <summary>Opens a session under the caller's own grant while the grant is active and unexpired.</summary>
    public override async Task<InitiateSessionResponse> InitiateSession(InitiateSessionRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // A session type with no stored name, such as the unspecified value, is rejected before
        // any lookup.
        if (!SessionTypes.TryGetValue(request.SessionType, out var sessionType))
            return new InitiateSessionResponse { Status = ZenneRelStatus.InvalidRequest };
        var grant = Guid.TryParse(request.GrantId, out var grantId) ? await grants.GetGrantAsync(grantId, tenantId, ct) : null;
        if (grant is null)
            return new InitiateSessionResponse { Status = ZenneRelStatus.NotFound };
        // A null actor never matches the grant's user. Checking ExpiresAt here also refuses grants
        // that are past their time but have not yet been processed by RevokeExpiredGrants.
        if (request.Actor?.UserId != grant.UserId.ToString() || grant.Status != "active" || grant.ExpiresAt <= DateTime.UtcNow)
            return new InitiateSessionResponse { Status = ZenneRelStatus.PermissionDenied };

        var session = new AccessSession
        {
            Id = Guid.NewGuid(),
            GrantId = grant.Id,
            UserId = grant.UserId,
            ResourceId = grant.ResourceId,
            SessionType = sessionType,
            ClientIp = request.ClientIp,
            TargetHost = grant.Resource?.ConnectionTarget ?? string.Empty,
        };
        await sessions.CreateSessionAsync(session, tenantId, ct);
        await audit.WriteAuditAsync(tenantId, "access_grant", "SESSION_INITIATED", ActorDisplay(request.Actor), "success", grant.UserId,
            grant.ResourceId, grant.Resource?.DisplayName, grant.Id, session.Id, $"{sessionType} to {session.TargetHost}", ipAddress: request.ClientIp, ct: ct);
        return new InitiateSessionResponse { Status = ZenneRelStatus.Ok, SessionId = session.Id.ToString() };
    }

    /// <summary>Ends an open session: the user's own, or anyone's for a pam_admin.</summary>
    public override async Task<TerminateSessionResponse> TerminateSession(TerminateSessionRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var session = Guid.TryParse(request.SessionId, out var sessionId) ? await sessions.GetSessionAsync(sessionId, tenantId, ct) : null;
        if (session is null)
            return new TerminateSessionResponse { Status = ZenneRelStatus.NotFound };
        // Only the session's owner or a pam_admin may end a session, and a missing actor is always
        // denied.
        if (request.Actor is null || (request.Actor.UserId != session.UserId.ToString() && !request.Actor.Roles.Contains(AdminRole)))
            return new TerminateSessionResponse { Status = ZenneRelStatus.PermissionDenied };
        // Only connecting or active sessions can be ended, so a session that has already ended
        // gets InvalidRequest instead of a second update.
        if (session.Status is not ("connecting" or "active"))
            return new TerminateSessionResponse { Status = ZenneRelStatus.InvalidRequest };

        await CloseSessionAsync(session, string.IsNullOrWhiteSpace(request.TerminationReason) ? "terminated" : request.TerminationReason, tenantId, ct);
        return new TerminateSessionResponse { Status = ZenneRelStatus.Ok };
    }

    public override async Task<ListActiveSessionsResponse> ListActiveSessions(ListActiveSessionsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var (pageSize, offset) = PageOf(request.Page);
        var list = await sessions.ListActiveSessionsAsync(tenantId, pageSize, offset, ct);
        var response = new ListActiveSessionsResponse { Status = ZenneRelStatus.Ok, Page = NextPage(list.Count, pageSize, offset) };
        // Each session costs one extra grant lookup, which supplies the display names. A missing
        // grant leaves those names empty.
        foreach (var session in list)
        {
            // The grant brings the user's and the resource's names.
            var grant = await grants.GetGrantAsync(session.GrantId, tenantId, ct);
            response.Sessions.Add(new ActiveSessionSummary
            {
                SessionId = session.Id.ToString(),
                GrantId = session.GrantId.ToString(),
                UserDisplay = grant?.User?.DisplayName ?? string.Empty,
                ResourceDisplay = grant?.Resource?.DisplayName ?? string.Empty,
                SessionType = SessionTypes.FirstOrDefault(t => t.Value == session.SessionType).Key,
                ClientIp = session.ClientIp,
                ConnectedAt = Time(session.ConnectedAt),
            });
        }
        return response;
    }

    // ── Helpers ─────────────────────────────────────────────────────────────

    /// <summary>
    /// Has the module take the access away. On success the grant ends as <paramref name="endStatus"/>
    /// (revoked, or expired) and its open sessions are terminated; on failure it is left revoke_failed
    /// with the module's error, and the answer is the module error status.
    /// </summary>
    private async Task<ZenneRelStatus> EndGrantAsync(
        AccessGrant grant, ActorContext? actor, string endStatus, string reason, string tenantId, ServerCallContext? context)
    {
        var ct = context?.CancellationToken ?? default;
        // The loaded navigation is used when present. If the resource cannot be found either,
        // RunModuleAsync answers NotFound and the grant becomes revoke_failed.
        var resource = grant.Resource ?? await resources.GetResourceAsync(grant.ResourceId, tenantId, ct);
        // Both counters go up before the module is called, so failed attempts are counted as well.
        grant.RevokeAttempts++;
        grant.ProvisionAttempts++;
        var result = await RunModuleAsync(ModuleOperationType.ModuleOpRevokeAccess, grant, resource, actor, tenantId, context);
        grant.ProvisioningActionLog = AppendLog(grant.ProvisioningActionLog, "revoke", result);
        // The audit entry is written before the outcome is saved, and for both success and
        // failure.
        await audit.WriteAuditAsync(tenantId, "access_revoke", "ACCESS_REVOKED", ActorDisplay(actor), result.Status == ZenneRelStatus.Ok ? "success" : "failure",
            ActorId(actor), grant.ResourceId, resource?.DisplayName, grant.Id, detail: $"{endStatus}: {reason} {result.ErrorDetail}".TrimEnd(), ct: ct);
        // On failure the grant's sessions are left open and its state is revoke_failed, which
        // RevokeAccess accepts for a retry.
        if (result.Status != ZenneRelStatus.Ok)
        {
            grant.Status = "revoke_failed";
            grant.LastRevokeError = result.ErrorDetail;
            await grants.UpdateGrantAsync(grant, tenantId, ct);
            logger.LogWarning("Revoking grant {GrantId} failed: {Error}", grant.Id, result.ErrorDetail);
            return ZenneRelStatus.ModuleError;
        }

        grant.Status = endStatus;
        grant.LastRevokeError = null;
        // Only a manual revocation records who revoked the grant, when and why. Expired grants
        // leave those fields empty.
        if (endStatus == "revoked")
        {
            grant.RevokedAt = DateTime.UtcNow;
            grant.RevokedBy = ActorId(actor);
            grant.RevokeReason = reason;
        }
        await grants.UpdateGrantAsync(grant, tenantId, ct);
        // Sessions are closed only after the grant's new state is saved, each with the reason
        // grant_revoked or grant_expired.
        foreach (var session in await sessions.ListActiveSessionsForGrantAsync(grant.Id, tenantId, ct))
            await CloseSessionAsync(session, "grant_" + endStatus, tenantId, ct);
        logger.LogInformation("Grant {GrantId} {Status} ({Reason}).", grant.Id, endStatus, reason);
        return ZenneRelStatus.Ok;
    }

    /// <summary>
    /// This method does no state check of its own, so callers must pass only sessions that are
    /// still open.
    /// </summary>
    private async Task CloseSessionAsync(AccessSession session, string reason, string tenantId, CancellationToken ct)
    {
        session.Status = "terminated";
        session.TerminatedAt = DateTime.UtcNow;
        session.TerminationReason = reason;
        await sessions.UpdateSessionAsync(session, tenantId, ct);
    }

    /// <summary>Asks the resource's module, through the module host, to act on the grant.</summary>
    private async Task<ExecuteModuleOperationResponse> RunModuleAsync(
        ModuleOperationType operation, AccessGrant grant, ResResource? resource, ActorContext? actor, string tenantId, ServerCallContext? context)
    {
        // These early answers have the same shape as a module's reply, so callers handle them the
        // same way as a real module failure.
        if (resource is null)
            return new ExecuteModuleOperationResponse { Status = ZenneRelStatus.NotFound, ErrorDetail = $"Resource '{grant.ResourceId}' not found." };
        if (modules is null)
            return new ExecuteModuleOperationResponse { Status = ZenneRelStatus.ModuleError, ErrorDetail = $"No module host is running for module '{resource.ModuleId}'." };

        // Cloning leaves the caller's actor unchanged when the tenant is set. A null actor becomes
        // an empty one.
        var moduleActor = actor?.Clone() ?? new ActorContext();
        moduleActor.TenantId = tenantId;
        return await modules.ExecuteModuleOperation(new ExecuteModuleOperationRequest
        {
            Actor = moduleActor,
            ModuleId = resource.ModuleId,
            Operation = operation,
            GrantId = grant.Id.ToString(),
            ResourceId = resource.Id.ToString(),
            UserId = grant.UserId.ToString(),
            ResourceMetadataJson = resource.MetadataJson ?? string.Empty,
        }, context!);
    }

    /// <summary>Adds the module's answer to the grant's action log, a JSON array that is never truncated.</summary>
    private static string AppendLog(string? log, string action, ExecuteModuleOperationResponse result)
    {
        // A null log starts a new empty array. An existing log must already hold a JSON array.
        var entries = JsonNode.Parse(log ?? "[]")!.AsArray();
        entries.Add(new JsonObject
        {
            ["at"] = DateTime.UtcNow,
            ["action"] = action,
            ["status"] = result.Status.ToString(),
            ["summary"] = result.ActionSummary,
            ["error"] = result.ErrorDetail,
        });
        return entries.ToJsonString();
    }

    /// <summary>
    /// A stored status string missing from the dictionary maps to the enum's default value instead
    /// of throwing.
    /// </summary>
    private static GrantSummary Summary(AccessGrant grant) => new()
    {
        GrantId = grant.Id.ToString(),
        RequestItemId = grant.RequestItemId.ToString(),
        UserId = grant.UserId.ToString(),
        UserDisplay = grant.User?.DisplayName ?? string.Empty,
        ResourceId = grant.ResourceId.ToString(),
        ResourceDisplay = grant.Resource?.DisplayName ?? string.Empty,
        Status = GrantStatuses.GetValueOrDefault(grant.Status),
        GrantedAt = Time(grant.GrantedAt),
        ExpiresAt = Time(grant.ExpiresAt),
        RevokedAt = Time(grant.RevokedAt),
        RevokeReason = grant.RevokeReason ?? string.Empty,
        ProvisioningActionLog = grant.ProvisioningActionLog ?? string.Empty,
        ProvisionAttempts = grant.ProvisionAttempts,
        LastProvisionError = grant.LastProvisionError ?? string.Empty,
    };
}
