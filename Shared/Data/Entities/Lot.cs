/*
 * A lot of one product, with its own code and the supplier's code. It has an optional type and
 * series, plus lay date, producer code and best-before details.
 */
namespace Shared.Data.Entities;

public class Lot : Entity
{
    public string Code { get; set; } = string.Empty;
    public string SupplierLotCode { get; set; } = string.Empty;
    public Guid? LotTypeId { get; set; }
    public LotType? LotType { get; set; }
    public Guid? SeriesId { get; set; }
    public Series? Series { get; set; }
    public Guid? ProductId { get; set; }
    public Product Product { get; set; } = null!;
    public DateTime? LayDate { get; set; }
    public string? EggProducerCode { get; set; }
    public DateTime? BestBeforeDate { get; set; }
}
