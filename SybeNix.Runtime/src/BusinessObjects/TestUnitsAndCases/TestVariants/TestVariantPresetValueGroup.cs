/*
 * Persists one group within a preset, holding the owning preset's ID, a primary flag and an order
 * position. Its values are fetched through Project.TestVariantManager on each access and are
 * deleted one by one before the group's own row. Sorting uses the order position first. The
 * position can also be saved on its own through IOrderPosition without rewriting the rest of the
 * row.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	public class TestVariantPresetValueGroup : DBObjectBase, IComparable<TestVariantPresetValueGroup>, IComparable, IOrderPosition, ICloneable
	{
		private bool _isPrimary;
		private int _orderPosition;
		private int _testVariantPresetID;


		public override string TableName
		{
			get { return "TestVariantPresetValueGroups"; }
		}

		public TestVariantPresetValueCollection PresetValues
		{
			get { return Project.TestVariantManager.GetTestVariantPresetValues(this); }
		}

		public override string ShortTableName
		{
			get { return "TVPVG"; }
		}

		public override string UserReadableObjectType
		{
			get { return Resources.TestVariantPresetValueGroup_UserReadableObjectType_Test_variant_preset_value_group; }
		}

		/// <summary>
		/// Stores only the preset's ID, or 0 for a null or empty preset, so the preset must already
		/// have its ID when assigned.
		/// </summary>
		public TestVariantPreset Preset
		{
			get { return Project.TestVariantManager.GetTestVariantPresetByID(_testVariantPresetID); }
			set { _testVariantPresetID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		public bool IsPrimary
		{
			get { return _isPrimary; }
			set { _isPrimary = value; }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestVariantPresetValueGroup"; }
		}

		public object Clone()
		{
			TestVariantPresetValueGroup it = new TestVariantPresetValueGroup();
			it.CopyFrom(this, AttributeMaterialization.Leave);
			return it;
		}

		public int CompareTo(object obj)
		{
			TestVariantPresetValueGroup project = obj as TestVariantPresetValueGroup;
			return CompareTo(project);
		}

		/// <summary>
		/// Ties on order position fall back to the preset ID, then to the group's own ID. For
		/// example, positions 1 and 1, preset IDs 4 and 4, and IDs 9 and 12 give a negative result.
		/// </summary>
		public int CompareTo(TestVariantPresetValueGroup other)
		{
			int result = _orderPosition.CompareTo(other._orderPosition);
			if (result == 0)
			{
				int result2 = _testVariantPresetID.CompareTo(other._testVariantPresetID);
				if (result2 != 0)
					return result2;
				else
					return ID.CompareTo(other.ID);
			}
			return result;
		}

		/// <summary>
		/// Implemented explicitly, so the position is reachable only through an IOrderPosition
		/// reference.
		/// </summary>
		int IOrderPosition.OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		/// <summary>
		/// Writes only the OrderPosition column for this ID with a direct UPDATE. Other unsaved
		/// changes stay out of the database until Store is called.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			Project.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [TestVariantPresetValueGroups] SET [OrderPosition]={0} WHERE [ID]={1}", _orderPosition, ID), new DataCacheInformation("TestVariantPresetValueGroups"));
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out _testVariantPresetID, row["TestVariantPresetID"]);
			DBHelper.ReadField(out _isPrimary, row["IsPrimary"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
		}

		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["TestVariantPresetID"] = DBHelper.WriteField(_testVariantPresetID);
			row["IsPrimary"] = DBHelper.WriteField(_isPrimary);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
		}

		/// <summary>
		/// Selects the row by _id and fills it. Update then writes the key back through ref _id.
		/// </summary>
		public override void Store()
		{
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("TestVariantPresetValueGroups"),
					string.Format(@"SELECT * 
						FROM [TestVariantPresetValueGroups] 
						WHERE [ID]={0}", _id), Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestVariantPresetValueGroups");
			}
			base.Store();
		}

		/// <summary>
		/// Child values go first through their own Delete, then this row. Unlike the preset's
		/// Delete, no transaction groups these statements.
		/// </summary>
		public override void Delete()
		{
			foreach (TestVariantPresetValue pv in PresetValues)
				pv.Delete();

			Project.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [TestVariantPresetValueGroups] 
					WHERE [ID]={0}", _id), new DataCacheInformation("TestVariantPresetValueGroups"));
			base.Delete();
		}

		/// <summary>
		/// Copies the position, the owning preset ID and the flag, so a copy still points at the
		/// source's preset until Preset is reassigned.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			TestVariantPresetValueGroup testVariantPresetValueGroup = (TestVariantPresetValueGroup) source;
			_orderPosition = testVariantPresetValueGroup._orderPosition;
			_testVariantPresetID = testVariantPresetValueGroup._testVariantPresetID;
			_isPrimary = testVariantPresetValueGroup._isPrimary;
		}
	}
}
