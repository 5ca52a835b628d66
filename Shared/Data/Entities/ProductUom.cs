namespace Shared.Data.Entities;

/// <summary>
/// A unit a product is also counted in. One of this unit holds <see cref="Factor"/> of the
/// product's base unit.
/// </summary>
public class ProductUom : Entity
{
    public Guid? ProductId { get; set; }
    public Guid? UOMId { get; set; }
    public UOM UOM { get; set; } = null!;
    public decimal Factor { get; set; } = 1;
    public bool UseInPurchase { get; set; }
    public bool UseInSales { get; set; }
}
