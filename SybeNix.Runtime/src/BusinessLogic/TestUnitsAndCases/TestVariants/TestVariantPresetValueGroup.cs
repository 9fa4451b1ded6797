/*
 * Represents one value group within a preset, stored in TestVariantPresetValueGroups. It holds the
 * preset ID, a primary flag and an order position, and its values are fetched through the manager.
 * The order position can only be reached through the explicit IOrderPosition members, and
 * StoreOrderPosition writes just that column. Delete removes each value through its own Delete
 * before removing the group row. The collection type is a plain List that sorts itself only when
 * built from a sequence with more than one element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using VelbeLio;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants
{
	public class TestVariantPresetValueGroup : 
		DBObjectBase, 
		System.IComparable<TestVariantPresetValueGroup>, 
		System.IComparable, 
		IOrderPosition, 
		ICloneable
	{
		#region private fields
		
		
		private bool _isPrimary;
		
		
		/// <summary>
		/// Reachable from outside only by casting to IOrderPosition; it is the first key in
		/// CompareTo.
		/// </summary>
		private int _orderPosition;
		
		
		/// <summary>
		/// 0 means no preset; the Preset setter writes 0 for a null or empty preset.
		/// </summary>
		private int _testVariantPresetID;
		#endregion
		
		#region public properties
		
		
		public override string TableName {
			get {
				return "TestVariantPresetValueGroups";
			}
		}
		
		
		public TestVariantPresetValueCollection PresetValues {
			get {
				return Project.TestVariantManager.GetTestVariantPresetValues(this);
			}
		}
		
		
		public override string ShortTableName {
			get {
				return "TVPVG";
			}
		}
		
		
		public override string UserReadableObjectType {
			get {
				return SybeNix.Runtime.Properties.Resources.TestVariantPresetValueGroup_UserReadableObjectType_Test_variant_preset_value_group;
			}
		}
		
		
		public SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPreset Preset {
			get {
				return Project.TestVariantManager.GetTestVariantPresetByID(_testVariantPresetID);
			}
			set {
				_testVariantPresetID = ((value == null) || value.IsEmpty ? 0 : value.ID);
			}
		}
		
		
		public bool IsPrimary {
			get {
				return _isPrimary;
			}
			set {
				_isPrimary = value;
			}
		}
		
		
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath {
			get {
				return "TestVariantPresetValueGroup";
			}
		}
		#endregion
		
		#region public methods
		
		/// <summary>
		/// Makes an unstored copy through CopyFrom. The copy keeps the source's preset ID and order
		/// position and gets none of its values.
		/// </summary>
		public object Clone()
		{
			TestVariantPresetValueGroup obj = 
				new TestVariantPresetValueGroup();
			obj.CopyFrom(this, AttributeMaterialization.Leave);
			return obj;
		}
		
		
		public int CompareTo(object obj) {
			return CompareTo((obj as TestVariantPresetValueGroup));
		}
		
		
		/// <summary>
		/// Orders by order position, then preset ID, then ID. For example, two groups both at
		/// position 2 with presets 4 and 9 put the preset-4 group first. If those also tie, the
		/// lower ID comes first.
		/// </summary>
		public int CompareTo(TestVariantPresetValueGroup other) {
			int retValue = _orderPosition.CompareTo(other._orderPosition);
			if (retValue == 0) {
				retValue = _testVariantPresetID.CompareTo(other._testVariantPresetID);
				if (retValue != 0) return retValue;
				
				return ID.CompareTo(other.ID);
			}
			else {
				return retValue;
			}
		}
		
		/// <summary>
		/// Explicit implementation, so callers must go through IOrderPosition to read or set the
		/// position.
		/// </summary>
		int IOrderPosition.OrderPosition {
			get {
				return _orderPosition;
			}
			set {
				_orderPosition = value;
			}
		}

		/// <summary>
		/// Updates only the OrderPosition column of this row and leaves the other columns as
		/// stored. The value written is the in-memory field, so set OrderPosition first.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation) {
			Project.DataQuerier.ExecuteNonQuery(
				$@"UPDATE [TestVariantPresetValueGroups] SET [OrderPosition]={_orderPosition} WHERE [ID]={ID}", 
				new DataCacheInformation(
					new[] { 
						"TestVariantPresetValueGroups" 
					} 
				));
		}
		
		public override void Load(DataRow row) {
			base.Load(row);
			DBHelper.ReadField(out _testVariantPresetID, row["TestVariantPresetID"]);
			DBHelper.ReadField(out _isPrimary, row["IsPrimary"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
		}
		
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null) {
			base.Store(row, storeOptions);
			row["TestVariantPresetID"] = DBHelper.WriteField(_testVariantPresetID);
			row["IsPrimary"] = DBHelper.WriteField(_isPrimary);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
		}
		
		/// <summary>
		/// Same pattern as the preset's Store: open the row with this ID, fill it, then let Update
		/// write back _id.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null) {
			using (IAdoNetUpdater updater = (Project.DataQuerier.CreateUpdater())) 
			{
				updater.Open(
					new DataCacheInformation(new [] { "TestVariantPresetValueGroups" }),
					@"SELECT *
                        FROM [TestVariantPresetValueGroups]
                        WHERE [ID]=" + _id, 
					Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestVariantPresetValueGroups");
			}
			
			base.Store(storeOptions);
		}
		
		/// <summary>
		/// Values are deleted one by one through their own Delete before the group row. Their rows
		/// refer to this group's ID, so removing the group first would leave them orphaned.
		/// </summary>
		public override void Delete() {
			foreach (TestVariantPresetValue presetValue in PresetValues)
			{
				presetValue.Delete();
			}
			
			Project.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [TestVariantPresetValueGroups]
                    WHERE [ID]=" + _id,
				new DataCacheInformation(
					new [] { 
						"TestVariantPresetValueGroups" 
					} 
				));

			base.Delete();
		}
		
		/// <summary>
		/// The preset ID is copied too, so the copy belongs to the same preset until Preset is
		/// assigned.
		/// </summary>
		public override void CopyFrom(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase source, Attributes.AttributeMaterialization attributeMaterialization) {
			base.CopyFrom(source, attributeMaterialization);
			TestVariantPresetValueGroup src = 
				((TestVariantPresetValueGroup)(source));
			_orderPosition = src._orderPosition;
			_testVariantPresetID = src._testVariantPresetID;
			_isPrimary = src._isPrimary;
		}
		#endregion
	}
	
	
	
	/// <summary>
	/// Derives from List and not from DBObjectCollectionBase, so it has no illegal-cast check.
	/// Sorting uses the group CompareTo.
	/// </summary>
	public class TestVariantPresetValueGroupCollection : 
		System.Collections.Generic.List<TestVariantPresetValueGroup>
	{
		public TestVariantPresetValueGroupCollection()
        {
        }

		public TestVariantPresetValueGroupCollection(
			IEnumerable<TestVariantPresetValueGroup> collection)
        {
            // A null sequence gives an empty collection instead of an exception.
            if (collection != null)
            {
                AddRange(collection);
                if (Count > 1)
                {
                    Sort();
                }
            }
        }

        /// <summary>
        /// Parent is a get-only auto-property, so only the constructors can set it. It stays null
        /// when the collection is built without a parent.
        /// </summary>
        public TestVariantPresetValueGroupCollection(
			TestVariantPreset parent)
        {
            Parent = parent;
        }

        public TestVariantPresetValueGroupCollection(
			TestVariantPreset parent, 
			IEnumerable<TestVariantPresetValueGroup> collection)
        {
            Parent = parent;
            if (collection != null)
            {
                AddRange(collection);
                if (Count > 1)
                {
                    Sort();
                }
            }
        }
		
		
		
		public SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPreset Parent {
			get;
		}
	}
}
