/*
 * Bundles a project ID, an array of DorbevanIssue objects and an IBugTrackerAware object as a
 * single value.
 */
using BugTrackerApi.Common.Objects;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems
{
    public class BugTrackerImportLinkInformation
    {
        public int DorbevanProjectID { get; set; }
        public DorbevanIssue[] Issues { get; set; }
        public IBugTrackerAware BugTrackerAware { get; set; }
    }
}
