/*
 * Exercises the vault end to end against PostgreSQL. Entries are created through the REST
 * controller and read back through the repository. They are then decrypted in two layers: the
 * tenant's KEK unwraps the entry's DEK, and the DEK decrypts the credential. Credential rotation
 * runs a full cycle against a stub module host, forced due by rewriting NextRotationAt. The
 * rotation checks cover the new DEK and its version, the weekly reschedule, failure counting, and
 * the critical alert raised on the third failure in a row. Each test instance creates its own KEK
 * manager, controller and alert recorder, while the database fixture is shared.
 */
using Grpc.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.Api;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>Vault entries under the tenant's KEK, service accounts, and credential rotation, against PostgreSQL.</summary>
public sealed class VaultTests : IClassFixture<MigratedDatabase>
{
    private const string Tenant = "default";
    private readonly MigratedDatabase _db;
    private readonly IVaultRepository _vault;
    /// <summary>
    /// The KEK manager is created per test instance. The constructor makes the tenant's KEK before
    /// any entry is stored.
    /// </summary>
    private readonly IKekManager _kek = KekManager.Create(NullLogger<KekManager>.Instance);
    private readonly VaultController _controller;
    private readonly Alerts _alerts = new();

    public VaultTests(MigratedDatabase db)
    {
        _db = db;
        _vault = new VaultRepository(db.Tenant, NullLogger<VaultRepository>.Instance);
        // Constructors cannot await, so this blocks. The controller needs the tenant's KEK in
        // place before CreateEntry encrypts anything.
        _kek.GetOrCreateKekAsync(Tenant).GetAwaiter().GetResult();
        _controller = new VaultController(_vault, _kek, NullLogger<VaultController>.Instance);
    }

    /// <summary>The credential as stored: its DEK unwrapped with the tenant's KEK, then decrypted.</summary>
    private async Task<string> DecryptAsync(Guid entryId)
    {
        // Returns the entry together with the DEK row it was encrypted under.
        var (entry, dek) = await _vault.GetEntryWithDekAsync(entryId, Tenant, default);
        // The wrapped DEK is opened with the tenant's KEK; the tenant id and the entry id go along
        // with it.
        var plainDek = VaultCrypto.DecryptDek(dek.DekEnc, await _kek.GetKekAsync(Tenant), Tenant, entry.Id.ToString());
        // The credential is opened with the plain DEK, passing the entry id and the DEK id.
        return VaultCrypto.DecryptCredential(entry.CredentialEnc, plainDek, entry.Id.ToString(), dek.Id.ToString());
    }

    /// <summary>
    /// By default the entry has no resource and a manual rotation policy, so rotation cycles pass
    /// it by.
    /// </summary>
    private async Task<Guid> CreateEntryAsync(string name, string credential, Guid? resourceId = null, string rotationPolicy = "manual")
    {
        var created = Assert.IsType<CreatedResult>(await _controller.CreateEntry(new CreateVaultEntryRequest
        {
            EntryName = name, EntryType = "local_admin", Username = "root", Credential = credential,
            ResourceId = resourceId?.ToString(), RotationPolicy = rotationPolicy,
        }, default));
        // The 201 body carries the new entry's id as a string.
        return Guid.Parse(Assert.IsType<CreateVaultEntryResponse>(created.Value).EntryId);
    }

    [Fact]
    public async Task Stored_secret_is_shown_masked_and_decrypts_only_through_the_tenant_kek()
    {
        var id = await CreateEntryAsync("db_admin", "Sup3r-secret!");

        var entry = (await _vault.GetEntryAsync(id, Tenant, default))!;
        // A 13-character secret becomes 10 bullets followed by its last 3 characters "et!",
        // keeping the original length.
        Assert.Equal(new string('●', 10) + "et!", entry.CredentialMasked);
        // The stored ciphertext contains no fragment of the plain secret.
        Assert.DoesNotContain("Sup3r", entry.CredentialEnc);
        Assert.Equal("Sup3r-secret!", await DecryptAsync(id));
        // A request with only a name is refused with 400.
        Assert.IsType<BadRequestObjectResult>(await _controller.CreateEntry(new CreateVaultEntryRequest { EntryName = "empty" }, default));

        // A service account's entry is listed with its mask; verification is answered for known roles only.
        var dra = new VaultEntry { Id = Guid.NewGuid(), EntryName = "dra_svc", Username = "CN=dra", CredentialMasked = entry.CredentialMasked, DekId = entry.DekId, EntryType = "service_account" };
        await _vault.CreateServiceAccountEntryAsync(dra, new VaultDekStore { DekEnc = "x" },
            new VaultServiceAccount { VaultEntryId = dra.Id, AccountRole = "dra", DirectoryType = "ad", DirectoryIdentifier = "corp" }, Tenant, default);
        // Exactly one service account must exist, so no other test in this class may add one.
        var listed = Assert.Single(Assert.IsType<List<ServiceAccountResponse>>(Assert.IsType<OkObjectResult>(await _controller.ListServiceAccounts(default)).Value));
        Assert.Equal(("dra", "CN=dra", entry.CredentialMasked), (listed.Role, listed.Username, listed.CredentialMasked));
        Assert.IsType<OkObjectResult>(await _controller.VerifyServiceAccount("dra", default));
        // Verifying a role with no registered account answers 404.
        Assert.IsType<NotFoundObjectResult>(await _controller.VerifyServiceAccount("pa", default));
    }

