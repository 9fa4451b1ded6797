using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

public sealed class PlannedTestCaseVariantViewModel
{
    public int ElementId { get; set; }
    public string Title { get; set; }
    public string HierarchyString { get; set; }
    public string CumulatedResultName { get; set; }
    public string DateModified { get; set; }
    public string DateFinished { get; set; }
    public string ResultDescription { get; set; }
    public LockItemViewModel LockItem { get; set; }
    public int TestResultID { get; set; }
    public bool IsQuick { get; set; }
    public QuickStyleViewModel? QuickStyle { get; set; }
    public TestRunDataRowValue[] ExecutionDataValues { get; set; } = [];
}

/// <summary>Whether the user holds the edit lock of the variant and, if not, why.</summary>
public sealed record LockItemViewModel(bool CanEdit, string? ErrorMessage);
