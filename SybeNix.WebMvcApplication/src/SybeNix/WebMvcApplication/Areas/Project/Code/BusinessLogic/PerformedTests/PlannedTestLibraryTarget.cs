using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Immutable target of the add-from-library panel.
/// </summary>
public sealed record PlannedTestLibraryTarget(
    string Kind,
    int Id,
    string Title,
    string Path,
    string ContextKind,
    TestPlan Plan,
    PlannedTestUnit? Parent);
