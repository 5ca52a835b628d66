using Shared.Data.Filters;
using Shared.Data.Models;

namespace Shared.Interfaces;

public interface IInventoryService
{
    /// <summary>The positive stock levels that match the filter.</summary>
    Task<List<StockLevel>> GetStockLevelsAsync(InventoryFilter filter);
    /// <summary>Total stock per product, for the given products.</summary>
    Task<Dictionary<Guid, decimal>> GetCurrentStockForProductsAsync(List<Guid> productIds, InventoryFilter filter);
}