    /// <summary>A module host that answers every operation with one status, keeping the requests.</summary>
    private sealed class Modules(ZenneRelStatus status) : IModuleOperationExecutor
    {
        public List<ExecuteModuleOperationRequest> Requests { get; } = [];

        public Task<ExecuteModuleOperationResponse> ExecuteModuleOperation(ExecuteModuleOperationRequest request, ServerCallContext context)
        {
            Requests.Add(request);
            return Task.FromResult(new ExecuteModuleOperationResponse
            {
                Status = status, ActionSummary = "password set", ErrorDetail = status == ZenneRelStatus.Ok ? "" : "target unreachable",
            });
        }
    }

    /// <summary>The notification dispatcher's alerts, as sent.</summary>
    private sealed class Alerts : INotifDispatcher
    {
        public List<string> Sent { get; } = [];
        /// <summary>
        /// Only type and severity are recorded, which is enough to count and tell apart the
        /// rotation alerts.
        /// </summary>
        public void SendAlert(string tenantId, string alertType, string severity, string subject, string body, string sourceNodeId) => Sent.Add($"{alertType}/{severity}");
        public Task DeliverAlertAsync(string tenantId, string alertType, string severity, string subject, string body, string sourceNodeId) => Task.CompletedTask;
        public Task<(bool Success, string Message)> TestChannelAsync(string tenantId, Guid channelId, CancellationToken ct) => Task.FromResult((true, ""));
    }

    /// <summary>
    /// A null executor stands for a node with no module host. The audit writer sends its alerts
    /// into _alerts.
    /// </summary>
    private CredentialRotationService Rotation(IModuleOperationExecutor? modules) => new(
        _vault, new ResourceRepository(_db.Tenant), _kek, new SingleTenantProvider(),
        new AuditWriter(new AuditRepository(_db.Tenant), new NodeConfig(), _alerts, NullLogger<AuditWriter>.Instance),
        NullLogger<CredentialRotationService>.Instance, modules);

    /// <summary>A resource of the module "com.test.ssh" with a weekly credential profile of 24 characters.</summary>
    private async Task<Guid> CreateResourceAsync()
    {
        await using var ctx = await _db.Tenant.CreateDbContextForTenantAsync(Tenant);
        // A weekly profile with length 24 sets both the new secret's length and the 7-day gap to
        // the next rotation.
        var profile = new ResCredentialProfile { ProfileName = "weekly", RotationFrequency = "weekly", PasswordLength = 24 };
        ctx.ResCredentialProfiles.Add(profile);
        await ctx.SaveChangesAsync();
        return await new ResourceRepository(_db.Tenant).CreateResourceAsync(new ResResource
        {
            DisplayName = "web01", ResourceType = "ssh", ModuleId = "com.test.ssh", CredentialProfileId = profile.Id, MetadataJson = "{\"port\":22}",
        }, Tenant, default);
    }

    private async Task MakeDueAsync(Guid entryId)
    {
        await using var ctx = await _db.Tenant.CreateDbContextForTenantAsync(Tenant);
        // Writes NextRotationAt straight to the row, bypassing the change tracker. One minute in
        // the past makes the entry due for the next cycle.
        await ctx.VaultEntries.Where(e => e.Id == entryId).ExecuteUpdateAsync(s => s.SetProperty(e => e.NextRotationAt, DateTime.UtcNow.AddMinutes(-1)));
    }

