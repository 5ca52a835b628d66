using Shared.Common.Models;

namespace Shared.Interfaces;

/// <summary>
/// Leases that keep a document with one terminal while it is being edited.
/// </summary>
public interface IDocumentLeaseStore
{
    Task<IReadOnlyCollection<DocumentLease>> GetActiveAsync();
    Task<DocumentLease?> FindByDocumentIdAsync(Guid documentId);
    Task<DocumentLease?> AcquireAsync(Guid documentId, Guid terminalId, TimeSpan ttl);
    Task<DocumentLease?> RenewAsync(DocumentLease lease, TimeSpan ttl);
    Task<bool> ReleaseAsync(DocumentLease lease);
    Task<DocumentLease?> ForceAcquireAsync(Guid documentId, Guid terminalId, TimeSpan ttl);
}
