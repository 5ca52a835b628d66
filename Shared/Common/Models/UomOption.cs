using Shared.Data.Entities;

namespace Shared.Common.Models;

/// <summary>
/// A unit a product can be counted in: one <see cref="Uom"/> holds <see cref="Factor"/> base units.
/// A record, so options built anew on each read still match the selected one in a select.
/// </summary>
public record UomOption(UOM Uom, decimal Factor)
{
    // The base unit (factor 1) first, then the product's other units that pass the filter.
    internal static List<UomOption> Of(Product? product, Func<ProductUom, bool> keep) => product?.UOM == null ? [] :
        [new(product.UOM, 1), .. (product.ProductUoms ?? []).Where(keep).Select(pu => new UomOption(pu.UOM, pu.Factor))];
}
