/*
 * Product reads: one product by id or all of them, each loading the named includes, and one
 * filtered, searchable page wrapped in a PaginatedResult.
 */
using Shared.Common;
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface IProductService
{
    Task<Product?> FindByIdAsync(Guid id, string[] includes);
    Task<List<Product>> GetAllAsync(string[] includes);
    /// <summary>Pages are 1-based.</summary>
    Task<PaginatedResult<Product>> GetPaginatedAsync(int page, int pageSize, string? search, ProductFilter filter, string[]? includes);
}
