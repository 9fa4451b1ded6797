/*
 * Persists one link row between a test case variant and a test variant value in the
 * TestCaseVariantValues table. It holds only the two IDs and resolves the linked objects through
 * the project's managers on each access. Store and Delete run inside a version-tracking scope for
 * the owning test case, which is completed only when every earlier step succeeds. Ordering groups
 * values by their test variant through TestCaseVariantController.
 */
# nullable disable
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using System.Data.Common;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
  [DebuggerDisplay("ID = {_id}, Test case variant ID = \"{_testCaseVariantID}\", Test variant value ID = {_testVariantValueID}")]
  public class TestCaseVariantValue : Base.DBObjectBase,
                                      IComparable<TestCaseVariantValue>, IComparable
  {
    #region Fields

    /// <summary>
    /// Foreign keys, where 0 means no link; the relation properties then look up ID 0.
    /// </summary>
    private int _testCaseVariantID;
    private int _testVariantValueID;

    #endregion

    public override string TableName { get { return "TestCaseVariantValues"; } }
    public override string ShortTableName { get { return "TCVV"; } }
    public override string UserReadableObjectType
    {
      get { return Resources.SR_TestCaseVariantValue_UserReadableObjectType_TestCaseVariantValues; }
    }

    #region Properties

    public int TestCaseVariantID { get { return _testCaseVariantID; } }
    public int TestVariantValueID { get { return _testVariantValueID; } }

    #endregion

    #region Reflection & Relations

    public TestCaseVariant TestCaseVariant
    {
      // Resolved anew on every read, and null when Project is null.
      get { return Project?.TestCaseManager.GetTestCaseVariantByID(_testCaseVariantID); }
      // A null or empty variant stores 0.
      set { _testCaseVariantID = IsNullOrEmpty(value) ? 0 : (value?.ID ?? 0); }
    }

    public TestVariantValue TestVariantValue
    {
      get { return Project?.TestVariantManager.GetTestVariantValueByID(_testVariantValueID); }
      set { _testVariantValueID = IsNullOrEmpty(value) ? 0 : (value?.ID ?? 0); }
    }

    #endregion

    protected internal override string RelativeHtmlEditorInlineImagesFolderPath
    {
      get { return "TestCaseVariantValue"; }
    }

    #region Sorting

    int IComparable.CompareTo(object obj)
    {
      // A null object or one of another type becomes null, which CompareTo orders against ID 0.
      TestCaseVariantValue b = obj as TestCaseVariantValue;

      return CompareTo(b);
    }

    public int CompareTo(TestCaseVariantValue other)
    {
      TestVariantValue tvvThis = TestVariantValue;
      TestVariantValue tvvOther = other?.TestVariantValue;

      // The row IDs decide if either variant value cannot be resolved or both belong to the same
      // test variant. A null other compares this ID with 0, so ID 5 sorts after it.
      if (tvvThis == null || tvvOther == null)
      {
        return _id.CompareTo(other?._id ?? 0);
      }

      if (tvvThis.TestVariantID == tvvOther.TestVariantID)
      {
        return _id.CompareTo(other?._id ?? 0);
      }

      TestVariant tvThis = tvvThis.TestVariant;
      TestVariant tv = tvvOther.TestVariant;

      // Values from different test variants are ordered by comparing those variants.
      return TestCaseVariantController.CompareIntelligent(tvThis, tv);
    }

    #endregion

    #region Clone

    public override void CopyFrom(Base.DBObjectBase source, AttributeMaterialization attributeMaterialization)
    {
      base.CopyFrom(source, attributeMaterialization);

      // The cast throws InvalidCastException when source is not a TestCaseVariantValue.
      TestCaseVariantValue tcvv = (TestCaseVariantValue)source;
      _testCaseVariantID = tcvv._testCaseVariantID;
      _testVariantValueID = tcvv._testVariantValueID;
    }

    public override void Load(DataRow row)
    {
      base.Load(row);
      // The two key columns are read after the base fields.
      DBHelper.ReadField(out _testCaseVariantID, row["TestCaseVariantID"]);
      DBHelper.ReadField(out _testVariantValueID, row["TestVariantValueID"]);
    }

    protected internal override void Store(DataRow row, Base.DBObjectStoreOptions storeOptions = null)
    {
      base.Store(row, storeOptions);

      row["TestCaseVariantID"] = DBHelper.WriteField(TestCaseVariantID);
      row["TestVariantValueID"] = DBHelper.WriteField(TestVariantValueID);
    }

    #endregion

    #region Store & Delete

    public override void Store(Base.DBObjectStoreOptions storeOptions = null)
    {
      using var versionScope = Versioning.TestCaseVersionService.Track(TestCaseVariant?.TestCase);

      // Captured before the update, because Update writes the database-assigned ID into _id by
      // ref.
      bool isNew = IsEmpty;

      using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
      {
        // Selects the row with the current ID; the row obtained next is filled by Store(row) and
        // written back by Update.
        updater.Open(new DataCacheInformation(new[] { "TestCaseVariantValues" }), $@"SELECT * 
                        FROM [TestCaseVariantValues] 
                        WHERE [ID]={_id}", Project.DataQuerier.CreateParameterCollection());
        DataRow row = updater.CheckGetOrAddNewRow();
        Store(row);
        updater.Update(ref _id, "TestCaseVariantValues");
      }

      base.Store(storeOptions);

      // Only for a new link: the owning variant recomputes its value IDs and saves, now that this
      // row has its ID.
      if (isNew)
      {
        TestCaseVariant?.RecalculateVariantValueIDs();
        TestCaseVariant?.Store();
      }

      // Reached only if nothing above threw, so a failed store leaves the scope uncompleted.
      versionScope?.Complete();
    }

    public override void Delete()
    {
      using var versionScope = Versioning.TestCaseVersionService.Track(TestCaseVariant?.TestCase);
      // The row is removed by ID before the base cleanup; the version scope completes only if both
      // steps succeed.
      Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [TestCaseVariantValues] 
                    WHERE [ID]={_id}", new DataCacheInformation(new[] { "TestCaseVariantValues" }));

      base.Delete();

      versionScope?.Complete();
    }

    #endregion
  }
}
