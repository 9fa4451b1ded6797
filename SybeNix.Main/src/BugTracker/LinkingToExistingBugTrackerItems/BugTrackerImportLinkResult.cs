/*
 * Wraps one integer, the count of linked issues, as a result.
 */
namespace SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems
{
    public class BugTrackerImportLinkResult
    {
        public int LinkedIssuesCount { get; set; }
    }
}
