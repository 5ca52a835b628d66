namespace Server.Hubs;

/// <summary>Calls the server makes on its clients; the print calls are answered by a printing terminal.</summary>
public interface IApiHubClient
{
    Task DocumentLease_Updated(DocumentLease lease);
    Task<bool> Terminal_PrintDocumentAsync(Guid documentId, string printer, string report, int copies);
    Task<bool> Terminal_PrintPalletLabelsAsync(Guid documentId, string printer, string report, int copies, List<string>? handlingUnitIdentifiers);
}
