namespace Shared.Events.Interfaces;

/// <summary>
/// In-process events: handlers registered for an event type run on every publish of it.
/// </summary>
public interface IEntityEventStore
{
    IDisposable RegisterHandler<TEvent>(Action<TEvent> handler);
    void Publish<TEvent>(TEvent evt);
}
