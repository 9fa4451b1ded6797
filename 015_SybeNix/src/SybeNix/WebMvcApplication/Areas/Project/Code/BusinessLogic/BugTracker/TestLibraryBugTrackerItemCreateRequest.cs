namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

public sealed class TestLibraryBugTrackerItemCreateRequest
{
}
