namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

public sealed class TestLibraryBugTrackerListValueViewModel
{
}
