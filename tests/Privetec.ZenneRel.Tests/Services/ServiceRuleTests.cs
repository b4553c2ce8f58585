/*
 * Checks the decision rules the services rest on, mostly without a database. It covers policy
 * evaluation and the order of its branches, the rule-based risk score, single-use pre-auth tokens,
 * ordering of licence tiers, leader election with read-only mode, and break-glass logins. Only the
 * policy engine and the break-glass audit trail touch the migrated PostgreSQL fixture. The policy
 * engine reads approval policies from it. Break-glass activation writes a security log entry to
 * it. The cluster test builds both nodes on one in-memory cache, so the nodes compete for a single
 * leadership lease.
 */
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>The rules the jobs rest on: policy evaluation, risk score, pre-auth tokens, licence tiers,
/// cluster safety and break-glass logins.</summary>
public sealed class ServiceRuleTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>
{
    [Fact]
    public async Task Policy_engine_takes_its_branches_in_order()
    {
        // The engine takes its approval policies from the tenant database through the approval
        // repository. Policies added later in this test therefore change its answers.
        var engine = new PolicyEvaluationEngine(new ApprovalRepository(db.Tenant), NullLogger<PolicyEvaluationEngine>.Instance);
        var user = new ActorContext { UserId = Guid.NewGuid().ToString() };
        var admin = new ActorContext { UserId = user.UserId, Roles = { "pam_admin" } };
        // Every resource gets a fresh id, so no evaluation can hit state left by another one.
        ResResource Resource(short tier, bool autoFlag = false) => new() { Id = Guid.NewGuid(), CriticalityTier = tier, AllowAutoApprove = autoFlag };
        // Returns only decision and reason, so each branch is checked as one tuple.
        async Task<(PolicyDecision, string)> Eval(ResResource r, int minutes, ActorContext actor)
        {
            var result = await engine.EvaluateAsync(r, minutes, actor, "default", default);
            return (result.Decision, result.Reason);
        }

        // The pam_admin role wins first: even tier 1 with 600 minutes is auto-approved with reason
        // user_role.
        Assert.Equal((PolicyDecision.AutoApprove, "user_role"), await Eval(Resource(1), 600, admin));
        // Tier 1 for a plain user needs approval, even for 30 minutes.
        Assert.Equal((PolicyDecision.RequiresApproval, "resource_criticality_tier"), await Eval(Resource(1), 30, user));
        // 241 minutes on tier 3 is refused as duration_exceeds, while 240 passes on the next line.
        // So 240 is the longest duration that escapes this branch.
        Assert.Equal((PolicyDecision.RequiresApproval, "duration_exceeds"), await Eval(Resource(3), 241, user));
        // AllowAutoApprove on a tier 3 resource auto-approves with reason always_approve.
        Assert.Equal((PolicyDecision.AutoApprove, "always_approve"), await Eval(Resource(3, autoFlag: true), 240, user));
        // Without the flag, tier 3 falls through to the criticality branch.
        Assert.Equal((PolicyDecision.RequiresApproval, "resource_criticality_tier"), await Eval(Resource(3), 60, user));

        // Tier 3 gets a policy that needs approval, then one that auto-approves, which wins.
        await using (var ctx = await db.Tenant.CreateDbContextForTenantAsync("default"))
        {
            ctx.WfApprovalPolicies.Add(new WfApprovalPolicy { PolicyName = "tier3", AppliesToTier = 3 });
            await ctx.SaveChangesAsync();
        }
        // Once a matching tier 3 policy without AutoApprove exists, the flagged resource needs
        // approval. The reason still reads always_approve.
        Assert.Equal((PolicyDecision.RequiresApproval, "always_approve"), await Eval(Resource(3, autoFlag: true), 60, user));
        await using (var ctx = await db.Tenant.CreateDbContextForTenantAsync("default"))
        {
            ctx.WfApprovalPolicies.Add(new WfApprovalPolicy { PolicyName = "tier3-auto", AppliesToTier = 3, AutoApprove = true });
            await ctx.SaveChangesAsync();
        }
        // Two tier 3 policies now match, and the auto-approving one is the one returned in Policy,
        // with an auto-approve decision.
        var auto = await engine.EvaluateAsync(Resource(3), 60, user, "default", default);
        Assert.Equal((PolicyDecision.AutoApprove, "tier3-auto"), (auto.Decision, auto.Policy!.PolicyName));
    }

