/*
 * Declares one asynchronous read that returns Vehicle entities as a list.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IVehicleService
{
    Task<List<Vehicle>> GetAllAsync();
}
