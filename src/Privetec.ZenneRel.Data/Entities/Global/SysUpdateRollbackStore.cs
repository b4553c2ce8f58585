namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// What an applied update saved so that it can be rolled back. No code reads or writes its columns yet, so it holds only its key.
/// </summary>
public sealed class SysUpdateRollbackStore
{
    public Guid Id { get; set; }
}
