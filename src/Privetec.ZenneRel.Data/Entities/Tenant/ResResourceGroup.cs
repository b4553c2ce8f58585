namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// A named group of resources that approval policies and role grants can be scoped to (see ResResourceGroupMember). No code reads or writes its columns yet, so it holds only its key.
/// </summary>
public sealed class ResResourceGroup
{
    public Guid Id { get; set; }
}
