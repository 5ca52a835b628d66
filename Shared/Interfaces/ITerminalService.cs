/*
 * Reads the terminals of one terminal type code, or one terminal by id, each with optional
 * includes.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ITerminalService
{
    Task<List<Terminal>> GetByTerminalTypeCodeAsync(string terminalTypeCode, string[]? includes);
    Task<Terminal?> FindByIdAsync(Guid id, string[]? includes);
}
