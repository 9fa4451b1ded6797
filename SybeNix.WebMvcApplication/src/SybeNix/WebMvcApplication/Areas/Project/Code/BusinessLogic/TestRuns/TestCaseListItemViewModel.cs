/*
 * Plain settable properties holding the IDs and filter text for one test case list entry, with no
 * logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public sealed class TestCaseListItemViewModel
{
    public string TestRunName { get; set; }
    public string ProjectName { get; set; }
    public int TestRunId { get; set; }
    public int ElementId { get; set; }
    public int TestCaseId { get; set; }
    public string ResultFilter { get; set; }
    public string DataParameter { get; set; }
    public string DataValue { get; set; }
    /// <summary>
    /// Unlike the string properties, this defaults to an empty array rather than null.
    /// </summary>
    public string[] DataParameterNames { get; set; } = [];
}
