/*
 * One level of a PackSpec, joined by PackSpecId, listing its materials.
 */
namespace Shared.Data.Entities;

public class PackSpecLevel : Entity
{
    public Guid? PackSpecId { get; set; }
    public List<PackSpecMaterial> PackSpecMaterials { get; set; } = [];
}
