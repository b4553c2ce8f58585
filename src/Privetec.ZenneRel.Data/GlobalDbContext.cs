/*
 * EF Core context for the global sys_ tables. After the assembly's entity configurations are
 * applied, every entity's table and column names are rewritten to snake_case. Both save paths
 * stamp creation and update times on IHasTimestamps entities before writing.
 */
using Microsoft.EntityFrameworkCore;
using System.Text;
using Privetec.ZenneRel.Data.Entities;
using Privetec.ZenneRel.Data.Entities.Global;

namespace Privetec.ZenneRel.Data;

public class GlobalDbContext : DbContext
{
    public GlobalDbContext(DbContextOptions<GlobalDbContext> options) : base(options) { }

    public DbSet<SysNode> SysNodes => Set<SysNode>();
    public DbSet<SysTenant> SysTenants => Set<SysTenant>();
    public DbSet<SysDbServer> SysDbServers => Set<SysDbServer>();
    public DbSet<SysLicenseToken> SysLicenseTokens => Set<SysLicenseToken>();
    public DbSet<SysLvsCheckin> SysLvsCheckins => Set<SysLvsCheckin>();
    public DbSet<SysUpdateHistory> SysUpdateHistories => Set<SysUpdateHistory>();
    public DbSet<SysUpdateRollbackStore> SysUpdateRollbackStores => Set<SysUpdateRollbackStore>();
    public DbSet<SysMspAuditLog> SysMspAuditLogs => Set<SysMspAuditLog>();
    public DbSet<SysSchemaMigration> SysSchemaMigrations => Set<SysSchemaMigration>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        modelBuilder.ApplyConfigurationsFromAssembly(typeof(GlobalDbContext).Assembly);

        // Runs after ApplyConfigurationsFromAssembly, so it overrides any table or column name
        // those configurations set.
        foreach (var entity in modelBuilder.Model.GetEntityTypes())
        {
            // Tables too, so the given SQL (sys_tenants, sys_schema_migrations …) and EF meet.
            entity.SetTableName(ToSnakeCase(entity.GetTableName()!));
            foreach (var property in entity.GetProperties())
            {
                property.SetColumnName(ToSnakeCase(property.Name));
            }
        }
    }

    /// <summary>
    /// Inserts an underscore before each uppercase letter except the first, then lowercases, so
    /// "SysTenants" gives "sys_tenants". Runs of capitals split per letter, so "DbID" gives
    /// "db_i_d".
    /// </summary>
    private static string ToSnakeCase(string name)
    {
        var sb = new StringBuilder(name.Length + 4);
        for (var i = 0; i < name.Length; i++)
        {
            var ch = name[i];
            if (char.IsUpper(ch) && i > 0)
                sb.Append('_');
            sb.Append(char.ToLowerInvariant(ch));
        }
        return sb.ToString();
    }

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
    /// Runs before the base save so the stamps go out in the same write, and every stamp in one
    /// save shares one UTC time.
    /// </summary>
    private void ApplyTimestamps()
    {
        var now = DateTime.UtcNow;

        foreach (var entry in ChangeTracker.Entries<IHasTimestamps>())
        {
            switch (entry.State)
            {
                case EntityState.Modified:
                    entry.Entity.UpdatedAt = now;
                    // Any change a caller made to CreatedAt on an existing row is left out of the
                    // UPDATE, so the original creation time stays.
                    entry.Property(nameof(IHasTimestamps.CreatedAt)).IsModified = false;
                    break;
                case EntityState.Added:
                    entry.Entity.CreatedAt = now;
                    entry.Entity.UpdatedAt = now;
                    break;
            }
        }
    }
}
