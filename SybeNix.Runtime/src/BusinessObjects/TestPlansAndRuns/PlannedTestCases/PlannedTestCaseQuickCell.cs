/*
 * Represents one cell of a planned test case's quick table, stored as a row of the
 * RunnableTestCaseQuickCells table. It holds a text value and three integer links: to its parent
 * planned quick row, to the test-case quick cell it was copied from, and to a quick style field.
 * The navigation properties turn those IDs into objects through the Project managers on each read,
 * while their setters keep only the ID. Load reads the fields from a DataRow and Store(DataRow)
 * writes them back, while Store() finds or adds the row by ID before writing it. Reordering,
 * reparenting and hierarchy recalculation each update a single column with a direct UPDATE.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
   using System;
   using System.Data;
 
   using Ralvenor.VoyagerLibrary.Common;
   using Ralvenor.VoyagerLibrary.Data;
   using Ralvenor.VoyagerLibrary.Data.Caching;

   using VelbeLio;

   using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
   using SybeNix.Runtime.Code.BusinessObjects.Attributes;
   using SybeNix.Runtime.Code.BusinessObjects.Attachments;
   using SybeNix.Runtime.Code.BusinessObjects.Base;
   using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;
   using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
   using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
   using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
   using SybeNix.Runtime.Properties;

   /// <summary>
   /// Cells sort by order position, then by ID. In the hierarchy a cell is a leaf under its planned
   /// quick row, with root type TestPlanSection.
   /// </summary>
   public class PlannedTestCaseQuickCell 
      : DBObjectBase, IComparable<PlannedTestCaseQuickCell>, IComparable, IOrderPosition
      , ITestResultAware, IAttachmentAware, ISimpleAttachmentAware, ICloneable, IHierarchy 
      , IVisualPathProvider
   {
      /// <summary>
      /// The getter asks the test-run manager for the row on every read, so the property holds no
      /// object reference. The setter stores only the ID, or 0 when IsNullOrEmpty reports the value
      /// as null or empty.
      /// </summary>
      public PlannedTestCaseQuickRow PlannedQuickRow
      {
         get
         {
            return Project.TestRunManager.GetPlannedTestCaseQuickRowByID(this._plannedTestCaseQuickRowID);
         }

         set
         {
            this._plannedTestCaseQuickRowID = IsNullOrEmpty(value) ? 0 : value.ID;
         }
      }

      /// <summary>
      /// Same pattern as PlannedQuickRow, but the lookup goes through the test-case manager.
      /// </summary>
      public TestCaseQuickCell QuickCell
      {
         get
         {
            return Project.TestCaseManager.GetTestCaseQuickCellByID(this._testCaseQuickCellID);
         }
         set
         {
            this._testCaseQuickCellID = IsNullOrEmpty(value) ? 0 : value.ID;
         }
      }

      /// <summary>
      /// Same pattern, with the lookup going through the quick manager.
      /// </summary>
      public QuickStyleField QuickStyleField
      {
         get
         {
            return Project.QuickManager.GetQuickStyleFieldByID(this._quickStyleFieldID);
         }

         set
         {
            this._quickStyleFieldID = IsNullOrEmpty(value) ? 0 : value.ID;
         }
      }

      private int _orderPosition;
      /// <summary>
      /// Set by RecalculateParentHierarchyIDs from HierarchyHelper, and persisted in the
      /// ParentHierarchyIDs column.
      /// </summary>
      private string _parentHierarchyIDs;
      private int _quickStyleFieldID;
      private int _testCaseQuickCellID;
      /// <summary>
      /// Persisted in the RunnableTestCaseQuickRowID column, and also returned as the hierarchy
      /// parent ID.
      /// </summary>
      private int _plannedTestCaseQuickRowID;
      private string _value;

      /// <summary>
      /// The raw ID accessors assign the value without any lookup or check that the referenced
      /// object exists.
      /// </summary>
      public int PlannedTestCaseQuickRowID
      {
         get
         {
            return _plannedTestCaseQuickRowID;
         }
         set
         {
            this._plannedTestCaseQuickRowID = value;
         }
      }

      public int TestCaseQuickCellID
      {
         get
         {
            return _testCaseQuickCellID;
         }
         set
         {
            this._testCaseQuickCellID = value;
         }
      }

      public int QuickStyleFieldID
      {
         get
         {
            return _quickStyleFieldID;
         }
         set
         {
            this._quickStyleFieldID = value;
         }
      }

      protected override internal string RelativeHtmlEditorInlineImagesFolderPath
      {
         get
         {
            return "PlannedTestCaseQuickCell";
         }
      }

      #region DBObjectBase Members

      /// <summary>
      /// The same name is returned as the attachment type and is passed to the updater in Store.
      /// </summary>
      public override string TableName
      {
         get
         {
            return "RunnableTestCaseQuickCells";
         }
      }

      /// <summary>
      /// Also serves as this item's hierarchy type name.
      /// </summary>
      public override string ShortTableName
      {
         get
         {
            return "RTCQC";
         }
      }

      public override string UserReadableObjectType
      {
         get
         {
            return Resources.PlannedTestCaseQuickCell_UserReadableObjectType;
         }
      }
      #endregion

      #region IComparable<PlannedTestCaseQuickCell> Members
      /// <summary>
      /// obj must be a PlannedTestCaseQuickCell, because the cast throws InvalidCastException for
      /// any other type.
      /// </summary>
      int IComparable.CompareTo(object obj)
      {
         return ((IComparable<PlannedTestCaseQuickCell>)this).CompareTo((PlannedTestCaseQuickCell)obj);
      }

      /// <summary>
      /// Example: order positions 1 and 3 give -1 whatever the IDs are. Two cells both at position
      /// 2, with IDs 5 and 7, fall back to comparing IDs, so ID 5 sorts first.
      /// </summary>
      int IComparable<PlannedTestCaseQuickCell>.CompareTo(PlannedTestCaseQuickCell other)
      {
         var orderPositionCompare = this._orderPosition.CompareTo(other._orderPosition);
         if (orderPositionCompare != 0) return orderPositionCompare;
         return this._id.CompareTo(other._id);
      }
      #endregion

      #region IOrderPosition Members

      /// <summary>
      /// Writes only the OrderPosition column for this ID, so any other field changes stay in
      /// memory until Store runs.
      /// </summary>
      void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
      {
         Project.DataQuerier.ExecuteNonQuery(
            @"UPDATE [RunnableTestCaseQuickCells]
					SET [OrderPosition]=@OrderPosition 
					WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
               Project.DataQuerier.CreateParameter("@OrderPosition", this._orderPosition),
               Project.DataQuerier.CreateParameter("@ID", ID)),
            new DataCacheInformation("RunnableTestCaseQuickCells"));            
      }

      /// <summary>
      /// The setter changes memory only; StoreOrderPosition or Store persists the new value.
      /// </summary>
      int IOrderPosition.OrderPosition
      {
         get
         {
            return this._orderPosition;
         }

         set
         {
            this._orderPosition = value;
         }
      }

      #endregion

      #region ITestResultAware Members

      /// <summary>
      /// Every ITestResultAware member on this cell throws NotSupportedException.
      /// </summary>
      ITestResultAware ITestResultAware.ParentTestResultAware
      {
         get { throw new NotSupportedException(); }
      }

      int ITestResultAware.ParentTestResultID
      {
         get { throw new NotSupportedException(); }
      }

      ITestResultAware[] ITestResultAware.ChildTestResultAwares
      {
         get { throw new NotSupportedException(); }
      }

      bool ITestResultAware.HasOwnTestResult
      {
         get { throw new NotSupportedException(); }
      }

      bool ITestResultAware.IsRelevantForParent
      {
         get { throw new NotSupportedException(); }
      }

      TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
      {
         throw new NotSupportedException();
      }

      TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
      {
         throw new NotSupportedException();
      }

      void ITestResultAware.InvalidateCachedCumulatedTestResult()
      {
         throw new NotSupportedException();
      }

      TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult()
      {
         throw new NotSupportedException();
      }

      void ITestResultAware.SetCachedCumulatedTestResult(TestResultCumulationInfo value)
      {
         throw new NotSupportedException();
      }
      #endregion

      #region IAttachmentAware Members

      /// <summary>
      /// The attachment manager fetches the attachments afresh on each read.
      /// </summary>
      AttachmentCollection IAttachmentAware.Attachments
      {
         get
         {
            return Project.AttachmentManager.GetAttachmentsForObject(this);
         }
      }

      bool IAttachmentAware.CanStore
      {
         get
         {
            return this.CanStore;
         }
      }

      void IAttachmentAware.StoreIfEmpty()
      {
         this.StoreIfEmpty();
      }

      void IAttachmentAware.DeleteAllAttachments()
      {
         AttachmentManager.DeleteAllAttachments(this);
      }
		#endregion

      #region ISimpleAttachmentAware Members

      int ISimpleAttachmentAware.ID
      {
         get
         {
            return this.ID;
         }
      }

      /// <summary>
      /// The attachment type key is the table name, "RunnableTestCaseQuickCells".
      /// </summary>
      string ISimpleAttachmentAware.Type
      {
         get
         {
            return this.TableName;
         }
      }

      SybeNix.Runtime.Code.BusinessObjects.Projects.Project ISimpleAttachmentAware.Project
      {
         get
         {
            return this.Project;
         }
      }

      /// <summary>
      /// Inherited attachments are resolved by the test-plan manager and passed this cell as the
      /// object.
      /// </summary>
      AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments
      {
         get
         {
            return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this);
         }
      }
      #endregion

      #region ICloneable Members

      /// <summary>
      /// Creates a new object that is a copy of the current instance.
      /// </summary>
      /// <returns>
      /// A new object that is a copy of this instance.
      /// </returns>
      public object Clone()
      {
         // CopyFrom copies the base fields and then every field this class declares, passing Leave
         // through to the base.
         var newItem = new PlannedTestCaseQuickCell();
         newItem.CopyFrom(this, AttributeMaterialization.Leave);
         return newItem;
      }

      #endregion

      #region IHierarchy Members

      int IHierarchy.HierarchyItemID
      {
         get
         {
            return this.ID;
         }
      }

      string IHierarchy.HierarchyItemTypeName
      {
         get
         {
            return this.ShortTableName;
         }
      }

      /// <summary>
      /// The parent is looked up again through PlannedQuickRow on each read.
      /// </summary>
      IHierarchy IHierarchy.ParentHierarchyItem
      {
         get
         {
            return this.PlannedQuickRow;
         }
      }

      /// <summary>
      /// A cell has no children, so this returns an empty array rather than null.
      /// </summary>
      IHierarchy[] IHierarchy.ChildHierarchyItems
      {
         get
         {
            return new IHierarchy[0];
         }
      }

      string IHierarchy.ParentHierarchyIDs
      {
         get
         {
            return this._parentHierarchyIDs;
         }
      }

      /// <summary>
      /// Returns the stored row ID directly, without the lookup that ParentHierarchyItem performs.
      /// </summary>
      int IHierarchy.ParentHierarchyItemID
      {
         get
         {
            return this._plannedTestCaseQuickRowID; 
         }
      }

      HierarchyRootType IHierarchy.RootType
      {
         get
         {
            return HierarchyRootType.TestPlanSection;
         }
      }

      /// <summary>
      /// Sets the field first and then writes only the ParentHierarchyIDs column, leaving other
      /// unsaved fields unwritten.
      /// </summary>
      void IHierarchy.RecalculateParentHierarchyIDs()
      {
         var hierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
         this._parentHierarchyIDs = hierarchyIDs;
         Project.DataQuerier.ExecuteNonQuery(
            "UPDATE [RunnableTestCaseQuickCells] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID", 
            Project.DataQuerier.CreateParameterCollection(
               Project.DataQuerier.CreateParameter("@IDs", hierarchyIDs), 
               Project.DataQuerier.CreateParameter("@ID", this.ID)), 
            new DataCacheInformation("RunnableTestCaseQuickCells"));
      }

      /// <summary>
      /// A null parent stores row ID 0. Only the RunnableTestCaseQuickRowID column is written, and
      /// _parentHierarchyIDs is left as it was; RecalculateParentHierarchyIDs updates that string
      /// separately.
      /// </summary>
      void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
      {
         this._plannedTestCaseQuickRowID = parent == null ? 0 : parent.HierarchyItemID;
         Project.DataQuerier.ExecuteNonQuery(
            @"UPDATE [RunnableTestCaseQuickCells]
					SET [RunnableTestCaseQuickRowID]=@RowID 
					WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
               Project.DataQuerier.CreateParameter("@RowID", this._plannedTestCaseQuickRowID),
               Project.DataQuerier.CreateParameter("@ID", ID)),
            new DataCacheInformation("RunnableTestCaseQuickCells"));
      }
      
      #endregion

      #region IVisualPathProvider Members

      /// <summary>
      /// Format joins the parent path, separator and Value with spaces, and Trim removes the
      /// surrounding space. Example with parent path P, separator S and Value V: "P S V". With no
      /// parent the format gives "  V", which trims to "V".
      /// </summary>
      string IVisualPathProvider.FullVisualPath
      {
         get 
         { 
            var parent = PlannedQuickRow as IVisualPathProvider;
            return string.Format("{0} {1} {2}", 
                                 (parent == null ? string.Empty : parent.FullVisualPath), 
                                 (parent == null ? string.Empty : TestUnit.VisualPathSeparator), Value).Trim(); 
         }
      }

      /// <summary>
      /// Empty when there is no parent row or the parent does not provide visual paths.
      /// </summary>
      string IVisualPathProvider.FullVisualParentPath
      {
         get { 
            var parent = PlannedQuickRow as IVisualPathProvider;
            return parent == null ? string.Empty : parent.FullVisualPath;
         }
      }

      /// <summary>
      /// Built like FullVisualPath but from the parent's numbered path; the cell adds no number of
      /// its own.
      /// </summary>
      string IVisualPathProvider.NumberedFullVisualPath
      {
         get
         {
            var parent = PlannedQuickRow as IVisualPathProvider;
            return string.Format("{0} {1} {2}",
                                 (parent == null ? string.Empty : parent.NumberedFullVisualPath),
                                 (parent == null ? string.Empty : TestUnit.VisualPathSeparator), Value).Trim();
         }
      }
      #endregion

      #region properties
      public string Value
      {
         get
         {
            return this._value;
         }

         set
         {
            this._value = value;
         }
      }

      /// <summary>
      /// True when the test-run manager finds a result item detail cell for this cell; Delete
      /// removes such cells first.
      /// </summary>
      public bool HasReferringElements
      {
         get
         {
            return Project.TestRunManager.GetPlannedTestCaseResultItemDetailCellByQuickCell(this) != null;
         }
      }
      #endregion

      #region methods and functions
      /// <summary>
      /// Passes the stored value and the flag to ExpandImageFolderPathPlaceHolders.
      /// CopyFrom(TestCaseQuickCell) reads its source with false.
      /// </summary>
      public string GetValue(bool expandImagePaths)
      {
         return this.ExpandImageFolderPathPlaceHolders(this._value, expandImagePaths);
      }

      /// <summary>
      /// The base class copies its fields first. The cast then requires source to be a
      /// PlannedTestCaseQuickCell and throws InvalidCastException for any other type.
      /// </summary>
      public override void CopyFrom(
         DBObjectBase source, AttributeMaterialization attributeMaterialization)
      {
         base.CopyFrom(source, attributeMaterialization);

         var item = (PlannedTestCaseQuickCell)source;

         this._plannedTestCaseQuickRowID = item._plannedTestCaseQuickRowID;
         this._orderPosition = item._orderPosition;
         this._quickStyleFieldID = item._quickStyleFieldID;
         this._parentHierarchyIDs = item._parentHierarchyIDs;
         this._value = item._value;
         this._testCaseQuickCellID = item._testCaseQuickCellID;
      }

      /// <summary>
      /// Takes the order position, source link, style field and value from a test-case quick cell.
      /// The parent row ID and hierarchy string are left unchanged.
      /// </summary>
      public void CopyFrom(TestCaseQuickCell testCaseQuickCell)
      {
         ((IOrderPosition)this).OrderPosition = ((IOrderPosition)testCaseQuickCell).OrderPosition;
         this.QuickCell = testCaseQuickCell;
         this.QuickStyleFieldID = testCaseQuickCell.QuickStyleFieldID;
         this.Value = testCaseQuickCell.Value;
         // The value is assigned before the inline images are copied, and the images are copied
         // from the source's value read with expandImagePaths set to false.
         InlineImageCopyController.CopyInlineImages(testCaseQuickCell, this, testCaseQuickCell.GetValue(false));
      }

      /// <summary>
      /// Result item detail cells that refer to this cell are deleted first, then this cell's own
      /// row, and base.Delete runs last.
      /// </summary>
      public override void Delete()
      {
         Project.DataQuerier.ExecuteNonQuery(
            @"DELETE FROM [RunnableTestCaseResultItemDetailCells] 
                    WHERE [RunnableTestCaseQuickCellID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
               Project.DataQuerier.CreateParameter("@ID", ID)),
            new DataCacheInformation("RunnableTestCaseResultItemDetailCells"));

         Project.DataQuerier.ExecuteNonQuery(
            "DELETE FROM [RunnableTestCaseQuickCells] WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
               Project.DataQuerier.CreateParameter("@ID", ID)),
            new DataCacheInformation("RunnableTestCaseQuickCells"));

         base.Delete();
      }

      /// <summary>
      /// The updater selects the row by ID, and CheckGetOrAddNewRow supplies the row that
      /// Store(DataRow) fills.
      /// </summary>
      public override void Store()
      {
         using (var updater = Project.DataQuerier.CreateUpdater())
         {
            updater.Open(new DataCacheInformation("RunnableTestCaseQuickCells"),
                         "SELECT * FROM [RunnableTestCaseQuickCells] WHERE [ID]=@ID",
                         Project.DataQuerier.CreateParameterCollection(
                            Project.DataQuerier.CreateParameter("@ID", ID)));
            var row = updater.CheckGetOrAddNewRow();
            Store(row);
            // _id is passed by ref, so the updater can write the ID of a newly added row back into
            // this object.
            updater.Update(ref this._id, TableName);
         }
         base.Store();
      }

      protected internal override void Store(DataRow row)
      {
         base.Store(row);
         
         // The planned row link is stored under the RunnableTestCaseQuickRowID column name.
         row["RunnableTestCaseQuickRowID"] = DBHelper.WriteField(this._plannedTestCaseQuickRowID);
         row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);
         row["QuickStyleFieldID"] = DBHelper.WriteField(this._quickStyleFieldID);
         // ParentHierarchyIDs is written with StoreAsDBNull, whereas TestCaseQuickCellID below is
         // written with StoreAsNull.
         row["ParentHierarchyIDs"] = DBHelper.WriteField(this._parentHierarchyIDs, NullBehaviour.StoreAsDBNull);
         row["Value"] = DBHelper.WriteField(Value);
         row["TestCaseQuickCellID"] = DBHelper.WriteField(this._testCaseQuickCellID, NullBehaviour.StoreAsNull);
      }

      /// <summary>
      /// Reads the same six columns that Store(DataRow) writes, after the base class has loaded its
      /// own fields.
      /// </summary>
      public override void Load(DataRow row)
      {
         base.Load(row);

         DBHelper.ReadField(out this._plannedTestCaseQuickRowID, row["RunnableTestCaseQuickRowID"]);
         DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);
         DBHelper.ReadField(out this._quickStyleFieldID, row["QuickStyleFieldID"]);
         DBHelper.ReadField(out this._parentHierarchyIDs, row["ParentHierarchyIDs"]);
         DBHelper.ReadField(out this._value, row["Value"]);
         DBHelper.ReadField(out this._testCaseQuickCellID, row["TestCaseQuickCellID"]);
      }
      #endregion
   }
}
