/*
 * Holds the SQLite file path and turns it into a connection string.
 */
namespace Server.Configuration;

public class SqliteSettings
{
    public string FilePath { get; set; } = string.Empty;

    public bool IsValid()
    {
        return !string.IsNullOrWhiteSpace(FilePath);
    }

    public string GetConnectionString(string dataDirectory)
    {
        var resolvedPath = FilePath;
        // Relative paths resolve against dataDirectory, so app.db under /data gives Data
        // Source=/data/app.db; rooted paths pass through unchanged.
        if (!Path.IsPathRooted(resolvedPath))
        {
            resolvedPath = Path.Combine(dataDirectory, FilePath);
        }

        return $"Data Source={resolvedPath}";
    }
}
