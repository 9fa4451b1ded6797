/*
 * Represents one stored row of a planned test case variant that points at a test case quick row,
 * kept in the RunnableTestCaseQuickRows table. Only keys and the order position are held in
 * memory; the parent variant, referenced quick row, cells and result detail are looked up by ID
 * through the project's managers on every access. Load and Store(DataRow) map the four fields to
 * columns, Store() writes them through an updater, and Delete removes cells, result details and
 * then the row. Ordering, hierarchy and visual paths build on the order position, the ID and the
 * parent variant.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Base;

using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Planning.ToDos;
using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
	///<summary>
	///A class that represents a PlannedTestCaseQuickRow.
	///</summary>
	public partial class PlannedTestCaseQuickRow : DBObjectBase, IComparable<PlannedTestCaseQuickRow>, IComparable, IOrderPosition, ITestResultAware, IHierarchy, IVisualPathProvider
	{
		#region Members

		/// <summary>
		/// The order position of the planned test case quick row within the cascade.
		/// </summary>
		private int _orderPosition;

		/// <summary>
		/// Comma-style ancestor path produced by HierarchyHelper in RecalculateParentHierarchyIDs;
		/// loaded from and stored to the ParentHierarchyIDs column, with an empty string written as
		/// DBNull.
		/// </summary>
		private string _parentHierarchyIDs;

		/// <summary>
		/// The primary key of the plannedTestCase the planned test case quick row belongs to.
		/// </summary>
		private int _plannedTestCaseVariantID;

		/// <summary>
		/// The primary key of the testCaseQuickRow the planned test case quick row references.
		/// </summary>
		private int _testCaseQuickRowID;

		#endregion

		#region Properties


		/// <summary>
		/// The PlannedTestCaseVariant the PlannedTestCaseQuickRow belongs to.
		/// </summary>
		public PlannedTestCaseVariant PlannedVariant
		{
			// No object is cached, so each read repeats the lookup and reflects the current key; a
			// null or empty value set here stores key 0.
			get { return Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID); }
			set { _plannedTestCaseVariantID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}


		/// <summary>
		/// The TestCaseQuickRow the PlannedTestCaseQuickRow is referencing.
		/// </summary>
		public TestCaseQuickRow QuickRow
		{
			// Same pattern as PlannedVariant: only the key is kept, and reading resolves it again
			// through the test case manager.
			get { return Project.TestCaseManager.GetTestCaseQuickRowByID(_testCaseQuickRowID); }
			set { _testCaseQuickRowID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		/// <summary>
		/// The primary key of the referenced test case quick row.
		/// </summary>
		public int TestCaseQuickRowID
		{
			// Unlike QuickRow, this writes the raw key without any lookup or check.
			get { return _testCaseQuickRowID; }
			set { _testCaseQuickRowID = value; }
		}

		/// <summary>
		/// The cells of the planned test case quick row.
		/// </summary>
		public PlannedTestCaseQuickCellCollection PlannedCells
		{
			// Fetched fresh on every access; Delete and ChildHierarchyItems both rely on this
			// collection.
			get { return Project.TestRunManager.GetPlannedTestQuickCells(this); }
		}

		/// <summary>
		/// The result item detail corresponding to that row.
		/// </summary>
		public PlannedTestCaseResultItemDetail DetailResultItem
		{
			get { return Project.TestRunManager.GetPlannedTestCaseResultItemDetailByQuickRow(this); }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "PlannedTestCaseQuickRow"; }
		}

		public override string TableName
		{
			get { return "RunnableTestCaseQuickRows"; }
		}

		public override string ShortTableName
		{
			get { return "RTCQR"; }
		}

		public override string UserReadableObjectType
		{
			get { return Resources.PlannedTestCaseQuickRow_UserReadableObjectType; }
		}

		public bool HasReferringElements
		{
			// Uses the same lookup as DetailResultItem, so it is true exactly when that property
			// would return a non-null detail.
			get { return Project.TestRunManager.GetPlannedTestCaseResultItemDetailByQuickRow(this) != null; }
		}
		#endregion

		#region Methods

		#region IComparable<PlannedTestCaseQuickRow> Members

		int IComparable.CompareTo(object obj)
		{
			// A non-matching type makes the cast throw InvalidCastException; a null obj casts fine
			// but then fails inside the typed comparison when reading other._orderPosition.
			return ((IComparable<PlannedTestCaseQuickRow>) this).CompareTo((PlannedTestCaseQuickRow) obj);
		}

		/// <summary>
		/// Compares the planned test case quick row with a different plannedTestCaseQuickRow.
		/// </summary>
		/// <param name="other">The plannedTestCaseQuickRow to be compared with.</param>
		/// <returns>Less than 0 if this is smaller.</returns>
		int IComparable<PlannedTestCaseQuickRow>.CompareTo(PlannedTestCaseQuickRow other)
		{
			// Order position decides first and the ID breaks ties, so sorting is deterministic:
			// positions 3 and 3 with IDs 10 and 7 put ID 7 first.
			int orderPositionComparison = _orderPosition.CompareTo(other._orderPosition);

			if (orderPositionComparison != 0)
				return orderPositionComparison;

			return _id.CompareTo(other._id);
		}

		#endregion

		#region IOrderPosition Members

		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			// Writes only the OrderPosition column for this ID, so other unsaved field changes are
			// not persisted by this call.
			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseQuickRows]
					SET [OrderPosition]=@OrderPosition 
					WHERE [ID]=@ID",
					 Project.DataQuerier.CreateParameterCollection(
					 Project.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
					 Project.DataQuerier.CreateParameter("@ID", ID)),
					 new DataCacheInformation("RunnableTestCaseQuickRows"));
		}

		int IOrderPosition.OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}
		#endregion

		#region ITestResultAware Members
		ITestResultAware ITestResultAware.ParentTestResultAware
		{
			get { return PlannedVariant; }
		}

		int ITestResultAware.ParentTestResultID
		{
			get { return _plannedTestCaseVariantID; }
		}
		#endregion

		#region IVisualPathProvider Members

		string IVisualPathProvider.FullVisualPath
		{
			get
			{
				IVisualPathProvider parentVisualPathProvier = PlannedVariant;
				// With no parent both leading parts are empty, giving "  15" for ID 15, which Trim
				// turns into "15"; with a parent the result is the parent path, the separator and
				// the ID joined by spaces.
				return string.Format("{0} {1} {2}",
					parentVisualPathProvier == null ? string.Empty : parentVisualPathProvier.FullVisualPath,
					parentVisualPathProvier == null ? string.Empty : TestUnit.VisualPathSeparator,
					_id).Trim();
			}
		}

		string IVisualPathProvider.FullVisualParentPath
		{
			get
			{
				IVisualPathProvider parentVisualPathProvier = PlannedVariant;
				// Empty when the parent variant cannot be resolved, for example when its key is 0.
				if (parentVisualPathProvier != null)
					return parentVisualPathProvier.FullVisualPath;
				return string.Empty;
			}
		}

		string IVisualPathProvider.NumberedFullVisualPath
		{
			get
			{
				IVisualPathProvider parentVisualPathProvier = PlannedVariant;
				// Same composition as FullVisualPath but built on the parent's numbered path.
				return string.Format("{0} {1} {2}",
					parentVisualPathProvier == null ? string.Empty : parentVisualPathProvier.NumberedFullVisualPath,
					parentVisualPathProvier == null ? string.Empty : TestUnit.VisualPathSeparator,
					_id).Trim();
			}
		}
		#endregion

		#region IHierarchy Members

		int IHierarchy.HierarchyItemID
		{
			get { return ID; }
		}

		string IHierarchy.HierarchyItemTypeName
		{
			// The hierarchy type name is the short table name "RTCQR" rather than a class name.
			get { return this.ShortTableName; }
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return this.PlannedVariant; }
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			// Each cell is cast to IHierarchy, so a cell type not implementing it would throw
			// InvalidCastException here.
			get { return Array.ConvertAll(this.PlannedCells.ToArray(), x => (IHierarchy)x); }
		}
		
		string IHierarchy.ParentHierarchyIDs
		{
			get { return _parentHierarchyIDs;}
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return _plannedTestCaseVariantID; }
		}

		HierarchyRootType IHierarchy.RootType
		{
			// Fixed value: every planned quick row reports the test plan section root regardless
			// of its parent.
			get { return HierarchyRootType.TestPlanSection; }
		}

		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			// The field is updated before the database write so the in-memory object and the
			// ParentHierarchyIDs column end up holding the same string.
			string recalculatedIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = recalculatedIDs;

			Project.DataQuerier.ExecuteNonQuery("UPDATE [RunnableTestCaseQuickRows] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
					 Project.DataQuerier.CreateParameterCollection(
					 Project.DataQuerier.CreateParameter("@IDs", recalculatedIDs),
					 Project.DataQuerier.CreateParameter("@ID", ID)),
					 new DataCacheInformation("RunnableTestCaseQuickRows"));
		}

		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			// A null parent stores key 0. ParentHierarchyIDs is not recomputed here; that happens
			// only in RecalculateParentHierarchyIDs.
			_plannedTestCaseVariantID = parent == null ? 0 : parent.HierarchyItemID;

			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseQuickRows]
					SET [RunnableTestCaseVariantID]=@RunnableTestCaseVariantID 
					WHERE [ID]=@ID",
					 Project.DataQuerier.CreateParameterCollection(
					 Project.DataQuerier.CreateParameter("@RunnableTestCaseVariantID", _plannedTestCaseVariantID),
					 Project.DataQuerier.CreateParameter("@ID", ID)),
					 new DataCacheInformation("RunnableTestCaseQuickRows"));
		}

		#endregion

		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			// Base state is copied first; the cast then throws InvalidCastException if source is
			// not a PlannedTestCaseQuickRow.
			base.CopyFrom(source, attributeMaterialization);
			PlannedTestCaseQuickRow quickRow = (PlannedTestCaseQuickRow) source;

			_orderPosition = quickRow._orderPosition;
			_parentHierarchyIDs = quickRow._parentHierarchyIDs;
			_plannedTestCaseVariantID = quickRow._plannedTestCaseVariantID;
			_testCaseQuickRowID = quickRow._testCaseQuickRowID;
		}

		/// <summary>
		/// Takes over only the order position and the reference to the source row; the parent
		/// variant and hierarchy IDs stay as they were.
		/// </summary>
		public void CopyFrom(TestCaseQuickRow testCaseQuickRow)
		{
			((IOrderPosition) this).OrderPosition = ((IOrderPosition) testCaseQuickRow).OrderPosition;

			QuickRow = testCaseQuickRow;
		}

		/// <summary>
		/// Deletes the planned test case quick row without asking from the database.
		/// </summary>
		public override void Delete()
		{
			// Cells go first, then result item details pointing at this row, then the row itself,
			// so no dependent records are left referencing a deleted row.
			foreach (PlannedTestCaseQuickCell cell in PlannedCells)
				cell.Delete();

			Project.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [RunnableTestCaseResultItemDetails] 
                    WHERE [RunnableTestCaseQuickRowID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation("RunnableTestCaseResultItemDetails"));

			Project.DataQuerier.ExecuteNonQuery("DELETE FROM [RunnableTestCaseQuickRows] WHERE [ID]=@ID",
												Project.DataQuerier.CreateParameterCollection(
												Project.DataQuerier.CreateParameter("@ID", ID)),
												new DataCacheInformation("RunnableTestCaseQuickRows"));

			base.Delete();
		}

		/// <summary>
		/// Stores the planned test case quick row.
		/// </summary>
		public override void Store()
		{
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("RunnableTestCaseQuickRows"),
							 "SELECT * FROM [RunnableTestCaseQuickRows] WHERE [ID]=@ID",
							 Project.DataQuerier.CreateParameterCollection(
							 Project.DataQuerier.CreateParameter("@ID", ID)));
				// Gets the row selected by ID above, or adds one when none exists, as for an
				// object not yet stored.
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				// _id is passed by reference so the updater can write the stored key back into
				// this object.
				updater.Update(ref _id, "RunnableTestCaseQuickRows");
			}

			base.Store();
		}

		protected internal override void Store(DataRow row)
		{
			base.Store(row);

			row["RunnableTestCaseVariantID"] = DBHelper.WriteField(_plannedTestCaseVariantID);
			row["TestCaseQuickRowID"] = DBHelper.WriteField(_testCaseQuickRowID);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			// An empty hierarchy path is saved as DBNull instead of an empty string.
			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.ConvertEmptyStringToDBNull);
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out _plannedTestCaseVariantID, row["RunnableTestCaseVariantID"]);
			DBHelper.ReadField(out _testCaseQuickRowID, row["TestCaseQuickRowID"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
		}

		#endregion
	}

	/// <summary>
	/// A strongly typed collection of PlannedTestCaseQuickRow.
	/// </summary>
	public class PlannedTestCaseQuickRowCollection : DBObjectCollectionBase<PlannedTestCaseQuickRow>
	{
		public PlannedTestCaseQuickRowCollection()
		{
		}

		public PlannedTestCaseQuickRowCollection(IEnumerable<PlannedTestCaseQuickRow> collection)
			: base(collection)
		{
			// Sorting uses CompareTo, so rows are ordered by order position and then ID; the
			// parameterless constructor leaves order as added.
			Sort();
		}

		public string CalculateHash()
		{
			System.Text.StringBuilder hashBuilder = new System.Text.StringBuilder();
			foreach (PlannedTestCaseQuickRow quickRow in this)
			{
				// Concatenates IDs in current order, so IDs 4 and 9 give "4-9-"; the same IDs in
				// another order give a different string.
				hashBuilder.Append(quickRow.ID);
				hashBuilder.Append('-');
			}

			return hashBuilder.ToString();
		}
	}

	public static class PlannedTestCaseQuickRowCollectionExtensions
	{
		public static DataTable ToTableForReporting(this PlannedTestCaseQuickRowCollection coll, QuickStyle quickStyle)
		{
			// Reporting output leaves out hidden information and shows user-readable values
			// instead of raw ones.
			return new PlannedTestCaseResultItemsQuickDataSourceGenerator(quickStyle, coll).Generate(
				new PlannedTestCaseResultItemsQuickDataSourceGenerator.GenerationInfo { AddHiddenInfo = false, UserReadableValues = true });
		}
	}
}
