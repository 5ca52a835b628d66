/*
 * Where the app runs and keeps its data, its environment and version.
 */
namespace Server.Services;

public interface IAppHelperService
{
    string BaseDirectory { get; }
    string PermanentDirectory { get; }
    string Environment { get; }
    bool IsInstalled { get; }
    string? UpdatesDirectory { get; }
    string RuntimeVersion { get; }
}
