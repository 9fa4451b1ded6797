using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Who may use the run-level bug tracker commands, answered from the role and the project's bug tracker module.
/// </summary>
public static class TestRunsController
{
    /// <summary>Everyone who executes runs may refresh the issue states of results.</summary>
    public static bool CanRefreshBugTrackerStatus(User user, BugTrackerModuleBase module) =>
        module is { IsEnabled: true }
        && UserManager.UserHasRole(user, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager, UserRole.Tester);

    public static bool CanImportBugTrackerComments(User user, BugTrackerModuleBase module) =>
        module is { IsEnabled: true, EnableImportTestRunCommentsFromBugTracker: true }
        && UserManager.UserHasRole(user, UserRole.ProjectManager, UserRole.Administrator);

    public static bool CanShowLastBugTrackerCommentImportResult(User user, BugTrackerModuleBase module) =>
        CanImportBugTrackerComments(user, module);
}
