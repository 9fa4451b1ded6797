/*
 * Serves three JSON POST commands for the runs list: refreshing the linked issues' states,
 * importing tracker comments into results, and reading the last import's result. Each command
 * first resolves the project and the user, then checks the bug tracker module and the user's role,
 * calls a runtime controller and turns its result into a response view model. The two comment
 * commands share one pipeline. They differ only in the permission check, the runtime call and the
 * response factory.
 */
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The runs list's bug-tracker commands on the whole project: refreshing the linked issues' states and importing the
/// issues' comments as notes of the results, and the last import's result.
/// </summary>
public sealed partial class TestRunsController
{
    [HttpPost("bugtracker/status/refresh")]
    [Produces("application/json")]
    public IActionResult RefreshBugTrackerStatus() => DoCallExceptionWrapped(() =>
    {
        var project = GetCurrentProject();
        if (project is null) return ProjectNotFound();
        var user = project.UserManager.GetUserByID(GetCurrentUserId());
        if (user is null) return UserNotFound();
        var module = project.Context.Host.BugTrackerModule;
        // A missing or disabled module is answered with a JSON error body, not a failing status
        // code.
        if (module is not { IsEnabled: true })
            return Json(BugTrackerStatusSyncResponseFactory.CreateError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
        // Being enabled is not enough: the project's property grid provider must be a usable
        // ProjectPropertyGridProvider, otherwise the error names the project's
        // ProvidingContextInfo.
        if (module.GetPropertyGridProvider(project) is not ProjectPropertyGridProvider { IsUsable: true })
            return Json(BugTrackerStatusSyncResponseFactory.CreateError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
        // The role check comes after the configuration checks, so a user without the role still
        // gets the configuration errors before being forbidden.
        if (!CanRefreshBugTrackerStatus(user, module)) return HttpForbiddenResult();

        // Without a proxy protection wrapper the action runs directly; the cancel callback always
        // answers CancelMode.None and the last callback does nothing.
        var result = new BugTrackerStatusController(project).RefreshAllStatusFromBugTracker(module, module.Proxy, module.DoProxyProtect ?? (action => action()), _ => CancelMode.None, _ => { });
        return Json(BugTrackerStatusSyncResponseFactory.CreateSuccess(result, CultureInfo.CurrentUICulture));
    });

    /// <summary>
    /// Runs over the whole project; the cancel wrapper's callback always returns false, so the
    /// import is never stopped part way.
    /// </summary>
    [HttpPost("bugtracker/comments/import")]
    [Produces("application/json")]
    public IActionResult ImportBugTrackerComments() => BugTrackerCommentsResponse(CanImportBugTrackerComments, (controller, project, module) =>
        controller.CheckForModifiedBugTrackerIssues(project, module, module.Proxy, module.DoProxyProtect ?? (action => action()), new AsynchronousCancelWrapper(() => false)),
        BugTrackerCommentImportResponseFactory.CreateSuccess);

    /// <summary>
    /// Goes through the same checks as the import, with only the project passed to
    /// GetLastCheckResult; a null from it becomes the no-last-import error in the shared pipeline.
    /// </summary>
    [HttpPost("bugtracker/comments/last-result")]
    [Produces("application/json")]
    public IActionResult GetLastBugTrackerCommentImportResult() => BugTrackerCommentsResponse(CanShowLastBugTrackerCommentImportResult, (controller, project, _) =>
        controller.GetLastCheckResult(project), BugTrackerCommentImportResponseFactory.CreateLastResult);

    /// <summary>
    /// The project's comment import (or its last result) where the tracker imports comments and the user has the right;
    /// each comment links the run it went to.
    /// </summary>
    private IActionResult BugTrackerCommentsResponse(
        Func<Runtime.Code.BusinessLogic.UserManagement.User, BugTrackerModuleBase, bool> isAllowed,
        Func<BugTrackerImportIntoPlannedTestCasesController, Runtime.Code.BusinessLogic.Projects.Project, BugTrackerModuleBase, BugTrackerModificationResult?> run,
        Func<BugTrackerModificationResult, CultureInfo, Func<BugTrackerModificationResultItem, string?>?, ViewModels.TestRuns.BugTrackerCommentImportResponseViewModel> respond) => DoCallExceptionWrapped(() =>
    {
        var project = GetCurrentProject();
        if (project is null) return ProjectNotFound();
        var user = project.UserManager.GetUserByID(GetCurrentUserId());
        if (user is null) return UserNotFound();
        var module = project.Context.Host.BugTrackerModule;
        // Both flags must be set, otherwise the answer is a JSON error rather than 403.
        if (module is not { IsEnabled: true, EnableImportTestRunCommentsFromBugTracker: true })
            return Json(BugTrackerCommentImportResponseFactory.CreateError(WebUiRes.UiBugTrackerFeedbackImportIsNotEnabled_C6CAA24B));
        if (!isAllowed(user, module)) return HttpForbiddenResult();

        // A new runtime controller is made for each request and handed to the supplied call.
        var result = run(new BugTrackerImportIntoPlannedTestCasesController(project), project, module);
        // Null is reported with the no-last-import message for both commands, the import included.
        if (result is null)
            return Json(BugTrackerCommentImportResponseFactory.CreateError(WebUiRes.UiThereIsNoLastBugTrackerFeedbackImport_D1B9ED42));
        // Each result item gets a link to its run's Details page, built by CreateTestRunUrl; the
        // response factory also receives the current UI culture.
        return Json(respond(result, CultureInfo.CurrentUICulture,
            item => BugTrackerCommentImportResponseFactory.CreateTestRunUrl(project, item, id => Url.Action("Details", "TestRun", new { area = "Project", id }))));
    });
}
