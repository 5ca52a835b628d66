/*
 * Lists all carriers; the data implementation orders them by name.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ICarrierService
{
    Task<List<Carrier>> GetAllAsync();
}
