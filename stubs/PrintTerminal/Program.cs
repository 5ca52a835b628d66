// Stand-in for the printing-terminal device program, which is not part of this project: it
// connects to the server's hub as the given terminal, writes each print request it is sent to its
// output instead of printing, and answers true.
// Usage: dotnet run --project stubs/PrintTerminal -- <server url> <terminal id>
using Microsoft.AspNetCore.SignalR.Client;

var terminalId = Guid.Parse(args[1]);
var connection = new HubConnectionBuilder().WithUrl($"{args[0].TrimEnd('/')}/hubs/api").WithAutomaticReconnect().Build();
connection.On("Terminal_PrintDocumentAsync", (Guid documentId, string printer, string report, int copies) =>
{
    Console.WriteLine($"Documento {documentId}: impressora {printer}, relatório {report}, {copies} cópia(s)");
    return true;
});
connection.On("Terminal_PrintPalletLabelsAsync", (Guid documentId, string printer, string report, int copies, List<string>? labels) =>
{
    Console.WriteLine($"Etiquetas de palete do documento {documentId}: impressora {printer}, relatório {report}, {copies} cópia(s), etiquetas {(labels == null ? "all" : string.Join(", ", labels))}");
    return true;
});
// The server forgets a terminal whose connection drops: say who we are on every (re)connection.
connection.Reconnected += _ => connection.InvokeAsync("Auth_Login", terminalId);
await connection.StartAsync();
await connection.InvokeAsync("Auth_Login", terminalId);
Console.WriteLine($"Terminal {terminalId} ligado a {args[0]}");
await Task.Delay(Timeout.Infinite);
