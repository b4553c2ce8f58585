using Privetec.ZenneRel.Data.Entities;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Microsoft.EntityFrameworkCore;

namespace Privetec.ZenneRel.Data;

/// <summary>
/// Per-tenant EF Core context.
/// Instantiated per-request by TenantDbContextFactory — never as a shared
/// DI singleton. Holds the identifier of the tenant it is scoped to.
///
/// Cross-tenant safety: never include TenantId as a query filter here.
/// The targeted database keeps tenants apart, ensuring zero cross-tenant
/// access through DB isolation rather than query-level filters.
/// </summary>
public class TenantDbContext : DbContext
{
    /// <summary>The tenant this context instance is scoped to. Set by the factory at construction.</summary>
    public string TenantId { get; private set; } = string.Empty;

    /// <summary>
    /// TenantId stays empty until SetTenantId is called; passing null also leaves it empty.
    /// </summary>
    public TenantDbContext(DbContextOptions<TenantDbContext> options) : base(options) { }

    // Called by TenantDbContextFactory after construction to scope the instance.
    internal void SetTenantId(string tenantId) => TenantId = tenantId ?? string.Empty;

    // ── PAM domain ───────────────────────────────────────────────────────────

    public DbSet<PamUser>          PamUsers          => Set<PamUser>();
    /// <summary>
    /// Each property calls Set&lt;T&gt;() on access rather than caching a DbSet field.
    /// </summary>
    public DbSet<PamRole>          PamRoles          => Set<PamRole>();
    public DbSet<PamUserRole>      PamUserRoles      => Set<PamUserRole>();
    public DbSet<PamMfaMethod>     PamMfaMethods     => Set<PamMfaMethod>();
    public DbSet<PamSession>       PamSessions       => Set<PamSession>();
    public DbSet<PamLoginAttempt>  PamLoginAttempts  => Set<PamLoginAttempt>();

    // ── Vault domain ──────────────────────────────────────────────────

    public DbSet<VaultDekStore>       VaultDekStores       => Set<VaultDekStore>();
    public DbSet<VaultEntry>          VaultEntries         => Set<VaultEntry>();
    public DbSet<VaultServiceAccount> VaultServiceAccounts => Set<VaultServiceAccount>();

    // ── T2-05: Resource model entities ────────────────────────────────────────

    public DbSet<ResCredentialProfile> ResCredentialProfiles => Set<ResCredentialProfile>();
    public DbSet<ResResource> ResResources => Set<ResResource>();
    public DbSet<ResResourceGroup> ResResourceGroups => Set<ResResourceGroup>();
    public DbSet<ResResourceGroupMember> ResResourceGroupMembers => Set<ResResourceGroupMember>();

    // ── T2-05: Workflow entities ──────────────────────────────────────────────

    public DbSet<WfRequest> WfRequests => Set<WfRequest>();
    public DbSet<WfRequestItem> WfRequestItems => Set<WfRequestItem>();
    public DbSet<WfApproval> WfApprovals => Set<WfApproval>();
    public DbSet<WfApprovalPolicy> WfApprovalPolicies => Set<WfApprovalPolicy>();
    public DbSet<WfApprovalPolicyRule> WfApprovalPolicyRules => Set<WfApprovalPolicyRule>();

    // ── T2-05: Access control entities ────────────────────────────────────────

    public DbSet<AccessGrant> AccessGrants => Set<AccessGrant>();
    public DbSet<AccessSession> AccessSessions => Set<AccessSession>();
    public DbSet<SessionRecording> SessionRecordings => Set<SessionRecording>();

    // ── T2-05: Background service entities ───────────────────────────────────

    public DbSet<BgAccount> BgAccounts => Set<BgAccount>();
    public DbSet<BgEvent> BgEvents => Set<BgEvent>();

    // ── T2-05: Logs domain entities ───────────────────────────────────────────

    public DbSet<AuditLog> AuditLogs => Set<AuditLog>();
    public DbSet<AuthLog> AuthLogs => Set<AuthLog>();
    public DbSet<SecurityLog> SecurityLogs => Set<SecurityLog>();

    // ── T2-05: Module management entities ─────────────────────────────────────

