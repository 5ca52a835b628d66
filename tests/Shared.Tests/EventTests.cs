/*
 * Checks that saving a Terminal through a context built on an EntityEventStore delivers
 * EntitiesChangedEvent with the saved ids. It also checks that disposing the registration stops
 * delivery: the rename saved afterwards adds nothing, so only the insert's id is received.
 */
using Shared.Data.Entities;
using Shared.Events;

namespace Shared.Tests;

public class EventTests
{
    [Fact]
    public async Task SavedTerminalReachesRegisteredHandlerUntilUnregistered()
    {
        var store = new EntityEventStore();
        var received = new List<Guid>();
        var registration = store.RegisterHandler<EntitiesChangedEvent<Terminal>>(e => received.AddRange(e.Ids));
        using var db = new TestDb(store);
        await using var context = db.CreateDbContext();
        var terminal = new Terminal { Name = "T1" };
        context.Terminals.Add(terminal);
        await context.SaveChangesAsync();

        registration.Dispose();
        terminal.Name = "T2";
        await context.SaveChangesAsync();

        Assert.Equal([terminal.Id!.Value], received);
    }
}
