/*
 * Exercises each repository against a migrated PostgreSQL fixture by writing rows through one
 * repository method and reading them back through the others. The global repository covers
 * tenants. The tenant-scoped repositories (outbox, sessions, MFA, approvals, resources) always
 * pass the same tenant id. Rows written by one test stay in the fixture's database for later
 * tests. So assertions that demand an exact list rely on no other test in this class adding a
 * matching row.
 */
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Tests.Data;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>The repositories the services issue added, each on its main path, against PostgreSQL.</summary>
public sealed class RepositoryTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>
{
    /// <summary>
    /// Tenant id that every tenant-scoped call in this class passes. It is also the single id the
    /// single-tenant provider reports below.
    /// </summary>
    private const string Tenant = "default";

    [Fact]
    public async Task Tenants_list_and_provide_only_active_short_codes()
    {
        var repo = new TenantRepository(db.Global);
        var acme = await repo.CreateAsync(new SysTenant { ShortCode = "acme", DisplayName = "Acme", Status = "provisioning" }, default);
        await repo.CreateAsync(new SysTenant { ShortCode = "beta", DisplayName = "Beta", Status = "suspended" }, default);
        // Only the first tenant turns active. The second stays suspended, so it must drop out of
        // every active listing that follows.
        await repo.UpdateStatusAsync(acme.Id, "active", null, default);

        // The multi-tenant provider answers from the repository's active short codes, so both
        // lists match exactly. Any other active tenant in the global database would fail these
        // equalities.
        Assert.Equal(["acme"], await repo.GetActiveShortCodesAsync(default));
        Assert.Equal(["acme"], await new MultiTenantProvider(repo).GetActiveTenantIdsAsync(default));
        Assert.Equal(["default"], await new SingleTenantProvider().GetActiveTenantIdsAsync(default));
        Assert.Equal("Acme", Assert.Single(await repo.ListActiveAsync(10, 0, default)).DisplayName);
        Assert.Equal("suspended", (await repo.GetByShortCodeAsync("beta", default))!.Status);

        // The tenant fetched earlier is changed in place and saved. The fresh read by id proves
        // UpdateAsync persisted the new display name.
        acme.DisplayName = "Acme Ltd";
        await repo.UpdateAsync(acme, default);
        Assert.Equal("Acme Ltd", (await repo.GetByIdAsync(acme.Id, default))!.DisplayName);
    }

    [Fact]
    public async Task Outbox_retries_a_failed_message_until_its_retries_are_used()
    {
        var repo = new OutboxRepository(db.Tenant);
        // With MaxRetries 2, the second failure is the last one allowed. The check below expects
        // status failed with RetryCount 2.
        var msg = new OutboxMessage { MessageType = "siem_forward", PayloadJson = "{}", Status = "pending", MaxRetries = 2 };
        await repo.EnqueueAsync(msg, Tenant, default);
        Assert.Contains(await repo.GetPendingAsync(Tenant, 10, default), m => m.Id == msg.Id);

        // A message marked processing is withheld from the pending list until it is failed or
        // completed.
        await repo.MarkProcessingAsync(msg.Id, Tenant, default);
        Assert.DoesNotContain(await repo.GetPendingAsync(Tenant, 10, default), m => m.Id == msg.Id);

        // First failure: pending again, but not before its retry time.
        await repo.MarkFailedAsync(msg.Id, Tenant, "receiver down", DateTime.UtcNow.AddMinutes(5), default);
        // Even though the message is pending again, a retry time five minutes ahead still keeps it
        // out of GetPendingAsync.
        Assert.DoesNotContain(await repo.GetPendingAsync(Tenant, 10, default), m => m.Id == msg.Id);
        // This second failure has a retry time already in the past. RetryCount now reaches
        // MaxRetries (2 of 2), so the message is stored as failed rather than pending.
        await repo.MarkFailedAsync(msg.Id, Tenant, "receiver down", DateTime.UtcNow.AddSeconds(-1), default);

        // Reads the row through a fresh tenant context, because status, retry count and last error
        // are not exposed by the repository's pending query.
        await using var ctx = await db.Tenant.CreateDbContextForTenantAsync(Tenant);
        var stored = ctx.OutboxMessages.Single(m => m.Id == msg.Id);
        Assert.Equal(("failed", 2, "receiver down"), (stored.Status, stored.RetryCount, stored.LastError));

        var done = new OutboxMessage { MessageType = "revoke_expired_grant", Status = "pending", MaxRetries = 3 };
        await repo.EnqueueAsync(done, Tenant, default);
        // A completed message never shows up as pending again.
        await repo.MarkCompletedAsync(done.Id, Tenant, default);
        Assert.DoesNotContain(await repo.GetPendingAsync(Tenant, 10, default), m => m.Id == done.Id);
    }

