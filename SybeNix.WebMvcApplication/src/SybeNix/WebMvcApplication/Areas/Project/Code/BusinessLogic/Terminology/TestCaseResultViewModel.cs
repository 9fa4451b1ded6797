/*
 * Carries a search query and its options (scope, case sensitivity, whole words) together with
 * element and case IDs, area titles, display flags, review state and the current tree node. All of
 * these are settable properties, and the type has no logic of its own.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;

public sealed class TestCaseResultViewModel
{
    public string Query { get; set; }
    public int? ElementId { get; set; }
    public int? CaseId { get; set; }
    public string ProjectName { get; set; }
    public string TestLibraryAreaTitle { get; set; }
    public string RequirementsAreaTitle { get; set; }
    public bool TestCaseLibraryMode { get; set; }
    public bool ShowTestRunResults { get; set; }
    public string SearchIn { get; set; }
    public bool SearchCaseSensitive { get; set; }
    public bool SearchWholeWords { get; set; }
    public bool ReviewEnabled { get; set; }
    public string ReviewState { get; set; }
    public string? CurrentNodeTableName { get; set; }
    public int? CurrentNodeId { get; set; }
}
