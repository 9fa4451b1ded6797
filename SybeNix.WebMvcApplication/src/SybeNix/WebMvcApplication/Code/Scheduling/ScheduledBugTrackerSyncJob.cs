/*
 * A scheduled project job of kind "bugtracker-sync" whose run builds a recalculator for the
 * project with the given cancel handle and synchronizes bug tracker status through it.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal sealed class ScheduledBugTrackerSyncJob( AdminAppManager manager, DemoAiBudgetOptions demo ) :
  ScheduledProjectJob( manager, demo )
{
  public const string JobKind = "bugtracker-sync";

  public override string Kind => JobKind;

  protected override void Execute( Project project, ScheduledJob job, Cancelable cancel ) =>
    CreateRecalculator( project, cancel ).SyncBugTrackerStatus();
}
