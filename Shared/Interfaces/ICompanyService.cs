/*
 * Returns the company row; the implementation throws when none is stored.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ICompanyService
{
    Task<Company> GetAsync();
}
