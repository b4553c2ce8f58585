namespace Privetec.ZenneRel.Data.Entities.Tenant;

/// <summary>
/// Associates a specific resource with a resource group. A resource may belong to multiple groups,
/// and a group may contain multiple resources. Approval policies and risk classification can be
/// scoped to entire resource groups.
/// </summary>
public sealed class ResResourceGroupMember : IHasTimestamps
{
    /// <inheritdoc />
    public Guid Id { get; set; }

    /// <summary>
    /// FK to <see cref="ResResourceGroup"/>: the group containing this resource.
    /// CASCADE DELETE.
    /// </summary>
    public Guid ResourceGroupId { get; set; }

    /// <summary>
    /// FK to <see cref="ResResource"/>: the resource belonging to the group.
    /// CASCADE DELETE (resource removal removes all group memberships).
    /// </summary>
    public Guid ResourceId { get; set; }

    /// <summary>UUIDv4 of the user/service account who added this resource to the group.</summary>
    public Guid AddedBy { get; set; }

    /// <inheritdoc />
    public DateTime CreatedAt { get; set; }

    /// <inheritdoc />
    public DateTime UpdatedAt { get; set; }

    /// <summary>Navigation to <c>ResourceGroup</c> that contains this membership. Loaded explicitly on membership queries.</summary>
    public ResResourceGroup? ResourceGroup { get; set; }

    /// <summary>Navigation to <c>Resource</c> that belongs to the group. Loaded explicitly on membership queries.</summary>
    public ResResource? Resource { get; set; }
}
