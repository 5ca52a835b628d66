/*
 * Declares one asynchronous read that returns LotType entities as a list.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ILotTypeService
{
    Task<List<LotType>> GetAllAsync();
}
