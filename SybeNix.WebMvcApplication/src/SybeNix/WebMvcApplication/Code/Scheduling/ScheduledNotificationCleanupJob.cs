/*
 * Deletes a project's stored notifications that are older than the notification retention period,
 * measured back from the settings clock's current UTC time. Demo refusal, project loading and
 * cancellation checks come from ScheduledProjectJob; this job uses neither the job record nor the
 * cancel callback.
 */
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
namespace SybeNix.WebMvcApplication.Code.Scheduling;
internal sealed class ScheduledNotificationCleanupJob : ScheduledProjectJob
{
    public const string JobKind = "notification-cleanup";
    private readonly ScheduledJobStorageSettings settings;

    public ScheduledNotificationCleanupJob(AdminAppManager manager, DemoAiBudgetOptions demo,
        ScheduledJobStorageSettings settings) : base(manager, demo) =>
        this.settings = settings;

    public override string Kind => JobKind;

    protected override void Execute(Runtime.Code.BusinessLogic.Projects.Project project,
        ScheduledJob _, Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable __)
    {
        var retention = Runtime.Code.BusinessLogic.Notifications.ProjectNotificationService.Retention;
        new Runtime.Code.BusinessLogic.Notifications.ProjectNotificationStore(project)
            .DeleteBefore(settings.Clock.GetUtcNow().UtcDateTime - retention);
    }
}
