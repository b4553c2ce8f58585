/*
 * Runs the life of an access request. Submission validates every item against its resource and a
 * policy decision, stores the request with its items, audits each item, and grants the
 * auto-approved items at once. Approvers then approve or deny pending items. Each decision is
 * stored as an approval record and audited, and an item becomes approved once enough distinct
 * permitted approvers have approved it. Granting goes through the access service's provisioning
 * call. After every decision the request's overall status is recomputed from all its items, and
 * reads build summaries that load each request's items and their resources.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.V1;

using static Privetec.ZenneRel.Services.GrpcCallHelpers;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Access requests: submission (each item checked against its resource and decided by the approval
/// policy), the requestor's view and cancel, and the approvers' queue and decisions. A request awaits
/// its decision as "pending"; an item is granted through <see cref="AccessServiceImpl"/> as soon as the
/// policy auto-approves it or enough approvers named by the policy's rules have approved it. The REST
/// API calls it with a null <see cref="ServerCallContext"/>.
/// </summary>
public sealed class WorkflowServiceImpl(
    IWorkflowRepository workflow,
    IApprovalRepository approvals,
    IResourceRepository resources,
    PolicyEvaluationEngine policy,
    RiskScoringService risk,
    AccessServiceImpl access,
    IAuditWriter audit,
    ILogger<WorkflowServiceImpl> logger) : WorkflowService.WorkflowServiceBase
{
    /// <summary>
    /// Role that may decide items whose policy has no approval rules; see MayDecide.
    /// </summary>
    private const string AdminRole = "pam_admin";

    /// <summary>
    /// Files the request when every resource exists and each duration fits the resource's maximum
    /// session; the items the policy auto-approves are granted at once.
    /// </summary>
    public override async Task<SubmitRequestResponse> SubmitRequest(SubmitRequestRequest request, ServerCallContext context)
    {
        // With no call context the token is default, so REST-initiated calls cannot be cancelled.
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // Requires an actor whose UserId is a GUID and at least one item. The tenant is resolved
        // before this check.
        if (request.Actor is null || !Guid.TryParse(request.Actor.UserId, out var requestorId) || request.Items.Count == 0)
            return new SubmitRequestResponse { Status = ZenneRelStatus.InvalidRequest };

        var now = DateTime.UtcNow;
        var items = new List<WfRequestItem>();
        var names = new Dictionary<Guid, string>();
        // Items are checked one by one and the first failure returns at once, before anything is
        // stored, so a request is filed whole or not at all.
        foreach (var input in request.Items)
        {
            // A resource id that is not a GUID is treated like a missing resource and reports
            // NotFound, as does an inactive resource.
            var resource = Guid.TryParse(input.ResourceId, out var resourceId) ? await resources.GetResourceAsync(resourceId, tenantId, ct) : null;
            if (resource is null || !resource.IsActive)
                return new SubmitRequestResponse { Status = ZenneRelStatus.NotFound };
            // The duration must lie in 1..MaxSessionMinutes: with a maximum of 60, 60 passes and
            // both 0 and 61 fail. Justification is one field for the whole request, required when
            // any item's resource demands it.
            if (input.DurationMinutes <= 0 || input.DurationMinutes > resource.MaxSessionMinutes
                || (resource.RequireJustification && string.IsNullOrWhiteSpace(request.Justification)))
                return new SubmitRequestResponse { Status = ZenneRelStatus.InvalidRequest };

            // The policy is evaluated for the submitting actor. The risk score computed next feeds
            // only the log line below.
            var decision = await policy.EvaluateAsync(resource, input.DurationMinutes, request.Actor, tenantId, ct);
            var score = await risk.ScoreAsync(new RiskScoringContext
            {
                RequestorId = requestorId,
                ResourceName = resource.DisplayName,
                ResourceCriticalityTier = resource.CriticalityTier,
                DurationMinutes = input.DurationMinutes,
                Justification = request.Justification,
                RequestedAt = now,
            }, ct);
            // Display names are kept for the audit rows written after the request is stored.
            names[resource.Id] = resource.DisplayName;
            logger.LogInformation("Access to {Resource} for {Minutes} min: {Decision} ({Reason}), risk {Score} ({Level}).",
                resource.DisplayName, input.DurationMinutes, decision.Decision, decision.Reason, score.Score, score.Level);
            // Only an AutoApprove decision marks the item approved; every other decision leaves it
            // pending for approvers.
            items.Add(new WfRequestItem
            {
                Id = Guid.NewGuid(),
                ResourceId = resource.Id,
                DurationMinutes = input.DurationMinutes,
                Status = decision.Decision == PolicyDecision.AutoApprove ? "approved" : "pending",
            });
        }

        var id = Guid.NewGuid();
        // Items here are only approved or pending, so this is "approved" when all were
        // auto-approved and null otherwise, in which case the request is stored as pending with no
        // DecisionAt.
        var decided = DecidedStatus(items);
        // RequestNumber takes the first eight hex digits of the id in upper case, so id
        // 3f2a9c1e-... gives REQ3F2A9C1E. RequestedDurationMinutes is the longest item: items of
        // 30 and 90 minutes give 90.
        var wfRequest = new WfRequest
        {
            Id = id,
            RequestNumber = "REQ" + id.ToString("N")[..8].ToUpperInvariant(),
            RequestorId = requestorId,
            Status = decided ?? "pending",
            Justification = request.Justification,
            ItsmTicketRef = string.IsNullOrEmpty(request.ItsmTicketRef) ? null : request.ItsmTicketRef,
            RequestedDurationMinutes = items.Max(i => i.DurationMinutes),
            RequestedStartAt = request.RequestedStartAt?.ToDateTime(),
            SubmittedAt = now,
            DecisionAt = decided is null ? null : now,
        };
        // The request and its items are stored before auditing and provisioning, so every grant is
        // linked to an item that already exists.
        await workflow.CreateRequestAsync(wfRequest, items, tenantId, ct);
        logger.LogInformation("Request {RequestNumber} submitted by {UserId}: {Status}.", wfRequest.RequestNumber, requestorId, wfRequest.Status);
        // One audit row is written per item, using the display name kept in the loop above.
        foreach (var item in items)
            await audit.WriteAuditAsync(tenantId, "access_request", "REQUEST_SUBMITTED", ActorDisplay(request.Actor), "success", requestorId,
                item.ResourceId, names[item.ResourceId], detail: $"{wfRequest.RequestNumber}: {item.DurationMinutes} min", ct: ct);

        var status = ZenneRelStatus.Ok;
        // A failed grant does not undo the submission: the request stays stored as approved, and
        // the response reports ModuleError together with the request's id and number.
        foreach (var item in items.Where(i => i.Status == "approved"))
            if (await ProvisionAsync(wfRequest, item, request.Actor, tenantId, context) != ZenneRelStatus.Ok)
                status = ZenneRelStatus.ModuleError;

        return new SubmitRequestResponse
        {
            Status = status,
            RequestId = wfRequest.Id.ToString(),
            RequestNumber = wfRequest.RequestNumber,
            RequestStatus = ParseStatus<RequestStatus>(wfRequest.Status),
        };
    }

    public override async Task<GetRequestResponse> GetRequest(GetRequestRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // An id that does not parse is reported as NotFound, not InvalidRequest.
        var wfRequest = Guid.TryParse(request.RequestId, out var requestId) ? await workflow.GetRequestWithItemsAsync(requestId, tenantId, ct) : null;
        return wfRequest is null
            ? new GetRequestResponse { Status = ZenneRelStatus.NotFound }
            : new GetRequestResponse { Status = ZenneRelStatus.Ok, Request = await SummaryAsync(wfRequest, tenantId, ct) };
    }

    public override async Task<ListRequestsResponse> ListRequests(ListRequestsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        Guid? requestorId = Guid.TryParse(request.RequestorId, out var r) ? r : null;
        // An empty RequestorId means no requestor filter; a non-empty one that is not a GUID is
        // rejected.
        if (requestorId is null && request.RequestorId.Length > 0)
            return new ListRequestsResponse { Status = ZenneRelStatus.InvalidRequest };
        // The lower-cased enum name is the stored status, so Pending filters on "pending";
        // Unspecified means no filter.
        var status = request.FilterStatus == RequestStatus.Unspecified ? null : request.FilterStatus.ToString().ToLowerInvariant();

        var (pageSize, offset) = PageOf(request.Page);
        var list = await workflow.ListRequestsAsync(tenantId, status, requestorId, pageSize, offset, ct);
        var response = new ListRequestsResponse { Status = ZenneRelStatus.Ok, Page = NextPage(list.Count, pageSize, offset) };
        // Each summary loads that request's items and their resources, so every request on a page
        // costs further reads.
        foreach (var wfRequest in list)
            response.Requests.Add(await SummaryAsync(wfRequest, tenantId, ct));
        return response;
    }

    /// <summary>Withdraws a request still awaiting its decision; a decided request stays as it is.</summary>
    public override async Task<CancelRequestResponse> CancelRequest(CancelRequestRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var wfRequest = Guid.TryParse(request.RequestId, out var requestId) ? await workflow.GetRequestAsync(requestId, tenantId, ct) : null;
        if (wfRequest is null)
            return new CancelRequestResponse { Status = ZenneRelStatus.NotFound };
        // Only undecided requests can be cancelled; approved, denied, partial and already
        // cancelled requests return InvalidRequest.
        if (wfRequest.Status is not ("draft" or "submitted" or "pending"))
            return new CancelRequestResponse { Status = ZenneRelStatus.InvalidRequest };

        // Only the request's status is set here; no item is decided, so SettleAsync is not
        // involved.
        await workflow.UpdateRequestStatusAsync(requestId, "cancelled", DateTime.UtcNow, tenantId, ct);
        return new CancelRequestResponse { Status = ZenneRelStatus.Ok };
    }

    /// <summary>
    /// Records the approver's approval of the item (or of every pending item); an item the policy's
    /// required number of approvers have approved is granted.
    /// </summary>
    public override async Task<ApproveRequestResponse> ApproveRequest(ApproveRequestRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // DecidableItemsAsync performs every check, and a non-Ok status returns before any
        // approval is written.
        var (status, wfRequest, items) = await DecidableItemsAsync(request.Actor, request.RequestId, request.RequestItemId, tenantId, ct);
        if (status != ZenneRelStatus.Ok)
            return new ApproveRequestResponse { Status = status };

        // Cannot throw here: DecidableItemsAsync would not have returned Ok if UserId were not a
        // GUID.
        var approverId = Guid.Parse(request.Actor.UserId);
        // Earlier approvals are loaded once for the whole request. Approvals written in the loop
        // below each belong to a different item, so the list does not need reloading.
        var given = await approvals.GetApprovalsForRequestAsync(wfRequest!.Id, tenantId, ct);
        foreach (var (item, evaluation, resource) in items)
        {
            // Every call leaves an approval record and an audit row, even when the item does not
            // yet reach its required count.
            await approvals.CreateApprovalAsync(new WfApproval
            {
                Id = Guid.NewGuid(),
                RequestId = wfRequest.Id,
                RequestItemId = item.Id,
                Decision = "approved",
                ApproverId = approverId,
                Comments = string.IsNullOrEmpty(request.Comments) ? null : request.Comments,
                DurationOverrideMinutes = request.DurationOverrideMinutes > 0 ? request.DurationOverrideMinutes : null,
                DecidedAt = DateTime.UtcNow,
            }, tenantId, ct);
            await audit.WriteAuditAsync(tenantId, "approval", "APPROVAL_GRANTED", ActorDisplay(request.Actor), "success", approverId,
                item.ResourceId, resource.DisplayName, detail: wfRequest.RequestNumber, ct: ct);

            // Each approver counts once towards the number the policy requires.
            var approvers = given.Where(a => a.RequestItemId == item.Id && a.Decision == "approved")
                .Select(a => a.ApproverId).Append(approverId).Distinct().Count();
            // A missing or zero RequiredApprovals counts as one. With two required, an earlier
            // approval by A plus this one by B gives 2 and the item is approved; A approving again
            // still counts 1, so the item stays pending.
            if (approvers < Math.Max(evaluation.Policy?.RequiredApprovals ?? 1, 1))
                continue;

            item.Status = "approved";
            // A positive override changes the item's duration only when this approval completes
            // the item; otherwise it is kept only on the approval record.
            if (request.DurationOverrideMinutes > 0)
                item.DurationMinutes = request.DurationOverrideMinutes;
            await workflow.UpdateRequestItemAsync(item, tenantId, ct);
            // A failed grant sets the response to ModuleError, but the item stays approved and the
            // remaining items are still processed.
            if (await ProvisionAsync(wfRequest, item, request.Actor, tenantId, context) != ZenneRelStatus.Ok)
                status = ZenneRelStatus.ModuleError;
        }
        // Recomputes the request's status after all items, so the approval that completes the last
        // pending item decides the request.
        await SettleAsync(wfRequest, tenantId, ct);
        return new ApproveRequestResponse { Status = status };
    }

    /// <summary>Denies the item (or every pending item): one approver's denial decides it.</summary>
    public override async Task<DenyRequestResponse> DenyRequest(DenyRequestRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var (status, wfRequest, items) = await DecidableItemsAsync(request.Actor, request.RequestId, request.RequestItemId, tenantId, ct);
        if (status != ZenneRelStatus.Ok)
            return new DenyRequestResponse { Status = status };

        // The parse is assured because DecidableItemsAsync returned Ok.
        var approverId = Guid.Parse(request.Actor.UserId);
        // An empty reason is stored as null, and the audit detail then ends after the colon.
        var reason = string.IsNullOrEmpty(request.DenialReason) ? null : request.DenialReason;
        // A single denial decides each selected item, whatever number of approvals the policy
        // requires.
        foreach (var (item, _, resource) in items)
        {
            await approvals.CreateApprovalAsync(new WfApproval
            {
                Id = Guid.NewGuid(),
                RequestId = wfRequest!.Id,
                RequestItemId = item.Id,
                Decision = "rejected",
                ApproverId = approverId,
                Comments = reason,
                DecidedAt = DateTime.UtcNow,
            }, tenantId, ct);
            await audit.WriteAuditAsync(tenantId, "approval", "APPROVAL_REJECTED", ActorDisplay(request.Actor), "success", approverId,
                item.ResourceId, resource.DisplayName, detail: $"{wfRequest.RequestNumber}: {reason}", ct: ct);
            item.Status = "denied";
            item.DenialReason = reason;
            await workflow.UpdateRequestItemAsync(item, tenantId, ct);
        }
        // While items remain pending the request stays pending. Otherwise all-denied gives denied,
        // and a mix with approved items gives partial.
        await SettleAsync(wfRequest!, tenantId, ct);
        return new DenyRequestResponse { Status = ZenneRelStatus.Ok };
    }

    /// <summary>The requests awaiting a decision, oldest first.</summary>
    public override async Task<GetApprovalQueueResponse> GetApprovalQueue(GetApprovalQueueRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var (pageSize, offset) = PageOf(request.Page);
        // Paging and summaries work as in ListRequests, but the queue is read from the approval
        // repository.
        var list = await approvals.GetPendingRequestsAsync(tenantId, pageSize, offset, ct);
        var response = new GetApprovalQueueResponse { Status = ZenneRelStatus.Ok, Page = NextPage(list.Count, pageSize, offset) };
        foreach (var wfRequest in list)
            response.Requests.Add(await SummaryAsync(wfRequest, tenantId, ct));
        return response;
    }

    // ── Helpers ─────────────────────────────────────────────────────────────

    /// <summary>The stored statuses are the contract's names in lower case ("pending", "approved", ...).</summary>
    private static T ParseStatus<T>(string status) where T : struct, System.Enum =>
        System.Enum.TryParse<T>(status, ignoreCase: true, out var value) ? value : default;

    /// <summary>With no item pending: approved, denied, or partial when both; null while any is pending.</summary>
    private static string? DecidedStatus(IEnumerable<WfRequestItem> items)
    {
        // An empty list contains no pending item and All holds for it, so it yields approved.
        // Approved plus denied gives partial, and approved plus pending gives null.
        var statuses = items.Select(i => i.Status).ToList();
        return statuses.Contains("pending") ? null
            : statuses.All(s => s == "approved") ? "approved"
            : statuses.All(s => s == "denied") ? "denied"
            : "partial";
    }

    /// <summary>Decides the request once its last pending item is decided.</summary>
    private async Task SettleAsync(WfRequest wfRequest, string tenantId, CancellationToken ct)
    {
        // Items are reloaded from the store, so the updates just written decide the status. While
        // any item is pending, nothing is written.
        if (DecidedStatus(await workflow.GetRequestItemsAsync(wfRequest.Id, tenantId, ct)) is { } status)
            await workflow.UpdateRequestStatusAsync(wfRequest.Id, status, DateTime.UtcNow, tenantId, ct);
    }

    /// <summary>
    /// The pending items of a pending request (the one named, or all) with the policy that governs
    /// each, when the actor may decide every one of them. The requestor never decides their own request.
    /// </summary>
    private async Task<(ZenneRelStatus Status, WfRequest? Request, List<(WfRequestItem Item, PolicyEvaluationResult Policy, ResResource Resource)> Items)> DecidableItemsAsync(
        ActorContext? actor, string requestIdText, string itemIdText, string tenantId, CancellationToken ct)
    {
        // The checks, in order, give InvalidRequest for malformed ids, NotFound for an unknown
        // request, InvalidRequest for a request no longer pending, and PermissionDenied when the
        // approver is the requestor.
        if (actor is null || !Guid.TryParse(actor.UserId, out var approverId) || !Guid.TryParse(requestIdText, out var requestId))
            return (ZenneRelStatus.InvalidRequest, null, []);
        var wfRequest = await workflow.GetRequestAsync(requestId, tenantId, ct);
        if (wfRequest is null)
            return (ZenneRelStatus.NotFound, null, []);
        if (wfRequest.Status != "pending")
            return (ZenneRelStatus.InvalidRequest, wfRequest, []);
        if (wfRequest.RequestorId == approverId)
            return (ZenneRelStatus.PermissionDenied, wfRequest, []);

        // An empty item id selects every pending item. Otherwise the text must equal the GUID's
        // lower-case hyphenated form; any other form, or an item already decided, gives NotFound.
        var items = (await workflow.GetRequestItemsAsync(requestId, tenantId, ct))
            .Where(i => i.Status == "pending" && (itemIdText.Length == 0 || i.Id.ToString() == itemIdText)).ToList();
        if (items.Count == 0)
            return (ZenneRelStatus.NotFound, wfRequest, []);

        // The policy as it applies to the requestor, whose own roles did not auto-approve the item.
        var requestor = new ActorContext { TenantId = tenantId, UserId = wfRequest.RequestorId.ToString() };
        var decidable = new List<(WfRequestItem, PolicyEvaluationResult, ResResource)>();
        // All or nothing: one item whose resource is missing, or whose policy does not name this
        // approver, fails the whole call before any approval is written.
        foreach (var item in items)
        {
            var resource = await resources.GetResourceAsync(item.ResourceId, tenantId, ct);
            if (resource is null)
                return (ZenneRelStatus.NotFound, wfRequest, []);
            // The policy is evaluated again at decision time, so the rules in force now decide who
            // may approve, not the rules at submission.
            var evaluation = await policy.EvaluateAsync(resource, item.DurationMinutes, requestor, tenantId, ct);
            if (!MayDecide(actor, approverId, evaluation.Rules))
                return (ZenneRelStatus.PermissionDenied, wfRequest, []);
            decidable.Add((item, evaluation, resource));
        }
        return (ZenneRelStatus.Ok, wfRequest, decidable);
    }

    /// <summary>
    /// An approver a rule of the policy names, by user or by role, may decide; where the policy has
    /// no rules, a pam_admin.
    /// </summary>
    private static bool MayDecide(ActorContext actor, Guid approverId, IReadOnlyList<WfApprovalPolicyRule>? rules) =>
        rules is { Count: > 0 }
            ? rules.Any(r => r.ApproverType == "user"
                ? r.ApproverUserId == approverId
                : r.ApproverRole is not null && actor.Roles.Contains(r.ApproverRole.RoleCode))
            : actor.Roles.Contains(AdminRole);

    /// <summary>Grants the approved item to the requestor and links the grant to it.</summary>
    private async Task<ZenneRelStatus> ProvisionAsync(
        WfRequest wfRequest, WfRequestItem item, ActorContext actor, string tenantId, ServerCallContext? context)
    {
        // The requestor receives the grant; the deciding or submitting actor is passed along as
        // the one acting.
        var response = await access.ProvisionAccess(new ProvisionAccessRequest
        {
            Actor = actor,
            RequestItemId = item.Id.ToString(),
            UserId = wfRequest.RequestorId.ToString(),
            ResourceId = item.ResourceId.ToString(),
            DurationMinutes = item.DurationMinutes,
        }, context!);
        // The grant is linked to the item only when the response carries a grant id that parses as
        // a GUID; the status is returned either way.
        if (Guid.TryParse(response.GrantId, out var grantId))
        {
            item.GrantId = grantId;
            await workflow.UpdateRequestItemAsync(item, tenantId, context?.CancellationToken ?? default);
        }
        return response.Status;
    }

    private async Task<RequestSummary> SummaryAsync(WfRequest wfRequest, string tenantId, CancellationToken ct)
    {
        // Protobuf string fields reject null, so a missing requestor name or justification becomes
        // an empty string.
        var summary = new RequestSummary
        {
            RequestId = wfRequest.Id.ToString(),
            RequestNumber = wfRequest.RequestNumber,
            RequestorId = wfRequest.RequestorId.ToString(),
            RequestorDisplay = wfRequest.Requestor?.DisplayName ?? string.Empty,
            Status = ParseStatus<RequestStatus>(wfRequest.Status),
            Justification = wfRequest.Justification ?? string.Empty,
            SubmittedAt = Time(wfRequest.SubmittedAt),
            DecisionAt = Time(wfRequest.DecisionAt),
        };
        foreach (var item in await workflow.GetRequestItemsAsync(wfRequest.Id, tenantId, ct))
        {
            // A resource that no longer exists leaves ResourceDisplay empty instead of failing the
            // summary.
            var resource = await resources.GetResourceAsync(item.ResourceId, tenantId, ct);
            summary.Items.Add(new RequestItemSummary
            {
                ItemId = item.Id.ToString(),
                ResourceId = item.ResourceId.ToString(),
                ResourceDisplay = resource?.DisplayName ?? string.Empty,
                Status = ParseStatus<RequestItemStatus>(item.Status),
                DurationMinutes = item.DurationMinutes,
                GrantId = item.GrantId?.ToString() ?? string.Empty,
                DenialReason = item.DenialReason ?? string.Empty,
            });
        }
        return summary;
    }
}
