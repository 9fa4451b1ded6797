/*
 * Creates, looks up and copies BugTrackerItem records for a project. Every query goes through a
 * project DataQuerier and is tagged with the BugTrackerItems cache table. Single-row lookups build
 * their result through CreateNewBugTrackerItem, so those items carry this manager. As an
 * IDynamicObjectDiscoverer, the class also resolves loads by table name. CopyBugTrackerItemsFromTo
 * reads one owner's items and inserts re-owned copies into another project in a single batch.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public class BugTrackerItemManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
    {
        public BugTrackerItemManager(Project project)
            : base(project)
        {
        }

        #region IDynamicObjectDiscoverer Members

        /// <summary>
        /// Answers only for the BugTrackerItems table, compared with EqualsNoCase against a
        /// throwaway item's TableName, and returns null for any other table.
        /// </summary>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            if (!tableName.EqualsNoCase(new BugTrackerItem().TableName))
            {
                return null;
            }
            return GetBugTrackerItemByID(id);
        }
        #endregion IDynamicObjectDiscoverer Members

        /// <summary>
        /// The item gets this manager as its OwningManager at creation.
        /// </summary>
        public BugTrackerItem CreateNewBugTrackerItem()
        {
            return new BugTrackerItem { OwningManager = this };
        }

        /// <summary>
        /// A null owner yields an empty collection without a query. Otherwise the query uses the
        /// owner's own project querier rather than this manager's. Rows come back ordered by
        /// DateCreated, but the collection constructor re-sorts them by ID.
        /// </summary>
        public BugTrackerItemCollection GetBugTrackerItemsForObject(IBugTrackerAware bugTrackerAware)
        {
            if (bugTrackerAware == null)
            {
                // don't add more params under condition!
                return new BugTrackerItemCollection();
            }
            var adoNetQuerier = bugTrackerAware.Project.DataQuerier;
            return
                new BugTrackerItemCollection(LoadArrayFromTable<BugTrackerItem>(
                     adoNetQuerier.ExecuteTable(
                        @"SELECT *
                        FROM [BugTrackerItems] 
                        WHERE [ObjectID]=@ObjectID
                        AND [ObjectType]=@ObjectType
                        ORDER BY DateCreated ASC",
                        adoNetQuerier.CreateParameterCollection(adoNetQuerier.CreateParameter("@ObjectID", bugTrackerAware.ID), adoNetQuerier.CreateParameter("@ObjectType", bugTrackerAware?.Type)),
                        new DataCacheInformation("BugTrackerItems")
                        )
                    ));
        }

        /// <summary>
        /// Matches on owner and issue number and returns null when no row matches. The owner must
        /// not be null, because its Project is read first.
        /// </summary>
        public BugTrackerItem GetBugTrackerItemsByBugID(int bugId, IBugTrackerAware bugTrackerAware)
        {
            var adoNetQuerier = bugTrackerAware.Project.DataQuerier;
            var row = adoNetQuerier.ExecuteRow(
                @"SELECT *
                FROM [BugTrackerItems] 
                WHERE [ObjectID]=@ObjectID
                AND [ObjectType]=@ObjectType
                AND [IssueID]=@IssueID
                ORDER BY DateCreated ASC",
                 adoNetQuerier.CreateParameterCollection(adoNetQuerier.CreateParameter("@ObjectID", bugTrackerAware.ID), adoNetQuerier.CreateParameter("@ObjectType", bugTrackerAware.Type), adoNetQuerier.CreateParameter("@IssueID", bugId)),
                new DataCacheInformation("BugTrackerItems")
                );
            if (row == null)
            {
                return null;
            }
            BugTrackerItem result = CreateNewBugTrackerItem();
            result.Load(row);
            return result;
        }

        /// <summary>
        /// IDs of zero or below return null without querying, which covers items that were never
        /// stored.
        /// </summary>
        public BugTrackerItem GetBugTrackerItemByID(int bugTrackerItemID)
        {
            if (bugTrackerItemID <= 0)
            {
                return null;
            }
            var adoNetQuerier = Project.DataQuerier;
            var row = adoNetQuerier.ExecuteRow(
                @"SELECT *
                FROM [BugTrackerItems] 
                WHERE [ID]=@ID
                ORDER BY DateCreated ASC",
                 adoNetQuerier.CreateParameterCollection(adoNetQuerier.CreateParameter("@ID", bugTrackerItemID)),
                 new DataCacheInformation("BugTrackerItems")
                );
            if (row == null)
            {
                return null;
            }
            BugTrackerItem result = CreateNewBugTrackerItem();
            result.Load(row);
            return result;
        }

        /// <summary>
        /// Both objects must already be stored (ID above zero), or an ArgumentException naming the
        /// failing argument is thrown. When the source has no items, nothing is opened or written.
        /// </summary>
        public void CopyBugTrackerItemsFromTo(Project destinationProject, IBugTrackerAware source, IBugTrackerAware destination)
        {
            if (source.ID <= 0) throw new ArgumentException(Runtime.Properties.Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, "source");
            if (destination.ID <= 0) throw new ArgumentException(Runtime.Properties.Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, "destination");

            var sourceBugTrackerItems = GetBugTrackerItemsForObject(source);
            if (sourceBugTrackerItems.Count > 0)
            {
                using (var updater = destinationProject.DataQuerier.CreateUpdater())
                {
                    // Filtering on ID 0 opens the table's column layout with no existing rows, so
                    // every row added below is an insert.
                    updater.Open(new DataCacheInformation("BugTrackerItems"),
                        "SELECT * FROM [BugTrackerItems] WHERE [ID]=0");
                    // New items belong to the destination project's manager, and rows are
                    // written through the destination project's querier.
                    BugTrackerItemManager destBugTrackerItemManager = new BugTrackerItemManager(destinationProject);
                    foreach (var item in sourceBugTrackerItems)
                    {
                        var newItem = destBugTrackerItemManager.CreateNewBugTrackerItem();
                        newItem.CopyFrom(item, AttributeMaterialization.Leave);
                        // The ID and unique ID are reset so each copy becomes a new record instead
                        // of pointing at the source item. Only the owner fields then change;
                        // IssueID, State and AlternativeIssueID are kept.
                        newItem.ResetID();
                        newItem.ResetUniqueID();
                        newItem.ObjectID = destination.ID;
                        newItem.ObjectType = destination.Type;
                        var m = updater.AddNewRow();
                        // The row-level Store runs the owner check and fills the new row, but
                        // writes nothing yet; rows accumulate in the updater.
                        newItem.Store(m);
                    }
                    // A single Update writes all added rows at the end, with IdentityControl.On.
                    updater.Update(IdentityControl.On);
                }
            }
        }
    }
}