    [Fact]
    public async Task Risk_score_adds_up_its_factors_and_levels()
    {
        // The quiet context has tier 3, 30 minutes, a justification and a mid-morning time. It
        // scores 5, level low.
        var quiet = new RiskScoringContext { ResourceCriticalityTier = 3, DurationMinutes = 30, Justification = "patching", RequestedAt = new DateTime(2026, 1, 5, 10, 0, 0) };
        // The risky context triggers every factor. It has tier 1, 300 minutes, a late-evening
        // time, first access, and a justification of only whitespace, which still counts as none.
        var risky = new RiskScoringContext
        {
            ResourceCriticalityTier = 1, DurationMinutes = 300, Justification = " ", IsFirstTimeAccess = true,
            RequestedAt = new DateTime(2026, 1, 5, 22, 0, 0),
        };
        var scorer = new RiskScoringService(NullLogger<RiskScoringService>.Instance);

        var low = await scorer.ScoreAsync(quiet, default);
        var high = await scorer.ScoreAsync(risky, default);

        Assert.Equal((5, "low"), (low.Score, low.Level));
        // The scorer is built with only a logger and reports AiUsed false, so 90 comes from the
        // rules alone.
        Assert.Equal((90, "high", false), (high.Score, high.Level, high.AiUsed));
        // Factors come back in a fixed order, which the equality checks exactly.
        Assert.Equal(["tier_1_resource", "long_duration", "outside_business_hours", "first_time_access", "no_justification"], high.Factors);
        // The static rule sum can be called without the async path. Tier 2, 121 minutes and an
        // early-morning time with a justification give 40.
        Assert.Equal(40, RiskScoringService.ComputeRuleBasedScore(new RiskScoringContext { ResourceCriticalityTier = 2, DurationMinutes = 121, Justification = "x", RequestedAt = new DateTime(2026, 1, 5, 7, 0, 0) }));
    }

    [Fact]
    public async Task PreAuth_token_is_consumed_once_and_not_after_expiry()
    {
        // Tokens live only in this in-memory cache, which both stores below share.
        var cache = new InMemoryCacheProvider();
        var store = new PreAuthStore(cache, new AuthConfig(), NullLogger<PreAuthStore>.Instance);
        var userId = Guid.NewGuid();

        var token = await store.IssueAsync(userId, "default", "10.1.1.1");
        var entry = await store.ConsumeAsync(token);
        Assert.Equal((userId, "default", "10.1.1.1"), (entry!.UserId, entry.TenantId, entry.IpAddress));
        // Consuming removes the token, so a second consume of the same token returns null.
        Assert.Null(await store.ConsumeAsync(token));
        Assert.Null(await store.ConsumeAsync("unknown"));

        // With a lifetime of 0 minutes, a freshly issued token has already expired when it is
        // consumed.
        var expired = new PreAuthStore(cache, new AuthConfig { PreAuthTokenExpiryMinutes = 0 }, NullLogger<PreAuthStore>.Instance);
        Assert.Null(await expired.ConsumeAsync(await expired.IssueAsync(userId, "default", "10.1.1.1")));
    }

    [Fact]
    public void License_feature_map_orders_the_tiers()
    {
        Assert.Equal(LicenseTier.Enterprise, LicenseFeatureMap.RequiredTierFor("HA_CLUSTERING"));
        // An unknown feature needs Unspecified, and the next check shows any tier satisfies that.
        Assert.Equal(LicenseTier.Unspecified, LicenseFeatureMap.RequiredTierFor("unknown_feature"));
        Assert.True(LicenseFeatureMap.IsTierSufficient(LicenseTier.Standard, LicenseTier.Unspecified));
        // Tiers order as Standard, then Enterprise, then Msp. A tier satisfies its own level and
        // every level below it.
        Assert.True(LicenseFeatureMap.IsTierSufficient(LicenseTier.Msp, LicenseTier.Standard));
        Assert.False(LicenseFeatureMap.IsTierSufficient(LicenseTier.Standard, LicenseTier.Enterprise));
        Assert.False(LicenseFeatureMap.IsTierSufficient(LicenseTier.Enterprise, LicenseTier.Msp));
        Assert.True(LicenseFeatureMap.IsTierSufficient(LicenseTier.Msp, LicenseTier.Msp));
    }

