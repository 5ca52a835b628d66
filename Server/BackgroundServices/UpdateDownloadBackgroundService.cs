/*
 * Runs a polling loop for the host's lifetime: at start and then every two minutes, it asks
 * UpdateDownloaderService about each ApplicationType value in enum order and downloads updates
 * when they exist. An exception from any check or download is logged and ends only the current
 * round, so the types after it wait for the next round.
 */
using Server.Services;

namespace Server.BackgroundServices;

public class UpdateDownloadBackgroundService : BackgroundService
{
    private readonly ILogger<UpdateDownloadBackgroundService> _logger;
    private readonly UpdateDownloaderService _updateDownloaderService;
    private readonly TimeSpan _updateInterval = TimeSpan.FromMinutes(2);
    /// <summary>
    /// Enum values are read once at construction, so every round walks the same list.
    /// </summary>
    private readonly List<ApplicationType> _applicationTypes = Enum.GetValues(typeof(ApplicationType)).Cast<ApplicationType>().ToList();

    public UpdateDownloadBackgroundService(ILogger<UpdateDownloadBackgroundService> logger, UpdateDownloaderService updateDownloaderService)
    {
        _logger = logger;
        _updateDownloaderService = updateDownloaderService;
    }

    protected override async Task ExecuteAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            _logger.LogInformation("Checking for updates at: {time}", DateTimeOffset.Now);

            try
            {
                await CheckForUpdatesAsync(cancellationToken);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
            }
            
            // Passing the token makes the delay throw on shutdown, which ends the loop instead of
            // waiting out the interval.
            await Task.Delay(_updateInterval, cancellationToken); // wait for 2 minutes
        }
    }
    
    private async Task CheckForUpdatesAsync(CancellationToken cancellationToken)
    {
        foreach (var applicationType in _applicationTypes)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            
            var hasUpdates = await _updateDownloaderService.CheckForUpdatesAsync(applicationType, cancellationToken);
            
            if (hasUpdates)
            {
                _logger.LogInformation($"Updates found for {applicationType}. Downloading...");
                await _updateDownloaderService.DownloadUpdatesAsync(applicationType, cancellationToken);
            }
        }
    }
}
