/*
 * Joins a product to a pack specification; only the spec has a navigation.
 */
namespace Shared.Data.Entities;

public class PackSpecProduct : Entity
{
    public Guid? ProductId { get; set; }
    public Guid? PackSpecId { get; set; }
    public PackSpec PackSpec { get; set; } = null!;
}
