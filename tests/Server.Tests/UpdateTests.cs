/*
 * Tests the update path on both sides. UpdateDownloaderService mirrors packages from an upstream
 * Velopack feed into the updates directory, and ApiController serves the newest full package from
 * that directory. Publish builds a minimal feed on disk, and a throwaway web host serves that
 * folder as static files to the downloader. The controller is called directly, on a FakeApp whose
 * updates directory the test fills.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging.Abstractions;
using Server.Configuration;
using Server.Controllers;
using Server.Services;
using Velopack;

namespace Server.Tests;

public class UpdateTests
{
    /// <summary>
    /// Velopack's short name for the running OS. Publish puts it in the releases file name.
    /// </summary>
    private static readonly string Channel = VelopackRuntimeInfo.GetOsShortName(VelopackRuntimeInfo.SystemOs);

    /// <summary>Adds a full package of the version to a Velopack feed folder, as the upstream server publishes it.</summary>
    private static void Publish(string directory, params string[] versions)
    {
        // Each call rewrites the releases file with only the versions passed. A later call must
        // therefore repeat earlier versions to keep them listed.
        Directory.CreateDirectory(directory);
        var assets = versions.Select(version =>
        {
            var fileName = $"PrintTerminal-{version}-full.nupkg";
            // Each package is a zip holding just a nuspec with id and version. The using blocks
            // close the archive before its bytes are read, so size and hashes describe the
            // finished file.
            using (var zip = new ZipArchive(File.Create(Path.Combine(directory, fileName)), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("PrintTerminal.nuspec").Open()))
                writer.Write($"<package><metadata><id>PrintTerminal</id><version>{version}</version></metadata></package>");
            var bytes = File.ReadAllBytes(Path.Combine(directory, fileName));
            // Hashes are uppercase hex of the exact bytes on disk.
            return new { PackageId = "PrintTerminal", Version = version, Type = "Full", FileName = fileName, SHA1 = Convert.ToHexString(SHA1.HashData(bytes)), SHA256 = Convert.ToHexString(SHA256.HashData(bytes)), Size = bytes.Length };
        });
        File.WriteAllText(Path.Combine(directory, $"releases.{Channel}.json"), JsonSerializer.Serialize(new { Assets = assets }));
    }

    [Fact]
    public async Task Downloader_TakesANewerPackage_AndNotTheSameVersionTwice()
    {
        var upstream = FakeApp.NewDirectory();
        await using var feed = WebApplication.Create();
        // Port 0 lets the host pick a free port. After StartAsync, Urls holds the bound address,
        // which becomes UpdatesUrl.
        feed.Urls.Add("http://127.0.0.1:0");
        // ServeUnknownFileTypes is needed because the static file middleware does not serve
        // extensions without a known content type, such as .nupkg.
        feed.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(upstream), ServeUnknownFileTypes = true });
        await feed.StartAsync();
        var app = new FakeApp(FakeApp.NewDirectory(), FakeApp.NewDirectory());
        var downloader = new UpdateDownloaderService(new AppSettings { UpdatesUrl = feed.Urls.First() }, app);
        var local = Path.Combine(app.UpdatesDirectory!, "PrintTerminal");

        Publish(Path.Combine(upstream, "PrintTerminal"), "1.0.0");
        Assert.True(await downloader.CheckForUpdatesAsync(ApplicationType.PrintTerminal, default));
        await downloader.DownloadUpdatesAsync(ApplicationType.PrintTerminal, default);
        // Once 1.0.0 is downloaded, the same version is no longer reported as new.
        Assert.False(await downloader.CheckForUpdatesAsync(ApplicationType.PrintTerminal, default));

        Publish(Path.Combine(upstream, "PrintTerminal"), "1.0.0", "1.1.0");
        Assert.True(await downloader.CheckForUpdatesAsync(ApplicationType.PrintTerminal, default));
        await downloader.DownloadUpdatesAsync(ApplicationType.PrintTerminal, default);
        // The downloaded 1.1.0 must be byte-for-byte the upstream file.
        Assert.Equal(File.ReadAllBytes(Path.Combine(upstream, "PrintTerminal", "PrintTerminal-1.1.0-full.nupkg")), File.ReadAllBytes(Path.Combine(local, "PrintTerminal-1.1.0-full.nupkg")));
        Assert.False(await downloader.CheckForUpdatesAsync(ApplicationType.PrintTerminal, default));
    }

    [Fact]
    public async Task Api_ServesTheNewestFullPackage()
    {
        var app = new FakeApp(FakeApp.NewDirectory(), FakeApp.NewDirectory());
        // Published out of order on purpose. 1.10.0 is newest only when versions are compared by
        // number; as strings, 1.9.0 would win.
        Publish(Path.Combine(app.UpdatesDirectory!, "PrintTerminal"), "1.2.0", "1.10.0", "1.9.0");

        var result = await new ApiController(app, NullLogger<ApiController>.Instance).DownloadUpdate("PrintTerminal", null);

        Assert.Equal("PrintTerminal-1.10.0-full.nupkg", Assert.IsType<PhysicalFileResult>(result).FileDownloadName);
    }

    /// <summary>
    /// The package sits in the permanent directory next to updates, so ../PrintTerminal would reach
    /// it if the name were resolved as a path. Every case must still give not found.
    /// </summary>
    [Theory]
    [InlineData("..")]
    [InlineData("../PrintTerminal")]
    [InlineData(".")]
    public async Task Api_RefusesPathsOutsideTheUpdatesDirectory(string applicationType)
    {
        var app = new FakeApp(FakeApp.NewDirectory(), FakeApp.NewDirectory());
        Publish(Path.Combine(app.PermanentDirectory, "PrintTerminal"), "1.0.0");

        Assert.IsType<NotFoundObjectResult>(await new ApiController(app, NullLogger<ApiController>.Instance).DownloadUpdate(applicationType, null));
    }
}
