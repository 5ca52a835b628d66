/*
 * A named packaging of a product, with its own GTIN.
 */
namespace Shared.Data.Entities;

public class ProductPackaging : Entity
{
    public Guid? ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string GTIN { get; set; } = string.Empty;
}
