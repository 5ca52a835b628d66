namespace Shared.Interfaces;

/// <summary>
/// Calls the pages make on the server's hub. Each print call goes to the printing terminal named by
/// terminalId and returns its answer.
/// </summary>
public interface IApiHub
{
    Task<bool> Terminal_PrintDocumentAsync(Guid terminalId, Guid documentId, string printer, string report, int copies);

    /// <summary>Null identifiers print every pallet label of the document.</summary>
    Task<bool> Terminal_PrintPalletLabelsAsync(Guid terminalId, Guid documentId, string printer, string report, int copies, List<string>? handlingUnitIdentifiers);
}
