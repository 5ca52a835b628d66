using Shared.Common;
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ICustomerService
{
    /// <summary>Pages are 1-based. With hasPendingOrders, only customers with confirmed orders.</summary>
    Task<PaginatedResult<Customer>> GetPaginatedAsync(int page, int pageSize, string? search, bool hasPendingOrders, string[]? includes);
}
