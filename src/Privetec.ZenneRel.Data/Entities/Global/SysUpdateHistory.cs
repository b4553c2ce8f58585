namespace Privetec.ZenneRel.Data.Entities.Global;

/// <summary>
/// An update package applied to this installation. No code reads or writes its columns yet, so it holds only its key.
/// </summary>
public sealed class SysUpdateHistory
{
    public Guid Id { get; set; }
}
