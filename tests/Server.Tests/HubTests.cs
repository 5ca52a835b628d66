/*
 * Drives the SignalR hub end to end against the shared running server. A raw hub connection plays
 * a terminal or a listening client, while the IApiClient taken from the server's services makes
 * calls through the hub. The print tests register handlers on the raw connection and log in with a
 * terminal id. They then check that each API call returns the handler's own answer. The lease test
 * acquires a short lease directly in the store and waits for the broadcast its expiry sends.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Shared.Client.Interfaces;
using Shared.Common.Models;
using Shared.Interfaces;

namespace Server.Tests;

[Collection("server")]
public class HubTests(ServerFixture server)
{
    /// <summary>
    /// Polls the injected client up to 100 times, 100 ms apart, so about ten seconds. It returns
    /// the hub whether or not the connection came up.
    /// </summary>
    private async Task<IApiHub> ConnectedApiAsync()
    {
        var api = server.Services.GetRequiredService<IApiClient>();
        for (var i = 0; i < 100 && !api.IsConnected; i++) await Task.Delay(100);
        return api.Hub;
    }

    [Fact]
    public async Task PrintCalls_ReachTheTerminalAndReturnItsAnswer()
    {
        var terminalId = Guid.NewGuid();
        var requests = new List<string>();
        await using var terminal = new HubConnectionBuilder().WithUrl(server.HubUrl).Build();
        // Handler names and argument order must match what the server invokes. The bool each
        // handler returns is what the API caller receives: true here and false below show the
        // answer is passed through rather than defaulted.
        terminal.On("Terminal_PrintDocumentAsync", (Guid documentId, string printer, string report, int copies) =>
        {
            requests.Add($"{documentId} {printer} {report} {copies}");
            return true;
        });
        terminal.On("Terminal_PrintPalletLabelsAsync", (Guid documentId, string printer, string report, int copies, List<string>? labels) =>
        {
            requests.Add($"{documentId} {printer} {report} {copies} {string.Join(",", labels!)}");
            return false;
        });
        await terminal.StartAsync();
        // The login with this terminal id is what the print calls address, so it must come before
        // them.
        await terminal.InvokeAsync("Auth_Login", terminalId);
        var api = await ConnectedApiAsync();
        var documentId = Guid.NewGuid();

        Assert.True(await api.Terminal_PrintDocumentAsync(terminalId, documentId, "P1", "R1", 2));
        Assert.False(await api.Terminal_PrintPalletLabelsAsync(terminalId, documentId, "P2", "R2", 1, ["A", "B"]));
        // Both requests reached this connection in call order, and the label list arrived intact,
        // joined here as A,B.
        Assert.Equal([$"{documentId} P1 R1 2", $"{documentId} P2 R2 1 A,B"], requests);
    }

    [Fact]
    public async Task PrintCall_ToATerminalNotConnected_IsFalse()
    {
        var api = await ConnectedApiAsync();

        // No connection has logged in with this fresh terminal id, so the call is expected to come
        // back false. Null labels are accepted.
        Assert.False(await api.Terminal_PrintPalletLabelsAsync(Guid.NewGuid(), Guid.NewGuid(), "P", "R", 1, null));
    }

    [Fact]
    public async Task ExpiredLease_ReachesConnectedClients()
    {
        var documentId = Guid.NewGuid();
        var updated = new TaskCompletionSource<DocumentLease>();
        await using var client = new HubConnectionBuilder().WithUrl(server.HubUrl).Build();
        client.On("DocumentLease_Updated", (DocumentLease lease) =>
        {
            // The filter on document id is needed because every connected client gets the
            // broadcast, and other tests share the server.
            if (lease.DocumentId == documentId) updated.TrySetResult(lease);
        });
        await client.StartAsync();

        // A 200 ms lease that nobody renews. Its expiry is expected to reach the client as
        // DocumentLease_Updated within the ten-second wait.
        var lease = await server.Services.GetRequiredService<IDocumentLeaseStore>().AcquireAsync(documentId, Guid.NewGuid(), TimeSpan.FromMilliseconds(200));

        Assert.Equal(lease!.SessionId, (await updated.Task.WaitAsync(TimeSpan.FromSeconds(10))).SessionId);
    }
}
