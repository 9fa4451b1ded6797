/*
 * Collects what the project navigation surfaces render: the project name, server administration
 * status, grouped primary links, project data, local bridge tools, session, administration and web
 * user tool lists, and permission flags. Derived properties combine these so a view tests one
 * value per section. Required members must be set at creation, while the other flags default to
 * false. WorkspaceReports starts as null and must be assigned before any read.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Code.Administration;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

/// <summary>
/// Server-neutral project navigation model shared by menu, modal, and mobile navigation surfaces.
/// </summary>
public sealed class ProjectNavigationViewModel
{
    public required string ProjectName { get; init; }

    public required ServerAdministrationStatus ServerAdministration { get; init; }

    /// <summary>
    /// Stays empty unless set, unlike the required members around it.
    /// </summary>
    public string PlanningAndExecutionTitle { get; init; } = string.Empty;

    public required IReadOnlyList<ProjectNavigationGroupViewModel> PrimaryGroups { get; init; }

    public required ProjectAppMenuProjectDataViewModel ProjectData { get; init; }

    public required ProjectLocalBridgeUserToolsViewModel LocalBridgeTools { get; init; }

    public required ProjectAppMenuSessionViewModel Session { get; init; }

    public required IReadOnlyList<ProjectAppMenuItemViewModel> AdministrationItems { get; init; }

    // Admin-defined per-project quick-launch links.
    public required IReadOnlyList<WebUserTool> WebUserTools { get; init; }

    public bool CanOpenVendorImports { get; init; }

    public bool CanOpenRunResultOperations { get; init; }

    public bool CanOpenPerformedTests { get; init; }

    public bool CanOpenProjectAiChat { get; init; }

    public bool CanAskQueryViews { get; init; }

    public bool CanOpenSearch { get; init; }

    public bool CanSendEmail { get; init; }

    public bool CanOpenWebAccessInvites { get; init; }

    public bool CanOpenReviews { get; init; }

    public bool CanOpenReports { get; init; }

    /// <summary>
    /// Flattens the groups in their order and is evaluated again on each enumeration, with no copy
    /// kept.
    /// </summary>
    public IEnumerable<ProjectNavigationItemViewModel> VisiblePrimaryItems => PrimaryGroups.SelectMany(x => x.Items);

    /// <summary>
    /// True when any evaluation link is allowed, including CanOpenReportDesigner, which is declared
    /// at the end of the class.
    /// </summary>
    public bool HasEvaluationAreas => CanOpenReviews || CanOpenReports || CanOpenReportDesigner;

    /// <summary>
    /// Reads the nested ProjectData flags; the required modifier ensures ProjectData is set.
    /// </summary>
    public bool HasProjectDataAreas => ProjectData.CanOpenPersonalProjectSettings
        || ProjectData.CanOpenPackages
        || ProjectData.CanOpenBackup
        || ProjectData.CanOpenServerAdminDashboard;

    // Count shown on the hero "Review N tests" button.
    public int ReviewItemCount { get; init; }

    // Reports gallery backing data. Wrapped in Lazy<T> so the gallery is only built when it is actually consulted.
    public Lazy<ReportsIndexViewModel> WorkspaceReports { get; init; } = null!;

    public bool CanOpenReportDesigner { get; init; }
}
