using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface IDocumentService
{
    Task<Document?> FindByBarcodeAsync(string barcode, string[] includes);
    Task<Document> FindByIdAsync(Guid id, string[] includes);
    Task<List<Document>> GetAllAsync(DocumentFilter filter, string[] include);
    /// <summary>
    /// Saves a detached document graph and returns the stored document with its barcode.
    /// </summary>
    Task<Document> SaveDocumentAsync(Document document);
}
