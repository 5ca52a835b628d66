/*
 * Reads products: one by id, all ordered by name, or one page filtered by search text, excluded
 * ids, product types and stock. The paged query is built step by step on one context, which is
 * also handed to InventoryService. That way the stock totals are read before the page is counted
 * and fetched.
 */
using Microsoft.EntityFrameworkCore;
using Shared.Common;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;

namespace Shared.Data.Services;

public class ProductService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IProductService
{
    public Task<Product?> FindByIdAsync(Guid id, string[] includes) =>
        QueryAsync(c => c.Products.WithIncludes(includes).FirstOrDefaultAsync(p => p.Id == id));

    public Task<List<Product>> GetAllAsync(string[] includes) =>
        QueryAsync(c => c.Products.WithIncludes(includes).OrderBy(p => p.Name).ToListAsync());

    public async Task<PaginatedResult<Product>> GetPaginatedAsync(int page, int pageSize, string? search, ProductFilter filter, string[]? includes)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var query = context.Products.WithIncludes(includes);
        // A blank or whitespace-only search adds no condition.
        if (!string.IsNullOrWhiteSpace(search))
        {
            var term = search.ToLower();
            query = query.Where(p => p.Reference.ToLower().Contains(term) || p.Name.ToLower().Contains(term));
        }
        // A null list is skipped; an empty list excludes nothing.
        if (filter.ExcludedIds is { } excludedIds)
        {
            query = query.Where(p => !excludedIds.Contains(p.Id!.Value));
        }
        // Unlike ExcludedIds, an empty list here leaves no products, because Contains fails for
        // every row.
        if (filter.ProductTypeIds is { } productTypeIds)
        {
            query = query.Where(p => productTypeIds.Contains(p.ProductTypeId!.Value));
        }
        // Null and false both leave stock unfiltered. Only products whose total across all
        // locations is above zero pass.
        if (filter.HasStock == true)
        {
            // Stock is summed in memory (see InventoryService), so the products in stock are
            // found first and the query keeps only those.
            var inStock = InventoryService.Totals(await InventoryService.GetLevelsAsync(context, new(), null)).Keys.ToList();
            query = query.Where(p => inStock.Contains(p.Id!.Value));
        }
        return await query.OrderBy(p => p.Name).ToPageAsync(page, pageSize);
    }
}