    [Fact]
    public async Task Sessions_and_recordings_are_found_by_grant_session_and_path()
    {
        var repo = new SessionRepository(db.Tenant);
        var grantId = Guid.NewGuid();
        var open = new AccessSession { GrantId = grantId, UserId = Guid.NewGuid(), ResourceId = Guid.NewGuid(), SessionType = "ssh", Status = "active" };
        // Both sessions share one grant, user and resource, and differ only in status. This is
        // what the active-session filter must tell apart.
        var closed = new AccessSession { GrantId = grantId, UserId = open.UserId, ResourceId = open.ResourceId, SessionType = "ssh", Status = "terminated" };
        await repo.CreateSessionAsync(open, Tenant, default);
        await repo.CreateSessionAsync(closed, Tenant, default);
        var recording = new SessionRecording { AccessSessionId = open.Id, RecordingType = "ssh", FilePath = "/rec/node1/a.cast", PurgeAfter = DateTime.UtcNow.AddDays(90) };
        await repo.CreateRecordingAsync(recording, Tenant, default);

        // Only sessions with status active are listed for a grant; the terminated one is left out.
        Assert.Equal([open.Id], (await repo.ListActiveSessionsForGrantAsync(grantId, Tenant, default)).Select(s => s.Id));
        Assert.Equal(recording.Id, (await repo.GetRecordingBySessionIdAsync(open.Id, Tenant, default))!.Id);
        // A recording is reached by grant through its session's GrantId, even though the recording
        // itself stores only AccessSessionId.
        Assert.Equal([recording.Id], (await repo.ListRecordingsByGrantAsync(grantId, Tenant, 10, 0, default)).Select(r => r.Id));
        // Matching is by path prefix: "/rec/node1/a.cast" starts with "/rec/node1/" but not with
        // "/rec/node2/".
        Assert.Single(await repo.ListRecordingsByPathPrefixAsync(Tenant, "/rec/node1/", default));
        Assert.Empty(await repo.ListRecordingsByPathPrefixAsync(Tenant, "/rec/node2/", default));

        // Terminating the last active session through UpdateSessionAsync empties the grant's
        // active list.
        open.Status = "terminated";
        await repo.UpdateSessionAsync(open, Tenant, default);
        Assert.Empty(await repo.ListActiveSessionsForGrantAsync(grantId, Tenant, default));
    }

    [Fact]
    public async Task Mfa_methods_count_as_verified_once_marked_and_vanish_when_deleted()
    {
        var repo = new MfaRepository(db.Tenant);
        var userId = Guid.NewGuid();
        // A new method is active but not yet verified. SecretEnc holds a placeholder the
        // repository never reads.
        var totp = new PamMfaMethod { UserId = userId, MethodType = "totp", DisplayName = "phone", SecretEnc = "x" };
        await repo.CreateMfaMethodAsync(totp, Tenant, default);

        Assert.Single(await repo.GetActiveMfaMethodsAsync(userId, Tenant, default));
        Assert.Empty(await repo.GetVerifiedMfaMethodsAsync(userId, Tenant, default));
        Assert.True(await repo.MarkVerifiedAsync(totp.Id, Tenant, default));
        Assert.Single(await repo.GetVerifiedMfaMethodsAsync(userId, Tenant, default));
        // The lookup is keyed by method id and owning user together. The right id with another
        // user's id yields null.
        Assert.Null(await repo.GetMfaMethodAsync(totp.Id, Guid.NewGuid(), Tenant, default));

        // Soft delete also checks the owner. A stranger's id returns false and leaves the method
        // in place.
        Assert.False(await repo.SoftDeleteAsync(totp.Id, Guid.NewGuid(), Tenant, default));
        Assert.True(await repo.SoftDeleteAsync(totp.Id, userId, Tenant, default));
        Assert.Empty(await repo.GetActiveMfaMethodsAsync(userId, Tenant, default));
        // After deletion, MarkVerifiedAsync finds no active method and returns false.
        Assert.False(await repo.MarkVerifiedAsync(totp.Id, Tenant, default));
    }

    [Fact]
    public async Task Approvals_count_decisions_and_list_pending_requests()
    {
        var repo = new ApprovalRepository(db.Tenant);
        var request = new WfRequest { RequestNumber = "REQ-1", RequestorId = Guid.NewGuid(), Status = "pending", SubmittedAt = DateTime.UtcNow };
        // Requests are inserted through a raw context because the approval repository only writes
        // approvals, not requests.
        await using (var ctx = await db.Tenant.CreateDbContextForTenantAsync(Tenant))
        {
            ctx.WfRequests.Add(request);
            // REQ-2 is already approved, so it must not appear among the pending requests.
            ctx.WfRequests.Add(new WfRequest { RequestNumber = "REQ-2", RequestorId = request.RequestorId, Status = "approved" });
            await ctx.SaveChangesAsync();
        }
        await repo.CreateApprovalAsync(new WfApproval { RequestId = request.Id, Decision = "approved", ApproverId = Guid.NewGuid(), DecidedAt = DateTime.UtcNow }, Tenant, default);
        await repo.CreateApprovalAsync(new WfApproval { RequestId = request.Id, Decision = "rejected", ApproverId = Guid.NewGuid(), DecidedAt = DateTime.UtcNow }, Tenant, default);

        // One approval and one rejection on the same request: only the decision "approved" is
        // counted, giving 1, while both rows are listed.
        Assert.Equal(1, await repo.GetApprovedCountAsync(request.Id, Tenant, default));
        Assert.Equal(2, (await repo.GetApprovalsForRequestAsync(request.Id, Tenant, default)).Count);
        // Exact equality means no other pending request may exist in this fixture's tenant
        // database.
        Assert.Equal(["REQ-1"], (await repo.GetPendingRequestsAsync(Tenant, 10, 0, default)).Select(r => r.RequestNumber));
    }

    [Fact]
    public async Task Soft_deleted_resources_are_filtered_out()
    {
        var repo = new ResourceRepository(db.Tenant);
        var resource = new ResResource { DisplayName = "db01", ResourceType = "database", ModuleId = "sample", ConnectionTarget = "db01:5432" };
        await repo.CreateResourceAsync(resource, Tenant, default);
        Assert.NotNull(await repo.GetResourceAsync(resource.Id, Tenant, default));

        // Soft deletion returns true and hides the row from both the single get and the paged
        // list, which is called here with a null filter, 100 rows and offset 0.
        Assert.True(await repo.SoftDeleteResourceAsync(resource.Id, Tenant, default));

        Assert.Null(await repo.GetResourceAsync(resource.Id, Tenant, default));
        Assert.DoesNotContain(await repo.ListResourcesAsync(Tenant, null, 100, 0, default), r => r.Id == resource.Id);
    }
}
