using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

/// <summary>
/// The details page of a planned test case in a run: the run-start model of the case (<see cref="Infos"/>, whose
/// own Infos holds the section flags) and the sections beside it.
/// </summary>
public sealed class TestCaseDetailsViewModel
{
    public required RunStartViewModel Infos { get; init; }

    public int PlannedTestCaseId { get; init; }

    public bool CanShowLinkedItems { get; init; }

    public List<TestLibraryInformationItemViewModel> InformationItems { get; init; } = [];

    public bool HasInformationSection => InformationItems.Count > 0;

    public bool CanShowDashboard { get; init; }

    public int DashboardItemId { get; init; }

    public string? DashboardItemKind { get; init; }
}
