/*
 * Serves the project library maintenance page, whose view shows one tab at a time. Index picks a
 * tab the user may see and fills only that tab's part of the view model: health, results or
 * duplicates by name, and change impact for any other permitted tab. Rejected reports become 403,
 * 404 or 400. The four duplicate POST actions all run through WithDuplicateProject, which checks
 * model state, user and access before running its callback inside a ProjectRequestOperationScope.
 * Merge previews, merge results and failed archives are drawn in place by RenderMerge. Successful
 * dismissals and archives redirect back to the duplicates tab with a TempData notice.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.QualityReports;
using SybeNix.Runtime.Code.BusinessLogic.ChangeImpact;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ChangeImpact;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.LibraryMaintenance;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Localization;

/// <summary>
/// NoStore with location None keeps every response of this controller out of caches, including the
/// pages for the POST actions.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
[Route("project/library-maintenance")]
// Coordinates library maintenance tabs and validates request-controlled report filters.
public sealed class LibraryMaintenanceController : ProjectMvcBaseController
{
    // Logs rejected and failed library maintenance requests.
    private ILogger<LibraryMaintenanceController> _logger;

    public LibraryMaintenanceController(ILogger<LibraryMaintenanceController> logger)
    {
        _logger = logger;
    }
    /// <summary>
    /// This one view path is used for every tab render, both by Index and by RenderMerge, so the
    /// view must cope with whichever model part is set.
    /// </summary>
    private const string DuplicatesView = "~/Areas/Project/Views/LibraryMaintenance/Index.cshtml";

    /// <summary>
    /// The anchor and candidate values are forwarded to the duplicate pair search and echoed into
    /// the model. If either left or right is nonzero, the duplicates tab switches from the pair
    /// list to a single pair comparison; zero means not given.
    /// </summary>
    [HttpGet("")]
    // Loads the current project, limits the report to permitted tabs, and renders the selected tab.
    public async Task<IActionResult> Index(
        string? tab,
        [FromQuery] LibraryHealthQuery health,
        [FromQuery] ChangeImpactQuery impact,
        [FromQuery] TestStabilityQuery results,
        int anchor = 0,
        int candidate = 0,
        int left = 0,
        int right = 0)
    {
        var project = this.GetCurrentProject();
        if (project is null) return ProjectNotFound();
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        var access = LibraryMaintenanceAccess.For(project, user);
        // A missing user and an access object with no permitted tab both end in 403 before any
        // report work starts.
        if (user is null || !access.Any) return this.HttpForbiddenResult();
        // An allowed tab is kept. Any other value, including null, falls back to access.First. For
        // example, tab=foo gives the first permitted tab with UsedFallback true, while no tab
        // gives the same tab with UsedFallback false.
        var selected = access.Allows(tab) ? tab! : access.First!;
        var model = new LibraryMaintenanceViewModel
        {
            Access = access,
            Tab = selected,
            UsedFallback = tab is not null && selected != tab,
        };
        this.ViewData["ProjectName"] = project.Name;
        this.ViewData["LibraryTitle"] = ProjectTerminology.Create(project).TestLibrary;
        this.ViewData["ReferenceBaselinesEnabled"] = project.Settings.ReferenceBaselinesEnabled;

        // Model state is checked only after the tab and view data are set, so a badly bound query
        // value returns 400 with the localized Invalid text.
        if (!this.ModelState.IsValid)
            return this.BadRequest(LibraryMaintenanceLocalization.Get("Invalid"));
        try
        {
            if (selected == "health")
            {
                // An empty Reason is stored as null before the query goes to Capture and is kept
                // on the view model.
                if (string.IsNullOrEmpty(health.Reason)) health.Reason = null;
                model.Health = new LibraryHealthViewModel
                {
                    Query = health,
                    Report = new LibraryHealthWebService().Capture(project, user, health),
                };
            }
            else if (selected == "results")
            {
                // GetRequiredService throws InvalidOperationException when DemoAiBudgetOptions is
                // not registered. That type is outside the catch filter below, so the exception
                // propagates.
                model.Results = new TestStabilityWebService().CreateView(project, user, results, this.HttpContext.RequestServices.GetRequiredService<SybeNix.WebMvcApplication.Code.AI.Demo.DemoAiBudgetOptions>().Enabled);
            }
            else if (selected == "duplicates")
            {
                // Only negative values are rejected; zero, the default, is accepted.
                if (anchor < 0 || candidate < 0)
                    return this.BadRequest(LibraryMaintenanceLocalization.Get("Invalid"));
                model.Anchor = anchor;
                model.Candidate = candidate;
                // For example, left=5 and right=0 still take the comparison path and call Compare
                // with 5 and 0.
                if (left != 0 || right != 0)
                {
                    model.Comparison = SimilarTestCasesService.Compare(project, user, left, right);
                    // A null comparison becomes 404 before any edit or AI flags are computed.
                    if (model.Comparison is null) return this.NotFound();
                    // Shared visitors get the comparison alone. CanEditPair, Archives and
                    // CanAssessPair keep their model defaults.
                    if (!await PublicDemoAccessMiddleware.IsSharedVisitorAsync(this.HttpContext))
                    {
                        model.CanEditPair = SimilarTestCasesService.CanEditPair(project, user, left, right);
                        // Archives are keyed by the matched case Id through the indexer, so a
                        // repeated Id keeps only the last lookup.
                        foreach (var pair in model.Comparison)
                            model.Archives[pair.Match.Id] =
                                LibraryDuplicateMergeService.GetArchives(project, user, pair.Match.Id).ToArray();

                        var aiCapabilities = await this.HttpContext.RequestServices
                            .GetRequiredService<AiFeatureAvailabilityService>()
                            .GetAvailableCapabilitiesAsync(
                                "review/tests-v1",
                                this.HttpContext,
                                project,
                                user,
                                AiAccessAction.Execution,
                                false,
                                this.HttpContext.RequestAborted);

                        // Pair assessment is offered only when all three provider checks pass. A
                        // null capabilities result makes the first test false through the == true
                        // comparison.
                        model.CanAssessPair = aiCapabilities?.ProviderCapabilities.SupportsStructuredOutput == true
                            && aiCapabilities.ProviderCapabilities.SupportsJsonSchema
                            && aiCapabilities.ProviderCapabilities.OutputKinds.Contains(AiOutputPartKind.StructuredObject);
                    }
                }
                else
                {
                    model.DuplicatePairs = SimilarTestCasesService.FindPairs(
                        project,
                        user,
                        anchor,
                        candidate,
                        this.HttpContext.RequestAborted);
                }
            }
            else
            {
                // A default applies only when the query string has no SourceType key and
                // requirements are disabled. In that case the source type becomes reusable-step
                // before the feature check.
                if (!this.Request.Query.ContainsKey(nameof(impact.SourceType))
                    && !project.Settings.RequirementsEnabled)
                    impact.SourceType = "reusable-step";
                // A source type or baseline use that the project settings do not allow answers
                // 404, not 400.
                if (!ProjectFeatureAttribute.AllowsChangeImpact(
                        project.Settings,
                        impact.SourceType,
                        impact.BaselineID.HasValue))
                    return this.NotFound();
                // A baseline goes only with requirement sources. For example, SourceType
                // reusable-step with BaselineID 3 gives 400.
                if (impact.SourceType != "requirement" && impact.BaselineID.HasValue)
                    return this.BadRequest(LibraryMaintenanceLocalization.Get("Invalid"));
                ChangeImpactReport? report = null;
                // Without a SourceID no report is built and Report stays null. The source options
                // call asks for the first option of the type and discards the result. Any listed
                // exception it raises is mapped by the catch below.
                if (string.IsNullOrWhiteSpace(impact.SourceID))
                    _ = ChangeImpactService.GetSourceOptions(
                        project,
                        user,
                        new ChangeImpactSourceOptionsRequest(impact.SourceType, null, 0, 1),
                        this.HttpContext.RequestAborted);
                else
                    report = ChangeImpactService.Analyze(
                        project,
                        user,
                        new ChangeImpactRequest(
                            impact.SourceType,
                            impact.SourceID,
                            impact.BaselineID,
                            impact.Query,
                            impact.Context,
                            impact.Skip,
                            impact.Take),
                        this.HttpContext.RequestAborted);
                // LibraryBaselineService.Get runs only when a baseline is given. Its exceptions
                // reach the same catch as those of the analysis.
                model.Impact = new ChangeImpactViewModel
                {
                    Query = impact,
                    Report = report,
                    RequirementsEnabled = project.Settings.RequirementsEnabled,
                    ReusableTestStepsEnabled = project.Settings.ReusableTestStepsEnabled,
                    ReferenceBaselinesEnabled = project.Settings.ReferenceBaselinesEnabled,
                    BaselineName = impact.BaselineID is { } baselineID
                        ? LibraryBaselineService.Get(project, user, baselineID).Summary.Name
                        : null,
                };
            }
            return this.View(DuplicatesView, model);
        }
        catch (Exception exception) when (
            exception is ArgumentException
            || exception is UnauthorizedAccessException
            || exception is ChangeImpactException
            || exception is LibraryBaselineException)
        {
            // Rejections are logged at information level with the chosen tab, since they come from
            // request input or permissions.
            this._logger.LogInformation(
                exception,
                "Library maintenance report rejected for tab {Tab}.",
                selected);
            // UnauthorizedAccessException gives 403. A ChangeImpactException or
            // LibraryBaselineException whose Code is not Invalid gives 404. Everything else
            // caught, such as an ArgumentException, gives 400. For example, a
            // ChangeImpactException with Code Invalid gives 400. The body is the Invalid text in
            // every case, and exception types outside the filter are not caught.
            var code = exception is UnauthorizedAccessException
                ? StatusCodes.Status403Forbidden
                : exception is ChangeImpactException { Code: not "Invalid" }
                || exception is LibraryBaselineException { Code: not "Invalid" }
                    ? StatusCodes.Status404NotFound
                    : StatusCodes.Status400BadRequest;
            return this.StatusCode(
                code,
                LibraryMaintenanceLocalization.Get("Invalid"));
        }
    }

    // Records one reviewer's dismissal of a duplicate pair.
    [HttpPost("duplicates/dismiss")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> DismissDuplicate(int left, int right, int anchor, int candidate)
        => this.WithDuplicateProject((project, user, _) =>
        {
            // A false result from Dismiss is treated as a permission refusal. Success redirects
            // instead of rendering, so a reload does not repost the form.
            if (!SimilarTestCasesService.Dismiss(project, user, left, right))
                return this.HttpForbiddenResult();
            // TempData keeps the notice key across the redirect for the duplicates tab to read.
            this.TempData["LibraryDuplicatesNotice"] = "PairDismissed";
            return this.DuplicateRedirect(anchor, candidate);
        });

    // Runs object-authorized archive work, reports a failed source with the same details shown in triage.
    [HttpPost("duplicates/archive")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> ArchiveDuplicate(
        int sourceCaseId,
        int archiveUnitId,
        int anchor,
        int candidate)
        => this.WithDuplicateProject((project, user, access) =>
        {
            var result = LibraryDuplicateMergeService.Archive(
                project,
                user,
                sourceCaseId,
                archiveUnitId);
            // Any code other than succeeded renders the duplicates view in place with a null
            // request. RenderMerge then leaves both case titles empty and shows only the result.
            if (result.Code != "succeeded")
                return this.RenderMerge(project, access, anchor, candidate, null, result);
            this.TempData["LibraryDuplicatesNotice"] = "CaseArchived";
            return this.DuplicateRedirect(anchor, candidate);
        });

    // Shows the accountable impact preview before a selected alternative is applied to the kept live case.
    [HttpPost("duplicates/preview")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> PreviewDuplicateMerge(
        int left,
        int right,
        int targetCaseId,
        bool includeVariants,
        int? archiveUnitId,
        int anchor,
        int candidate)
        => this.WithDuplicateProject((project, user, access) =>
        {
            // This requires 0 < left < right and a target equal to one of the pair. For example,
            // left=4, right=9, target=9 makes 4 the source. left=9, right=4 is rejected with 400.
            if (left <= 0 || right <= left || (targetCaseId != left && targetCaseId != right))
                return this.BadRequest(LibraryMaintenanceLocalization.Get("Invalid"));
            var source = targetCaseId == left ? right : left;
            // Edit rights are checked for the whole pair before any preview is built.
            if (!SimilarTestCasesService.CanEditPair(project, user, left, right))
                return this.HttpForbiddenResult();
            var request = new LibraryDuplicateMergeRequest(
                source,
                targetCaseId,
                includeVariants,
                archiveUnitId);
            var result = LibraryDuplicateMergeService.Preview(project, user, request);
            // The preview is rendered with its request so the view can resubmit the same values to
            // the merge action.
            return this.RenderMerge(project, access, anchor, candidate, request, result);
        });

    // Applies only the exact plan shown to the user; a changed live estate is returned for a fresh preview.
    [HttpPost("duplicates/merge")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> ExecuteDuplicateMerge(
        LibraryDuplicateMergeRequest request,
        string fingerprint,
        int anchor,
        int candidate)
        => this.WithDuplicateProject((project, user, access) =>
        {
            // Apply needs the fingerprint of a previous preview; a blank one is rejected before
            // any merge work.
            if (request is null || string.IsNullOrWhiteSpace(fingerprint))
                return this.BadRequest(LibraryMaintenanceLocalization.Get("Invalid"));
            var result = LibraryDuplicateMergeService.Apply(
                project,
                user,
                request,
                fingerprint);
            // Every Apply result is rendered in place with the request, whether it succeeded or
            // not. No redirect is made.
            return this.RenderMerge(project, access, anchor, candidate, request, result);
        });

    // Validates one duplicate-page operation before changing any test-library data.
    private async Task<IActionResult> WithDuplicateProject(
        Func<Project, User, LibraryMaintenanceAccess, IActionResult> action)
    {
        // The checks run in a fixed order: model state, then project, user, active flag and
        // shared-visitor status, then duplicates access. Only then does the callback run. A
        // BadRequest or Forbid returned by the callback passes straight through.
        if (!this.ModelState.IsValid)
            return this.BadRequest(LibraryMaintenanceLocalization.Get("Invalid"));
        var project = this.GetCurrentProject();
        var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
        if (project is null || user is null || !user.IsActive
            || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(this.HttpContext))
            return this.HttpForbiddenResult();
        var access = LibraryMaintenanceAccess.For(project, user);
        if (!access.Allows("duplicates"))
            return this.HttpForbiddenResult();
        try
        {
            // The using declaration disposes the scope when the try block ends, after the callback
            // returns its result but before the framework executes that result.
            using var scope = new ProjectRequestOperationScope(
                this.HttpContext,
                project,
                user.ID);
            return action(project, user, access);
        }
        catch (UnauthorizedAccessException exception)
        {
            // Object permission refusals are expected and logged at information level as 403. Any
            // other failure is logged as an error and answered with 500 and the localized Error
            // text.
            this._logger.LogInformation(
                exception,
                "Duplicate maintenance rejected by object permissions.");
            return this.HttpForbiddenResult();
        }
        catch (Exception exception)
        {
            this._logger.LogError(exception, "Duplicate maintenance action failed.");
            return this.StatusCode(500, LibraryMaintenanceLocalization.Get("Error"));
        }
    }

    // Renders the duplicate tab with the merge preview or result.
    private IActionResult RenderMerge(
        Project project,
        LibraryMaintenanceAccess access,
        int anchor,
        int candidate,
        LibraryDuplicateMergeRequest? request,
        LibraryDuplicateMergeResult result)
    {
        // With readTitle, a missing case or a null title both fall back to the id label. For
        // example, id 12 gives "#12". Without readTitle the title is never looked up.
        string CaseLabel(int id, bool readTitle)
            => readTitle
                ? project.TestCaseManager.GetTestCaseByID(id)?.Title ?? "#" + id
                : "#" + id;
        // ViewData is filled again here because the POST actions render the view directly, without
        // passing through Index.
        this.ViewData["ProjectName"] = project.Name;
        this.ViewData["LibraryTitle"]
            = ProjectTerminology.Create(project).TestLibrary;
        // The source title is read only for a ready result, and the target title for ready or
        // succeeded. Other result codes show id labels, and a null request leaves both titles
        // empty.
        var model = new LibraryMaintenanceViewModel
        {
            Access = access,
            Tab = "duplicates",
            Anchor = anchor,
            Candidate = candidate,
            MergeRequest = request,
            MergeResult = result,
            MergeSourceTitle = request is null
                ? ""
                : CaseLabel(request.SourceCaseId, result.Code == "ready"),
            MergeTargetTitle = request is null
                ? ""
                : CaseLabel(
                    request.TargetCaseId,
                    result.Code is "ready" or "succeeded"),
        };
        // The same view as Index is returned, with the Tab fixed to duplicates and the anchor and
        // candidate kept.
        return this.View(DuplicatesView, model);
    }

    // Returns to the same duplicate triage page after a successful operation.
    private RedirectToActionResult DuplicateRedirect(int anchor, int candidate)
        => this.RedirectToAction(nameof(Index), new
        {
            tab = "duplicates",
            anchor,
            candidate,
            culture = this.Request.Query["culture"].ToString(),
            uiCulture = this.Request.Query["ui-culture"].ToString(),
        });
}
