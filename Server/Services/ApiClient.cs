using Microsoft.AspNetCore.SignalR.Client;
using Server.Configuration;
using Shared.Client.Interfaces;

namespace Server.Services;

/// <summary>
/// The pages' connection to the server's own hub. The first connect is retried in the background
/// until the server listens; after that SignalR reconnects by itself, and a connection it gave up
/// on is started anew.
/// </summary>
public class ApiClient : IApiClient, IApiHub
{
    private readonly HubConnection _connection;

    public ApiClient(AppSettings settings)
    {
        _connection = new HubConnectionBuilder()
            .WithUrl($"http://127.0.0.1:{settings.Api.Port}/hubs/api")
            .WithAutomaticReconnect()
            .Build();
        _connection.Reconnected += _ => Connected?.Invoke() ?? Task.CompletedTask;
        _connection.Closed += _ => ConnectAsync();
        _ = ConnectAsync();
    }

    public IApiHub Hub => this;

    public bool IsConnected => _connection.State == HubConnectionState.Connected;

    public event Func<Task>? Connected;

    private async Task ConnectAsync()
    {
        while (true)
        {
            try
            {
                await _connection.StartAsync();
                break;
            }
            catch
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
            }
        }
        if (Connected != null) await Connected();
    }

    public Task<bool> Terminal_PrintDocumentAsync(Guid terminalId, Guid documentId, string printer, string report, int copies) =>
        _connection.InvokeAsync<bool>(nameof(Terminal_PrintDocumentAsync), terminalId, documentId, printer, report, copies);

    public Task<bool> Terminal_PrintPalletLabelsAsync(Guid terminalId, Guid documentId, string printer, string report, int copies, List<string>? handlingUnitIdentifiers) =>
        _connection.InvokeAsync<bool>(nameof(Terminal_PrintPalletLabelsAsync), terminalId, documentId, printer, report, copies, handlingUnitIdentifiers);
}
