/*
 * Represents one row of the RunnableTestCaseVariantValues table that links a planned test case
 * variant to a test case variant value and a test variant value by ID. The object properties
 * resolve these IDs through the project's managers on each read, and setting them stores only the
 * ID. Load and Store map the three ID columns, and the planned variant ID lives in the
 * RunnableTestCaseVariantID column. Instances order first by test variant and then by their own
 * ID, which is the order the sorted value collection relies on.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using Resources = SybeNix.Runtime.Properties.Resources;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseVariantValue : DBObjectBase, IComparable<PlannedTestCaseVariantValue>, IComparable, ICloneable
{
   /// <summary>
   /// Raw foreign-key IDs; 0 means unset, as the setters write 0 for a null or empty object.
   /// </summary>
   private int _plannedTestCaseVariantID;
   private int _testCaseVariantValueID;
   private int _testVariantValueID;

   public override string TableName => "RunnableTestCaseVariantValues";
   public override string ShortTableName => "RTCVV";

   public override string UserReadableObjectType => Resources.SR_PlannedTestCaseVariantValue_UserReadableObjectType_PlannedTestCaseVariantValues;

   public int PlannedTestCaseVariantID => _plannedTestCaseVariantID;

   public int TestVariantValueID => _testVariantValueID;

   /// <summary>
   /// Each get performs a fresh lookup by ID through the test run manager; nothing is cached here.
   /// </summary>
   public PlannedTestCaseVariant PlannedTestCaseVariant
   {
      get => Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID);
      set => _plannedTestCaseVariantID = IsNullOrEmpty(value) ? 0 : value.ID;
   }

   public int TestCaseVariantValueID => _testCaseVariantValueID;

   public TestCaseVariantValue TestCaseVariantValue
   {
      get => Project.TestCaseManager.GetTestCaseVariantValueByID(_testCaseVariantValueID);
      set => _testCaseVariantValueID = IsNullOrEmpty(value) ? 0 : value.ID;
   }

   public TestVariantValue TestVariantValue
   {
      get => Project.TestVariantManager.GetTestVariantValueByID(_testVariantValueID);
      set => _testVariantValueID = IsNullOrEmpty(value) ? 0 : value.ID;
   }

   public bool HasReferringElements => false;

   protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "PlannedTestCaseVariantValue";

   /// <summary>
   /// Copies the three link IDs, plus whatever the base CopyFrom carries, into a new instance;
   /// attributes are left unmaterialized.
   /// </summary>
   public object Clone()
   {
      PlannedTestCaseVariantValue cloned = new PlannedTestCaseVariantValue();
      cloned.CopyFrom(this, AttributeMaterialization.Leave);
      return cloned;
   }

   public int CompareTo(object obj)
   {
      return CompareTo(obj as PlannedTestCaseVariantValue);
   }

   /// <summary>
   /// Orders by test variant and then by ID. Example: two values of the same test variant with IDs
   /// 5 and 9 give a negative result; values of different test variants are ordered by
   /// CompareIntelligent, and an unresolvable test variant value falls back to ID order.
   /// </summary>
   public int CompareTo(PlannedTestCaseVariantValue other)
   {
      // create ordering by TestVariant
      TestVariantValue value = TestVariantValue;
      TestVariantValue otherValue = other.TestVariantValue;

      if (value == null || otherValue == null)
      {
         return _id.CompareTo(other._id);
      }

      if (value.TestVariantID != otherValue.TestVariantID)
      {
         TestVariant var = value.TestVariant;
         TestVariant otherVar = otherValue.TestVariant;
         return TestCaseVariantController.CompareIntelligent(var, otherVar);
      }
      return _id.CompareTo(other._id);
   }

   public override void Load(System.Data.DataRow row)
   {
      base.Load(row);

      // The planned variant ID is read from the RunnableTestCaseVariantID column, matching the
      // table name.
      Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadField(out _testCaseVariantValueID, row["TestCaseVariantValueID"]);
      Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadField(out _plannedTestCaseVariantID, row["RunnableTestCaseVariantID"]);
      Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadField(out _testVariantValueID, row["TestVariantValueID"]);
   }

   protected internal override void Store(System.Data.DataRow row, DBObjectStoreOptions storeOptions = null)
   {
      base.Store(row, storeOptions);

      row["TestCaseVariantValueID"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(_testCaseVariantValueID);
      row["RunnableTestCaseVariantID"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(_plannedTestCaseVariantID);
      row["TestVariantValueID"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(_testVariantValueID);
   }

   /// <summary>
   /// Selects the row with this ID, reuses it or adds a new one, and writes the fields. Update
   /// receives _id by ref, so a new row's assigned ID is written back before base.Store runs.
   /// </summary>
   public override void Store(DBObjectStoreOptions storeOptions = null)
   {
      using (var updater = Project.DataQuerier.CreateUpdater())
      {
         updater.Open(new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                 "RunnableTestCaseVariantValues"), $@"SELECT *
                        FROM [RunnableTestCaseVariantValues]
                        WHERE [ID]={_id}", Project.DataQuerier.CreateParameterCollection());
         var row = updater.CheckGetOrAddNewRow();
         Store(row);
         updater.Update(ref _id, "RunnableTestCaseVariantValues");
      }

      base.Store(storeOptions);
   }

   /// <summary>
   /// The row is deleted by ID first, then base.Delete runs.
   /// </summary>
   public override void Delete()
   {
      Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [RunnableTestCaseVariantValues]
                    WHERE [ID]={_id}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                                                                                            "RunnableTestCaseVariantValues"));
      base.Delete();
   }

   /// <summary>
   /// The cast throws InvalidCastException when the source is not a PlannedTestCaseVariantValue.
   /// </summary>
   public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
   {
      base.CopyFrom(source, attributeMaterialization);

      var typedSource = (PlannedTestCaseVariantValue)source;
      _plannedTestCaseVariantID = typedSource._plannedTestCaseVariantID;
      _testCaseVariantValueID = typedSource._testCaseVariantValueID;
      _testVariantValueID = typedSource._testVariantValueID;
   }
}
