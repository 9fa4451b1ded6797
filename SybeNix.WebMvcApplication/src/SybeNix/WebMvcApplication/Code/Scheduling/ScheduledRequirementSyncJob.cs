using System.Text.Json;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

/// <summary>
/// Repeats a stored requirement ticket synchronization in its project as the user who planned it.
/// </summary>
internal sealed class ScheduledRequirementSyncJob( AdminAppManager manager, DemoAiBudgetOptions demo, ScheduledJobStore store, ILogger<ScheduledRequirementSyncJob> logger ) {
  /// <summary>
  /// False when the project, the user, the tracker or the document no longer match the definition;
  /// the run is then skipped. A schedule changed meanwhile stops the run between two steps.
  /// </summary>
  public bool Execute( ScheduledJob job, long runId, CancellationToken cancellationToken ) {
    if ( demo.Enabled )
      throw new InvalidOperationException( "Scheduled requirement synchronization is unavailable in the public demo." );
    var definition = JsonSerializer.Deserialize<RequirementTicketSyncDefinition>( job.RequirementSyncDefinition ?? "null" );
    if ( definition is null || !Guid.TryParse( job.ProjectUniqueId, out var projectId ) )
      return false;
    using var loaded = FullProjectLoader.GetForScheduledMaintenance( projectId.ToString( "D" ), manager );
    var project = loaded.Project;
    var user = project is { IsLoaded: true } && project.UniqueID == projectId ? project.UserManager.GetUserByID( definition.UserId ) : null;
    if ( user is null )
      return false;
    try {
      new TicketRequirementImportService( project!, user, new TicketRequirementImportSource( project!, user ) ).RunSchedule( definition, () => {
        cancellationToken.ThrowIfCancellationRequested();
        if ( !store.CanRunRequirementSync( job.Id, job.Revision, runId ) )
          throw new OperationCanceledException( "The schedule changed." );
      } );
      return true;
    }
    catch ( TicketRequirementImportException exception ) when ( exception.Code == "NotAvailable" ) {
      logger.LogInformation( "Requirement synchronization {JobId} skipped: its source or document is no longer available.", job.Id );
      return false;
    }
  }
}
