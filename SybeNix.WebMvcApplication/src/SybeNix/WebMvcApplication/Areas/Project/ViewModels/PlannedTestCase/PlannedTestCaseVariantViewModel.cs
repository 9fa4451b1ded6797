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
    /// <summary>The result's duration as the run page shows and posts it (hh:mm:ss).</summary>
    public string Duration { get; set; } = "00:00:00";
    public LockItemViewModel LockItem { get; set; }
    public int TestResultID { get; set; }
    public bool IsQuick { get; set; }
    public QuickStyleViewModel? QuickStyle { get; set; }
    /// <summary>A quick case's rows for its grid: the row's ID under "_ZT_HIDDEN_COLUMN" and each field's value under its grid name.</summary>
    public List<Dictionary<string, object?>> QuickRows { get; set; } = [];
    public TestRunDataRowValue[] ExecutionDataValues { get; set; } = [];
    public string? EffectiveInheritedDescription { get; set; }
    public string? EffectiveTestCasePrerequisitesDescription { get; set; }
    public string? EffectiveTestCaseTestStepsDescription { get; set; }
    public string? EffectiveTestCaseExpectedResultsDescription { get; set; }
    /// <summary>The result attributes of the variant, and the attributes planned on the test case.</summary>
    public List<string> Attributes { get; set; } = [];
    public List<string> PlannedAttributes { get; set; } = [];
    public bool HasReviewInfo { get; set; }
    /// <summary>The planned test cases that depend on this one, and those it depends on.</summary>
    public List<DependencyViewModel> DependsOnMe { get; set; } = [];
    public List<DependencyViewModel> DependsOnOthers { get; set; } = [];
    /// <summary>The test steps as HTML blocks, one per step, for a result issue.</summary>
    public List<string> ResultIssueStructuredSteps { get; set; } = [];
}

/// <summary>Whether the user holds the edit lock of the variant and, if not, why.</summary>
public sealed record LockItemViewModel(bool CanEdit, string? ErrorMessage);
