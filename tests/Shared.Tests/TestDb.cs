using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Shared.Data.DbContexts;
using Shared.Events.Interfaces;

namespace Shared.Tests;

/// <summary>
/// A fresh SQLite database in memory with the real schema, handing out a new context per call as
/// the services expect.
/// </summary>
public sealed class TestDb : IDbContextFactory<AppDbContext>, IDisposable
{
    private readonly SqliteConnection _connection = new("Data Source=:memory:");
    private readonly DbContextOptions<AppDbContext> _options;
    private readonly IEntityEventStore? _entityEventStore;

    public TestDb(IEntityEventStore? entityEventStore = null)
    {
        _entityEventStore = entityEventStore;
        _connection.Open();
        _options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite(_connection).Options;
        using var context = CreateDbContext();
        context.Database.EnsureCreated();
    }

    public AppDbContext CreateDbContext() => _entityEventStore == null ? new(_options) : new(_options, _entityEventStore);

    public void Dispose() => _connection.Dispose();
}
