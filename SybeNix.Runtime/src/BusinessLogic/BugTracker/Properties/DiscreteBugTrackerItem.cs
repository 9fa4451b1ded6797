/*
 * Keys passed to a bug tracker module's GetDiscreteValue to ask for one value, such as activity
 * state, URLs or the item list.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties
{
    public enum DiscreteBugTrackerItem
    {
        #region IsActive

        IsActive,

        #endregion

        #region RootUrl

        RootUrl,

        #endregion

        #region RawProjectUrl

        RawProjectUrl,

        #endregion

        #region RawTicketUrl

        RawTicketUrl,

        #endregion

        #region BugTrackerItems

        BugTrackerItems,
        // The names the desktop's bug-tracker lists ask under.
        [System.ComponentModel.Browsable(false)] ListOfBugTrackerIssues = BugTrackerItems,
        /// <summary>
        /// Both aliases equal BugTrackerItems (4), so a switch cannot hold them as separate case
        /// labels.
        /// </summary>
        [System.ComponentModel.Browsable(false)] UndeleteAllBugTrackerItems = BugTrackerItems,

        #endregion
    }
}
