/*
 * Describes one bug tracker comment to import: the target object's ID and type, the bug ID or
 * alternative ID, the tracker date, reporter and text, and a test run link.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

public sealed class BugTrackerCommentImportItemViewModel
{
    public int ObjectID { get; set; }

    public string? ObjectType { get; set; }

    public int BugID { get; set; }

    public string? AlternativeBugID { get; set; }

    public string? BugTrackerDate { get; set; }

    public string? BugTrackerReporter { get; set; }

    public string? BugTrackerText { get; set; }

    public string? TestRunUrl { get; set; }
}
