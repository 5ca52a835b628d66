/*
 * Selects a database provider from the Provider text and validates only the settings section of
 * that provider.
 */
namespace Server.Configuration;

public class DatabaseSettings
{
    public string Provider { get; set; } = string.Empty;
    public SqliteSettings Sqlite { get; set; } = new();
    public SqlServerSettings SqlServer { get; set; } = new();

    /// <summary>
    /// Matching is case-insensitive, so "SqlServer" maps to SqlServer; blank or unknown text gives
    /// null, which IsValid treats as invalid.
    /// </summary>
    public DatabaseProvider? DatabaseProvider =>
        Provider.ToLowerInvariant() switch
        {
            "sqlite" => Configuration.DatabaseProvider.Sqlite,
            "sqlserver" => Configuration.DatabaseProvider.SqlServer,
            _ => null
        };

    public bool IsValid()
    {
        if (DatabaseProvider is null)
        {
            return false;
        }

        return DatabaseProvider switch
        {
            Configuration.DatabaseProvider.Sqlite => Sqlite.IsValid(),
            Configuration.DatabaseProvider.SqlServer => SqlServer.IsValid(),
            _ => false
        };
    }
}
