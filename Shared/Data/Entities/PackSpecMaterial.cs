/*
 * A material row attached to one PackSpecLevel by key only.
 */
namespace Shared.Data.Entities;

public class PackSpecMaterial : Entity
{
    public Guid? PackSpecLevelId { get; set; }
}
