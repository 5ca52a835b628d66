using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IDocumentTypeService
{
    /// <summary>With active, only the active types; otherwise all of them.</summary>
    Task<List<DocumentType>> GetAllAsync(bool active = true);
}
