/*
 * Stores one link row in TestVariantPresetValues, tying one variant value to one preset value
 * group. Only the two IDs are kept. The navigation properties look them up through
 * Project.TestVariantManager on each read. Store and Delete build their SQL directly from _id, and
 * unlike the preset they run no dependency checks. The collection type checks whether preset
 * values match another set of preset values, or a set of variant values, by ID.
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

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants
{
	public class TestVariantPresetValue : 
		SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase, 
		System.IComparable<TestVariantPresetValue>, 
		System.IComparable, 
		ICloneable
	{
		#region private fields
		
		
		/// <summary>
		/// 0 means no group is assigned; the setter writes 0 for a null or empty group.
		/// </summary>
		private int _testVariantPresetValueGroupID;


		private int _testVariantValueID;
		#endregion
		
		#region public properties
		
		
		public override string TableName
		{
			get { return "TestVariantPresetValues"; }
		}
		
		
		public override string ShortTableName
		{
			get { return "TVPV"; }
		}
		
		
		public override string UserReadableObjectType {
			get {
				return SybeNix.Runtime.Properties.Resources.SR_TestVariantPresetValue_UserReadableObjectType_TestVariantPresetValues;
			}
		}
		
		
		/// <summary>
		/// The setter keeps only the ID. A group that is null or empty is recorded as 0, so assign
		/// a stored group if the link must survive Store.
		/// </summary>
		public SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPresetValueGroup TestVariantPresetValueGroup {
			get {
				return Project.TestVariantManager.GetTestVariantPresetValueGroupByID(_testVariantPresetValueGroupID);
			}
			set {
				_testVariantPresetValueGroupID = (value == null || value.IsEmpty ? 0 : value.ID);
			}
		}


		public TestVariantValue TestVariantValue {
			get {
				return Project.TestVariantManager.GetTestVariantValueByID(_testVariantValueID);
			}
			set {
				_testVariantValueID = (value == null || value.IsEmpty ? 0 : value.ID);
			}
		}
		
		
		/// <summary>
		/// Read-only view of the raw ID. It can only change through the TestVariantPresetValueGroup
		/// setter, Load or CopyFrom.
		/// </summary>
		public int TestVariantPresetValueGroupID {
			get {
				return _testVariantPresetValueGroupID;
			}
		}


		public int TestVariantValueID {
			get {
				return _testVariantValueID;
			}
		}
		
		
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath {
			get {
				return "TestVariantPresetValue";
			}
		}
		#endregion
		
		#region public methods
		
		public object Clone()
		{
			TestVariantPresetValue obj = 
				new TestVariantPresetValue();
			obj.CopyFrom(this, AttributeMaterialization.Leave);
			return obj;
		}


		public int CompareTo(object obj) {
			return CompareTo(obj as TestVariantPresetValue);
		}
		
		
		/// <summary>
		/// Orders by variant value ID first, then by group ID. For example, (value 5, group 2)
		/// sorts before (5, 3), which sorts before (7, 1).
		/// </summary>
		public int CompareTo(TestVariantPresetValue other) {
			int retValue = _testVariantValueID.CompareTo(other._testVariantValueID);
			if (retValue != 0) return retValue;

			return _testVariantPresetValueGroupID.CompareTo(other._testVariantPresetValueGroupID);
		}
		
		public override void Load(DataRow row) {
			base.Load(row);
			DBHelper.ReadField(out _testVariantValueID, row["TestVariantValueID"]);
			DBHelper.ReadField(out _testVariantPresetValueGroupID, row["TestVariantPresetValueGroupID"]);
		}
		
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null) {
			base.Store(row, storeOptions);
			row["TestVariantValueID"] = DBHelper.WriteField(_testVariantValueID);
			row["TestVariantPresetValueGroupID"] = DBHelper.WriteField(_testVariantPresetValueGroupID);
		}
		
		/// <summary>
		/// Same pattern as the preset's Store: open the row with this ID, fill it, then let Update
		/// write back _id.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null) {
			using (IAdoNetUpdater updater = (Project.DataQuerier.CreateUpdater())) 
			{
				updater.Open(
					new DataCacheInformation(new [] { "TestVariantPresetValues" }),
					@"SELECT *
                        FROM [TestVariantPresetValues]
                        WHERE [ID]=" + _id, 
					Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestVariantPresetValues");
			}
			
			base.Store(storeOptions);
		}
		
		/// <summary>
		/// Deletes only this row. The group and the variant value it points to are left in place.
		/// </summary>
		public override void Delete() {
			Project.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [TestVariantPresetValues]
                    WHERE [ID]=" + _id,
				new DataCacheInformation(
					new [] { 
						"TestVariantPresetValues" 
					} 
				));
			
			base.Delete();
		}
		
		/// <summary>
		/// Copies both IDs, so the copy points at the same group and variant value. DeepClone then
		/// overwrites the group.
		/// </summary>
		public override void CopyFrom(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase source, Attributes.AttributeMaterialization attributeMaterialization) {
			base.CopyFrom(source, attributeMaterialization);
			TestVariantPresetValue src =
				((TestVariantPresetValue)(source));
			_testVariantPresetValueGroupID = src._testVariantPresetValueGroupID;

			_testVariantValueID = src._testVariantValueID;

		}
		#endregion
	}
	
	
	
	
	
	public class TestVariantPresetValueCollection : DBObjectCollectionBase<TestVariantPresetValue>
	{
		public TestVariantPresetValueCollection()
		{
		}
		
		public TestVariantPresetValueCollection(IEnumerable<TestVariantPresetValue> collection) : 
				base(collection, true /* checkForIllegalCast */)
		{
			Sort();
		}
		
		
		/// <summary>
		/// True when both collections are empty. False when the counts differ. Otherwise, each
		/// element here must match some element of the other on both IDs. A match may be reused, so
		/// [A, A, B] against [A, B, B] returns true.
		/// </summary>
		public bool HasSameContent(TestVariantPresetValueCollection otherPresetValues)
		{
			if (Count == 0 && otherPresetValues.Count == 0) return true;
			if (Count != otherPresetValues.Count) return false;

			foreach (TestVariantPresetValue pv in this)
			{
				TestVariantPresetValue pv1 = pv;
				if (otherPresetValues.None(
					delegate (TestVariantPresetValue v) { return v.TestVariantValueID == pv1.TestVariantValueID && v.TestVariantPresetValueGroupID == pv1.TestVariantPresetValueGroupID; }
				)) return false;
			}

			return true;
		}
		
		/// <summary>
		/// Compares only variant value IDs against v.ID and ignores the group ID. As above, a
		/// matching element may be reused, and equal counts are required.
		/// </summary>
		public bool HasSameContent(TestVariantValueCollection otherVariantValues)
		{
			if (Count == 0 && otherVariantValues.Count == 0) return true;
			if (Count != otherVariantValues.Count) return false;

			foreach (TestVariantPresetValue presetValue in this)
			{
				if (otherVariantValues.None(delegate (TestVariantValue v) {
					return v.ID == presetValue.TestVariantValueID;
				})) return false;
			}

			return true;
		}
	}
}
