/*
 * Reads and updates suppliers, each call in its own context. UpdateAsync copies the supplier's
 * scalars and foreign keys onto the stored row and inserts the laying houses that have no id.
 * Stored laying houses are left as they are, and none are removed. The paged search filters by
 * lowered name and by any of the requested product types.
 */
using Microsoft.EntityFrameworkCore;
using Shared.Common;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;

namespace Shared.Data.Services;

public class SupplierService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ISupplierService
{
    public Task<Supplier> FindByIdAsync(Guid id, string[] includes) =>
        QueryAsync(c => c.Suppliers.WithIncludes(includes).FirstOrDefaultAsync(s => s.Id == id));

    /// <summary>Writes the supplier's own values and adds its new laying houses.</summary>
    public async Task UpdateAsync(Supplier supplier)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // FirstAsync throws when the id is not stored, so an update never creates a supplier.
        context.CopyValues(supplier, await context.Suppliers.FirstAsync(s => s.Id == supplier.Id));
        foreach (var layingHouse in supplier.SupplierLayingHouses.Where(h => h.Id == null))
        {
            // Only the producer code is copied; the new row gets a fresh time-ordered id and this
            // supplier's id.
            context.SupplierLayingHouses.Add(new SupplierLayingHouse { Id = Guid.CreateVersion7(), SupplierId = supplier.Id, EggProducerCode = layingHouse.EggProducerCode });
        }
        await context.SaveChangesAsync();
    }

    public Task<PaginatedResult<Supplier>> GetPaginatedAsync(int page, int pageSize, string? search, SupplierFilter filter)
    {
        var term = search?.ToLower();
        // Null skips the type filter, while an empty list matches no supplier.
        var productTypeIds = filter.ProductTypeIds;
        return QueryAsync(c => c.Suppliers
            .Where(s => (term == null || s.Name.ToLower().Contains(term))
                && (productTypeIds == null || s.SupplierProductTypes.Any(pt => productTypeIds.Contains(pt.ProductTypeId!.Value))))
            .OrderBy(s => s.Name).ToPageAsync(page, pageSize));
    }
}