    public DbSet<ModRegistry> ModRegistries => Set<ModRegistry>();
    public DbSet<ModConfiguration> ModConfigurations => Set<ModConfiguration>();
    public DbSet<ModOperationLog> ModOperationLogs => Set<ModOperationLog>();

    // ── T2-05: Notification entities ──────────────────────────────────────────

    public DbSet<NotifChannel> NotifChannels => Set<NotifChannel>();
    public DbSet<NotifSubscription> NotifSubscriptions => Set<NotifSubscription>();
    public DbSet<NotifDeliveryLog> NotifDeliveryLogs => Set<NotifDeliveryLog>();

    // ── T2-05: Outbox entity ──────────────────────────────────────────────────

    public DbSet<OutboxMessage> OutboxMessages => Set<OutboxMessage>();

    // ── T2-05: Deployment and schema tracking ─────────────────────────────────

    public DbSet<TenantSchemaMigration> TenantSchemaMigrations => Set<TenantSchemaMigration>();

    // ── T2-05: RAG (Retrieval-Augmented Generation) entities ─────────────────

    public DbSet<RagDocument> RagDocuments => Set<RagDocument>();
    public DbSet<RagEmbedding> RagEmbeddings => Set<RagEmbedding>();
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Runs the base configuration first, then every IEntityTypeConfiguration in this assembly,
        // so the snake_case pass below sees the finished model.
        base.OnModelCreating(modelBuilder);
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(TenantDbContext).Assembly);
        // MigrationEngine tracks tenant migrations in schema_migrations.
        modelBuilder.Entity<TenantSchemaMigration>().ToTable("schema_migrations");
        // RecordingId is the key of the Recording navigation (EF would otherwise add a shadow column).
        modelBuilder.Entity<AccessSession>().HasOne(s => s.Recording).WithMany().HasForeignKey(s => s.RecordingId);
        // Apply snake_case table and column naming to all entities
        foreach (var entity in modelBuilder.Model.GetEntityTypes())
        {
            entity.SetTableName(ToSnakeCase(entity.GetTableName()!));
            foreach (var property in entity.GetProperties())
            {
                // This overwrites any column name set by those configurations; every mapped
                // property ends up named from its C# property name.
                property.SetColumnName(ToSnakeCase(property.Name));
            }
        }
    }

    /// <summary>
    /// Inserts an underscore before each upper-case letter except the first, so "CreatedAt" becomes
    /// "created_at". Consecutive capitals are split one by one: "TenantID" becomes "tenant_i_d".
    /// </summary>
    private static string ToSnakeCase(string name)
    {
        // Capacity of length plus four is only an initial size; the builder grows if a name has
        // more capitals.
        var result = new System.Text.StringBuilder(name.Length + 4);
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            // The i > 0 guard stops a leading underscore on names that start with a capital.
            if (char.IsUpper(c) && i > 0)
                result.Append('_');
            result.Append(char.ToLowerInvariant(c));
        }
        return result.ToString();
    }
    /// <summary>
    /// Timestamps are stamped before the base save so they are part of the same write; the
    /// overloads taking acceptAllChangesOnSuccess are not overridden and skip this.
    /// </summary>
    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        ApplyTimestamps();
        return base.SaveChangesAsync(cancellationToken);
    }

    public override int SaveChanges()
    {
        ApplyTimestamps();
        return base.SaveChanges();
    }

    /// <summary>
    /// One UtcNow value is shared by every entry in the save, so rows written together carry
    /// identical times.
    /// </summary>
    private void ApplyTimestamps()
    {
        var now = DateTime.UtcNow;
        // Only entities implementing IHasTimestamps are touched; Deleted and Unchanged entries are
        // left as they are.
        foreach (var entry in ChangeTracker.Entries<IHasTimestamps>())
        {
            switch (entry.State)
            {
                case EntityState.Modified:
                    entry.Entity.UpdatedAt = now;
                    // Never overwrite CreatedAt — guard against client manipulation
                    entry.Property(nameof(IHasTimestamps.CreatedAt)).IsModified = false;
                    break;
                case EntityState.Added:
                    // Added rows get CreatedAt equal to UpdatedAt, overriding any value the caller
                    // set.
                    entry.Entity.CreatedAt = now;
                    entry.Entity.UpdatedAt = now;
                    break;
            }
        }
    }
}
