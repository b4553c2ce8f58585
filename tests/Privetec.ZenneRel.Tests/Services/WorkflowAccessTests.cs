/*
 * Drives the access-request workflow end to end against PostgreSQL. Requests go in through the
 * REST controllers under a faked claims principal, and approvers decide through the gRPC-style
 * workflow service. Approval provisions a grant by calling a fake module host, whose recorded
 * calls show whether provisioning or revocation ran. The access service opens sessions under
 * grants, sweeps expired grants and revokes them. The tests read the result back through grant
 * listings, request reads and the audit log queried as an audit reviewer. Each test instance gets
 * a fresh fake host and services, while users, resources and policies accumulate in the shared
 * fixture database.
 */
using System.Security.Claims;
using System.Text.Json;
using Grpc.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.Api;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>
/// Requesting access, the approvers' decisions, grants provisioned and revoked through the module
/// (a fake module host here) and the sessions under them, against PostgreSQL.
/// </summary>
public sealed class WorkflowAccessTests : IClassFixture<MigratedDatabase>
{
    private readonly MigratedDatabase _db;
    private readonly UserRepository _users;
    private readonly FakeModuleHost _modules = new();
    private readonly AccessServiceImpl _access;
    private readonly WorkflowServiceImpl _workflow;
    private readonly AuditWriter _audit;

    public WorkflowAccessTests(MigratedDatabase db)
    {
        _db = db;
        _users = new UserRepository(db.Tenant, NullLogger<UserRepository>.Instance);
        // The audit writer gets null! as its notifier, so only audit paths that never alert may
        // run in these tests.
        _audit = new AuditWriter(new AuditRepository(db.Tenant), new NodeConfig(), null!, NullLogger<AuditWriter>.Instance);
        // The workflow service gets this same access service, so approvals provision through
        // _modules and tests can inspect the calls.
        _access = AccessService(_modules);
        _workflow = new WorkflowServiceImpl(new WorkflowRepository(db.Tenant), new ApprovalRepository(db.Tenant), new ResourceRepository(db.Tenant),
            new PolicyEvaluationEngine(new ApprovalRepository(db.Tenant), NullLogger<PolicyEvaluationEngine>.Instance),
            new RiskScoringService(NullLogger<RiskScoringService>.Instance), _access, _audit, NullLogger<WorkflowServiceImpl>.Instance);
    }

    /// <summary>Stands in for the module host: records each operation and answers as told.</summary>
    private sealed class FakeModuleHost : IModuleOperationExecutor
    {
        public List<ExecuteModuleOperationRequest> Calls { get; } = [];
        /// <summary>
        /// Flipping Fail mid-test makes every later operation answer ModuleError with "target
        /// unreachable".
        /// </summary>
        public bool Fail { get; set; }

        public Task<ExecuteModuleOperationResponse> ExecuteModuleOperation(ExecuteModuleOperationRequest request, ServerCallContext context)
        {
            Calls.Add(request);
            return Task.FromResult(Fail
                ? new ExecuteModuleOperationResponse { Status = ZenneRelStatus.ModuleError, ErrorDetail = "target unreachable" }
                : new ExecuteModuleOperationResponse { Status = ZenneRelStatus.Ok, ActionSummary = $"{request.Operation} done" });
        }
    }

    private AccessServiceImpl AccessService(IModuleOperationExecutor? modules) =>
        new(new AccessRepository(_db.Tenant), new SessionRepository(_db.Tenant), new ResourceRepository(_db.Tenant),
            _audit, NullLogger<AccessServiceImpl>.Instance, modules);

    private async Task<PamUser> CreateUserAsync(params string[] roles)
    {
        // Usernames get a random 8-character suffix, because users pile up in the shared database
        // across tests.
        var user = new PamUser { Username = "u" + Guid.NewGuid().ToString("N")[..8], DisplayName = "User" };
        await _users.CreateUserAsync(user, "default", default);
        // Each role must be assigned, or the test stops here.
        foreach (var role in roles) Assert.True(await _users.AssignRoleAsync(user.Id, role, "default", default));
        return user;
    }

