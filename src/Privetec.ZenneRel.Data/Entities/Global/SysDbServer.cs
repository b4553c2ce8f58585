namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// A database server that tenant databases can be placed on. No code reads or writes its columns yet, so it holds only its key.
/// </summary>
public sealed class SysDbServer
{
    public Guid Id { get; set; }
}
