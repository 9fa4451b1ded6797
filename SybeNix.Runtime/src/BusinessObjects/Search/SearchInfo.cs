/*
 * Holds the options for one search: the user, the text to look for, where to look, case and
 * whole-word switches, and the object selected in the tree. HierarchyIDs is derived from that
 * selected object through HierarchyHelper on first read.
 */
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.ProjectConfiguration;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;

namespace SybeNix.Runtime.Code.BusinessObjects.Search
{
    public class SearchInfo
    {
        private string _hierarchyIDs;

        public User User { get; set; }
        public string SearchFor { get; set; }
        public SearchIn SearchIn { get; set; }
        public bool SearchCaseSensitive { get; set; }
        public bool SearchWholeWords { get; set; }
        public IHierarchy CurrentlySelectedObjectInTree { get; set; }

        public string HierarchyIDs
        {
            get
            {
                // The IDs are computed on the first read and then cached, so setting
                // CurrentlySelectedObjectInTree afterwards has no effect on them; only a null
                // result is recomputed on the next read.
                return _hierarchyIDs
                    ?? (_hierarchyIDs =
                        HierarchyHelper.RecalculateMyHierarchyIDs(CurrentlySelectedObjectInTree)
                    );
            }
        }
    }
}
