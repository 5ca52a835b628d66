/*
 * A supplier's laying house, identified by its egg producer code.
 */
namespace Shared.Data.Entities;

public class SupplierLayingHouse : Entity
{
    public Guid? SupplierId { get; set; }
    public string EggProducerCode { get; set; } = string.Empty;
}
