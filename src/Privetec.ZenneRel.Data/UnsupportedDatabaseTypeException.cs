namespace Privetec.ZenneRel.Data;

/// <summary>
/// Thrown at startup when the configured DbProvider.DbType value is not one of the
/// supported values: "mssql" or "postgresql".
/// Fail-fast design: the platform must not start with an unrecognised database type.
/// </summary>
public sealed class UnsupportedDatabaseTypeException : Exception
{
    /// <summary>
    /// The raw configured value, kept so callers can report it without parsing the message.
    /// </summary>
    public string DbType { get; }

    public UnsupportedDatabaseTypeException(string dbType)
        : base(BuildMessage(dbType))
    {
        DbType = dbType;
    }

    public UnsupportedDatabaseTypeException(string dbType, Exception inner)
        : base(BuildMessage(dbType), inner)
    {
        DbType = dbType;
    }

    /// <summary>
    /// The message lists only mssql and postgresql as accepted, although the dialect adapter also
    /// has a mysql branch.
    /// </summary>
    private static string BuildMessage(string dbType) =>
        $"Database type '{dbType}' is not supported. " +
        $"Supported values: mssql, postgresql. " +
        $"MySQL support (mysql) is deferred pending Pomelo EF Core 10 release.";
}
