/*
 * Relays print requests to printing terminals. Auth_Login records a terminal's connection in a
 * static map that outlives each hub instance, and OnDisconnectedAsync removes it; the print
 * methods look the terminal up and await its client result, giving false for an unknown terminal.
 */
using System.Collections.Concurrent;

namespace Server.Hubs;

public class ApiHub : Hub<IApiHubClient>, IApiHub
{
    // Hubs live for one call: the printing terminals' connections are kept across them.
    private static readonly ConcurrentDictionary<Guid, string> _terminalConnections = new();

    /// <summary>A printing terminal says which terminal it is after it connects.</summary>
    public void Auth_Login(Guid terminalId) => _terminalConnections[terminalId] = Context.ConnectionId;

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        // Only entries still naming this connection go, so a terminal that logged in again on a
        // new connection keeps its newer entry.
        foreach (var terminal in _terminalConnections.Where(t => t.Value == Context.ConnectionId))
        {
            _terminalConnections.TryRemove(terminal);
        }
        return base.OnDisconnectedAsync(exception);
    }

    public async Task<bool> Terminal_PrintDocumentAsync(Guid terminalId, Guid documentId, string printer, string report, int copies) =>
        _terminalConnections.TryGetValue(terminalId, out var connectionId)
        && await Clients.Client(connectionId).Terminal_PrintDocumentAsync(documentId, printer, report, copies);

    public async Task<bool> Terminal_PrintPalletLabelsAsync(Guid terminalId, Guid documentId, string printer, string report, int copies, List<string>? handlingUnitIdentifiers) =>
        _terminalConnections.TryGetValue(terminalId, out var connectionId)
        && await Clients.Client(connectionId).Terminal_PrintPalletLabelsAsync(documentId, printer, report, copies, handlingUnitIdentifiers);
}