    [Fact]
    public async Task Cluster_safety_accepts_writes_only_on_the_leader_outside_read_only_mode()
    {
        // One shared cache stands for the cluster's store, so both nodes compete for the same
        // lease.
        var cache = new InMemoryCacheProvider();
        var node1 = new LeaderElectionService(cache, new NodeConfig { NodeName = "node1" }, NullLogger<LeaderElectionService>.Instance);
        var node2 = new LeaderElectionService(cache, new NodeConfig { NodeName = "node2" }, NullLogger<LeaderElectionService>.Instance);
        Assert.True(await node1.TryAcquireOrRenewAsync(default));
        // The lease is held by node1, so node2 fails to acquire it but reads the holder's name
        // from the cache.
        Assert.False(await node2.TryAcquireOrRenewAsync(default));
        Assert.Equal("node1", node2.CurrentLeader);

        var leader = new ClusterSafetyService(node1, NullLogger<ClusterSafetyService>.Instance);
        var follower = new ClusterSafetyService(node2, NullLogger<ClusterSafetyService>.Instance);
        Assert.True(leader.CanAcceptWrites());
        Assert.False(follower.CanAcceptWrites());

        // Read-only mode blocks writes even on the leader.
        leader.EnterReadOnlyMode("quorum lost");
        Assert.False(leader.CanAcceptWrites());
        // A request queued during read-only mode outlives the exit and stays pending until
        // CompleteRequest removes it.
        leader.EnqueueRequest(new InFlightRequest { RequestId = "r1" });
        leader.ExitReadOnlyMode();
        Assert.True(leader.CanAcceptWrites());
        Assert.Equal(["r1"], leader.GetPendingRequests().Select(r => r.RequestId));
        leader.CompleteRequest("r1");
        Assert.Equal(0, leader.PendingRequestCount);

        // Replicated sessions are found and removed by their token hash.
        leader.RegisterSession(new ReplicatedSession { SessionTokenHash = "h1", UserId = Guid.NewGuid() });
        Assert.NotNull(leader.FindSession("h1"));
        leader.RemoveSession("h1");
        Assert.Null(leader.FindSession("h1"));

        // After node1 releases, node2 takes the lease. The service built on node2 now accepts
        // writes, so CanAcceptWrites follows the election state at each call.
        await node1.ReleaseAsync(default);
        Assert.True(await node2.TryAcquireOrRenewAsync(default));
        Assert.True(follower.CanAcceptWrites());
    }

    /// <summary>
    /// Every break-glass service here audits through the tenant database. Its AuditWriter gets
    /// null! as the notifier, so only paths that never alert can run.
    /// </summary>
    private BreakGlassAccountService BreakGlass(BreakGlassConfig config) => new(config,
        new AuditWriter(new AuditRepository(db.Tenant), new NodeConfig { NodeName = "node1" }, null!, NullLogger<AuditWriter>.Instance),
        new NodeConfig { NodeName = "node1" }, NullLogger<BreakGlassAccountService>.Instance);

    [Fact]
    public void Monitor_login_needs_the_account_enabled_an_allowed_address_and_the_password()
    {
        // The allowlist is a comma-separated string with spaces after the commas.
        var service = BreakGlass(new BreakGlassConfig { MonitorAllowedIps = "127.0.0.1, 10.0.0.5" });
        // Fresh credentials return the raw password together with the hash the login checks
        // compare it to.
        var creds = service.GenerateEmergencyCredentials();

        Assert.True(service.ValidateMonitorLogin(creds.RawPassword, "10.0.0.5", creds.PasswordHash));
        Assert.False(service.ValidateMonitorLogin(creds.RawPassword, "10.0.0.6", creds.PasswordHash));
        Assert.False(service.ValidateMonitorLogin(creds.RawPassword + "x", "127.0.0.1", creds.PasswordHash));
        // A disabled monitor account refuses even the right password from 127.0.0.1.
        Assert.False(BreakGlass(new BreakGlassConfig { MonitorAccountEnabled = false })
            .ValidateMonitorLogin(creds.RawPassword, "127.0.0.1", creds.PasswordHash));
        // The generated monitor password is 64 characters long.
        Assert.Equal(64, service.GenerateMonitorCredentials().Password.Length);
    }

    [Fact]
    public async Task Emergency_login_checks_address_hardware_key_and_password_then_opens_a_session()
    {
        var service = BreakGlass(new BreakGlassConfig { RequireHardwareKey = true });
        var creds = service.GenerateEmergencyCredentials();

        // The fourth argument says whether a hardware key was presented. Each failed check answers
        // with its own error text.
        Assert.Equal("Source IP 10.9.9.9 not allowed.", (await service.ValidateEmergencyLoginAsync(creds.RawPassword, "10.9.9.9", creds.PasswordHash, true, default)).Error);
        Assert.StartsWith("FIDO2", (await service.ValidateEmergencyLoginAsync(creds.RawPassword, "127.0.0.1", creds.PasswordHash, false, default)).Error);
        Assert.Equal("Invalid password.", (await service.ValidateEmergencyLoginAsync("wrong", "127.0.0.1", creds.PasswordHash, true, default)).Error);

        // A successful login opens a session that the service treats as valid until
        // TerminateSession ends it.
        var ok = await service.ValidateEmergencyLoginAsync(creds.RawPassword, "127.0.0.1", creds.PasswordHash, true, default);
        Assert.True(ok.IsSuccess);
        Assert.True(service.IsSessionValid(ok.Session!.SessionId));
        service.TerminateSession(ok.Session.SessionId);
        Assert.False(service.IsSessionValid(ok.Session.SessionId));

        // The activation is audited as a security event.
        await using var ctx = await db.Tenant.CreateDbContextForTenantAsync("global");
        Assert.Contains(ctx.SecurityLogs, e => e.EventType == "BREAKGLASS_ACTIVATED" && e.Severity == "critical");
    }
}
