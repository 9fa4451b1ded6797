/*
 * Copies bug tracker items from one IBugTrackerAware source onto a database object inside a
 * destination project. The target must implement IBugTrackerAware, or the call throws before
 * anything is stored or copied.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public static class BugTrackerCloneController
    {
        public static void CopyBugTrackerItemsFrom(DBObjectBase dbObjectBase, Project destinationProject, IBugTrackerAware source)
        {
            if (!(dbObjectBase is IBugTrackerAware))
            {
                throw new InvalidCastException(Resources.SR_DBObjectBase_CopyAttachmentsFrom_ObjectCannotBeCastedToBugTrackerAwareInterface);
            }

            // This runs only after the type check passes, so an object that fails the check is
            // never stored.
            dbObjectBase.StoreIfEmpty();
            // The manager is built for destinationProject, and the same project is passed again to
            // the copy call.
            var manager = new BugTrackerItemManager(destinationProject);
            manager.CopyBugTrackerItemsFromTo(destinationProject, source, (IBugTrackerAware)dbObjectBase);
        }
    }
}
