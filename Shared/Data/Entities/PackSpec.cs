/*
 * A packing specification made of levels, each holding materials.
 */
namespace Shared.Data.Entities;

public class PackSpec : Entity
{
    public string Name { get; set; } = string.Empty;
    public List<PackSpecLevel> PackSpecLevels { get; set; } = [];
}
