namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// An audit record of an MSP operation across tenants. No code reads or writes its columns yet, so it holds only its key.
/// </summary>
public sealed class SysMspAuditLog
{
    public Guid Id { get; set; }
}
