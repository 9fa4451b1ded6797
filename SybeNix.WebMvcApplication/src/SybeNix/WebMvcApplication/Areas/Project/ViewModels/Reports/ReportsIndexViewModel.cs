/*
 * Gathers everything the project reports index page needs: area titles, a set of independent
 * permission flags, and lists of runtime, local bridge and HTML template reports grouped by area.
 * Each list defaults to an empty array, so a page can loop over it without a null check when the
 * list is never assigned. HasAdministrativeReports is the only computed member and is built from
 * two of the flags. Every other value is set from outside.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

public sealed class ReportsIndexViewModel
{
    public string ProjectName { get; set; } = string.Empty;

    public string PerformedTestsAreaTitle { get; set; } = string.Empty;

    public string TestLibraryAreaTitle { get; set; } = string.Empty;

    public string RequirementsAreaTitle { get; set; } = string.Empty;

    public bool CanOpenUserReports { get; set; }

    public bool CanOpenPerformedTests { get; set; }

    public bool CanExportPerformedTestsTree { get; set; }

    public bool CanExportPerformedTestsRootDashboard { get; set; }

    public bool CanExportPerformedTestsRootProgress { get; set; }

    public bool CanExportPerformedTestsRootReportData { get; set; }

    public bool CanOpenPackages { get; set; }

    public bool CanExportPackagesRootDashboard { get; set; }

    public bool CanExportPackagesRootProgress { get; set; }

    public bool CanExportPackagesRootReportData { get; set; }

    public bool CanOpenReportSettings { get; set; }

    public IReadOnlyList<ReportsRuntimeReportViewModel> RuntimeReports { get; set; } = Array.Empty<ReportsRuntimeReportViewModel>();

    public IReadOnlyList<LocalBridgeReportActionGroupViewModel> LocalBridgeReportActionGroups { get; set; } = Array.Empty<LocalBridgeReportActionGroupViewModel>();

    /// <summary>
    /// This is true when either user reports or report settings can be opened. For example,
    /// CanOpenUserReports false with CanOpenReportSettings true gives true. The value is worked out
    /// on each read, so it follows later changes to those two flags.
    /// </summary>
    public bool HasAdministrativeReports
    {
        get
        {
            return CanOpenUserReports || CanOpenReportSettings;
        }
    }

    /// <summary>
    /// Each HTML template list has a matching CanOpen…HtmlTemplateReports flag below. The list and
    /// its flag are assigned separately, and this class does not tie one to the other.
    /// </summary>
    public IReadOnlyList<ReportsHtmlTemplateReportViewModel> ProjectHtmlTemplateReports { get; set; } = Array.Empty<ReportsHtmlTemplateReportViewModel>();

    public IReadOnlyList<ReportsHtmlTemplateReportViewModel> TestLibraryRootHtmlTemplateReports { get; set; } = Array.Empty<ReportsHtmlTemplateReportViewModel>();

    public IReadOnlyList<ReportsHtmlTemplateReportViewModel> PerformedTestsRootHtmlTemplateReports { get; set; } = Array.Empty<ReportsHtmlTemplateReportViewModel>();

    public IReadOnlyList<ReportsHtmlTemplateReportViewModel> RequirementsRootHtmlTemplateReports { get; set; } = Array.Empty<ReportsHtmlTemplateReportViewModel>();

    public IReadOnlyList<ReportsHtmlTemplateReportViewModel> ReviewWorkbookHtmlTemplateReports { get; set; } = Array.Empty<ReportsHtmlTemplateReportViewModel>();

    public bool CanExportTestLibrary { get; set; }

    public bool CanOpenLibraryMaintenance { get; set; }

    public bool CanOpenProjectHtmlTemplateReports { get; set; }

    public bool CanOpenTestLibraryRootHtmlTemplateReports { get; set; }

    public bool CanOpenPerformedTestsRootHtmlTemplateReports { get; set; }

    public bool CanOpenRequirementsRootHtmlTemplateReports { get; set; }

    public bool CanOpenReviewWorkbookHtmlTemplateReports { get; set; }

    public bool CanOpenReviews { get; set; }

    public bool CanCreateReviewStatusReport { get; set; }

    public bool CanCreateDependencyReport { get; set; }

    public bool CanCreateBugTrackerReport { get; set; }

    public bool CanCreateRequirementLinkReport { get; set; }

    public bool CanCreateAttachmentReport { get; set; }

    /// <summary>
    /// The requirements permission flags are separate from IsRequirementsEnabled, and this class
    /// does not combine them.
    /// </summary>
    public bool CanOpenRequirements { get; set; }

    public bool CanExportRequirements { get; set; }

    public bool IsRequirementsEnabled { get; set; }
}
