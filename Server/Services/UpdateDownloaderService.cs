/*
 * Mirrors an upstream Velopack feed locally for each application: CheckForUpdatesAsync compares
 * the newest full package upstream with the newest in the local folder, and DownloadUpdatesAsync
 * fetches that package and rewrites the local feed file to list only it. Both read the feed for
 * the channel named after the running OS.
 */
using System.Text.Json;
using Server.Configuration;
using Velopack.Logging;

namespace Server.Services;

/// <summary>
/// Takes the newest full package of each application from its upstream Velopack feed into
/// UpdatesDirectory/{applicationType}, with the feed file that ApiController reads there.
/// </summary>
public class UpdateDownloaderService(AppSettings settings, IAppHelperService appHelperService)
{
    private readonly AppSettings _settings = settings;
    private readonly IAppHelperService _appHelperService = appHelperService;
    private static readonly string _channel = VelopackRuntimeInfo.GetOsShortName(VelopackRuntimeInfo.SystemOs);

    public async Task<bool> CheckForUpdatesAsync(ApplicationType applicationType, CancellationToken cancellationToken)
    {
        // With no updates address there is nothing to compare against, so no update is reported.
        if (string.IsNullOrWhiteSpace(_settings.UpdatesUrl)) return false;
        var upstream = await GetNewestAsync(Upstream(applicationType));
        var local = await GetNewestAsync(new SimpleFileSource(new DirectoryInfo(LocalDirectory(applicationType))));
        // An empty local folder is out of date whenever upstream has a full package; equal
        // versions report no update.
        return upstream != null && (local == null || upstream.Version > local.Version);
    }

    public async Task DownloadUpdatesAsync(ApplicationType applicationType, CancellationToken cancellationToken)
    {
        var source = Upstream(applicationType);
        // Throws when the upstream feed lists no full package; delta packages are never taken.
        var asset = await GetNewestAsync(source) ?? throw new InvalidOperationException($"No full package for {applicationType}.");
        var directory = Directory.CreateDirectory(LocalDirectory(applicationType)).FullName;
        await source.DownloadReleaseEntry(NullVelopackLogger.Instance, asset, Path.Combine(directory, asset.FileName), _ => { }, cancellationToken);
        // The feed names only the newest package: it is the one the terminals are given.
        var feed = new { Assets = new[] { new { asset.PackageId, Version = asset.Version.ToString(), Type = asset.Type.ToString(), asset.FileName, asset.SHA1, asset.SHA256, asset.Size } } };
        // Written only after the download finishes, so the feed never names a package that is not
        // yet on disk.
        await File.WriteAllTextAsync(Path.Combine(directory, $"releases.{_channel}.json"), JsonSerializer.Serialize(feed), cancellationToken);
    }

    private string LocalDirectory(ApplicationType applicationType) => Path.Combine(_appHelperService.UpdatesDirectory!, applicationType.ToString());

    private SimpleWebSource Upstream(ApplicationType applicationType) => new($"{_settings.UpdatesUrl.TrimEnd('/')}/{applicationType}/");

    private static async Task<VelopackAsset?> GetNewestAsync(IUpdateSource source) =>
        (await source.GetReleaseFeed(NullVelopackLogger.Instance, null, _channel)).Assets
        .Where(a => a.Type == VelopackAssetType.Full)
        .MaxBy(a => a.Version);
}
