/*
 * Declares one asynchronous read that returns HandlingUnitType entities as a list.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IHandlingUnitTypeService
{
    Task<List<HandlingUnitType>> GetAllAsync();
}
