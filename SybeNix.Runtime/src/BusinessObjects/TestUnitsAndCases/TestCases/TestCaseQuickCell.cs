/*
 * Represents one stored cell of a quick test case row: the value entered for one quick style field
 * in one row, kept in the TestCaseQuickCells table. The cell holds only the row and style field
 * IDs and resolves the objects through the project's managers on each access. Load and
 * Store(DataRow) map the five fields to columns, and Store writes the row through an updater. The
 * hierarchy and order-position members issue their own single-column UPDATE statements, and every
 * write passes the same TestCaseQuickCells cache information. Cells order by OrderPosition, then
 * by ID.
 */
#region Using directives

using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessObjects.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Properties;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	public class TestCaseQuickCell : DBObjectBase, IComparable<TestCaseQuickCell>, IComparable, ICloneable, IHierarchy, IVisualPathProvider, IOrderPosition, IAttachmentAware, ISimpleAttachmentAware
	{
		/*##################################################################################*/
		
		private int _orderPosition;
		/// <summary>
		/// In-memory copy of the ParentHierarchyIDs column; it changes only through Load, CopyFrom
		/// and RecalculateParentHierarchyIDs.
		/// </summary>
		private string _parentHierarchyIDs;
		private int _quickStyleFieldID;
		private int _testCaseQuickRowID;
		private string _value;
		/*##################################################################################*/

		#region Public Properties

		public TestCaseQuickRow QuickRow
		{
			// The row is looked up by ID on every read, not held. The setter keeps only the ID,
			// storing 0 when the row is null or empty.
			get { return Project.TestCaseManager.GetTestCaseQuickRowByID(_testCaseQuickRowID); }
			set { _testCaseQuickRowID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		public QuickStyleField QuickStyleField
		{
			get { return Project.QuickManager.GetQuickStyleFieldByID(_quickStyleFieldID); }
			// Same pattern as QuickRow: the setter stores the ID, or 0 when IsNullOrEmpty holds,
			// and the getter looks the field up through the QuickManager.
			set { _quickStyleFieldID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		public int TestCaseQuickRowID
		{
			get { return _testCaseQuickRowID; }
			set { _testCaseQuickRowID = value; }
		}

		public int QuickStyleFieldID
		{
			get { return _quickStyleFieldID; }
			set { _quickStyleFieldID = value; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public string GetValue(bool expandImagePaths)
		{
			// Passes the stored value through ExpandImageFolderPathPlaceHolders; the Value
			// property returns the raw string without this step.
			return ExpandImageFolderPathPlaceHolders(_value, expandImagePaths);
		}


		#endregion

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestCaseQuickCell"; }
		}

		public override string TableName
		{
			get { return "TestCaseQuickCells"; }
		}
		public override string ShortTableName
		{
			get { return "TCQC"; }
		}
		public override string UserReadableObjectType
		{
			get { return Resources.TestCaseQuickCell_UserReadableObjectType; }
		}

		#region Implementation of ICloneable

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone()
		{
			TestCaseQuickCell cell = new TestCaseQuickCell();
			// CopyFrom gives the copy all five cell fields, including the row ID and parent
			// hierarchy IDs, so the clone points at the same row until changed.
			cell.CopyFrom(this, AttributeMaterialization.Leave);

			return cell;
		}

		#endregion


		#region Implementation of IHierarchy

		int IHierarchy.HierarchyItemID
		{
			get { return ID; }
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get { return ShortTableName; }
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return QuickRow; }
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			// A cell is a leaf in the hierarchy; its parent is the QuickRow.
			get { return new IHierarchy[0]; }
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get { return _parentHierarchyIDs; }
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return _testCaseQuickRowID; }
		}

		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			// The new ID path is kept in memory and also written straight to this cell's
			// ParentHierarchyIDs column, without going through Store.
			string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = parentHierarchyIDs;
				
			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestCaseQuickCells] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
							   Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter ( "@IDs", parentHierarchyIDs),
				                                    				 Project.DataQuerier.CreateParameter ("@ID", ID)
																		 ), new DataCacheInformation("TestCaseQuickCells")
												);

		}


		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			// A null parent stores 0 as the row ID. Only the TestCaseQuickRowID column is updated;
			// ParentHierarchyIDs stays as it was until RecalculateParentHierarchyIDs is called.
			_testCaseQuickRowID = (parent == null ? 0 : parent.HierarchyItemID);
			Project.DataQuerier.ExecuteNonQuery(String.Format(@"UPDATE [TestCaseQuickCells]
					SET [TestCaseQuickRowID]={0} 
					WHERE [ID]={1}", _testCaseQuickRowID, ID), new DataCacheInformation("TestCaseQuickCells"));
		}

		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.TestCaseLibrary; }
		}

		#endregion

		#region Implementation of IOrderPosition

		int IOrderPosition.OrderPosition
		{
			get { return _orderPosition; }
			// Setting the position changes memory only; StoreOrderPosition must be called to
			// persist it.
			set { _orderPosition = value; }
		}

		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			// Writes only the OrderPosition column of this cell's row, taken from the in-memory
			// position.
			Project.DataQuerier.ExecuteNonQuery(String.Format(@"UPDATE [TestCaseQuickCells]
					SET [OrderPosition]={0} 
					WHERE [ID]={1}", _orderPosition, ID),new DataCacheInformation("TestCaseQuickCells"));
			
		}

		#endregion



		#region Implementation of IVisualPathProvider

		string IVisualPathProvider.FullVisualPath
		{
			get
			{
				IVisualPathProvider pathProvider = QuickRow;

				// Appends the value to the row's path with the separator, e.g. row path P and
				// Value x give "P <separator> x". With no row the two leading parts are empty and
				// Trim leaves just "x".
				return String.Format("{0} {1} {2}",
				                   (pathProvider == null ? String.Empty : pathProvider.FullVisualPath),
				                   (pathProvider == null ? String.Empty : TestUnit.VisualPathSeparator),
				                   Value).Trim();
			}
		}

		string IVisualPathProvider.FullVisualParentPath
		{
			get
			{
				IVisualPathProvider pathProvider = QuickRow;
				// The parent path is the row's full path, or empty when the cell has no row.
				return pathProvider != null ? pathProvider.FullVisualPath : String.Empty;
			}
		}

		string IVisualPathProvider.NumberedFullVisualPath
		{
			get { 
				IVisualPathProvider pathProvider = QuickRow;

				// Same composition as FullVisualPath but using the row's numbered path.
				return String.Format("{0} {1} {2}",
				                   (pathProvider == null ? String.Empty : pathProvider.NumberedFullVisualPath),
				                   (pathProvider == null ? String.Empty : TestUnit.VisualPathSeparator),
				                   Value).Trim();
				}
		}

		#endregion

		/*##################################################################################*/

		#region Public Methods

		/// <summary>
		/// Copies from.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="attributeMaterialization">The attribute materialization.</param>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			// base.CopyFrom runs before this cast, so a source that is not a TestCaseQuickCell
			// throws only after the base fields were copied.
			TestCaseQuickCell sourceInstance = (TestCaseQuickCell) source;

			_testCaseQuickRowID = sourceInstance._testCaseQuickRowID;
			_orderPosition = sourceInstance._orderPosition;
			_quickStyleFieldID = sourceInstance._quickStyleFieldID;
			_parentHierarchyIDs = sourceInstance._parentHierarchyIDs;
			_value = sourceInstance._value;
		}

		/// <summary>Deletes the object from the database.</summary>
		public override void Delete()
		{
			Project.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [TestCaseQuickCells] WHERE [ID]={0}", ID), new DataCacheInformation("TestCaseQuickCells"));

			base.Delete();
		}

		/// <summary>Stores this object in the database.</summary>
		public override void Store()
		{
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				// Opens the row with this ID and lets CheckGetOrAddNewRow supply the DataRow,
				// which Store(DataRow) fills. Update writes it back, and _id is passed by ref so
				// Update can assign the ID.
				updater.Open(new DataCacheInformation("TestCaseQuickCells"), string.Format("SELECT * FROM [TestCaseQuickCells] WHERE [ID]={0}", ID), Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestCaseQuickCells");
			}

			base.Store();
		}

		/// <summary>Stores this object into a <see cref="DataRow" />.</summary>
		protected internal override void Store(DataRow row)
		{
			base.Store(row);

			row["TestCaseQuickRowID"] = DBHelper.WriteField(_testCaseQuickRowID);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["QuickStyleFieldID"] = DBHelper.WriteField(_quickStyleFieldID);
			// An empty ParentHierarchyIDs string is written as DB null; the other fields use
			// WriteField's default handling.
			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DbNullIfEmptyString);
			row["Value"] = DBHelper.WriteField(_value);
		}

		/// <summary>Loads the object from the specified <see cref="DataRow" />.</summary>
		/// <param name="row">The data row to read the object properties from.</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			// Reads the same columns Store(DataRow) writes, so the two methods must change
			// together.
			DBHelper.ReadField(out _testCaseQuickRowID, row["TestCaseQuickRowID"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _quickStyleFieldID, row["QuickStyleFieldID"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out _value, row["Value"]);
		}


		
		#endregion

		#region IAttachmentAware Members

		AttachmentCollection IAttachmentAware.Attachments
		{
			get
			{
				return Project.AttachmentManager.GetAttachmentsForObject(this);
			}
		}

		bool IAttachmentAware.CanStore
		{
			get { return CanStore; }
		}

		void IAttachmentAware.StoreIfEmpty()
		{
			StoreIfEmpty();
		}

		void IAttachmentAware.DeleteAllAttachments()
		{
			// Uses the static AttachmentManager, while the Attachments getter goes through the
			// project's instance.
			AttachmentManager.DeleteAllAttachments(this);
		}

		#endregion

		#region ISimpleAttachmentAware Members

		int ISimpleAttachmentAware.ID
		{
			get
			{
				return ID;
			}
		}

		string ISimpleAttachmentAware.Type
		{
			get { return TableName; }
		}

		Projects.Project ISimpleAttachmentAware.Project
		{
			get { return Project; }
		}

		AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments
		{
			get { return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
		}

		#endregion

		#region IComparable<TestCaseQuickCell> Members

		int IComparable<TestCaseQuickCell>.CompareTo(TestCaseQuickCell other)
		{
			// Orders by position, then by ID: positions 2 and 1 put the second cell first, and two
			// cells at position 1 with IDs 7 and 4 order 4 before 7.
			int result = _orderPosition.CompareTo(other._orderPosition);
			if (result != 0)
			{
				return result;
			}

			return _id.CompareTo(other._id);
		}

		#endregion

		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			// Casting throws when obj is another type. A null obj reaches the generic CompareTo
			// and fails on other._orderPosition.
			return ((IComparable<TestCaseQuickCell>)this).CompareTo((TestCaseQuickCell) obj);
		}


		#endregion
	}
}
