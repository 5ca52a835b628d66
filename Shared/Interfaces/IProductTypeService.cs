/*
 * Reads ProductType entities, with an active flag that defaults to true.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IProductTypeService
{
    Task<List<ProductType>> GetAllAsync(bool active = true);
}
