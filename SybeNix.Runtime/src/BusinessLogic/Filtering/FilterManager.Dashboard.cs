/*
 * Reads dashboard filters from the ConfiguredFilters table, either one by its ID or all of a tree
 * node's filters. Node filters are split by creator: those the current user created and those
 * others created. Both node methods build on getFiltersByTreeNode, so they share its type
 * restriction and name order. Because one compares the creator for equality and the other for
 * inequality, each node filter lands in exactly one of the two collections.
 */
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Filtering
{
    /// <summary>
    /// The dashboard filters users saved for tree nodes.
    /// </summary>
    public partial class FilterManager
    {
        /// <summary>
        /// The filter only gets this manager as its owner; nothing is read from or written to the
        /// table here.
        /// </summary>
        public DashboardFilter CreateNewFilter() => new DashboardFilter { OwningManager = this };

        public DashboardFilter GetFilterByID(int id)
            => LoadObjectFromRow<DashboardFilter>(Project.DataQuerier.ExecuteRow("SELECT * FROM [ConfiguredFilters] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("ConfiguredFilters")));

        /// <summary>
        /// The node's filters that the current user created.
        /// </summary>
        public DashboardFilterCollection GetUserRelatedDashboardFiltersByTreeNode(string treeNodeKeyValue)
            => new DashboardFilterCollection(getFiltersByTreeNode(treeNodeKeyValue).Where(f => f.UserSamNameCreated == Project.Settings.CurrentUserSamName));

        /// <summary>
        /// The node's filters that other users created.
        /// </summary>
        public DashboardFilterCollection GetSharedDashboardFiltersByTreeNode(string treeNodeKeyValue)
            => new DashboardFilterCollection(getFiltersByTreeNode(treeNodeKeyValue).Where(f => f.UserSamNameCreated != Project.Settings.CurrentUserSamName));

        /// <summary>
        /// A null node key is sent as the empty string, and a null table result becomes an empty
        /// array, so the callers' Where never runs on null. Rows with another Type are skipped, and
        /// the Name order survives the callers' filtering.
        /// </summary>
        private DashboardFilter[] getFiltersByTreeNode(string treeNodeKeyValue)
            => LoadArrayFromTable<DashboardFilter>(Project.DataQuerier.ExecuteTable(
                   "SELECT * FROM [ConfiguredFilters] WHERE [Type]=@Type AND [TreeNodeKeyValue]=@Node ORDER BY [Name]",
                   Project.DataQuerier.CreateParameterCollection(
                       Project.DataQuerier.CreateParameter("@Type", DashboardFilter.Type),
                       Project.DataQuerier.CreateParameter("@Node", treeNodeKeyValue ?? string.Empty)),
                   new DataCacheInformation("ConfiguredFilters")))
               ?? new DashboardFilter[0];
    }
}
