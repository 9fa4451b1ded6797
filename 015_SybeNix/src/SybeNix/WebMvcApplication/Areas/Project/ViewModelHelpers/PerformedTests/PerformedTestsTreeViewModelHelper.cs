namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;

public sealed class PerformedTestsTreeViewModelHelper
{
}
