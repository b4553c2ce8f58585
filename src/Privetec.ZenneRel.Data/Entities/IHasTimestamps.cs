namespace Privetec.ZenneRel.Data.Entities;

/// <summary>
/// An entity whose creation and last-update times the contexts stamp on save.
/// </summary>
public interface IHasTimestamps
{
    /// <summary>When the row was inserted (UTC); never changed by an update.</summary>
    DateTime CreatedAt { get; set; }

    /// <summary>When the row was last saved (UTC).</summary>
    DateTime UpdatedAt { get; set; }
}
