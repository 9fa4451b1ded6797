/*
 * Persists one link between a test case variant and a test variant value as a row of the
 * TestCaseVariantValues table, and defines a collection of test case variants. The link holds only
 * the two integer IDs, and the object properties resolve them through the project's managers on
 * each read. Store() writes the row through an updater. For an object that was empty before
 * saving, it also has the parent variant recalculate and store its value IDs. Delete removes the
 * row by ID.
 */
using System; 
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	[DebuggerDisplay("ID = {_id}, Test case variant ID = \"{_testCaseVariantID}\", "
	                 + "Test variant value ID = {_testVariantValueID}")]
	public class TestCaseVariantValue : DBObjectBase, IComparable<TestCaseVariantValue>, IComparable
	{
		private int _testCaseVariantID;
		private int _testVariantValueID;

		public override String TableName { get { return "TestCaseVariantValues"; } }
		public override string ShortTableName { get { return "TCVV"; } }

		public override String UserReadableObjectType
		{
			get { return Resources.SR_TestCaseVariantValue_UserReadableObjectType_TestCaseVariantValues; }
		}

		public int TestCaseVariantID { get { return _testCaseVariantID; } }
		public int TestVariantValueID { get { return _testVariantValueID; } }

		public TestCaseVariant TestCaseVariant
		{
			get { return Project.TestCaseManager.GetTestCaseVariantByID(_testCaseVariantID); }
			// Assigning a value that IsNullOrEmpty rejects records ID 0; no lookup happens until
			// the getter runs.
			set { _testCaseVariantID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		public TestVariantValue TestVariantValue
		{
			get { return Project.TestVariantManager.GetTestVariantValueByID(_testVariantValueID); }
			set { _testVariantValueID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestCaseVariantValue"; }
		}

		int IComparable.CompareTo(object obj)
		{
			var v = obj as TestCaseVariantValue;
			return CompareTo(v);
		}

		/// <summary>
		/// Example: two links whose values both belong to test variant 5, with row IDs 3 and 7,
		/// give a negative result from the ID comparison. Links whose values belong to different
		/// test variants are ordered by CompareIntelligent on those variants instead, and an
		/// unresolvable value on either side also falls back to the IDs.
		/// </summary>
		public int CompareTo(TestCaseVariantValue other)
		{
			TestVariantValue val1 = TestVariantValue;
			TestVariantValue val2 = other.TestVariantValue;

			if (val1 == null || val2 == null)
				return _id.CompareTo(other._id);

			if (val1.TestVariantID == val2.TestVariantID)
				return _id.CompareTo(other._id);

			TestVariant obj1 = val1.TestVariant;
			TestVariant obj2 = val2.TestVariant;

			return TestCaseVariantController.CompareIntelligent(obj1, obj2);
		}

		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			var source2 = (TestCaseVariantValue) source;
			_testCaseVariantID = source2._testCaseVariantID;
			_testVariantValueID = source2._testVariantValueID;
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out _testCaseVariantID, row["TestCaseVariantID"]);
			DBHelper.ReadField(out _testVariantValueID, row["TestVariantValueID"]);
		}

		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["TestCaseVariantID"] = DBHelper.WriteField(TestCaseVariantID);
			row["TestVariantValueID"] = DBHelper.WriteField(TestVariantValueID);
		}

		public override void Store()
		{
			// IsEmpty is read before the update because Update takes _id by reference and may
			// change it; the captured flag decides whether the parent variant is refreshed
			// afterwards.
			var change = IsEmpty;

			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("TestCaseVariantValues"),
					string.Format("SELECT * \r\n"
					              + "\t\t\t\t\t\tFROM [TestCaseVariantValues] \r\n"
					              + "\t\t\t\t\t\tWHERE [ID]={0}", _id),
					Project.DataQuerier.CreateParameterCollection());

				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, TableName);
			}

			base.Store();

			if (change)
			{
				TestCaseVariant testCaseVariant = TestCaseVariant;
				if (testCaseVariant != null)
				{
					// Runs only after this row and base.Store() have completed, so the
					// recalculation happens once the link has been saved.
					testCaseVariant.RecalculateVariantValueIDs();
					testCaseVariant.Store();
				}
			}
		}

		public override void Delete()
		{
			string sql
				= string.Format("DELETE FROM [TestCaseVariantValues] \r\n"
				                + "\t\t\t\t\tWHERE [ID]={0}", _id);

			Project.DataQuerier.ExecuteNonQuery(sql, new DataCacheInformation("TestCaseVariantValues"));

			base.Delete();
		}
	}

	public class TestCaseVariantCollection : DBObjectCollectionBase<TestCaseVariant>
	{
		public TestCaseVariantCollection()
		{
		}

		public TestCaseVariantCollection(IEnumerable<TestCaseVariant> collection) : base(collection)
		{
			Sort();
		}

		/// <summary>
		/// Joins item IDs in the collection's current order, each followed by '-': IDs 4 and 9 give
		/// "4-9-", and an empty collection gives an empty string. Only the constructor taking a
		/// sequence sorts, so the same IDs added to an empty collection in another order can give a
		/// different string.
		/// </summary>
		public string CalculateHash()
		{
			var code = new StringBuilder();
			foreach (TestCaseVariant item in this)
			{
				code.Append(item.ID);
				code.Append('-');
			}
			return code.ToString();
		}
	}
}
