namespace Shared.Data.Entities;

/// <summary>
/// Every table row is keyed by a Guid; a null Id marks a row that has not been saved yet.
/// </summary>
public abstract class Entity
{
    public Guid? Id { get; set; }
}
