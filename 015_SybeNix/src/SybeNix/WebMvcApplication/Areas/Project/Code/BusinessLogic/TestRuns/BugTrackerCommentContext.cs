namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public sealed class BugTrackerCommentContext
{
}
