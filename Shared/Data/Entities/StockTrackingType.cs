/*
 * How stock is tracked; the seeded lot code makes allocations require a lot.
 */
namespace Shared.Data.Entities;

public class StockTrackingType : Entity
{
    public static readonly Guid LotId = new("9a7c1d2e-4b3f-4c6d-8e9f-0a1b2c3d0001");

    public string Code { get; set; } = string.Empty;
}
