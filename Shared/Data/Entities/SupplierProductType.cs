/*
 * Links a supplier to a product type; SupplierFilter matches suppliers on these.
 */
namespace Shared.Data.Entities;

public class SupplierProductType : Entity
{
    public Guid? SupplierId { get; set; }
    public Guid? ProductTypeId { get; set; }
}
