/*
 * Persists one link between a preset value group and a test variant value, held as two integer
 * IDs. The typed properties resolve those IDs through Project.TestVariantManager on each read.
 * Setting them stores only the ID, or 0 for a null or empty object. Store and Delete touch only
 * this row, without the dependency checks the preset uses.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	public class TestVariantPresetValue : DBObjectBase, IComparable<TestVariantPresetValue>, IComparable, ICloneable
	{
		private int _testVariantPresetValueGroupID;
		private int _testVariantValueID;


		public override string TableName
		{
			get { return "TestVariantPresetValues"; }
		}

		public override string ShortTableName
		{
			get { return "TVPV"; }
		}

		public override string UserReadableObjectType
		{
			get { return Resources.SR_TestVariantPresetValue_UserReadableObjectType_TestVariantPresetValues; }
		}

		public TestVariantPresetValueGroup TestVariantPresetValueGroup
		{
			get { return Project.TestVariantManager.GetTestVariantPresetValueGroupByID(_testVariantPresetValueGroupID); }
			set { _testVariantPresetValueGroupID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		public TestVariantValue TestVariantValue
		{
			get { return Project.TestVariantManager.GetTestVariantValueByID(_testVariantValueID); }
			set { _testVariantValueID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		/// <summary>
		/// These raw IDs are read-only; change them through the typed properties.
		/// </summary>
		public int TestVariantPresetValueGroupID
		{
			get { return _testVariantPresetValueGroupID; }
		}

		public int TestVariantValueID
		{
			get { return _testVariantValueID; }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestVariantPresetValue"; }
		}

		public object Clone()
		{
			TestVariantPresetValue it = new TestVariantPresetValue();
			it.CopyFrom(this, AttributeMaterialization.Leave);
			return it;
		}

		public int CompareTo(object obj)
		{
			TestVariantPresetValue project = obj as TestVariantPresetValue;
			return CompareTo(project);
		}

		/// <summary>
		/// Orders by test variant value ID, then by group ID. For example, (value 5, group 3) sorts
		/// after (value 5, group 2) and before (value 6, group 1).
		/// </summary>
		public int CompareTo(TestVariantPresetValue other)
		{
			int result = _testVariantValueID.CompareTo(other._testVariantValueID);
			if (result == 0)
				return _testVariantPresetValueGroupID.CompareTo(other._testVariantPresetValueGroupID);
			return result;
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out _testVariantValueID, row["TestVariantValueID"]);
			DBHelper.ReadField(out _testVariantPresetValueGroupID, row["TestVariantPresetValueGroupID"]);
		}

		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["TestVariantValueID"] = DBHelper.WriteField(_testVariantValueID);
			row["TestVariantPresetValueGroupID"] = DBHelper.WriteField(_testVariantPresetValueGroupID);
		}

		/// <summary>
		/// Selects this row by _id and fills it via Store(DataRow). Update takes _id by reference
		/// so a newly added row's key can land back in this object before base.Store runs.
		/// </summary>
		public override void Store()
		{
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("TestVariantPresetValues"),
					string.Format(@"SELECT * 
						FROM [TestVariantPresetValues] 
						WHERE [ID]={0}", _id), Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestVariantPresetValues");
			}
			base.Store();
		}

		/// <summary>
		/// Removes this single row by _id, then lets the base finish; the parent group row is
		/// untouched.
		/// </summary>
		public override void Delete()
		{
			Project.DataQuerier.ExecuteNonQuery(
				string.Format(@"DELETE FROM [TestVariantPresetValues] 
					WHERE [ID]={0}", _id), new DataCacheInformation("TestVariantPresetValues"));
			base.Delete();
		}

		/// <summary>
		/// Takes both link IDs from the source, which must be a TestVariantPresetValue or the cast
		/// throws.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			TestVariantPresetValue testVariantPresetValue = (TestVariantPresetValue) source;
			_testVariantPresetValueGroupID = testVariantPresetValue._testVariantPresetValueGroupID;
			_testVariantValueID = testVariantPresetValue._testVariantValueID;
		}
	}
}
