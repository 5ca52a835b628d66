using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IDocumentStatusService
{
    /// <summary>With codes, only the statuses with those codes; with active, only the active ones.</summary>
    Task<List<DocumentStatus>> GetAllAsync(string[]? codes = null, bool active = true);
}
