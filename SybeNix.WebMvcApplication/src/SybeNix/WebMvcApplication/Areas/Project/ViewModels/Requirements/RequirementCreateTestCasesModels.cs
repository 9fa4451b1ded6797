/*
 * Request and response pair for creating test cases from one item into one or more destination
 * units. The response reports created and skipped counts separately.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementCreateTestCasesRequest
{
    public int ItemId { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public List<int> DestinationTestUnitIds { get; set; } = new();
    public bool KeepTreeStructure { get; set; }
}

public sealed class RequirementCreateTestCasesResponse
{
    public bool IsSuccess { get; set; }
    public int CreatedCount { get; set; }
    public int SkippedCount { get; set; }
    /// <summary>
    /// A plain integer with no sentinel defined here; zero is simply its value when it is not set.
    /// </summary>
    public int FirstTestCaseId { get; set; }
    public string Message { get; set; } = string.Empty;
    public string DetailsUrl { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}
