/*
 * A supplier, with the product types it supplies and the egg producer codes of its laying houses.
 */
namespace Shared.Data.Entities;

public class Supplier : Entity
{
    public string Name { get; set; } = string.Empty;
    public List<SupplierProductType> SupplierProductTypes { get; set; } = [];
    public List<SupplierLayingHouse> SupplierLayingHouses { get; set; } = [];
}
