/*
 * Checks where SettingsManager loads settings from for a FakeApp, using Api.Port as the marker of
 * which file won. Port 0 stands for defaults, with no file used.
 */
using System.Text.Json;
using Server.Configuration;

namespace Server.Tests;

public class SettingsManagerTests
{
    private static void Write(string directory, string name, int port) =>
        File.WriteAllText(Path.Combine(directory, name), JsonSerializer.Serialize(new AppSettings { Api = { Port = port } }));

    [Fact]
    public void LoadSettings_PrefersTheEnvironmentFile()
    {
        var app = new FakeApp(FakeApp.NewDirectory(), FakeApp.NewDirectory());
        Write(app.PermanentDirectory, "appsettings.json", 1);
        Write(app.PermanentDirectory, "appsettings.Test.json", 2);

        Assert.Equal(2, new SettingsManager(app).LoadSettings().Api.Port);
    }

    /// <summary>
    /// Cases: installed with a base file copies that file, giving port 3. Not installed, or no base
    /// file, gives defaults (port 0) and writes nothing into the permanent directory.
    /// </summary>
    [Theory]
    [InlineData(true, true, 3)]
    [InlineData(false, true, 0)]
    [InlineData(true, false, 0)]
    public void LoadSettings_CopiesBaseSettingsOnlyWhenInstalled_ElseDefaults(bool installed, bool hasBaseFile, int port)
    {
        var app = new FakeApp(FakeApp.NewDirectory(), FakeApp.NewDirectory(), installed);
        if (hasBaseFile) Write(app.BaseDirectory, "appsettings.json", 3);

        Assert.Equal(port, new SettingsManager(app).LoadSettings().Api.Port);
        // A settings file exists in the permanent directory exactly when a copy was made.
        Assert.Equal(port != 0, File.Exists(Path.Combine(app.PermanentDirectory, "appsettings.json")));
    }
}
