using Shared.Interfaces;

namespace Shared.Client.Interfaces;

/// <summary>
/// The pages' connection to the server's hub. It reconnects by itself and raises Connected on
/// every (re)connection.
/// </summary>
public interface IApiClient
{
    IApiHub Hub { get; }
    bool IsConnected { get; }
    event Func<Task>? Connected;
}
