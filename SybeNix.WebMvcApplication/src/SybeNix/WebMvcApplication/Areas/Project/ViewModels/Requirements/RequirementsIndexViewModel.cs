/*
 * Carries the settings for the requirements page: project name and area title, feature switches,
 * root-level permissions, and tree options for multi-select, drag and drop, double-click and
 * simple dialogs.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementsIndexViewModel
{
    public string ProjectName { get; set; } = string.Empty;
    public string AreaTitle { get; set; } = string.Empty;

    /// <summary>
    /// ReferenceBaselinesEnabled is init-only, so it is fixed once the object is built. Every other
    /// flag here can still be set later.
    /// </summary>
    public bool ReferenceBaselinesEnabled { get; init; }
    public bool IsRequirementsEnabled { get; set; }
    public bool IsReviewEnabled { get; set; }

    public bool CanAddRootFolder { get; set; }
    public bool CanAddRootDocument { get; set; }
    public bool CanPasteFolderToRoot { get; set; }
    public bool CanPasteDocumentToRoot { get; set; }
    public bool CanImportWordAtRoot { get; set; }
    public bool CanPrepareWordAtRoot { get; set; }
    public bool CanExportReportAtRoot { get; set; }

    public bool CanMultiSelectInMainTree { get; set; }

    public bool CanDragDropInMainTree { get; set; }

    public bool UseIntelligentDoubleClickOnNodes { get; set; }

    public bool UseSimpleDialogsWhereApplicable { get; set; }
}
