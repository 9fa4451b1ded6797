using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker
{
    /// <summary>
    /// Item, dass im Zusammenhang mit der Anbindung an einen Bugtracker steht
    /// </summary>
    public enum DiscreteBugTrackerItem
    {
        /// <summary>
        /// These numeric values may be stored or exchanged, so they must stay fixed.
        /// </summary>
        IsActive = 0,
        RootUrl = 1,
        RawProjectUrl = 2,
        RawTicketUrl = 3,
        BugTrackerItems = 4,
    }
}
