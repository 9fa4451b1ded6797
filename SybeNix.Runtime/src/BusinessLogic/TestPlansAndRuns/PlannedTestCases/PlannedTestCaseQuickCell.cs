/*
 * Represents one cell of a planned (runnable) test case quick row, stored as a row in
 * RunnableTestCaseQuickCells. The cell keeps only the IDs of its parent planned quick row, its
 * source test case quick cell and its style field, and looks each object up through the Project
 * managers on every read. Every write path (Store, Delete, StoreOrderPosition,
 * RecalculateParentHierarchyIDs, SetAndStoreNewParent) first runs EnsureVendorResultWritable. The
 * cell is a leaf both in the hierarchy and in test result cumulation, and every result read is
 * forwarded to the parent quick row.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using VelbeLio;
using RalvenorHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    /// Instances sort by order position first and by database ID when positions are equal.
    /// </summary>
    public class PlannedTestCaseQuickCell : DBObjectBase, IComparable<PlannedTestCaseQuickCell>, IComparable, IOrderPosition, ITestResultAware, IAttachmentAware, ISimpleAttachmentAware, ICloneable, IHierarchy, IVisualPathProvider
    {
        /// <summary>
        /// Sort key used by CompareTo; StoreOrderPosition persists it on its own.
        /// </summary>
        private int _orderPosition;
        /// <summary>
        /// Computed by HierarchyHelper in RecalculateParentHierarchyIDs; written as DBNull when
        /// null.
        /// </summary>
        private string _parentHierarchyIDs;
        private int _quickStyleFieldID;
        private int _testCaseQuickCellID;
        /// <summary>
        /// Persisted in the RunnableTestCaseQuickRowID column; 0 stands for no parent row.
        /// </summary>
        private int _plannedTestCaseQuickRowID;

        /// <summary>
        /// May hold image folder placeholders, which GetValue expands.
        /// </summary>
        private string _value;
        private string _valueRaw;

        /// <summary>
        /// Resolved by ID on every get; setting null or an empty object stores 0.
        /// </summary>
        public PlannedTestCaseQuickRow PlannedQuickRow
        {
            get => Project.TestRunManager.GetPlannedTestCaseQuickRowByID(_plannedTestCaseQuickRowID);
            set => _plannedTestCaseQuickRowID = IsNullOrEmpty(value) ? 0 : value.ID;
        }

        public TestCaseQuickCell QuickCell
        {
            get => Project.TestCaseManager.GetTestCaseQuickCellByID(_testCaseQuickCellID);
            set => _testCaseQuickCellID = IsNullOrEmpty(value) ? 0 : value.ID;
        }

        public QuickStyleField QuickStyleField
        {
            get => Project.QuickManager.GetQuickStyleFieldByID(_quickStyleFieldID);
            set => _quickStyleFieldID = IsNullOrEmpty(value) ? 0 : value.ID;
        }

        /// <summary>
        /// Sets the raw ID without checking that a matching row exists.
        /// </summary>
        public int PlannedTestCaseQuickRowID
        {
            get => _plannedTestCaseQuickRowID;
            set => _plannedTestCaseQuickRowID = value;
        }

        public int TestCaseQuickCellID
        {
            get => _testCaseQuickCellID;
            set => _testCaseQuickCellID = value;
        }

        public int QuickStyleFieldID
        {
            get => _quickStyleFieldID;
            set => _quickStyleFieldID = value;
        }

        /// <summary>
        /// Folder name under which the inline images of Value are kept.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "PlannedTestCaseQuickCell";

        public override string TableName => "RunnableTestCaseQuickCells";

        /// <summary>
        /// Also serves as the hierarchy type name.
        /// </summary>
        public override string ShortTableName => "RTCQC";

        public override string UserReadableObjectType => Resources.PlannedTestCaseQuickCell_UserReadableObjectType;

        /// <summary>
        /// Throws InvalidCastException when obj is not a PlannedTestCaseQuickCell.
        /// </summary>
        int IComparable.CompareTo(object obj) => ((IComparable<PlannedTestCaseQuickCell>)this).CompareTo((PlannedTestCaseQuickCell)obj);

        /// <summary>
        /// Example: cells at positions 3 and 3 with IDs 10 and 12 fall through to the ID
        /// comparison, so ID 10 sorts first. A null other boxes to a null object, and
        /// Int32.CompareTo treats any value as greater than null.
        /// </summary>
        int IComparable<PlannedTestCaseQuickCell>.CompareTo(PlannedTestCaseQuickCell other)
        {
            var positionCompareResult = _orderPosition.CompareTo(other?._orderPosition);
            if (positionCompareResult != 0)
            {
                return positionCompareResult;
            }

            var idCompareResult = _id.CompareTo(other?._id);
            return idCompareResult;
        }
        /// <summary>
        /// Writes only the OrderPosition column of this cell's row, not the whole row.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            EnsureVendorResultWritable();

            Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [RunnableTestCaseQuickCells]
                    SET [OrderPosition]={_orderPosition} 
                    WHERE [ID]={ID}",
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseQuickCells")
                );
        }

        /// <summary>
        /// Forwards to the explicit interface implementation, so both routes share _orderPosition.
        /// </summary>
        public int OrderPosition
        {
            get => ((IOrderPosition)this).OrderPosition;
            set => ((IOrderPosition)this).OrderPosition = value;
        }

        int IOrderPosition.OrderPosition
        {
            get => _orderPosition;
            set => _orderPosition = value;
        }

        /// <summary>
        /// Attachment access and storage are delegated to the attachment manager and to the base
        /// class members.
        /// </summary>
        AttachmentCollection IAttachmentAware.Attachments => Project.AttachmentManager.GetAttachmentsForObject(this);

        bool IAttachmentAware.CanStore => CanStore;

        void IAttachmentAware.StoreIfEmpty(DBObjectStoreOptions storeOptions) => StoreIfEmpty(storeOptions);

        void IAttachmentAware.DeleteAllAttachments() => AttachmentManager.DeleteAllAttachments(this);

        int ISimpleAttachmentAware.ID => ID;

        string ISimpleAttachmentAware.Type => TableName;

        Project ISimpleAttachmentAware.Project => Project;

        AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments => DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);

        /// <summary>
        /// Builds a new instance and fills base and own fields through CopyFrom with
        /// AttributeMaterialization.Leave.
        /// </summary>
        public object Clone()
        {
            var result = new PlannedTestCaseQuickCell();
            result.CopyFrom(this, AttributeMaterialization.Leave);
            return result;
        }

        /// <summary>
        /// The result joins the parent row path, the separator and Value, each separated by a
        /// space. Without a parent, both leading parts are empty, and Trim leaves just Value.
        /// </summary>
        string IVisualPathProvider.FullVisualPath
        {
            get
            {
                var parent = PlannedQuickRow as IVisualPathProvider;
                return $"{(parent == null ? string.Empty : parent.FullVisualPath)} {(parent == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Value}".Trim();
            }
        }

        /// <summary>
        /// Empty when the parent row is missing or does not provide visual paths.
        /// </summary>
        string IVisualPathProvider.FullVisualParentPath => (PlannedQuickRow as IVisualPathProvider)?.FullVisualPath ?? string.Empty;

        /// <summary>
        /// Built the same way as FullVisualPath, but from the parent's numbered path.
        /// </summary>
        string IVisualPathProvider.NumberedFullVisualPath
        {
            get
            {
                var parent = PlannedQuickRow as IVisualPathProvider;
                return $"{(parent == null ? string.Empty : parent.NumberedFullVisualPath)} {(parent == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Value}".Trim();
            }
        }

        public string Value
        {
            get => _value;
            set => _value = value;
        }

        public string ValueRaw
        {
            get => _valueRaw;
            set => _valueRaw = value;
        }

        /// <summary>
        /// True when at least one result item detail cell points at this cell; Delete removes those
        /// rows.
        /// </summary>
        public bool HasReferringElements => Project.TestRunManager.GetPlannedTestCaseResultItemDetailCellByQuickCell(this) != null;

        /// <summary>
        /// Expands the placeholders in the stored value; absolute paths are the default.
        /// </summary>
        public string GetValue(ImageExpandMode expandImagePaths = ImageExpandMode.ToAbsolutePath)
        {
            return ExpandImageFolderPathPlaceHolders(_value, expandImagePaths);
        }

        /// <summary>
        /// Throws InvalidCastException when source is of another type; copies every own field,
        /// including the parent row ID and hierarchy IDs.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);

            var other = (PlannedTestCaseQuickCell)source;
            _plannedTestCaseQuickRowID = other._plannedTestCaseQuickRowID;
            _orderPosition = other._orderPosition;
            _quickStyleFieldID = other._quickStyleFieldID;
            _parentHierarchyIDs = other._parentHierarchyIDs;

            _value = other._value;
            _valueRaw = other._valueRaw;
            _testCaseQuickCellID = other._testCaseQuickCellID;
        }

        /// <summary>
        /// Fills this planned cell from its design-time cell. The parent row ID and hierarchy IDs
        /// stay as they were, so they have to be set separately before Store.
        /// </summary>
        public void CopyFrom(TestCaseQuickCell testCaseQuickCell)
        {
            ((IOrderPosition)this).OrderPosition = ((IOrderPosition)testCaseQuickCell).OrderPosition;
            // Keeps the link back to the source cell, stored as TestCaseQuickCellID.
            QuickCell = testCaseQuickCell;
            QuickStyleFieldID = testCaseQuickCell.QuickStyleFieldID;

            // in value import named ranges images and copy to Quick Row  folder. The names has to be new to avoid circular references 

            Value = testCaseQuickCell.Value;
            ValueRaw = testCaseQuickCell.ValueRaw;

            // Value is overwritten from the expanded source Value with its inline images copied;
            // ValueRaw keeps the source's raw text.
            Value = InlineImageCopyController.CopyInlineImages(
                testCaseQuickCell, this, testCaseQuickCell.GetValue(ImageExpandMode.ToAbsolutePath), InlineImageCopyController.RenameKind.Auto);
            ValueRaw = testCaseQuickCell.ValueRaw;
        }

        /// <summary>
        /// Checks the cell's current parent row. It also loads the stored copy of the cell by ID
        /// and, if that copy belongs to another row, checks that row too. Example: a cell stored
        /// under row 7 but now pointing at row 9 gets both row 9 and row 7 checked.
        /// </summary>
        private void EnsureVendorResultWritable()
        {
            PlannedQuickRow?.EnsureVendorResultContextWritable();

            var existing = Project.TestRunManager.GetPlannedTestCaseQuickCellByID(ID);
            if (existing != null && existing._plannedTestCaseQuickRowID != _plannedTestCaseQuickRowID)
            {
                existing.PlannedQuickRow?.EnsureVendorResultContextWritable();
            }
        }

        /// <summary>
        /// The writability check and the deletion record come before any SQL runs. Referencing
        /// detail cells are removed first, then the cell row, and only then base.Delete.
        /// </summary>
        public override void Delete()
        {
            EnsureVendorResultWritable();
            TestPrerequisiteEvaluator.RecordExecutionDeletion(PlannedQuickRow?.PlannedVariant);

            // Removes the result item detail cells that point at this cell, so none is left
            // referring to a deleted row.
            Project.DataQuerier.ExecuteNonQuery(
                $@"DELETE FROM [RunnableTestCaseResultItemDetailCells] 
                    WHERE [RunnableTestCaseQuickCellID]={ID}",
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseResultItemDetailCells")
                );

            Project.DataQuerier.ExecuteNonQuery(
                $"DELETE FROM [RunnableTestCaseQuickCells] WHERE [ID]={ID}",
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseQuickCells")
                );

            base.Delete();
        }

        /// <summary>
        /// Opens an updater on this ID's row, or adds a new row when none exists, and fills it
        /// through Store(DataRow). Update receives _id by reference so the row's ID can be written
        /// back into this object. base.Store runs only after the row is written.
        /// </summary>
        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            EnsureVendorResultWritable();

            using (var updater = Project.DataQuerier.CreateUpdater())
            {
                updater.Open(
                    new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseQuickCells"),
                    $"SELECT * FROM [RunnableTestCaseQuickCells] WHERE [ID]={ID}",
                    Project.DataQuerier.CreateParameterCollection()
                );

                var row = updater.CheckGetOrAddNewRow();
                Store(row);

                updater.Update(ref _id, "RunnableTestCaseQuickCells");
            }
            base.Store(storeOptions);
        }

        /// <summary>
        /// Column mapping used by Store and read back by Load. ParentHierarchyIDs becomes DBNull
        /// when null, and TestCaseQuickCellID becomes DBNull when 0.
        /// </summary>
        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            base.Store(row, storeOptions);

            row["RunnableTestCaseQuickRowID"] = DBHelper.WriteField(_plannedTestCaseQuickRowID);

            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            row["QuickStyleFieldID"] = DBHelper.WriteField(_quickStyleFieldID);
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DBNullIfNull);

            row["Value"] = DBHelper.WriteField(Value);
            row["ValueRaw"] = DBHelper.WriteField(ValueRaw);
            row["TestCaseQuickCellID"] = DBHelper.WriteField(_testCaseQuickCellID, NullBehaviour.DBNullIfZero);
        }

        /// <summary>
        /// Reads the same columns that Store(DataRow) writes, into the backing fields directly.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _plannedTestCaseQuickRowID, row["RunnableTestCaseQuickRowID"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _quickStyleFieldID, row["QuickStyleFieldID"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

            DBHelper.ReadField(out _value, row["Value"]);
            DBHelper.ReadField(out _valueRaw, row["ValueRaw"]);
            DBHelper.ReadField(out _testCaseQuickCellID, row["TestCaseQuickCellID"]);
        }

        /// <summary>
        /// Hierarchy node: the parent is the planned quick row, there are no children, and the root
        /// type is a test plan section.
        /// </summary>
        int IHierarchy.HierarchyItemID => ID;

        string IHierarchy.HierarchyItemTypeName => ShortTableName;

        IHierarchy IHierarchy.ParentHierarchyItem => PlannedQuickRow;

        IHierarchy[] IHierarchy.ChildHierarchyItems => Array.Empty<IHierarchy>();

        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

        int IHierarchy.ParentHierarchyItemID => _plannedTestCaseQuickRowID;

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        bool IHierarchy.DoParticipateInResultCumulation => true;

        /// <summary>
        /// Updates only the ParentHierarchyIDs field and column, using a parameterized query.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            EnsureVendorResultWritable();

            var hierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = hierarchyIDs;
            Project.DataQuerier.ExecuteNonQuery(
                "UPDATE [RunnableTestCaseQuickCells] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@IDs", hierarchyIDs),
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseQuickCells"));
        }

        /// <summary>
        /// A null parent maps to row ID 0. The new row is checked for writability before the
        /// change, while the old row was already checked through EnsureVendorResultWritable. Only
        /// the row ID column is written, so hierarchy IDs are not recalculated here.
        /// </summary>
        void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            EnsureVendorResultWritable();

            var newRowID = parent == null ? 0 : parent.HierarchyItemID;
            Project.TestRunManager.GetPlannedTestCaseQuickRowByID(newRowID)?.EnsureVendorResultContextWritable();

            _plannedTestCaseQuickRowID = newRowID;

            Project.DataQuerier.ExecuteNonQuery(
                @"UPDATE [RunnableTestCaseQuickCells]
				SET [RunnableTestCaseQuickRowID]=@QuickRowID
				WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@QuickRowID", _plannedTestCaseQuickRowID),
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseQuickCells"));
        }

        /// <summary>
        /// Result leaf: it has its own result, no children, and always counts for its parent.
        /// </summary>
        bool ITestResultAware.IsReallyTestResultAware => true;

        ITestResultAware ITestResultAware.ParentTestResultAware => PlannedQuickRow;

        int ITestResultAware.ParentTestResultID => _plannedTestCaseQuickRowID;

        ITestResultAware[] ITestResultAware.ChildTestResultAwares => Array.Empty<ITestResultAware>();

        bool ITestResultAware.HasOwnTestResult => true;

        IsResultToAddRelevantForParent ITestResultAware.IsRelevantForParent => IsResultToAddRelevantForParent.Yes;

        /// <summary>
        /// Cumulated results are read from the parent quick row.
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return GetParentQuickRowCumulatedTestResult(parent => parent.GetCumulatedTestResult(userState));
        }

        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            return GetParentQuickRowCumulatedTestResult(parent => parent.GetLiveCalculatedCumulatedTestResult(userState));
        }

        /// <summary>
        /// No result is cached on the cell, because reads go to the parent row, so there is nothing
        /// to clear.
        /// </summary>
        void ITestResultAware.InvalidateCachedCumulatedTestResult()
        {
        }

        TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult()
        {
            return GetParentQuickRowCumulatedTestResult(parent => parent.GetCachedCumulatedTestResult());
        }

        /// <summary>
        /// Nothing is stored here, for the same reason as in InvalidateCachedCumulatedTestResult.
        /// </summary>
        void ITestResultAware.SetCachedCumulatedTestResult(TestResultCumulationInfo value)
        {
        }

        /// <summary>
        /// Applies readResult to the parent row. Without a parent, it returns an empty result for
        /// the project.
        /// </summary>
        private TestResultCumulationInfo GetParentQuickRowCumulatedTestResult(Func<ITestResultAware, TestResultCumulationInfo> readResult)
        {
            var parent = PlannedQuickRow as ITestResultAware;
            if (parent != null)
            {
                return readResult(parent);
            }

            return TestResultCumulationInfo.Create(TestResult.GetEmpty(Project));
        }
    }
}
