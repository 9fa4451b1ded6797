using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Code.CiIntegration;

/// <summary>Removes expired CI evidence on a steady cadence.</summary>
public sealed class CiArtifactCleanupService : BackgroundService
{
    private readonly CiIntegrationStore store;
    private readonly ILogger<CiArtifactCleanupService> logger;

    /// <summary>Uses the operational metadata store as the sole artifact lifetime authority.</summary>
    public CiArtifactCleanupService(
        CiIntegrationStore store, ILogger<CiArtifactCleanupService> logger)
        => (this.store, this.logger) = (store, logger);

    /// <summary>Runs a full cleanup at startup and then once per minute.</summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromMinutes(1));
        try
        {
            // A do-while runs the first cleanup immediately instead of waiting a full minute.
            do
            {
                try
                {
                    store.RemoveExpiredArtifacts(DateTime.UtcNow);
                }
                catch (Exception exception)
                {
                    // Failures are logged and swallowed so one bad pass does not stop the loop;
                    // the next tick retries.
                    logger.LogError(
                        exception, "Expired CI artifact cleanup failed.");
                }
            }
            while (await timer.WaitForNextTickAsync(stoppingToken));
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { }
    }
}
