/*
 * Finds, seeds and saves the application's settings JSON in the permanent directory, preferring
 * the environment-specific file over the general one. LoadSettings first copies shipped files from
 * the base directory when HasSettings reports nothing usable, then reads the preferred file.
 * SaveSettings writes back to that same preferred file.
 */
using System.Text.Json;

namespace Server.Configuration;

public class SettingsManager(IAppHelperService appHelperService)
{
    private readonly IAppHelperService _appHelperService = appHelperService;

    private readonly string _permanentSettingsPath = Path.Combine(appHelperService.PermanentDirectory, "appsettings.json");
    private readonly string _permanentEnvSettingsPath = Path.Combine(appHelperService.PermanentDirectory, $"appsettings.{appHelperService.Environment}.json");
    private readonly string _baseSettingsPath = Path.Combine(appHelperService.BaseDirectory, "appsettings.json");
    private readonly string _baseEnvSettingsPath = Path.Combine(appHelperService.BaseDirectory, $"appsettings.{appHelperService.Environment}.json");

    private readonly JsonSerializerOptions _serializerOptions = new()
    {
        WriteIndented = true
    };

    public bool HasSettings()
    {
        if (File.Exists(_permanentEnvSettingsPath))
        {
            return true;
        }

        // A shipped environment file that has not yet been copied counts as missing settings, so
        // LoadSettings copies it even when a general permanent file exists.
        if (File.Exists(_baseEnvSettingsPath))
        {
            return false;
        }

        return File.Exists(_permanentSettingsPath);
    }

    public bool CopyBaseSettings()
    {
        if (_appHelperService.IsInstalled == false)
        {
            return false;
        }

        if (!File.Exists(_baseSettingsPath) && !File.Exists(_baseEnvSettingsPath))
        {
            return false;
        }

        if (File.Exists(_permanentSettingsPath) && File.Exists(_permanentEnvSettingsPath))
        {
            return false;
        }

        try
        {
            // Each file is copied only when its permanent counterpart is missing; an exception
            // after the first copy returns false while that copy stays in place.
            if (File.Exists(_baseSettingsPath) &&  !File.Exists(_permanentSettingsPath))
            {
                File.Copy(_baseSettingsPath, _permanentSettingsPath);
            }

            if (File.Exists(_baseEnvSettingsPath) && !File.Exists(_permanentEnvSettingsPath))
            {
                File.Copy(_baseEnvSettingsPath, _permanentEnvSettingsPath);
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    public AppSettings LoadSettings()
    {
        if (!HasSettings())
        {
            CopyBaseSettings();
        }

        if (!HasSettings())
        {
            return new AppSettings();
        }

        var settingsPath = _permanentEnvSettingsPath;
        if (!File.Exists(settingsPath))
        {
            settingsPath = _permanentSettingsPath;
        }

        if (!File.Exists(settingsPath))
        {
            return new AppSettings();
        }

        var content = File.ReadAllText(settingsPath);
        // Default serializer options apply, so JSON property names must match case exactly; a
        // literal null document yields default settings.
        var settings = JsonSerializer.Deserialize<AppSettings>(content);
        return settings ?? new AppSettings();
    }

    public void SaveSettings(AppSettings settings)
    {
        var content = JsonSerializer.Serialize(settings, _serializerOptions);
        var settingsPath = _permanentEnvSettingsPath;
        if (!File.Exists(settingsPath))
        {
            settingsPath = _permanentSettingsPath;
        }
        // Creates the general permanent file when neither permanent file exists.
        File.WriteAllText(settingsPath, content);
    }
}