    private async Task<ResResource> CreateResourceAsync(short tier = 2)
    {
        // Every resource allows 120 minutes per session. The refusal test checks this limit at 120
        // and 121.
        var resource = new ResResource { Id = Guid.NewGuid(), DisplayName = "db-" + tier, ModuleId = "sample-module", CriticalityTier = tier, MaxSessionMinutes = 120 };
        await new ResourceRepository(_db.Tenant).CreateResourceAsync(resource, "default", default);
        return resource;
    }

    /// <summary>
    /// The roles go only into the actor context. They need not match the roles stored on the user.
    /// </summary>
    private static ActorContext Actor(PamUser user, params string[] roles) =>
        new() { TenantId = "default", UserId = user.Id.ToString(), Roles = { roles } };

    /// <summary>
    /// Puts the user id in both "sub" and NameIdentifier, with tenant "default", so the controllers
    /// can find the caller from the claims.
    /// </summary>
    private static T Controller<T>(T controller, PamUser user) where T : ControllerBase
    {
        var identity = new ClaimsIdentity([new Claim("sub", user.Id.ToString()), new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()), new Claim("tid", "default")], "test");
        controller.ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext { User = new ClaimsPrincipal(identity) } };
        return controller;
    }

    private RequestsController Requests(PamUser user) => Controller(new RequestsController(_workflow, NullLogger<RequestsController>.Instance), user);

    private GrantsController Grants(PamUser user) => Controller(new GrantsController(_access, NullLogger<GrantsController>.Instance), user);

    /// <summary>Submits through the REST API and answers the new request's id.</summary>
    private async Task<string> SubmitAsync(PamUser user, ResResource resource, int minutes = 60)
    {
        var result = await Requests(user).SubmitRequest(new SubmitRequestBody
        {
            Items = [new RequestItemBody { ResourceId = resource.Id.ToString(), DurationMinutes = minutes }],
            Justification = "patching",
        }, default);
        // The 201 body is an anonymous object, so it is serialised to JSON to read requestId.
        return JsonSerializer.SerializeToElement(Assert.IsType<CreatedAtActionResult>(result).Value).GetProperty("requestId").GetString()!;
    }

    private async Task<GrantSummary> GrantOfAsync(PamUser requestor, ResResource resource)
    {
        var list = Assert.IsAssignableFrom<IEnumerable<GrantSummary>>(Assert.IsType<OkObjectResult>(await Grants(requestor).ListGrants()).Value);
        return Assert.Single(list, g => g.ResourceId == resource.Id.ToString());
    }

    /// <summary>The resource's entries in the audit log, oldest first, as an audit reviewer queries them.</summary>
    private async Task<List<AuditLogEntry>> AuditEntriesAsync(ResResource resource)
    {
        // The reviewer actor carries only the audit_reviewer role and no user id. Entries are
        // filtered to one resource and sorted by time.
        var audit = new AuditServiceImpl(new AuditRepository(_db.Tenant), new AuditQueryRepository(_db.Tenant), new NodeConfig(), NullLogger<AuditServiceImpl>.Instance, _audit);
        return [.. (await audit.QueryAuditLog(new QueryAuditLogRequest
        {
            Actor = new ActorContext { TenantId = "default", Roles = { "audit_reviewer" } }, FilterResourceId = resource.Id.ToString(),
        }, null!)).Entries.OrderBy(e => e.OccurredAt)];
    }

    [Fact]
    public async Task A_request_is_approved_over_grpc_then_granted_by_the_module_and_revoked()
    {
        var requestor = await CreateUserAsync();
        var approver = await CreateUserAsync("pam_admin");
        var resource = await CreateResourceAsync();

        var requestId = await SubmitAsync(requestor, resource);
        var seen = Assert.IsType<RequestSummary>(Assert.IsType<OkObjectResult>(await Requests(requestor).GetRequest(requestId, default)).Value);
        // A new request is pending, numbered with a "REQ" prefix, and names the resource on its
        // single item.
        Assert.Equal(RequestStatus.Pending, seen.Status);
        Assert.StartsWith("REQ", seen.RequestNumber);
        Assert.Equal((resource.DisplayName, RequestItemStatus.Pending), (seen.Items.Single().ResourceDisplay, seen.Items.Single().Status));
        // The approver sees the request in the approval queue before deciding.
        Assert.Contains((await _workflow.GetApprovalQueue(new GetApprovalQueueRequest { Actor = Actor(approver) }, null!)).Requests, r => r.RequestId == requestId);

        // A pam_admin approval decides the request and provisions the grant at once. The module
        // gets one GrantAccess call for the resource's module.
        var approved = await _workflow.ApproveRequest(new ApproveRequestRequest { Actor = Actor(approver, "pam_admin"), RequestId = requestId }, null!);
        Assert.Equal(ZenneRelStatus.Ok, approved.Status);

        var grant = await GrantOfAsync(requestor, resource);
        Assert.Equal((GrantStatus.Active, requestor.Id.ToString()), (grant.Status, grant.UserId));
        var call = Assert.Single(_modules.Calls);
        Assert.Equal((ModuleOperationType.ModuleOpGrantAccess, "sample-module", grant.GrantId), (call.Operation, call.ModuleId, call.GrantId));
        var decided = (await _workflow.GetRequest(new GetRequestRequest { Actor = Actor(requestor), RequestId = requestId }, null!)).Request;
        // The request is now approved, and its item points at the new grant.
        Assert.Equal((RequestStatus.Approved, grant.GrantId), (decided.Status, decided.Items.Single().GrantId));

        // Revoking through REST answers 204 and sends RevokeAccess to the module.
        Assert.IsType<NoContentResult>(await Grants(approver).RevokeGrant(grant.GrantId, "done"));
        Assert.Equal(ModuleOperationType.ModuleOpRevokeAccess, _modules.Calls.Last().Operation);
        var revoked = (await _access.GetGrant(new GetGrantRequest { Actor = Actor(approver), GrantId = grant.GrantId }, null!)).Grant;
        Assert.Equal((GrantStatus.Revoked, "done"), (revoked.Status, revoked.RevokeReason));
        // The grant's provisioning log holds two actions, one for the grant and one for the
        // revoke.
        Assert.Equal(2, JsonDocument.Parse(revoked.ProvisioningActionLog).RootElement.GetArrayLength());

        // Each step is in the audit log, by its actor, on the resource.
        var entries = await AuditEntriesAsync(resource);
        // The approver, not the requestor, is the actor of ACCESS_GRANTED, since provisioning runs
        // inside the approval.
        Assert.Equal(
            [("REQUEST_SUBMITTED", AuditCategory.AccessRequest, requestor.Id.ToString()), ("APPROVAL_GRANTED", AuditCategory.Approval, approver.Id.ToString()),
             ("ACCESS_GRANTED", AuditCategory.AccessGrant, approver.Id.ToString()), ("ACCESS_REVOKED", AuditCategory.AccessRevoke, approver.Id.ToString())],
            entries.Select(e => (e.Action, e.Category, e.ActorDisplay)));
        Assert.All(entries, e => Assert.Equal((resource.DisplayName, AuditResult.Success), (e.ResourceDisplay, e.Result)));
    }

    [Fact]
    public async Task A_pending_request_can_be_cancelled_but_a_decided_one_answers_409()
    {
        var requestor = await CreateUserAsync();
        var resource = await CreateResourceAsync();
        var requestId = await SubmitAsync(requestor, resource);

        // The first cancel answers 204. A second cancel on the now-cancelled request answers 409
        // already_decided, and an unknown id answers 404.
        Assert.IsType<NoContentResult>(await Requests(requestor).CancelRequest(requestId, default));
        var conflict = Assert.IsType<ConflictObjectResult>(await Requests(requestor).CancelRequest(requestId, default));
        Assert.Equal("already_decided", Assert.IsType<ApiError>(conflict.Value).Error);
        Assert.IsType<NotFoundObjectResult>(await Requests(requestor).CancelRequest(Guid.NewGuid().ToString(), default));
    }

    [Fact]
    public async Task An_auto_approve_policy_grants_at_once()
    {
        await using (var ctx = await _db.Tenant.CreateDbContextForTenantAsync("default"))
        {
            // A tier 4 policy that auto-approves and needs no approvals, so a submission is
            // decided at once.
            ctx.WfApprovalPolicies.Add(new WfApprovalPolicy { PolicyName = "tier4-auto", AppliesToTier = 4, AutoApprove = true, RequiredApprovals = 0 });
            await ctx.SaveChangesAsync();
        }
        var requestor = await CreateUserAsync();
        var resource = await CreateResourceAsync(tier: 4);

        var result = await Requests(requestor).SubmitRequest(new SubmitRequestBody
        {
            Items = [new RequestItemBody { ResourceId = resource.Id.ToString(), DurationMinutes = 30 }],
            Justification = "deploy",
        }, default);

        // The response already says Approved, and the grant is active without any approver.
        Assert.Equal("Approved", JsonSerializer.SerializeToElement(Assert.IsType<CreatedAtActionResult>(result).Value).GetProperty("requestStatus").GetString());
        var grant = await GrantOfAsync(requestor, resource);
        Assert.Equal(GrantStatus.Active, grant.Status);
        // The grant lasts the requested 30 minutes, allowing ±0.1 minute for clock drift between
        // the two timestamps.
        Assert.InRange((grant.ExpiresAt.ToDateTime() - grant.GrantedAt.ToDateTime()).TotalMinutes, 29.9, 30.1);
    }

    [Fact]
    public async Task A_request_for_a_missing_resource_or_beyond_its_limits_is_refused()
    {
        var requestor = await CreateUserAsync();
        var resource = await CreateResourceAsync();
        // The local function blocks on the async call to keep the checks below short.
        IActionResult Submit(string resourceId, int minutes, string? justification = "x") => Requests(requestor).SubmitRequest(new SubmitRequestBody
        {
            Items = [new RequestItemBody { ResourceId = resourceId, DurationMinutes = minutes }],
            Justification = justification,
        }, default).GetAwaiter().GetResult();

        // An unknown resource answers 404. 121 minutes exceeds the resource's 120-minute limit,
        // and 0 minutes and a missing justification are also refused with 400.
        Assert.IsType<NotFoundObjectResult>(Submit(Guid.NewGuid().ToString(), 30));
        Assert.IsType<BadRequestObjectResult>(Submit(resource.Id.ToString(), 121));
        Assert.IsType<BadRequestObjectResult>(Submit(resource.Id.ToString(), 0));
        Assert.IsType<BadRequestObjectResult>(Submit(resource.Id.ToString(), 30, justification: null));
        // Exactly 120 minutes is accepted. That request still needs approval, so no module call
        // follows.
        Assert.IsType<CreatedAtActionResult>(Submit(resource.Id.ToString(), 120));
        Assert.Empty(_modules.Calls);
    }

    [Fact]
    public async Task Approvals_count_against_the_policy_rules()
    {
        var first = await CreateUserAsync("security_admin");
        var second = await CreateUserAsync();
        var outsider = await CreateUserAsync("pam_admin");
        await using (var ctx = await _db.Tenant.CreateDbContextForTenantAsync("default"))
        {
            // The tier 5 policy needs 2 approvals. Its rules accept any security_admin and the
            // user named second.
            var policy = new WfApprovalPolicy { Id = Guid.NewGuid(), PolicyName = "tier5-two", AppliesToTier = 5, RequiredApprovals = 2 };
            ctx.WfApprovalPolicies.Add(policy);
            var roleId = ctx.PamRoles.Single(r => r.RoleCode == "security_admin").Id;
            ctx.WfApprovalPolicyRules.Add(new WfApprovalPolicyRule { PolicyId = policy.Id, ApproverType = "role", ApproverRoleId = roleId });
            ctx.WfApprovalPolicyRules.Add(new WfApprovalPolicyRule { PolicyId = policy.Id, ApproverType = "user", ApproverUserId = second.Id });
            await ctx.SaveChangesAsync();
        }
        var requestor = await CreateUserAsync("security_admin");
        var resource = await CreateResourceAsync(tier: 5);
        var requestId = await SubmitAsync(requestor, resource);
        Task<ZenneRelStatus> Approve(ActorContext actor) =>
            _workflow.ApproveRequest(new ApproveRequestRequest { Actor = actor, RequestId = requestId }, null!).ContinueWith(t => t.Result.Status);

        // No rule names the pam_admin here, and the requestor never decides their own request.
        Assert.Equal(ZenneRelStatus.PermissionDenied, await Approve(Actor(outsider, "pam_admin")));
        Assert.Equal(ZenneRelStatus.PermissionDenied, await Approve(Actor(requestor, "security_admin")));
        // The role's approver twice still counts once; the named user makes two.
        Assert.Equal(ZenneRelStatus.Ok, await Approve(Actor(first, "security_admin")));
        Assert.Equal(ZenneRelStatus.Ok, await Approve(Actor(first, "security_admin")));
        Assert.Empty(_modules.Calls);
        // The named user's approval makes two, and the grant turns active. Any approval after the
        // decision answers InvalidRequest.
        Assert.Equal(ZenneRelStatus.Ok, await Approve(Actor(second)));
        Assert.Equal(GrantStatus.Active, (await GrantOfAsync(requestor, resource)).Status);
        Assert.Equal(ZenneRelStatus.InvalidRequest, await Approve(Actor(second)));
    }

    [Fact]
    public async Task A_denied_request_grants_nothing()
    {
        var requestor = await CreateUserAsync();
        var approver = await CreateUserAsync("pam_admin");
        var resource = await CreateResourceAsync();
        var requestId = await SubmitAsync(requestor, resource);

        // Denial records the reason on the request and on its item, and never calls the module.
        var denied = await _workflow.DenyRequest(new DenyRequestRequest { Actor = Actor(approver, "pam_admin"), RequestId = requestId, DenialReason = "not now" }, null!);

        Assert.Equal(ZenneRelStatus.Ok, denied.Status);
        var request = (await _workflow.GetRequest(new GetRequestRequest { Actor = Actor(requestor), RequestId = requestId }, null!)).Request;
        Assert.Equal((RequestStatus.Denied, RequestItemStatus.Denied, "not now"), (request.Status, request.Items.Single().Status, request.Items.Single().DenialReason));
        Assert.Empty(_modules.Calls);
        // Only submission and rejection are audited for the resource.
        Assert.Equal(["REQUEST_SUBMITTED", "APPROVAL_REJECTED"], (await AuditEntriesAsync(resource)).Select(e => e.Action));
    }

    [Fact]
    public async Task A_module_failure_or_no_module_host_answers_the_module_error()
    {
        var requestor = await CreateUserAsync();
        var approver = await CreateUserAsync("pam_admin");
        var resource = await CreateResourceAsync();

        // Without a module host the approval stands but the grant is not provisioned.
        var noHost = AccessService(null);
        // A random request item id is enough here. With no module host, the grant is created but
        // marked ProvisionFailed, and the call answers ModuleError.
        var provisioned = await noHost.ProvisionAccess(new ProvisionAccessRequest
        {
            Actor = Actor(approver), RequestItemId = Guid.NewGuid().ToString(), UserId = requestor.Id.ToString(), ResourceId = resource.Id.ToString(), DurationMinutes = 30,
        }, null!);
        Assert.Equal((ZenneRelStatus.ModuleError, GrantStatus.ProvisionFailed), (provisioned.Status, provisioned.GrantStatus));

        // A module that fails to revoke leaves the grant revoke_failed; the REST API answers 500.
        await _workflow.ApproveRequest(new ApproveRequestRequest { Actor = Actor(approver, "pam_admin"), RequestId = await SubmitAsync(requestor, resource) }, null!);
        var grant = Assert.Single((await _access.ListGrants(new ListGrantsRequest { Actor = Actor(approver), UserId = requestor.Id.ToString(), FilterStatus = GrantStatus.Active }, null!)).Grants);
        _modules.Fail = true;
        // A failed module revoke answers 500 module_error and leaves the grant RevokeFailed, not
        // revoked.
        var refused = Assert.IsType<ObjectResult>(await Grants(approver).RevokeGrant(grant.GrantId));
        Assert.Equal((500, "module_error"), (refused.StatusCode, Assert.IsType<ApiError>(refused.Value).Error));
        var failed = (await _access.GetGrant(new GetGrantRequest { Actor = Actor(approver), GrantId = grant.GrantId }, null!)).Grant;
        Assert.Equal(GrantStatus.RevokeFailed, failed.Status);
    }

    [Fact]
    public async Task Expired_grants_are_revoked_and_their_sessions_closed()
    {
        var user = await CreateUserAsync();
        var resource = await CreateResourceAsync();
        var grants = new AccessRepository(_db.Tenant);
        // Grants are written directly through the repository, skipping the workflow, so their
        // expiry can be set at will.
        AccessGrant Grant(DateTime expires) => new() { Id = Guid.NewGuid(), RequestItemId = Guid.NewGuid(), UserId = user.Id, ResourceId = resource.Id, Status = "active", ExpiresAt = expires };
        var live = Grant(DateTime.UtcNow.AddHours(1));
        var expired = Grant(DateTime.UtcNow.AddMinutes(-1));
        await grants.CreateGrantAsync(live, "default", default);
        await grants.CreateGrantAsync(expired, "default", default);

        var opened = await _access.InitiateSession(new InitiateSessionRequest { Actor = Actor(user), GrantId = live.Id.ToString(), SessionType = SessionType.Ssh, ClientIp = "10.0.0.9" }, null!);
        Assert.Equal(ZenneRelStatus.Ok, opened.Status);
        // A session under an already expired grant is refused, even before the sweep marks it.
        Assert.Equal(ZenneRelStatus.PermissionDenied, (await _access.InitiateSession(new InitiateSessionRequest { Actor = Actor(user), GrantId = expired.Id.ToString(), SessionType = SessionType.Ssh }, null!)).Status);
        var listed = Assert.Single((await _access.ListActiveSessions(new ListActiveSessionsRequest { Actor = Actor(user) }, null!)).Sessions, s => s.SessionId == opened.SessionId);
        Assert.Equal((SessionType.Ssh, resource.DisplayName), (listed.SessionType, listed.ResourceDisplay));

        // The sweep revokes only the one expired grant and reports no failures. Its status becomes
        // "expired".
        var swept = await _access.RevokeExpiredGrants(new RevokeExpiredGrantsRequest { Actor = new ActorContext { TenantId = "default" } }, null!);
        Assert.Equal((1, 0), (swept.GrantsRevoked, swept.GrantsFailed));
        Assert.Equal("expired", (await grants.GetGrantAsync(expired.Id, "default", default))!.Status);

        // Revoking the live grant also closes the session opened under it.
        Assert.Equal(ZenneRelStatus.Ok, (await _access.RevokeAccess(new RevokeAccessRequest { Actor = Actor(user), GrantId = live.Id.ToString() }, null!)).Status);
        Assert.DoesNotContain((await _access.ListActiveSessions(new ListActiveSessionsRequest { Actor = Actor(user) }, null!)).Sessions, s => s.SessionId == opened.SessionId);
    }

    [Fact]
    public async Task A_portal_grant_extension_waits_among_the_pending_requests()
    {
        var user = await CreateUserAsync();
        var grant = new AccessGrant { Id = Guid.NewGuid(), RequestItemId = Guid.NewGuid(), UserId = user.Id, ResourceId = (await CreateResourceAsync()).Id, Status = "active", ExpiresAt = DateTime.UtcNow.AddHours(1) };
        await new AccessRepository(_db.Tenant).CreateGrantAsync(grant, "default", default);
        var workflowRepo = new WorkflowRepository(_db.Tenant);
        // The controller gets null! for dependencies this path never uses. The extension needs
        // only users, grants and workflow requests.
        var portal = Controller(new PortalBffController(null!, _users, new AccessRepository(_db.Tenant), workflowRepo, null!, NullLogger<PortalBffController>.Instance), user);

        var result = await portal.RequestExtension(grant.Id.ToString(), new ExtensionRequest { ExtensionMinutes = 30 }, default);

        // The extension answers 200 with the new request's id as a Guid.
        var requestId = (Guid)JsonSerializer.SerializeToElement(Assert.IsType<OkObjectResult>(result).Value).GetProperty("requestId").GetGuid();
        Assert.Contains(await workflowRepo.ListPendingRequestsAsync("default", 100, default), r => r.Id == requestId);
        // The extension is an ordinary pending request: it appears both in the repository's
        // pending list and in the approval queue.
        Assert.Contains((await _workflow.GetApprovalQueue(new GetApprovalQueueRequest { Actor = Actor(user) }, null!)).Requests, r => r.RequestId == requestId.ToString());
    }
}
