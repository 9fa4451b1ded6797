using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Who may use the run-level bug tracker commands, answered from the role and the project's bug tracker module.
/// The runs list (Index) is this controller's page.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/TestRuns")]
public sealed partial class TestRunsController : ProjectMvcBaseController
{
    /// <summary>
    /// The runs the user may see, sorted and filtered by the search text's operators (e.g. "is:open sort:title").
    /// </summary>
    [HttpGet("")]
    public IActionResult Index([FromQuery] string? filter) => DoCallExceptionWrapped(() =>
    {
        var project = GetCurrentProject();
        if (project is null) return ProjectNotFound();
        User user = project.UserManager.GetUserByID(GetCurrentUserId());
        if (user is null) return UserNotFound();
        var runs = new TestRunsCollectHelper(project, this).GetTestRuns(filter);
        var module = project.Context.Host.BugTrackerModule;
        var runActions = new TestRunUserActionsController(project, user);
        return View(new TestRunsViewModel
        {
            Filter = filter,
            Runs = runs.ToList(),
            CloneableRunIds = runs.Where(runActions.CanCloneTestRun).Select(run => run.ID).ToHashSet(),
            CanRefreshBugTrackerStatus = CanRefreshBugTrackerStatus(user, module),
            CanImportBugTrackerComments = CanImportBugTrackerComments(user, module),
            CanShowLastBugTrackerCommentImportResult = CanShowLastBugTrackerCommentImportResult(user, module)
        });
    });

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
