namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

public sealed class PlannedTestCaseInListViewModel
{
}
