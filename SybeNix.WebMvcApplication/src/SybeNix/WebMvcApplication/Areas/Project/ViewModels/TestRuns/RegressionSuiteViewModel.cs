/*
 * Immutable page model for a regression suite: candidate plans, the selected plan ID, an edit
 * flag, revisions, a preview, the environment choices with the chosen one, a run title and error
 * text.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

internal sealed record RegressionSuiteViewModel(
    IReadOnlyList<TestRunCreationTarget> Plans,
    int TestPlanId,
    bool CanEdit,
    IReadOnlyList<RegressionSuiteRevision> Revisions,
    RegressionSuitePreview Preview,
    IReadOnlyList<string> Environments,
    string Environment,
    string RunTitle,
    string Error);
