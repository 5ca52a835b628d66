namespace Server.Configuration;

/// <summary>
/// Root of the settings file; unset sections start as empty objects, not null.
/// </summary>
public class AppSettings
{
    public DatabaseSettings Database { get; set; } = new();
    public ApiSettings Api { get; set; } = new();
    /// <summary>Upstream Velopack feeds, one per application at {UpdatesUrl}/{ApplicationType}/; empty checks none.</summary>
    public string UpdatesUrl { get; set; } = string.Empty;
}
