using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI.TestSelection;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.TestSelection;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The AI test selection page: a plan's planned test cases ranked within a budget, and the hand-off
/// of the chosen ones to the start of a run of that plan.
/// </summary>
public sealed partial class TestRunsController
{
    [HttpGet("AiTestSelection")]
    public async Task<IActionResult> AiTestSelection(int? h, Guid? releaseContextId, Guid? changeManifestId, int? requirementId,
        int budget = ProjectAiTestSelectionContract.DefaultSelectedCount, string? selectedPlannedCaseIds = null, CancellationToken cancellationToken = default)
    {
        var (project, user, problem) = await GetAiTestSelectionContextAsync(cancellationToken);
        if (problem != null) return problem;
        return AiTestSelectionView(project!, user!, h, releaseContextId, changeManifestId, requirementId, budget, cancellationToken,
            () => AiTestSelectionQuerySelection.Parse(Request.Query.ContainsKey("selectedPlannedCaseIds"), selectedPlannedCaseIds));
    }

    /// <summary>
    /// The chosen planned test cases, checked against the plan's candidates, go to the start of a
    /// run of the plan with exactly those cases.
    /// </summary>
    [HttpPost("AiTestSelectionStart")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AiTestSelectionStart(AiTestSelectionStartViewModel model, CancellationToken cancellationToken)
    {
        var (project, user, problem) = await GetAiTestSelectionContextAsync(cancellationToken);
        if (problem != null) return problem;
        try
        {
            if (model.SelectedPlannedCaseIds.Length == 0) throw new ProjectAiTestSelectionException("InvalidSelection");
            HttpContext.RequestServices.GetRequiredService<ProjectAiTestSelectionMaterializer>().Create(project!, user!, model.TestPlanHash,
                model.ReleaseContextId, model.ChangeManifestId, model.RequirementId, model.Budget, cancellationToken, model.SelectedPlannedCaseIds);
        }
        catch (ProjectAiTestSelectionException exception)
        {
            return AiTestSelectionView(project!, user!, model.TestPlanHash, model.ReleaseContextId, model.ChangeManifestId, model.RequirementId,
                model.Budget, cancellationToken, () => throw exception);
        }
        return RedirectToAction("New", "TestRun", new { area = "Project", h = model.TestPlanHash, caseIds = string.Join(",", model.SelectedPlannedCaseIds) });
    }

    /// <summary>
    /// The page for the filters; a filter or selection the materializer refuses shows the page's
    /// error with the restart link.
    /// </summary>
    private IActionResult AiTestSelectionView(Project project, User user, int? h, Guid? releaseContextId, Guid? changeManifestId,
        int? requirementId, int budget, CancellationToken cancellationToken, Func<IReadOnlyList<int>?> selection)
    {
        const string view = "~/Areas/Project/Views/TestRuns/AiTestSelection.cshtml";
        try
        {
            var context = HttpContext.RequestServices.GetRequiredService<ProjectAiTestSelectionMaterializer>().Create(project, user, h,
                releaseContextId, changeManifestId, requirementId, budget, cancellationToken, selection());
            return View(view, new AiTestSelectionViewModel
            {
                Context = context, Budget = budget, ReleaseContextId = releaseContextId, ChangeManifestId = changeManifestId, RequirementId = requirementId
            });
        }
        catch (ProjectAiTestSelectionException exception)
        {
            if (exception.Code == "Forbidden") return HttpForbiddenResult();
            return View(view, new AiTestSelectionViewModel
            {
                Context = new ProjectAiTestSelectionContext([], null, false, [], null, false, true, [], null, [], null!),
                Budget = ProjectAiTestSelectionContract.DefaultSelectedCount,
                ErrorMessage = exception.Code == "InvalidSelection" ? ProjectAiTestSelectionLocalization.InvalidSelection : ProjectAiTestSelectionLocalization.InvalidContext
            });
        }
    }

    /// <summary>
    /// The page is there for users whom the AI access rules let run AI features, as the MCP test
    /// selection tool checks.
    /// </summary>
    private async Task<(Project? project, User? user, IActionResult? problem)> GetAiTestSelectionContextAsync(CancellationToken cancellationToken)
    {
        var project = GetCurrentProject();
        if (project is null) return (null, null, ProjectNotFound());
        User user = project.UserManager.GetUserByID(GetCurrentUserId());
        if (user is null) return (project, null, UserNotFound());
        var decision = await HttpContext.RequestServices.GetRequiredService<AiAccessEvaluator>()
            .EvaluateAsync(project, user, AiAccessAction.Execution, true, cancellationToken);
        return decision.IsAllowed ? (project, user, null) : (project, user, NotFound());
    }
}
