/*
 * Database engines the server can use; Sqlite is created without migrations.
 */
namespace Server.Configuration;

public enum DatabaseProvider
{
    Sqlite,
    SqlServer
}
