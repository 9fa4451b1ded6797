/*
 * Persists one value cell of a result item detail, holding a formatted value and a raw value for
 * one quick style field. Related objects are kept only as integer IDs and looked up through the
 * project's managers on every read. Load and the public Store each run between a before-check and
 * an after-check from the dependency manager, and the before-check's context is handed to the
 * after-check. Every write path (store, delete, reparent, hierarchy recalculation, order position)
 * first calls EnsureVendorResultWritable. Cells sort by order position, with ties broken by
 * descending ID, and sit as leaves in the hierarchy under their result item detail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public class PlannedTestCaseResultItemDetailCell : DBObjectBase, IComparable<PlannedTestCaseResultItemDetailCell>, IComparable, ICloneable, IHierarchy, IOrderPosition
	{
		#region Private Fields

		/// <summary>
		/// Set only by CopyFrom, to true when the source had an ID above zero, so a copy of a
		/// persisted cell is flagged. Store passes it to ValidateWrite, and it stays false for a
		/// freshly created cell.
		/// </summary>
		private bool _prerequisiteHistoryCopy;
		/// <summary>
		/// Zero means no linked quick cell, and the object setter below stores zero for null.
		/// </summary>
		private int _plannedTestCaseQuickCellID;
		private int _plannedTestCaseResultItemDetailID;
		private int _quickStyleFieldID;
		private string _value;
		private string _valueRaw;
		/// <summary>
		/// Filled by Load and by RecalculateParentHierarchyIDs. Store writes an empty string when
		/// it is null.
		/// </summary>
		private string _parentHierarchyIDs;
		private int _orderPosition;

		#endregion Private Fields

		#region Public Properties

		/// <summary>
		/// Each get asks the test run manager again for the cell by ID, and a set keeps only the
		/// ID.
		/// </summary>
		public PlannedTestCaseQuickCell PlannedTestCaseQuickCell
		{
			get
			{
				return this.Project.TestRunManager.GetPlannedTestCaseQuickCellByID(this._plannedTestCaseQuickCellID);
			}
			set
			{
				this._plannedTestCaseQuickCellID = value == null ? 0 : value.ID;
			}
		}

		public PlannedTestCaseResultItemDetail PlannedTestCaseResultItemDetail
		{
			get
			{
				return this.Project.TestRunManager.GetPlannedTestCaseResultItemDetailByID(this._plannedTestCaseResultItemDetailID);
			}
			set
			{
				this._plannedTestCaseResultItemDetailID = value == null ? 0 : value.ID;
			}
		}

		public QuickStyleField QuickStyleField
		{
			get
			{
				return this.Project.QuickManager.GetQuickStyleFieldByID(this._quickStyleFieldID);
			}
			set
			{
				this._quickStyleFieldID = value == null ? 0 : value.ID;
			}
		}

		public int PlannedTestCaseQuickCellID
		{
			get
			{
				return _plannedTestCaseQuickCellID;
			}
			set
			{
				_plannedTestCaseQuickCellID = value;
			}
		}

		public int PlannedTestCaseResultItemDetailID
		{
			get
			{
				return _plannedTestCaseResultItemDetailID;
			}
			set
			{
				_plannedTestCaseResultItemDetailID = value;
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
				_quickStyleFieldID = value;
			}
		}

		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		public string ValueRaw
		{
			get
			{
				return _valueRaw;
			}
			set
			{
				_valueRaw = value;
			}
		}

		#endregion Public Properties

		#region Protected Internal Properties

		/// <summary>
		/// Folder name used for this object's inline editor images.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return "PlannedTestCaseResultItemDetailCell";
			}
		}

		#endregion Protected Internal Properties

		#region Public Overrides Properties

		/// <summary>
		/// The SQL in this class spells the same table name out literally, so a rename has to
		/// change those strings as well.
		/// </summary>
		public override string TableName
		{
			get { return "RunnableTestCaseResultItemDetailCells"; }
		}

		public override string ShortTableName
		{
			get { return "RTCRIDC"; }
		}

		public override string UserReadableObjectType
		{
			get { return Properties.Resources.PlannedTestCaseResultItemDetailCell_UserReadableObjectType; }
		}

		#endregion Public Overrides Properties

		#region Implement IComparable<PlannedTestCaseResultItemDetailCell> Interface

		/// <summary>
		/// Compares by order position first, and on a tie by ID reversed. Example: two cells at
		/// position 2 with IDs 5 and 9 give 5.CompareTo(9) = -1, times -1 is 1, so ID 9 sorts
		/// first. other must not be null.
		/// </summary>
		int IComparable<PlannedTestCaseResultItemDetailCell>.CompareTo(PlannedTestCaseResultItemDetailCell other)
		{
			int compareResult = (this as IOrderPosition).OrderPosition.CompareTo((other as IOrderPosition).OrderPosition);

			if (compareResult == 0)
			{
				return ID.CompareTo(other.ID) * -1;
			}
			else
			{
				return compareResult;
			}
		}

		#endregion Implement IComparable<PlannedTestCaseResultItemDetailCell> Interface

		#region Implement IComparable Interface

		/// <summary>
		/// The cast throws InvalidCastException for any other type. A null argument passes the cast
		/// and then fails in the generic comparison.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			return (this as IComparable<PlannedTestCaseResultItemDetailCell>).CompareTo((PlannedTestCaseResultItemDetailCell)obj);
		}

		#endregion Implement IComparable Interface

		#region Implement ICloneable Interface

		/// <summary>
		/// Copies state through CopyFrom with AttributeMaterialization.Leave. A persisted source
		/// therefore yields a copy whose history-copy flag is set.
		/// </summary>
		object ICloneable.Clone()
		{
			PlannedTestCaseResultItemDetailCell copy = new PlannedTestCaseResultItemDetailCell();
			copy.CopyFrom(this, AttributeMaterialization.Leave);
			return copy;
		}

		#endregion Implement ICloneable Interface

		#region Implement IHierarchy Interface

		int IHierarchy.HierarchyItemID
		{
			get { return ID; }
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get { return this.ShortTableName; }
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			// Resolved from the stored parent ID on each call, and it is null if the manager finds
			// nothing.
			get { return this.PlannedTestCaseResultItemDetail; }
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			// Cells are leaves of the hierarchy.
			get { return new IHierarchy[0] /* there are no child hierarchy items */; }
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get { return this._parentHierarchyIDs; }
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return this._plannedTestCaseResultItemDetailID; }
		}

		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.TestPlanSection; }
		}

		bool IHierarchy.DoParticipateInResultCumulation
		{
			get { return true; }
		}

		/// <summary>
		/// Computes the ID path with HierarchyHelper, caches it in the field and writes only that
		/// column with a direct UPDATE. This bypasses Store, so neither ValidateWrite nor the
		/// dependency checks run.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			this.EnsureVendorResultWritable();

			string parentHierarchyItems = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			this._parentHierarchyIDs = parentHierarchyItems;
			this.Project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseResultItemDetailCells] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", parentHierarchyItems),
					Project.DataQuerier.CreateParameter("@ID", this.ID)),
				new DataCacheInformation(new string[] { this.TableName }));
		}

		/// <summary>
		/// A null parent becomes ID 0. The new parent detail, if one exists, is checked for
		/// writability before the field changes. Only the parent ID column is written, and
		/// _parentHierarchyIDs is left as it was.
		/// </summary>
		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			this.EnsureVendorResultWritable();

			int parentID = parent != null ? parent.HierarchyItemID : 0;
			Project.TestRunManager.GetPlannedTestCaseResultItemDetailByID(parentID)?.EnsureVendorResultContextWritable();
			this._plannedTestCaseResultItemDetailID = parentID;
			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseResultItemDetailCells]
                    SET [RunnableTestCaseResultItemDetailID]=@ParentID
                    WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@ParentID", this._plannedTestCaseResultItemDetailID),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation(new string[] { TableName }));
		}

		#endregion Implement IHierarchy Interface

		#region Public Methods

		/// <summary>
		/// The fields are read only after base.Load, and the after-load check reuses the context
		/// returned by the before-load check.
		/// </summary>
		public override void Load(DataRow row)
		{
			DependencyCheckContext loadCheckContext = this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
				Item = this,
				CheckMode = DependencyCheckMode.BeforeLoad,
				OperationMode = DependencyOperationMode.FullObject
			}, DependencyCheckContext.Empty);

			base.Load(row);

			DBHelper.ReadField(out this._plannedTestCaseQuickCellID, row["RunnableTestCaseQuickCellID"]);
			DBHelper.ReadField(out this._plannedTestCaseResultItemDetailID, row["RunnableTestCaseResultItemDetailID"]);
			DBHelper.ReadField(out this._quickStyleFieldID, row["QuickStyleFieldID"]);
			DBHelper.ReadField(out this._parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out this._value, row["Value"]);
			DBHelper.ReadField(out this._valueRaw, row["ValueRaw"]);
			DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);

			this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
				Item = this,
				CheckMode = DependencyCheckMode.AfterLoad,
				OperationMode = DependencyOperationMode.FullObject
			}, loadCheckContext);
		}

		/// <summary>
		/// ValidateWrite runs before anything is written to the row. It receives the variant and
		/// test case reached through the resolved detail (null when none is found), the pending
		/// Value and ValueRaw, whether either of them is non-empty, and the history-copy flag. Zero
		/// detail and style field IDs are written as DBNull, the quick cell ID is written without
		/// that option, and a null ParentHierarchyIDs becomes an empty string.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			TestPrerequisiteEvaluator.ValidateWrite(
				PlannedTestCaseResultItemDetail?.PlannedTestCaseVariant,
				row,
				new Dictionary<string, object>
				{
					["Value"] = DBHelper.WriteField(_value),
					["ValueRaw"] = DBHelper.WriteField(_valueRaw)
				},
				!string.IsNullOrEmpty(_value) || !string.IsNullOrEmpty(_valueRaw),
				_prerequisiteHistoryCopy,
				PlannedTestCaseResultItemDetail?.PlannedTestCase);

			base.Store(row, storeOptions);

			row["RunnableTestCaseQuickCellID"] = DBHelper.WriteField(this._plannedTestCaseQuickCellID);
			row["RunnableTestCaseResultItemDetailID"] = DBHelper.WriteField(this._plannedTestCaseResultItemDetailID, NullBehaviour.DBNullIfZero);
			row["QuickStyleFieldID"] = DBHelper.WriteField(this._quickStyleFieldID, NullBehaviour.DBNullIfZero);
			row["ParentHierarchyIDs"] = DBHelper.WriteField(this._parentHierarchyIDs, NullBehaviour.EmptyStringIfNull);
			row["Value"] = DBHelper.WriteField(this._value);
			row["ValueRaw"] = DBHelper.WriteField(this._valueRaw);
			row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);
		}

		/// <summary>
		/// Each link uses null-conditional access, so a missing detail, quick cell, row, variant,
		/// test case or run skips that part of the check instead of throwing.
		/// </summary>
		private void EnsureVendorResultContextWritable()
		{
			PlannedTestCaseResultItemDetail?.EnsureVendorResultContextWritable();
			PlannedTestCaseQuickCell?.PlannedQuickRow?.PlannedVariant?.PlannedTestCase?.TestRun?.EnsureNotVendorImported();
		}

		/// <summary>
		/// Runs the context check on this instance and again on the instance the manager returns
		/// for this ID. The links of both are checked, even when they differ from each other.
		/// </summary>
		private void EnsureVendorResultWritable()
		{
			this.EnsureVendorResultContextWritable();
			Project.TestRunManager.GetPlannedTestCaseResultItemDetailCellByID(ID)?.EnsureVendorResultContextWritable();
		}

		/// <summary>
		/// Order: writability guard, before-store check, row write through the updater, base store,
		/// then the after-store check with the saved context.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			this.EnsureVendorResultWritable();

			DependencyCheckContext storeCheckContext = this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
				Item = this,
				CheckMode = DependencyCheckMode.BeforeStore,
				OperationMode = DependencyOperationMode.FullObject
			}, DependencyCheckContext.Empty);

			using (IAdoNetUpdater updater = this.Project.DataQuerier.CreateUpdater())
			{
				updater.Open(
					new DataCacheInformation(new string[] { "RunnableTestCaseResultItemDetailCells" }),
					@"SELECT * 
						FROM [RunnableTestCaseResultItemDetailCells] 
						WHERE [ID]=@ID",
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ID", this.ID)));

				// Fetches the row selected by ID, or adds a new one when the query finds none,
				// which is the path a not-yet-stored cell takes.
				DataRow row = updater.CheckGetOrAddNewRow();
				this.Store(row);
				// Passing _id by reference lets the updater write back the ID assigned to a newly
				// inserted row.
				updater.Update(ref this._id, "RunnableTestCaseResultItemDetailCells");
			}

			base.Store(storeOptions);

			this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
				Item = this,
				CheckMode = DependencyCheckMode.AfterStore,
				OperationMode = DependencyOperationMode.FullObject
			}, storeCheckContext);
		}

		public override void Delete()
		{
			// The deletion is recorded against the variant before the row is removed, and the
			// variant is null if the parent detail cannot be resolved.
			this.EnsureVendorResultWritable();
			TestPrerequisiteEvaluator.RecordExecutionDeletion(PlannedTestCaseResultItemDetail?.PlannedTestCaseVariant);

			this.Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [RunnableTestCaseResultItemDetailCells] WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@ID", this.ID)),
				new DataCacheInformation(new string[] { TableName }));

			base.Delete();
		}

		#endregion Public Methods

		#region Implement DBObjectBase Interface

		/// <summary>
		/// The cast throws InvalidCastException if item is a different type. Every field is copied,
		/// including the link IDs, which are copied as IDs only.
		/// </summary>
		public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(item, attributeMaterialization);

			PlannedTestCaseResultItemDetailCell tmp = (PlannedTestCaseResultItemDetailCell)item;

			this._prerequisiteHistoryCopy = tmp.ID > 0;
			this._parentHierarchyIDs = tmp._parentHierarchyIDs;
			this._plannedTestCaseQuickCellID = tmp._plannedTestCaseQuickCellID;
			this._plannedTestCaseResultItemDetailID = tmp._plannedTestCaseResultItemDetailID;
			this._quickStyleFieldID = tmp._quickStyleFieldID;
			this._value = tmp._value;
			this._valueRaw = tmp._valueRaw;
			this._orderPosition = tmp._orderPosition;
		}

		#endregion Implement DBObjectBase Interface

		#region Implement IOrderPosition Interface

		/// <summary>
		/// Writes only the OrderPosition column from the current field, so callers set
		/// OrderPosition first.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			this.EnsureVendorResultWritable();

			this.Project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseResultItemDetailCells]
                    SET [OrderPosition]=@OrderPosition
                    WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@OrderPosition", this._orderPosition),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation(new string[] { this.TableName }));
		}

		/// <summary>
		/// Forwards to the explicit interface member so that both names read and write the same
		/// field.
		/// </summary>
		public int OrderPosition
		{
			get => ((IOrderPosition)this).OrderPosition;
			set => ((IOrderPosition)this).OrderPosition = value;
		}

		int IOrderPosition.OrderPosition
		{
			get { return this._orderPosition; }
			set { this._orderPosition = value; }
		}

		#endregion Implement IOrderPosition Interface
	}
}
