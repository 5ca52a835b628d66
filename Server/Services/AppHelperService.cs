using Velopack.Locators;

namespace Server.Services;

public class AppHelperService : IAppHelperService
{
    private readonly IVelopackLocator _locator = VelopackLocator.CreateDefaultForPlatform();

    public string BaseDirectory => AppContext.BaseDirectory;

    public bool IsInstalled => _locator.CurrentlyInstalledVersion != null;

    // An update replaces the installed app's files, so an installed app keeps its settings and data
    // in its own folder under the user's local application data (made at its first start).
    public string PermanentDirectory => IsInstalled
        ? Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), _locator.AppId!)).FullName
        : BaseDirectory;

    public string Environment => System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production";

    public string? UpdatesDirectory => Path.Combine(PermanentDirectory, "updates");

    public string RuntimeVersion => _locator.CurrentlyInstalledVersion?.ToString()
        ?? typeof(AppHelperService).Assembly.GetName().Version!.ToString(3);
}
