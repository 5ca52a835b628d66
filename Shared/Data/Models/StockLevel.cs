using Shared.Data.Entities;

namespace Shared.Data.Models;

/// <summary>
/// What one location holds of a product, in one packaging, lot and pallet, in the product's base
/// unit.
/// </summary>
public class StockLevel
{
    public Location Location { get; set; } = null!;
    public Product Product { get; set; } = null!;
    public ProductPackaging? ProductPackaging { get; set; }
    public Lot? Lot { get; set; }
    public HandlingUnit? HandlingUnit { get; set; }
    public decimal Quantity { get; set; }
}
