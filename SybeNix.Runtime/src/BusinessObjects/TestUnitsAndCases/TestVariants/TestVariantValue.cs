/*
 * Persists one named value of a test variant, with an order position and the ID of the variant it
 * belongs to. Title and Name read and write the same field, and TitleIntelligent just returns it.
 * Load, Store and Delete wrap their database work in a Before and an After dependency check, and
 * the first check's context is passed to the second. Sorting and the IOrderPosition save both use
 * the order position, which here is also a public property.
 */
using System;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	/// <summary>
	/// The debugger shows the ID, the title and the owning variant ID.
	/// </summary>
	[DebuggerDisplay("ID = {_id}, '{Title}', Test variant ID = {_testVariantID}")]
	public class TestVariantValue : DBObjectBase, IComparable<TestVariantValue>, IComparable, IOrderPosition, ITitle
	{
		private string _name;
		private int _orderPosition;
		private int _testVariantID;

		public override string UserReadableObjectType
		{
			get { return Resources.SR_TestVariantValue_UserReadableObjectType_TestVariantValue; }
		}

		public override string TableName
		{
			get { return "TestVariants"; }
		}

		public override string ShortTableName
		{
			get { return "TV"; }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestVariantValue"; }
		}

		/// <summary>
		/// Holds the name as of the database.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// This raw setter takes any integer without resolving it, unlike TestVariant.
		/// </summary>
		public int TestVariantID
		{
			get { return _testVariantID; }
			set { _testVariantID = value; }
		}

		public TestVariant TestVariant
		{
			get { return Project.TestVariantManager.GetTestVariantByID(_testVariantID); }
			// Only the ID is kept; a null or empty variant sets 0.
			set { _testVariantID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		public int CompareTo(object obj)
		{
			TestVariantValue project = obj as TestVariantValue;
			return CompareTo(project);
		}

		/// <summary>
		/// Orders by position, then ID, then name ignoring case. For example, equal positions with
		/// IDs 4 and 7 give a negative result; the name only decides when both position and ID
		/// match.
		/// </summary>
		public int CompareTo(TestVariantValue other)
		{
			if (_orderPosition == other._orderPosition)
			{
				if (_id == other._id)
					return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
				return _id.CompareTo(other._id);
			}

			return _orderPosition.CompareTo(other._orderPosition);
		}

		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			// Saves just OrderPosition for this ID, leaving the other columns as they were last
			// stored.
			Project.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [TestVariantValues] SET [OrderPosition]={0} WHERE [ID]={1}", _orderPosition, ID), new DataCacheInformation("TestVariantValues"));
		}

		/// <summary>
		/// The setter writes _name directly, the same field Name uses, so either property changes
		/// both.
		/// </summary>
		public string Title
		{
			get { return Name; }
			set { _name = value; }
		}

		public string TitleIntelligent
		{
			get { return Title; }
		}

		/// <summary>
		/// Fügt relevante Objekteigenschaften als Zeile in das übergebene PropertyGrid ein.
		/// </summary>
		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);
			// Adds the test variant ID as one more row after whatever the base puts in the grid.
			grid[Resources.SR_TestVariantValue_AddToPropertyGrid_TestVariantID] = _testVariantID;
		}

		/// <summary>
		/// Reloads the underlying database object from the database.
		/// This method does not reset the object's UniqueID, so the object as a whole will be marked as virtually identical.
		/// </summary>
		public override void Reload()
		{
			if (!IsEmpty)
				Load(Project.TestVariantManager.GetTestVariantValueByIDCore(ID));
		}

		/// <summary>
		/// Lädt einen einzelnen Datensatz aus der Datenbank in diese Instanz.
		/// </summary>
		/// <param name="row">Der zu ladende Datensatz.</param>
		public override void Load(DataRow row)
		{
			// This context is passed to the AfterLoad check below, so the two checks are linked to
			// the same load.
			DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);
			base.Load(row);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _testVariantID, row["TestVariantID"]);
			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, context);
		}

		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["Name"] = DBHelper.WriteField(_name);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["TestVariantID"] = DBHelper.WriteField(_testVariantID);
		}

		public override void Store()
		{
			DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				// Selects by ID and fills the found or newly added row. Update writes the key back
				// through ref _id before base.Store and the AfterStore check run.
				updater.Open(new DataCacheInformation("TestVariantValues"), string.Format(@"SELECT * FROM [TestVariantValues] WHERE [ID]={0}", ID), Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestVariantValues");
			}

			base.Store();
			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject }, context);
		}

		public override void Delete()
		{
			// Deletes only this value's row between the two checks, outside any transaction.
			DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);
			Project.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [TestVariantValues] WHERE [ID]={0}", ID), new DataCacheInformation("TestVariantValues"));
			base.Delete();
			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, context);
		}
	}
}
