/*
 * Renders the read-only details page for one planned test-case variant inside a test run. The
 * action resolves the current project and user, then the variant and its run, and does the rest of
 * its work only after read access to that run is granted. Two optional query IDs pick result
 * items: one to compare comments against, and one to show in place of the variant's own result.
 * Each must belong to the same variant and pass a comment-read check. The shown result supplies
 * the attachment names and linked bug-tracker items that the view gets through ViewData.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Comments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;


namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Every route is under project/TestCase and needs the "project" policy before any action code
    /// runs.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/TestCase")]
    public sealed class TestCaseController : ProjectMvcBaseController
    {
        public TestCaseController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<TestCaseController> logger, IToastNotification toastNotification, WebMvcApplication.Code.Http.IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching, WebMvcApplication.Code.Http.AnonymousId.IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Read-only test-case details page for any caller with read access to the containing
        /// run. The ID is the run-scoped planned test-case variant.
        /// </summary>
        [HttpGet("details/{id:int}")]
        public async Task<IActionResult> Details(
            [FromRoute(Name = "id")] int plannedTestCaseVariantId,
            [FromQuery] int? commentResultId = null,
            [FromQuery] int? resultItemId = null)
        {
            // Lookups run in a fixed order (project, user, variant, run), and the first one
            // missing returns its own not-found result.
            return await DoCallExceptionWrapped<IActionResult>(async () =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }
                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }
                var ptc = project.TestRunManager.GetPlannedTestCaseVariantByID(plannedTestCaseVariantId);
                if (ptc == null)
                {
                    return NotFound($"Planned test case variant with ID '{plannedTestCaseVariantId}' not found.");
                }
                // The run comes from the variant's parent planned test case, so a variant without
                // a parent counts as a missing run.
                var testRun = ptc.PlannedTestCase?.TestRun;
                if (testRun == null)
                {
                    return TestRunNotFound();
                }

                // Everything below runs only when the caller may read the run. The ID checks that
                // follow cannot show whether a result exists in a run the caller is not allowed to
                // see.
                return await this.AuthorizeTestRunAccess(testRun, Operations.Read, async _ =>
                {
                    // When comments are disabled, commentResultId is ignored rather than rejected.
                    if (project.Settings.CommentsEnabled && commentResultId is int comparedResultId)
                    {
                        var comparedResult = project.TestRunManager.GetPlannedTestCaseResultItemByID(comparedResultId);
                        // An ID that is zero or negative, unknown, or tied to another variant
                        // gives 404. For example, commentResultId=0 fails the first test, and an
                        // item of a different variant fails the last.
                        if (comparedResultId <= 0 || comparedResult?.ID != comparedResultId
                            || comparedResult.PlannedTestCaseVariantID != ptc.ID)
                            return NotFound();
                        if (!ObjectCommentService.CanRead(project, user,
                            new ObjectCommentTarget("result", comparedResultId)))
                            return HttpForbiddenResult();
                        ViewData["CommentResultId"] = comparedResultId;
                    }
                    PlannedTestCaseResultItem resultItem = null;
                    // This ID is checked whether or not comments are enabled. It still needs
                    // comment-read rights on its "result" target.
                    if (resultItemId is int selectedResultId)
                    {
                        resultItem = project.TestRunManager.GetPlannedTestCaseResultItemByID(selectedResultId);
                        // Same ownership rule as the comment ID above. Without it, a result from
                        // another run could be shown on this page.
                        if (selectedResultId <= 0 || resultItem?.ID != selectedResultId
                            || resultItem.PlannedTestCaseVariantID != ptc.ID)
                            return NotFound();
                        if (!ObjectCommentService.CanRead(project, user,
                            new ObjectCommentTarget("result", selectedResultId)))
                            return HttpForbiddenResult();
                    }

                    var model = ptc.ToTestCaseDetailsViewModel(testRun, user, TestRunViewContext.ReadOnly,
                        resultItem);
                    // The result the page shows (the selected one, else the variant's) lends its attachments and
                    // linked issues to the sections the page's navigation counts.
                    var shownResult = resultItem ?? ptc.ResultItem;
                    // Each attachment is listed by its readable name, or its file name when that
                    // is null. A result that is not attachment-aware, or no result at all, gives
                    // an empty list.
                    ViewData["Attachments"] = (shownResult as SybeNix.Runtime.Code.BusinessLogic.Attachments.IAttachmentAware)?.Attachments
                        .Select(attachment => attachment.UserReadableName ?? attachment.FileName).ToList() ?? [];
                    // Bug-tracker items are loaded only when the model reports the tracker enabled
                    // and there is a result to link them to.
                    if (model.BugTrackerEnabled && shownResult != null)
                        ViewData["BugTrackerItems"] = project.Context.Host.BugTrackerModule.BugTrackerItemManager.GetBugTrackerItemsForObject(shownResult)
                            .Select(item => SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker.BugTrackerItemViewModelHelper.ToViewModel(item, project, user)).ToList();
                    await Task.CompletedTask;
                    // A variant with no parent planned test case reports PlannedTestCaseId as 0.
                    return View("TestCaseDetails", new SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase.TestCaseDetailsViewModel
                    {
                        Infos = model,
                        PlannedTestCaseId = ptc.PlannedTestCase?.ID ?? 0
                    });
                });
            });
        }
    }
}
