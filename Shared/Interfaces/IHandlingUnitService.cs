/*
 * Handling-unit data access: lookups by a list of ids, by one id with includes, or by identifier,
 * and saving one unit.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IHandlingUnitService
{
    Task<List<HandlingUnit>> GetByIdsAsync(List<Guid> ids);
    Task<HandlingUnit> SaveAsync(HandlingUnit handlingUnit);
    Task<HandlingUnit?> FindByIdAsync(Guid id, string[] includes);
    Task<HandlingUnit?> FindByIdentifierAsync(string handlingUnitIdentifier);
}
