using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Server.Configuration;
using Server.Services;

namespace Server.Tests;

/// <summary>
/// The real server on Kestrel, on a free loopback port with its own SQLite file. Its settings come
/// the way an installation's do: from the environment's settings file, which SettingsManager prefers.
/// </summary>
public sealed class ServerFixture : WebApplicationFactory<Program>
{
    public int Port { get; } = FreePort();

    public ServerFixture()
    {
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Test");
        var settings = new AppSettings { Database = { Provider = "sqlite", Sqlite = { FilePath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.db") } }, Api = { Port = Port } };
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.Test.json"), JsonSerializer.Serialize(settings));
        UseKestrel();
        StartServer();
    }

    // Kestrel listens on all interfaces, which is no address to call: clients go through loopback.
    public string HubUrl => $"http://127.0.0.1:{Port}/hubs/api";

    public HttpClient Http() => new() { BaseAddress = new($"http://127.0.0.1:{Port}") };

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture>;

public record FakeApp(string BaseDirectory, string PermanentDirectory, bool IsInstalled = false) : IAppHelperService
{
    public string Environment => "Test";
    public string? UpdatesDirectory => Path.Combine(PermanentDirectory, "updates");
    public string RuntimeVersion => "9.9.9";

    public static string NewDirectory() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
}
