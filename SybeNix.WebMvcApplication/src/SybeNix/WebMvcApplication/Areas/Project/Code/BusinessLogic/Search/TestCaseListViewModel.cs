/*
 * A mutable holder that pairs an element ID and a name with a list of planned test case variant
 * view models.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Search;

public sealed class TestCaseListViewModel
{
    public int ElementId { get; set; }
    public string Name { get; set; }
    public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase.PlannedTestCaseVariantViewModel> TestCases { get; set; }
}
