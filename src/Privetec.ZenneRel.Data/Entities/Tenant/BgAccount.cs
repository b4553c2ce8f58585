namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A break-glass account that BgEvent records refer to. No code reads or writes its columns yet, so it holds only its key.
/// </summary>
public sealed class BgAccount
{
    public Guid Id { get; set; }
}
