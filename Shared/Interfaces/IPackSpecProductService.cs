/*
 * Reads the PackSpecProduct rows of one product, loading the named includes with them.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IPackSpecProductService
{
    Task<List<PackSpecProduct>> GetByProductIdAsync(Guid productId, string[] includes);
}
