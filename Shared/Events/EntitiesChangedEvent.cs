namespace Shared.Events;

/// <summary>Raised after a save changed rows of TEntity.</summary>
public class EntitiesChangedEvent<TEntity>
{
    public List<Guid> Ids { get; set; } = [];
}
