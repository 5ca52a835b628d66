using Shared.Events.Interfaces;

namespace Shared.Events;

/// <summary>
/// Thread-safe: saves publish from any thread. Publish runs a copy of the handler list, so a
/// handler may register or unregister others while it runs.
/// </summary>
public class EntityEventStore : IEntityEventStore
{
    private readonly List<Delegate> _handlers = [];

    public IDisposable RegisterHandler<TEvent>(Action<TEvent> handler)
    {
        lock (_handlers) _handlers.Add(handler);
        return new Registration(() => { lock (_handlers) _handlers.Remove(handler); });
    }

    public void Publish<TEvent>(TEvent evt)
    {
        Action<TEvent>[] handlers;
        lock (_handlers) handlers = _handlers.OfType<Action<TEvent>>().ToArray();
        foreach (var handler in handlers) handler(evt);
    }

    private sealed class Registration(Action unregister) : IDisposable
    {
        public void Dispose() => unregister();
    }
}
