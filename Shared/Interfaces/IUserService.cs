/*
 * Looks up one user by username; the result is nullable.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IUserService
{
    Task<User?> FindByUsernameAsync(string username);
}
