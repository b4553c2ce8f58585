namespace Privetec.ZenneRel.Data.Entities;

/// <summary>
/// An entity that is soft-deleted: the row stays and <see cref="DeletedAt"/> is set; readers treat such
/// rows as absent.
/// </summary>
public interface IHasSoftDelete
{
    /// <summary>When the row was deleted (UTC), or <c>null</c> while it is live.</summary>
    DateTime? DeletedAt { get; set; }
}
