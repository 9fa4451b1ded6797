/*
 * Immutable records for project presentation settings: UI settings and dashboard defaults form a
 * state, which a result pairs with a code and a changed flag.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

/// <summary>
/// Holds one DashboardUsage default per area, alongside the ShowDashboard switch.
/// </summary>
public sealed record ProjectPresentationDashboardSettings(
    bool ShowDashboard,
    DashboardUsage DefaultForProject,
    DashboardUsage DefaultForTestContainers,
    DashboardUsage DefaultForTestEnvironments,
    DashboardUsage DefaultForTestPlans,
    DashboardUsage DefaultForTestRuns);

/// <summary>
/// As records, states compare member by member.
/// </summary>
public sealed record ProjectPresentationSettingsState(
    ProjectPresentationUiSettings Ui,
    ProjectPresentationDashboardSettings Dashboard);

public sealed record ProjectPresentationSettingsResult(
    ProjectPresentationSettingsCode Code,
    ProjectPresentationSettingsState State,
    bool WasChanged);
