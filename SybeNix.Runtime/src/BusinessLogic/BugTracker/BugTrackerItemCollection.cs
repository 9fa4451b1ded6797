/*
 * Holds BugTrackerItem objects; when a sequence is passed in, it is kept in ascending ID order.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public class BugTrackerItemCollection : DBObjectCollectionBase<BugTrackerItem>
    {
        #region Constructors

        public BugTrackerItemCollection()
        {
        }

        public BugTrackerItemCollection(IEnumerable<BugTrackerItem> collection)
            : base(collection ?? (new BugTrackerItem[0]), true)
        {
            // Re-sorts by ID, which replaces any order the source had, including the manager's
            // DateCreated ordering.
            Sort((a, b) => a.ID.CompareTo(b.ID));
        }

        #endregion Constructors

        public BugTrackerItem GetFirstOrDefault()
        {
            // Returns a new, unstored item instead of null when the collection is empty.
            return Count > 0 ? this[0] : new BugTrackerItem();
        }
    }
}
