/*
 * Describes a SQL Server connection and builds its connection string; credentials are not needed
 * for it to count as valid.
 */
namespace Server.Configuration;

public class SqlServerSettings
{
    public string Host { get; set; } = string.Empty;
    public int Port { get; set; }
    public string DatabaseName { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    public bool IsValid()
    {
        return !string.IsNullOrWhiteSpace(Host)
               && Port > 0
               && !string.IsNullOrWhiteSpace(DatabaseName);
    }

    public string GetConnectionString()
    {
        var baseConnection =
            $"Server={Host},{Port};Database={DatabaseName};Encrypt=True;TrustServerCertificate=True";

        // With both username and password blank, integrated authentication is used; in either form
        // Host db and Port 1433 give Server=db,1433.
        if (string.IsNullOrWhiteSpace(Username) && string.IsNullOrWhiteSpace(Password))
        {
            return $"{baseConnection};Integrated Security=True";
        }

        return $"{baseConnection};User Id={Username};Password={Password}";
    }
}
