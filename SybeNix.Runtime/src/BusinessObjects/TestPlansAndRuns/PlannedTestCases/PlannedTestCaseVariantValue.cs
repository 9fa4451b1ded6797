/*
 * Represents one row of the RunnableTestCaseVariantValues table, linking a planned test case
 * variant to a test case variant value and a test variant value. Only the three integer IDs are
 * held, and each object-valued property resolves its ID through a Project manager on every read.
 * Load and Store(DataRow) map the IDs to columns, Store() writes the row before calling the base,
 * and Delete() removes the row before the base runs. Sorting orders values by their test variant
 * and falls back to the database ID.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    ///     Manifests the assignment of a <see cref="TestVariantValue" /> to a <see cref="PlannedTestCaseVariant" />.
    /// </summary>
    public class PlannedTestCaseVariantValue : DBObjectBase,
        IComparable<PlannedTestCaseVariantValue>,
        IComparable,
        ICloneable
    {
        /// <summary>
        /// ID of the owning planned variant, persisted in the RunnableTestCaseVariantID column
        /// rather than one named after it, so Load and Store must keep that mapping.
        /// </summary>
        private int _plannedTestCaseVariantID;
        private int _testCaseVariantValueID;
        /// <summary>
        /// Can be set only through the TestVariantValue setter; CompareTo and the collection's
        /// content checks read it.
        /// </summary>
        private int _testVariantValueID;

        public override string TableName
        {
            get { return "RunnableTestCaseVariantValues"; }
        }

        public override string ShortTableName
        {
            get { return "RTCVV"; }
        }

        public override string UserReadableObjectType
        {
            get { return Resources.SR_PlannedTestCaseVariantValue_UserReadableObjectType_PlannedTestCaseVariantValues; }
        }

        public int PlannedTestCaseVariantID
        {
            get { return _plannedTestCaseVariantID; }
        }

        public int TestVariantValueID
        {
            get { return _testVariantValueID; }
        }

        public PlannedTestCaseVariant PlannedTestCaseVariant
        {
            // Resolved from the stored ID on each read rather than cached; what comes back for an
            // unset ID of 0 depends on the manager lookup.
            get { return Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID); }
            set
            {
                // A null or empty value clears the link to 0; assigning a variant with ID 12
                // stores 12, and assigning null stores 0.
                _plannedTestCaseVariantID =
                    (IsNullOrEmpty(value) ? 0 : value.ID);
            }
        }

        public int TestCaseVariantValueID
        {
            get { return _testCaseVariantValueID; }
        }

        public TestCaseVariantValue TestCaseVariantValue
        {
            get { return Project.TestCaseManager.GetTestCaseVariantValueByID(_testCaseVariantValueID); }
            set
            {
                _testCaseVariantValueID =
                    (IsNullOrEmpty(value) ? 0 : value.ID);
            }
        }

        public TestVariantValue TestVariantValue
        {
            get { return Project.TestVariantManager.GetTestVariantValueByID(_testVariantValueID); }
            set
            {
                _testVariantValueID =
                    (IsNullOrEmpty(value) ? 0 : value.ID);
            }
        }

        public bool HasReferringElements
        {
            get { return false; }
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "PlannedTestCaseVariantValue"; }
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            var otherPlannedTestCaseVariantValue = obj as PlannedTestCaseVariantValue;
            return CompareTo(otherPlannedTestCaseVariantValue);
        }

        public override void Load(DataRow row)
        {
            base.Load(row);
            // Each field is read from the same column that Store(DataRow) writes; the
            // planned-variant ID comes from RunnableTestCaseVariantID.
            DBHelper.ReadField(out _testCaseVariantValueID, row["TestCaseVariantValueID"]);
            DBHelper.ReadField(out _plannedTestCaseVariantID, row["RunnableTestCaseVariantID"]);
            DBHelper.ReadField(out _testVariantValueID, row["TestVariantValueID"]);
        }

        protected internal override void Store(DataRow row)
        {
            base.Store(row);

            row["TestCaseVariantValueID"] = DBHelper.WriteField(_testCaseVariantValueID);
            row["RunnableTestCaseVariantID"] = DBHelper.WriteField(_plannedTestCaseVariantID);
            row["TestVariantValueID"] = DBHelper.WriteField(_testVariantValueID);
        }

        public override void Store()
        {
            // In DB speichern
            using (
                Ralvenor.VoyagerLibrary.Data.Base.IAdoNetUpdater updater =
                    Project.DataQuerier.CreateUpdater())
            {
                // Selects the row by the current _id so that CheckGetOrAddNewRow can reuse that
                // row, or add a new one when no row matches.
                updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(TableName),
                             string.Format(@"SELECT * 
											FROM [{0}] 
											WHERE [ID]={1}", TableName, _id),
                             Project.DataQuerier.CreateParameterCollection()
                    );
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                // _id is passed by reference so the updater can write back the ID given to a newly
                // added row; base.Store runs only after that.
                updater.Update(ref _id, TableName);
            }

            base.Store();
        }

        public override void Delete()
        {
            // The row is removed by ID before base.Delete runs.
            Project.DataQuerier.
                ExecuteNonQuery(string.Format(@"DELETE FROM [{0}] 
											WHERE [ID]={1}", TableName, _id),
                                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(TableName));

            base.Delete();
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The copy receives every field through CopyFrom, with AttributeMaterialization.Leave
            // passed to the base copy.
            var plannedTestCaseVariantValue = new PlannedTestCaseVariantValue();
            plannedTestCaseVariantValue.CopyFrom(this, AttributeMaterialization.Leave);
            return plannedTestCaseVariantValue;
        }

        #endregion

        #region IComparable<PlannedTestCaseVariantValue> Members

        public int CompareTo(PlannedTestCaseVariantValue other)
        {
            TestVariantValue thisValue = TestVariantValue;
            TestVariantValue otherValue = other.TestVariantValue;
            // If either test variant value cannot be resolved, or both belong to the same test
            // variant, the order falls back to the database ID: IDs 4 and 9 give a negative
            // result.
            if ((thisValue == null) || (otherValue == null))
            {
                return _id.CompareTo(other._id);
            }
            else
            {
                if (thisValue.TestVariantID == otherValue.TestVariantID)
                {
                    return _id.CompareTo(other._id);
                }
                TestVariant thisVariant = thisValue.TestVariant;
                TestVariant otherVariant = otherValue.TestVariant;
                // Values of different test variants are ordered by CompareIntelligent applied to
                // the variants themselves.
                return TestCaseVariantController.CompareIntelligent(thisVariant, otherVariant);
            }
        }

        #endregion

        #region Constructor, Destructor

        #endregion

        #region Public Methods

        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            // The cast throws InvalidCastException when source is another DBObjectBase type, by
            // which point base.CopyFrom has already run.
            var typedSource = (PlannedTestCaseVariantValue) source;
            _plannedTestCaseVariantID = typedSource._plannedTestCaseVariantID;
            _testCaseVariantValueID = typedSource._testCaseVariantValueID;
            _testVariantValueID = typedSource._testVariantValueID;
        }

        #endregion
    }
}
