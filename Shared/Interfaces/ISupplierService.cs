/*
 * Supplier data access: load one supplier by id with includes, save changes to one, and read one
 * filtered, searchable page.
 */
using Shared.Common;
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface ISupplierService
{
    Task<Supplier> FindByIdAsync(Guid id, string[] includes);
    Task UpdateAsync(Supplier supplier);
    Task<PaginatedResult<Supplier>> GetPaginatedAsync(int page, int pageSize, string? search, SupplierFilter filter);
}
