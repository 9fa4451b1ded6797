/*
 * A scheduled project job of kind "ad-sync" that runs the project's LDAP role rules for the
 * configuration stored on the job.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal sealed class ScheduledLdapSyncJob( AdminAppManager manager, DemoAiBudgetOptions demo ) :
  ScheduledProjectJob( manager, demo )
{
  public const string JobKind = "ad-sync";

  public override string Kind => JobKind;

  protected override void Execute( Project project, ScheduledJob job, Cancelable cancel ) {
    // Without a stored, non-empty configuration id the run fails with an exception rather than
    // synchronizing; the result of RunScheduled is discarded.
    if ( !job.LdapConfigurationId.HasValue || job.LdapConfigurationId.Value == Guid.Empty )
      throw new InvalidOperationException( "An LDAP configuration is required for scheduled synchronization." );
    _ = new UserLdapRoleRuleService( project, null ).RunScheduled( job.LdapConfigurationId.Value, cancel );
  }
}
