namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

/// <summary>
/// One tracker issue as offered for import; FieldValues holds the tracker fields by name.
/// </summary>
public sealed class TestLibraryBugTrackerImportIssueViewModel
{
    public string Key { get; set; } = string.Empty;
    public string IssueId { get; set; } = string.Empty;
    public string AlternativeIssueId { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public Dictionary<string, string?> FieldValues { get; set; } = new(StringComparer.OrdinalIgnoreCase);
}
