/*
 * Declares one asynchronous read that returns Driver entities as a list.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IDriverService
{
    Task<List<Driver>> GetAllAsync();
}
