namespace Shared.Data.Entities;

public class Location : Entity
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public Guid? ParentId { get; set; }
    public Location? Parent { get; set; }
    /// <summary>Whether stock can be kept here (a warehouse, not a site that only groups them).</summary>
    public bool HasStock { get; set; }
    public bool CanStoreFinishedProducts { get; set; }
}
