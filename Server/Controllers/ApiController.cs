/*
 * Serves the newest full Velopack package for an application type from its folder under the
 * updates directory. It answers 404 when the folder name resolves outside that directory, when no
 * full asset is listed, or when the listed file is absent.
 */
using Velopack.Logging;

namespace Server.Controllers;

[Route("api/update")]
[ApiControllerAttribute]
public class ApiController(IAppHelperService appHelperService, ILogger<ApiController> logger) : Controller
{
    private readonly IAppHelperService _appHelperService = appHelperService;
    private readonly ILogger<ApiController> _logger = logger;
    
    [HttpGet("{applicationType}/{version?}")]
    public async Task<IActionResult> DownloadUpdate(string applicationType, string? version)
    {
        // An empty UpdatesDirectory falls back to the current working directory.
        var updatesDirectory = Path.GetFullPath(string.IsNullOrEmpty(_appHelperService.UpdatesDirectory) ? "." : _appHelperService.UpdatesDirectory);
        var appUpdateDirectory = Path.GetFullPath(Path.Join(updatesDirectory, applicationType));
        var relativeDirectory = Path.GetRelativePath(updatesDirectory, appUpdateDirectory);
        // Rejects names that resolve to the root itself or outside it: ".." gives the relative
        // path "..", and "../x" starts with "../".
        if (relativeDirectory == "." || relativeDirectory == ".."
            || relativeDirectory.StartsWith(".." + Path.DirectorySeparatorChar)
            || relativeDirectory.StartsWith(".." + Path.AltDirectorySeparatorChar)
            || Path.IsPathRooted(relativeDirectory))
        {
            return NotFound($"Update file for {applicationType} was not found.");
        }
        var source = new SimpleFileSource(new DirectoryInfo(appUpdateDirectory));
        
        // Reads the folder's release feed for the current OS and keeps the highest-versioned full
        // package, ignoring delta packages.
        var newAsset = (await source.GetReleaseFeed(NullVelopackLogger.Instance, null, VelopackRuntimeInfo.GetOsShortName(VelopackRuntimeInfo.SystemOs))).Assets
            .Where(r => r.Type == VelopackAssetType.Full)
            .MaxBy(x => x.Version);
        if (newAsset == null)
        {
            return NotFound($"Update file for {applicationType} was not found.");
        }
        
        var filePath = Path.Join(appUpdateDirectory, newAsset.FileName);
        
        if (System.IO.File.Exists(filePath) == false)
        {
            return NotFound($"Update file for {applicationType} was not found.");
        }

        var contentType = "application/octet-stream";
        // Sent as a generic binary download named after the package file.
        return PhysicalFile(filePath, contentType, Path.GetFileName(filePath));
    }
}
