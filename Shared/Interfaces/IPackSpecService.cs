/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace Shared.Interfaces;

public interface IPackSpecService
{
}
