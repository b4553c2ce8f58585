namespace Privetec.ZenneRel.Infrastructure;

/// <summary>
/// Value object holding a schema version string.
/// </summary>
public sealed class SchemaVersion
{
	public string Value { get; }

	/// <summary>
	/// Any string, including null or empty, is stored as given; no format is enforced.
	/// </summary>
	public SchemaVersion(string value)
	{
		Value = value;
	}
}
