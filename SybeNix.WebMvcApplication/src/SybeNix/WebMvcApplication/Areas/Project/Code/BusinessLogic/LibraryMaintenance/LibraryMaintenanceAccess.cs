/*
 * Decides which library-maintenance tabs a user may open. For derives three flags from project
 * settings and read permissions, Allows maps a tab name to one of those flags, and First returns
 * the first permitted tab.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;

public sealed record LibraryMaintenanceAccess(bool Health, bool Impact, bool Results)
{
  public bool Any => Health || Impact || Results;
  /// <summary>
  /// The duplicates tab shares the Health flag; any unknown or null tab is refused.
  /// </summary>
  public bool Allows(string? tab) => tab is "health" or "duplicates" ? Health : tab is "impact" ? Impact : tab is "results" && Results;
  public string? First => Health ? "health" : Impact ? "impact" : Results ? "results" : null;
  public static LibraryMaintenanceAccess For(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,User? user)
  {
    if(user is null || !user.IsActive)
      return new(false,false,false);
    var reader=LibraryHealthWebService.CanRead(project,user);
    var actor=project.UserManager.GetUserByID(user.ID);
    // A user whose IDs or project differ from the project's own stored user gets no tab at all.
    if(actor is null || !actor.IsActive || actor.UniqueID!=user.UniqueID || actor.Project?.UniqueID!=project.UniqueID)
      return new(false,false,false);
    user=actor;
    var health=project.Settings.LibraryHealthEnabled&&reader;
    var impact=project.Settings.RequirementsEnabled||project.Settings.ReusableTestStepsEnabled;
    var results=false;
    if(TestStabilityWebService.CanRead(project,user))
    {
      var runs=new TestRunTreeController(project,user);var plans=new TestPlanTreeController(project,user);
      // Results is true only when some imported run has a plan, and the user may view both that
      // plan and the run.
      results=AutomationImportStore.GetImportedRunIds(project).Select(project.TestRunManager.GetTestRunByID).Any(run=>run?.TestPlan is not null&&plans.CanViewTestPlan(run.TestPlan)&&runs.CanViewTestRun(run));
    }
    return new(health,impact,results);
  }
}
