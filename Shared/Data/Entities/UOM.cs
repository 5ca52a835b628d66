/*
 * A unit of measure with a code and a name; products convert to it by factor.
 */
namespace Shared.Data.Entities;

public class UOM : Entity
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
