/*
 * Answers, for the project and user given at construction, which actions that user may take on a
 * test run. Each method returns a yes/no answer built from the run's state, whether it has a
 * VendorImportSource, project settings or the bug tracker module, and the user's roles or object
 * permissions. Continuing and finishing share one user rule: administrator, full access on the
 * run's test plan, or a shared group with the run's last editor.
 */
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
  public sealed class TestRunUserActionsController : BusinessLogicUserActionControllerBase
  {
    public TestRunUserActionsController(Project project, User user)
      : base(project, user)
    {
    }

    /// <summary>
    /// Only New or Running runs and a non-empty user qualify; an administrator short-circuits the
    /// permission and group lookups.
    /// </summary>
    public bool CanContinueTestRun(TestRun testRun)
      => (testRun.State == TestRunState.New || testRun.State == TestRunState.Running)
      && !DBObjectBase.IsNullOrEmpty(User)
      && (
        UserManager.UserHasRole(User, UserRole.Administrator)
        || testRun.Project.ObjectPermissionManager.HasUserPermissionOnObject(User, testRun.TestPlan, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow)
        || testRun.Project.UserManager.AreUsersInSameGroup(testRun.UserLastEdited, User)
      );

    public bool CanFinishTestRun(TestRun testRun)
    {
      if (testRun.State == TestRunState.Running)
      {
        // Every variant in the run's tree is gathered flat, so a blocked variant at any depth is
        // found.
        PlannedTestCaseVariantCollection allVariants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
        {
          ItemGetMethod = ItemGetMethod.Native
        });

        var atLeastOneVariantBlocked = allVariants.Any(variant =>
        {
          // A single variant that is blocked or needs a recheck stops the scan and refuses
          // finishing.
          var assessment = TestPrerequisiteEvaluator.Evaluate(variant);
          return assessment.IsBlocked || assessment.NeedsRecheck;
        });

        if (!atLeastOneVariantBlocked)
        {
          // A Running run with no blocked variants still returns false for a user who meets none
          // of the three conditions.
          return !DBObjectBase.IsNullOrEmpty(User)
            && (
              UserManager.UserHasRole(User, UserRole.Administrator)
              || testRun.Project.ObjectPermissionManager.HasUserPermissionOnObject(User, testRun.TestPlan,
                AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow)
              || testRun.Project.UserManager.AreUsersInSameGroup(testRun.UserLastEdited, User)
            );
        }
      }

      return false;
    }

    public bool CanReopenTestRun(TestRun testRun)
    {
      // A null run, a run that is not Finished, a run with a VendorImportSource, missing project
      // or settings, or AllowReopenTestRun turned off all lead to false.
      if (testRun != null && testRun.State == TestRunState.Finished && testRun.VendorImportSource == null)
      {
        var project = testRun.Project;
        if (project != null)
        {
          var settings = project.Settings;
          if (settings != null && settings.AllowReopenTestRun && !DBObjectBase.IsNullOrEmpty(User))
          {
            // Here full access is checked on the run itself, through the controller's Project, and
            // a ProjectManager or TestManager role is needed as well.
            return UserManager.UserHasRole(User, UserRole.Administrator)
              || (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager)
                && Project.ObjectPermissionManager.HasUserPermissionOnObject(User, testRun,
                  AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow));
          }
        }
      }

      return false;
    }

    /// <summary>
    /// A run with a VendorImportSource can never be deleted; otherwise only the role check decides.
    /// </summary>
    public bool CanDeleteTestRun(TestRun run)
      => run.VendorImportSource == null && CanDeleteTestRun();

    public bool CanDeleteTestRun()
      => UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager);

    public bool CanEditTestRun(TestRun run)
      => run.VendorImportSource == null && CanEditTestRun();

    public bool CanEditTestRun()
      => UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager);

    public bool CanCloneTestRun(TestRun testRun)
    {
      TestPlan plan = testRun.TestPlan;
      // && binds tighter than ||, so an administrator passes outright, while a ProjectManager or
      // TestManager also needs full access on the run's test plan.
      return
        UserManager.UserHasRole(User, UserRole.Administrator) ||
        UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager)
        && Project.ObjectPermissionManager.HasUserPermissionOnObject(User, plan, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
    }

    public bool CanShowLastCommentImportResultsFromBugTracker(TestRun item)
    {
      if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
      {
        // For a permitted user the result depends only on the host's bug tracker module existing,
        // being enabled and allowing test run comment import.
        var module = Project.Context.Host.BugTrackerModule;
        return module != null && module.IsEnabled && module.EnableImportTestRunCommentsFromBugTracker;
      }
      else
        return false;
    }

    public bool CanExportAttachments(TestRun item)
    {
      return UserManager.UserHasRole(User, UserRole.TestManager, UserRole.ProjectManager, UserRole.Administrator);
    }

    public bool CanImportCommentsFromBugTracker(TestRun item)
    {
      // Same role and module check as CanShowLastCommentImportResultsFromBugTracker.
      if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
      {
        var module = Project.Context.Host.BugTrackerModule;
        return module != null && module.IsEnabled && module.EnableImportTestRunCommentsFromBugTracker;
      }
      else
        return false;
    }
  }
}
