/*
 * Reads the locations a LocationFilter selects, loading the named navigation includes with them.
 */
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface ILocationService
{
    Task<List<Location>> GetAllAsync(LocationFilter filter, string[] includes);
}