    [Fact]
    public async Task Rotation_cycle_sets_a_new_secret_through_the_module_and_stores_it_under_a_new_dek()
    {
        var resourceId = await CreateResourceAsync();
        // The scheduled policy and a resource make this entry one the cycle will rotate.
        var id = await CreateEntryAsync("web01_root", "old-password", resourceId, "scheduled");
        var oldDekId = (await _vault.GetEntryAsync(id, Tenant, default))!.DekId;
        await MakeDueAsync(id);
        var modules = new Modules(ZenneRelStatus.Ok);

        await Rotation(modules).RunCycleAsync(default);

        var request = Assert.Single(modules.Requests);
        // The module is chosen from the resource's ModuleId. The entry's username travels as
        // UserId.
        Assert.Equal(("com.test.ssh", ModuleOperationType.ModuleOpRotateCredential, "root"), (request.ModuleId, request.Operation, request.UserId));
        var metadata = System.Text.Json.JsonDocument.Parse(request.ResourceMetadataJson).RootElement;
        var secret = metadata.GetProperty("newCredential").GetString()!;
        // The resource metadata comes back with newCredential added. Port 22 survives, and the
        // secret has the profile's 24 characters.
        Assert.Equal((22, 24), (metadata.GetProperty("port").GetInt32(), secret.Length));

        var entry = (await _vault.GetEntryAsync(id, Tenant, default))!;
        Assert.Equal(secret, await DecryptAsync(id));
        // A rotation stores the secret under a new DEK rather than rewrapping the old one.
        Assert.NotEqual(oldDekId, entry.DekId);
        Assert.Equal(VaultCrypto.MaskCredential(secret), entry.CredentialMasked);
        // Weekly frequency gives a 7-day gap between LastRotatedAt and NextRotationAt.
        Assert.Equal(7, Math.Round((entry.NextRotationAt!.Value - entry.LastRotatedAt!.Value).TotalDays));
        await using var ctx = await _db.Tenant.CreateDbContextForTenantAsync(Tenant);
        // The old DEK row stays but is marked deprecated. The new one is version 2.
        Assert.NotNull((await ctx.VaultDekStores.SingleAsync(d => d.Id == oldDekId)).DeprecatedAt);
        Assert.Equal(2, (await ctx.VaultDekStores.SingleAsync(d => d.Id == entry.DekId)).DekVersion);

        // Rotated, it is no longer due.
        await Rotation(modules).RunCycleAsync(default);
        Assert.Single(modules.Requests);
    }

    [Fact]
    public async Task Failed_rotations_keep_the_old_secret_and_the_third_in_a_row_raises_an_alert()
    {
        var resourceId = await CreateResourceAsync();
        var id = await CreateEntryAsync("web02_root", "kept-password", resourceId, "scheduled");
        // This entry has no resource, so every attempt on it fails before any module is called.
        var unbound = await CreateEntryAsync("loose_key", "loose-password", rotationPolicy: "scheduled");

        // Each failure pushes the next attempt forward, so both entries are forced due again
        // before every cycle.
        for (var i = 1; i <= 3; i++)
        {
            await MakeDueAsync(id);
            await MakeDueAsync(unbound);
            await Rotation(new Modules(ZenneRelStatus.ModuleError)).RunCycleAsync(default);
            // An alert goes out only on the third failure in a row, one per entry. The count runs
            // 0, 0, then 2.
            Assert.Equal(i < 3 ? 0 : 2, _alerts.Sent.Count);
        }

        var entry = (await _vault.GetEntryAsync(id, Tenant, default))!;
        // The stored error joins the module status name and its detail.
        Assert.Equal((3, "ModuleError: target unreachable"), (entry.RotationFailureCount, entry.LastRotationError));
        // The failed attempts left the original secret and its DEK untouched.
        Assert.Equal("kept-password", await DecryptAsync(id));
        Assert.Equal("The entry has no resource to rotate the credential on.", (await _vault.GetEntryAsync(unbound, Tenant, default))!.LastRotationError);
        Assert.Equal(["credential-rotation-failed/critical", "credential-rotation-failed/critical"], _alerts.Sent);

        // Without a module host the attempt fails too, and is retried once the claim lapses.
        await MakeDueAsync(id);
        // With no module host, the attempt fails with its own message.
        await Rotation(null).RunCycleAsync(default);
        Assert.Equal("No module host is running for module 'com.test.ssh'.", (await _vault.GetEntryAsync(id, Tenant, default))!.LastRotationError);
        // The failed attempt leaves NextRotationAt more than 9 minutes ahead, so an immediate next
        // cycle would not pick the entry up.
        Assert.True((await _vault.GetEntryAsync(id, Tenant, default))!.NextRotationAt > DateTime.UtcNow.AddMinutes(9));
    }
}
