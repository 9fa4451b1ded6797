namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

public sealed class PlannedTestCaseVariantViewModel
{
    public int ElementId { get; set; }
    public string[] Title { get; set; } = [];
    public string HierarchyString { get; set; }
    public string CumulatedResultName { get; set; }
    public string DateModified { get; set; }
    public string DateFinished { get; set; }
    public string ResultDescription { get; set; }
    public string LockItem { get; set; }
    public int TestResultID { get; set; }
}
