/*
 * Registers the scheduled-job system as singletons. It adds an AdminAppManager, the job kinds
 * exposed as IScheduledJobType, the status-report, requirement-sync, vendor-import, retest-note
 * and notification-channel pieces, and then the engine. Every IScheduledJobType registration adds
 * to the sequence that ScheduledJobService injects. Its Validate accepts only those kinds for jobs
 * that are not project-managed. The TryAdd registrations leave in place any instance already
 * registered for the same service type.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Code.Notifications;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;
using SybeNix.WebMvcApplication.Code.Services.VendorImports;
namespace SybeNix.WebMvcApplication.Code.Scheduling;
internal static class ScheduledJobServiceCollection
{
    internal static void AddScheduledJobs(this IServiceCollection services)
    {
        // Built by a factory from six resolved services; the first use fails if any of them is not
        // registered.
        services.AddSingleton(provider => new AdminAppManager(
            provider.GetRequiredService<IHttpContextAccessor>(),
            provider.GetRequiredService<IAppSettings>(),
            provider.GetRequiredService<IAdminAppRepositories>(),
            provider.GetRequiredService<IAppEnvironment>(),
            provider.GetRequiredService<ILogger<AdminAppManager>>(),
            provider.GetRequiredService<IMemoryCaching>()));
        // Each job-kind line here adds one more IScheduledJobType to the injected sequence, and
        // that sequence is what makes a kind valid in ScheduledJobService.Validate.
        services.AddSingleton<IScheduledJobType, ScheduledRecalculationJob>();
        services.AddSingleton<IScheduledJobType, ScheduledBugTrackerSyncJob>();
        services.AddSingleton<IScheduledJobType, ScheduledLdapSyncJob>();
        services.AddSingleton<IScheduledJobType, ScheduledNotificationCleanupJob>();
        services.TryAddSingleton<NotificationDigestStore>();
        services.AddSingleton<IScheduledJobType, ScheduledNotificationDigestJob>();
        services.AddSingleton<IScheduledJobType, ScheduledTrashCleanupJob>();
        services.AddSingleton<StatusReportProtection>();
        services.AddSingleton<StatusReportSubscriptions>();
        // This and the requirement-sync job are registered only as their own types, so they are
        // not part of the IScheduledJobType sequence.
        services.AddSingleton<ScheduledStatusReportJob>();
        services.AddSingleton<ScheduledRequirementSyncJob>();
        services.AddSingleton<VendorImportJobStore>();
        services.AddSingleton<VendorImportJobWorker>();
        // Registers the existing Default instance instead of letting the container build one.
        services.AddSingleton(RetestTrackerNoteStore.Default);
        services.AddSingleton<RetestTrackerNoteJob>();
        services.TryAddSingleton<NotificationChannelStore>();
        services.TryAddSingleton<NotificationChannelTransport>();
        services.AddSingleton<NotificationChannelJob>();
        services.AddSingleton<ScheduledJobFailureNotifications>();
        services.AddScheduledJobEngine();
    }

    // Durable schedules, their storage settings and the hosted worker that
    // polls them every two seconds and retries after one minute.
    internal static IServiceCollection AddScheduledJobEngine(this IServiceCollection services)
    {
        // The path comes from the admin database folder, and the clock is the system TimeProvider.
        // Because this is a TryAdd, an earlier registration of the settings wins.
        services.TryAddSingleton(_ => new ScheduledJobStorageSettings(
            AdminDatabaseStorageHelper.DatabaseFolderPath.FullName,
            TimeSpan.FromSeconds(2), TimeSpan.FromMinutes(1), TimeProvider.System));
        // The store receives the connection factory as a method group, so it asks for a connection
        // each time instead of being handed one.
        services.TryAddSingleton(_ => new ScheduledJobStore(
            AdminDatabaseStorageHelper.GetConnection,
            null));
        services.AddSingleton<ScheduledJobService>();
        services.AddSingleton<ScheduledJobEngine>();
        // The hosted service is registered as a singleton and then added through a factory that
        // resolves that same instance, so injecting it elsewhere and the host's run loop share one
        // object.
        services.AddSingleton<ScheduledJobHostedService>();
        services.AddHostedService(provider =>
            provider.GetRequiredService<ScheduledJobHostedService>());
        return services;
    }
}
