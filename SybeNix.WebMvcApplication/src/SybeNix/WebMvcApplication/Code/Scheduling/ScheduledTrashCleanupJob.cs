using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal sealed class ScheduledTrashCleanupJob( AdminAppManager manager, DemoAiBudgetOptions demo, ScheduledJobStorageSettings settings ) :
  ScheduledProjectJob( manager, demo )
{
  public const string JobKind = "trash-cleanup";

  public override string Kind => JobKind;

  /// <summary>
  /// Purges expired trash immediately unless a scheduled job already owns retention cleanup for
  /// the project; an active schedule performs the same call in Execute.
  /// </summary>
  internal static int RunIfUnscheduled( Project project, ScheduledJobStore schedules, DateTime utcNow ) =>
    schedules.HasProjectSchedule( JobKind, project.UniqueID )
      ? 0
      : ProjectTrashPurge.DeleteExpired( project, utcNow );

  /// <summary>
  /// Reads time through the settings clock rather than DateTime, so tests can supply the purge
  /// cutoff.
  /// </summary>
  protected override void Execute( Project project, ScheduledJob job, Cancelable cancel ) =>
    ProjectTrashPurge.DeleteExpired( project, settings.Clock.GetUtcNow().UtcDateTime );
}
