/*
 * Writes each finished performance trace to the log as one information entry, completing at once.
 */
using Microsoft.Extensions.Logging;
using Shared.Interfaces;

namespace Shared.Common.Diagnostics;

public class DiagnosticsService(ILogger<DiagnosticsService> logger) : IDiagnosticsService
{
    public Task LogPerfTraceAsync(PerfTraceResult result)
    {
        logger.LogInformation("{PerfTrace}", result.ToString());
        return Task.CompletedTask;
    }
}
