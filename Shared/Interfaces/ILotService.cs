/*
 * Reads the lots a LotFilter selects, returned as one list.
 */
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface ILotService
{
    Task<List<Lot>> GetAllAsync(LotFilter filter);
}
