/*
 * Links one project object, identified by the ObjectID and ObjectType pair, to an issue in an
 * external bug tracker and persists that link as a row of the BugTrackerItems table. Load copies
 * the row's columns into private fields. Store writes them back through an updater, and Delete
 * removes the row and then its chain references. OwnerObject resolves the linked object through
 * the project's dynamic loader, and Title, VisualParentPath and VisualPath are built from that
 * owner and the issue number. The explicit IChainElement members either forward to ChainingManager
 * or expose these same values.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

using SybeNix.Runtime.Code.BusinessLogic.Base;
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public class BugTrackerItem : DBObjectBase, ICloneable, IChainElement
    {

        #region Properties

        private int _objectID;
        public int ObjectID {
            get { return _objectID; }
            set
            {
                _objectID = value;
            }
        }

        private string _objectType;
        public string ObjectType {
            get { return _objectType; }
            set
            {
                _objectType = value;
            }
        }

        private string _state;
        public string State {
            get { return _state; }
            set
            {
                _state = value;
            }
        }

        private int _issueID;
        public int IssueID {
            get { return _issueID; }
            set
            {
                _issueID = value;
            }
        }

        private string _alternativeIssueID;
        public string AlternativeIssueID
        {
            get => _alternativeIssueID;
            set => _alternativeIssueID = value;
        }

        /// <summary>
        /// Prefers the free-text alternative ID and falls back to the numeric IssueID, formatted
        /// with the invariant culture. For example, AlternativeIssueID "" with IssueID 42 gives
        /// "42". Because the fallback is an int's text, the result is never null or empty.
        /// </summary>
        public string AlternativeIssueIDIntelligent
        {
            get
            {
                string alternativeID = AlternativeIssueID;
                if (!string.IsNullOrEmpty(alternativeID))
                {
                    return alternativeID;
                }

                return IssueID.ToString(CultureInfo.InvariantCulture);
            }
        }

        #endregion Properties

        #region Abstract Base Implementation

        /// <summary>
        /// The stored row's ObjectID and ObjectType are read only when the item has an ID above
        /// zero; otherwise row is null. UseAndInvalidate makes this read use the table cache and
        /// also invalidate it.
        /// </summary>
        public override void Delete()
        {
            var adoNetQuerier = Project.DataQuerier;
            var row = ID > 0
                ? adoNetQuerier.ExecuteRow(
                    "SELECT [ObjectID], [ObjectType] FROM [BugTrackerItems] WHERE [ID]=@ID",
                    adoNetQuerier.CreateParameterCollection(adoNetQuerier.CreateParameter("@ID", ID)),
                    new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                        Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.UseAndInvalidate,
                        TableName))
                : null;

            // Runs before the DELETE with the in-memory owner and the stored owner row, so an
            // exception here leaves the database row in place.
            TestRun.EnsureMetadataOwnerWritable(Project, _objectID, _objectType, row);

            Project.DataQuerier.ExecuteNonQuery(
                $"DELETE FROM [BugTrackerItems] WHERE [ID]={ID}",
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("BugTrackerItems"));

            // Chain references are removed only after the row itself is gone, and base.Delete runs
            // last.
            ChainingManager.DeleteChainReferences(this);

            base.Delete();
        }

        public override string TableName
        {
            get { return "BugTrackerItems"; }
        }

        public override string ShortTableName
        {
            get
            {
                return "BT";
            }
        }

        public override string UserReadableObjectType
        {
            get
            {
                return Runtime.Properties.Resources.SR_Attachment_UserReadableObjectType_BugTrackerItem;
            }
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath =>
            "BugTrackerItem";
        #endregion Abstract Base Implementation

        #region ICloneable Interface

        /// <summary>
        /// Builds the copy with the parameterless constructor rather than through a manager.
        /// CopyFrom then copies the base state and the five bug-tracker fields.
        /// </summary>
        public object Clone()
        {
            BugTrackerItem item = new BugTrackerItem();
            item.CopyFrom(this, AttributeMaterialization.Leave);
            return item;
        }

        #endregion ICloneable Interface

        #region Load & Store

        /// <summary>
        /// base.Load runs first so the base columns are set before this type's own columns. Only
        /// AlternativeIssueID is given a default, string.Empty.
        /// </summary>
        public override void Load(System.Data.DataRow row)
        {
            base.Load(row);
            DBHelper.ReadField(out _objectID, row["ObjectID"]);
            DBHelper.ReadField(out _objectType, row["ObjectType"]);
            DBHelper.ReadField(out _issueID, row["IssueID"]);
            DBHelper.ReadField(out _state, row["State"]);
            DBHelper.ReadField(out _alternativeIssueID, row["AlternativeIssueID"], string.Empty);
        }

        /// <summary>
        /// Opens an updater on the row with this item's ID, lets CheckGetOrAddNewRow supply the row
        /// to write and fills it through the row-level Store. Update gets _id by ref, so the ID the
        /// database reports can be written back into this object. The using block disposes the
        /// updater before base.Store runs.
        /// </summary>
        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            var adoNetQuerier = Project.DataQuerier;
            using (var updater = adoNetQuerier.CreateUpdater()) // dispose updater
            {
                updater.Open(
                    new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(TableName),
                    "SELECT * FROM [BugTrackerItems] WHERE [ID]=@ID",
                    adoNetQuerier.CreateParameterCollection(adoNetQuerier.CreateParameter("@ID", ID)));
                var row = updater.CheckGetOrAddNewRow();
                Store(row);
                updater.Update(ref _id, TableName);
            }

            base.Store(storeOptions);
        }

        /// <summary>
        /// The owner check runs before any column is assigned, so the row still holds its
        /// previously stored values while the new owner fields are passed in. This overload also
        /// serves the manager's batch copy, which adds many rows to one updater.
        /// </summary>
        protected internal override void Store(System.Data.DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            TestRun.EnsureMetadataOwnerWritable(Project, _objectID, _objectType, row);
            base.Store(row, storeOptions);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["ObjectType"] = DBHelper.WriteField(_objectType);
            row["IssueID"] = DBHelper.WriteField(_issueID);
            row["State"] = DBHelper.WriteField(_state);
            row["AlternativeIssueID"] = DBHelper.WriteField(_alternativeIssueID);
        }
        #endregion Load & Store

        public override string ToString()
        {
            return UserReadableObjectType;
        }

        /// <summary>
        /// The cast throws when item is not a BugTrackerItem. base.CopyFrom runs first with the
        /// given attribute materialization.
        /// </summary>
        public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(item, attributeMaterialization);
            var copyItem = (BugTrackerItem)item;

            _objectID = copyItem._objectID;
            _objectType = copyItem._objectType;
            _issueID = copyItem._issueID;
            _state = copyItem._state;
            _alternativeIssueID = copyItem._alternativeIssueID;
        }

        /// <summary>
        /// The getter loads the owner again on every read and caches nothing. It yields null when
        /// the loaded object is not IBugTrackerAware. Setting null stores ID 0 and a null type.
        /// </summary>
        public IBugTrackerAware OwnerObject
        {
            get
            {
                return Project.LoadDynamicDBObject(_objectID, _objectType, false) as IBugTrackerAware;
            }
            set
            {
                _objectID = value != null ? value.ID : 0;
                _objectType = value != null ? value.Type : null;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no owner, so VisualPath then starts with the
        /// separator.
        /// </summary>
        public string VisualParentPath
        {
            get
            {
                IBugTrackerAware owner = OwnerObject;
                if (owner != null)
                {
                    return owner.VisualPath;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Joins the owner's path and the Title with the separator padded by one space on each
        /// side. With an empty parent path, the result begins with that space.
        /// </summary>
        public string VisualPath
        {
            get
            {
                var result = new StringBuilder(VisualParentPath);
                result.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);
                result.Append(Title);
                return result.ToString();
            }
        }

        /// <summary>
        /// Puts the ID from AlternativeIssueIDIntelligent into the BugTrackerID0 resource format.
        /// </summary>
        public string Title
        {
            get
            {
                var id = AlternativeIssueIDIntelligent;
                return !string.IsNullOrEmpty(id) ? string.Format(Runtime.Properties.Resources.BugTrackerID0, id) : null;
            }
        }

        #region IChainElement Interface Members

        /// <summary>
        /// Chain IDs are not held in this object's fields; ChainingManager stores and reads them
        /// for this item.
        /// </summary>
        string[] IChainElement.ChainUniqueIDs
        {
            get
            {
                return ChainingManager.GetChainUniqueIDs(this);
            }
            set
            {
                ChainingManager.SetChainUniqueIDs(this, value);
            }
        }

        void IChainElement.AddChainUniqueID(string chainUniqueID)
        {
            ChainingManager.AddChainUniqueID(this, chainUniqueID);
        }

        void IChainElement.RemoveChainUniqueID(string chainUniqueID)
        {
            ChainingManager.RemoveChainUniqueID(this, chainUniqueID);
        }

        string IChainElement.ChainItemTableName
        {
            get
            {
                return TableName;
            }
        }

        int IChainElement.ChainItemID
        {
            get
            {
                return ID;
            }
        }

        string IChainElement.ChainItemName
        {
            get { return Title; }
        }

        string IChainElement.ChainItemUserReadableType
        {
            get { return UserReadableObjectType; }
        }

        string IChainElement.ChainItemVisualParentPath
        {
            get { return VisualParentPath; }
        }

        /// <summary>
        /// The chain's custom status is the bug tracker's State text, passed through unchanged.
        /// </summary>
        string IChainElement.ChainItemCustomStatus
        {
            get
            {
                return State;
            }
        }

        bool IChainElement.IsHotLinkable => false;

        /// <summary>
        /// Hands both the numeric and the alternative issue ID to the host's bug tracker module. It
        /// also loads the owner through OwnerObject to build the ticket URL.
        /// </summary>
        string IChainElement.GetAlternativeOpenUrl(Project project)
        {
            return project.Context.Host.BugTrackerModule.GetBugTicketUrl(IssueID, AlternativeIssueID, OwnerObject);
        }
        #endregion IChainElement Interface Members
    }
}
