/*
 * Reads test variants, their values, value presets and preset value groups from the project's
 * database and turns the rows into business objects, plus the links from test case variants and
 * planned test case variants to variant values. Public readers wrap their query in
 * DataAccessProtector.ProtectFunc, and each query names the tables it reads in a
 * DataCacheInformation. The by-ID readers split into a public method that builds the object and an
 * internal Core method that only fetches the DataRow. The global default preset is kept as an ID
 * in the project's dynamic settings, and the reference checks tell callers whether variants,
 * values or presets are still in use.
 */
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Sys;
using Ralvenor.VoyagerLibrary.Core.Common;

using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Serves as the data access point for the test variant tables of one project; it also answers
    /// the ILockable and IDynamicObjectDiscoverer contracts for these objects.
    /// </summary>
    public class TestVariantManager : DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
    {
        #region Constructor

        /// <summary>
        /// Hands the project to the base manager, which supplies the Project used by every query
        /// below.
        /// </summary>
        public TestVariantManager(Project project)
            : base(project)
        { }

        #endregion

        #region Public methods and properties

        /// <summary>
        /// True when the TestVariants table holds at least one row; a count of zero gives false.
        /// </summary>
        public bool HasTestVariants
        {
            get
            {
                string sql = @"SELECT COUNT(*)
                            FROM [TestVariants]";

                // The count may come back as a database-specific object, so ConvertHelper turns it
                // into an int before the comparison; tagging the query with "TestVariants" ties
                // the cached count to that table.
                return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                    sql, Project.DataQuerier.CreateParameterCollection(),
                    new DataCacheInformation("TestVariants"))) > 0;
            }
        }

        /// <summary>
        /// Reads and writes the default preset as an integer ID under the
        /// "GlobalDefaultTestVariantPreset" dynamic setting rather than as an object.
        /// </summary>
        public TestVariantPreset GlobalDefaultTestVariantPreset {
            get {
                // A missing or non-numeric setting is turned into an int by ConvertHelper, and the
                // check below treats any value of 0 or less as no default.
                int id = ConvertHelper.ToInt32(Project.Settings.DynamicSettings["GlobalDefaultTestVariantPreset"]);
                if (id > 0) {
                    // The lookup goes through Project.TestVariantManager, not this instance, so it
                    // loads the preset via whatever manager the project currently exposes.
                    return Project.TestVariantManager.GetTestVariantPresetByID(id);
                }
                return null;
            }
            set {
                // Null or empty presets are stored as 0, the value the getter reads back as null;
                // for example, assigning a preset with ID 12 stores 12, and assigning null stores
                // 0.
                if (DBObjectBase.IsNullOrEmpty(value)) {
                    Project.Settings.DynamicSettings["GlobalDefaultTestVariantPreset"] = 0;
                } else {
                    Project.Settings.DynamicSettings["GlobalDefaultTestVariantPreset"] = value.ID;
                }
            }
        }

        #endregion

        #region IDynamicObjectDiscoverer Member

        /// <summary>
        /// Maps a table name and ID to the matching loaded object. Each branch builds a throwaway
        /// instance only to read its TableName, so the compared names come from the entity classes
        /// themselves.
        /// </summary>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            if (tableName.EqualsNoCase(new TestVariant().TableName))
                return GetTestVariantByID(id);

            if (tableName.EqualsNoCase(new TestVariantPreset().TableName))
                return GetTestVariantPresetByID(id);

            if (tableName.EqualsNoCase(new TestVariantValue().TableName))
                return GetTestVariantValueByID(id);

            if (tableName.EqualsNoCase(new TestVariantPresetValue().TableName))
                return GetTestVariantPresetValueByID(id);

            // Any table name other than the four checked above yields null.
            return null;
        }

        #endregion

        #region ILockable Member

        /// <summary>
        /// Each instance reports the same lock identity, ID 1 with type "TestVariantManager", so a
        /// lock taken through any one of them covers every manager of this kind.
        /// </summary>
        int ILockable.ID { get { return 1; } }

        string ILockable.Type
        {
            get { return "TestVariantManager"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the values of one preset value group, sorted by the variant value they point to,
        /// so the same group gives the same order on every call.
        /// </summary>
        public TestVariantPresetValueCollection GetTestVariantPresetValues(TestVariantPresetValueGroup parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate()
                {
                    string sql = @"SELECT *
                            FROM [TestVariantPresetValues]
                            WHERE [TestVariantPresetValueGroupID] = @ID
                            ORDER BY [TestVariantValueID]";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation("TestVariantPresetValues"));

                    // LoadArrayFromTable turns each row into a TestVariantPresetValue, and the
                    // typed collection wraps the array.
                    return new TestVariantPresetValueCollection(LoadArrayFromTable<TestVariantPresetValue>(data));
                });
        }

        /// <summary>
        /// Public wrapper: fetches the row through the Core method inside ProtectFunc, then
        /// LoadObjectFromRow builds the preset from it.
        /// </summary>
        public TestVariantPreset GetTestVariantPresetByID(int id)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    return LoadObjectFromRow<TestVariantPreset>(GetTestVariantPresetByIDCore(id));
                });
        }

        /// <summary>
        /// Returns the raw row without ProtectFunc or object mapping, so internal callers can work
        /// on the DataRow directly.
        /// </summary>
        internal DataRow GetTestVariantPresetByIDCore(int id)
        {
            string sql = @"SELECT *
                        FROM [TestVariantPresets]
                        WHERE [ID]=@ID";

            return Project.DataQuerier.ExecuteRow(sql, Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("TestVariantPresets"));
        }

        /// <summary>
        /// Same pattern as the preset lookup: ProtectFunc around the Core row fetch, then
        /// LoadObjectFromRow.
        /// </summary>
        public TestVariantPresetValueGroup GetTestVariantPresetValueGroupByID(int id)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    return LoadObjectFromRow<TestVariantPresetValueGroup>(GetTestVariantPresetValueGroupByIDCore(id));
                });
        }

        /// <summary>
        /// Raw row fetch for one preset value group by primary key, cached against
        /// "TestVariantPresetValueGroups".
        /// </summary>
        internal DataRow GetTestVariantPresetValueGroupByIDCore(int id)
        {
            string sql = @"SELECT *
                        FROM [TestVariantPresetValueGroups]
                        WHERE [ID]=@ID";

            return Project.DataQuerier.ExecuteRow(sql, Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("TestVariantPresetValueGroups"));
        }

        /// <summary>
        /// Builds a single preset value from the row returned by its Core method, inside
        /// ProtectFunc.
        /// </summary>
        public TestVariantPresetValue GetTestVariantPresetValueByID(int id)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    return LoadObjectFromRow<TestVariantPresetValue>(GetTestVariantPresetValueByIDCore(id));
                });
        }

        /// <summary>
        /// Raw row fetch for one preset value by primary key, cached against
        /// "TestVariantPresetValues".
        /// </summary>
        internal DataRow GetTestVariantPresetValueByIDCore(int id)
        {
            string sql = @"SELECT *
                        FROM [TestVariantPresetValues]
                        WHERE [ID]=@ID";

            return Project.DataQuerier.ExecuteRow(sql, Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("TestVariantPresetValues"));
        }

        /// <summary>
        /// Lists the category names used by presets; DISTINCT folds duplicates, and a NULL category
        /// comes back as a single row.
        /// </summary>
        public UICategoryNameCollection GetAllDistinctTestVariantPresetCategoryNames()
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT DISTINCT ([UICategoryName])
                        FROM [TestVariantPresets]";

                    // This overload takes no parameter collection because the query has no
                    // parameters; LoadSimpleArrayFromTable then reads the single column as
                    // strings.
                    DataTable data = Project.DataQuerier.ExecuteTable(sql, new DataCacheInformation("TestVariantPresets"));
                    return new UICategoryNameCollection(LoadSimpleArrayFromTable<string>(data));
                });
        }

        /// <summary>
        /// Returns every preset sorted by name; no filter is applied.
        /// </summary>
        public TestVariantPresetCollection GetAllTestVariantPresets()
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT *
                            FROM [TestVariantPresets]
                            ORDER BY [Name]";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(),
                        new DataCacheInformation("TestVariantPresets"));

                    return new TestVariantPresetCollection(LoadArrayFromTable<TestVariantPreset>(data));
                });
        }

        /// <summary>
        /// Loads the groups of one preset, sorted by IsPrimary in ascending order with no second
        /// sort key, so groups that share the same IsPrimary value come back in no fixed order.
        /// </summary>
        public TestVariantPresetValueGroupCollection GetAllTestVariantPresetValueGroups(
            TestVariantPreset parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT *
                            FROM [TestVariantPresetValueGroups]
                            WHERE [TestVariantPresetID]=@ID
                            ORDER BY [IsPrimary]";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation("TestVariantPresetValueGroups"));

                    // The parent preset is passed to the collection along with the loaded groups.
                    return new TestVariantPresetValueGroupCollection(parent, LoadArrayFromTable<TestVariantPresetValueGroup>(data));
                });
        }

        /// <summary>
        /// Only creates the object and sets OwningManager to this manager; the method itself issues
        /// no query.
        /// </summary>
        public TestVariantPreset CreateNewTestVariantPreset()
        {
            return new TestVariantPreset { OwningManager = this };
        }

        public TestVariantPresetValueGroup CreateNewTestVariantPresetValueGroup()
        {
            return new TestVariantPresetValueGroup { OwningManager = this };
        }

        public TestVariantPresetValue CreateNewTestVariantPresetValue()
        {
            return new TestVariantPresetValue { OwningManager = this };
        }

        /// <summary>
        /// True when any preset value points at any value of the given variants. The IDs are joined
        /// into the IN list, so IDs 4 and 9 give "IN (4,9)", and the subquery expands them to those
        /// variants' value IDs.
        /// </summary>
        public bool HasElementReferences(TestVariantCollection elements)
        {
            string[] ids = elements.ToIDArrayOfString();
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT COUNT(*)
                            FROM [TestVariantPresetValues]
                            WHERE [TestVariantValueID] IN
                            (
                                SELECT [TestVariantValues].[ID]
                                FROM [TestVariantValues]
                                WHERE [TestVariantValues].[TestVariantID]
                                IN (" + string.Join(",", ids) + @")
                            )";

                    // The cache entry names both tables, because the result depends on rows in
                    // each of them.
                    return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(sql,
                        new DataCacheInformation(new string[] { "TestVariantPresetValues", "TestVariantValues" }))) > 0;
                });
        }

        /// <summary>
        /// Like the variant overload, but the IDs are already value IDs, so they go into the IN
        /// list directly with no subquery.
        /// </summary>
        public bool HasElementReferences(TestVariantValueCollection elements)
        {
            string[] ids = elements.ToIDArrayOfString();
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT COUNT(*)
                        FROM [TestVariantPresetValues]
                        WHERE [TestVariantValueID] IN (" + string.Join(",", ids) + ")";

                    return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(sql,
                        new DataCacheInformation("TestVariantPresetValues"))) > 0;
                });
        }

        /// <summary>
        /// Counts a preset as referenced only when it is the global default; for example, with
        /// default ID 7 and presets 3 and 7 the result is true. With no default set, the result is
        /// always false and no other link is checked.
        /// </summary>
        public bool HasElementReferences(TestVariantPresetCollection elements)
        {
            TestVariantPreset defaultTvp = GlobalDefaultTestVariantPreset;
            return defaultTvp != null && elements.Any(e => e.ID == defaultTvp.ID);
        }

        /// <summary>
        /// Returns all variants sorted by OrderPosition, then by Name for variants that share a
        /// position.
        /// </summary>
        public TestVariantCollection GetAllTestVariants()
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT *
                            FROM [TestVariants]
                            ORDER BY [OrderPosition], [Name]";

                    DataTable data = Project.DataQuerier.ExecuteTable(
                        sql, Project.DataQuerier.CreateParameterCollection(),
                        new DataCacheInformation("TestVariants"));

                    return new TestVariantCollection(LoadArrayFromTable<TestVariant>(data));
                }) ?? new TestVariantCollection();
        }

        /// <summary>
        /// Values of one variant, in no fixed order; the parent is passed to the collection, and a
        /// null from ProtectFunc becomes an empty collection.
        /// </summary>
        public TestVariantValueCollection GetTestVariantValues(TestVariant parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT *
                            FROM [TestVariantValues]
                            WHERE [TestVariantID]=@ID";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation("TestVariantValues"));

                    return new TestVariantValueCollection(parent, LoadArrayFromTable<TestVariantValue>(data));
                }) ?? new TestVariantValueCollection();
        }

        /// <summary>
        /// Resolves a test case variant's values through the TestCaseVariantValues link table.
        /// Because of the IN subquery, each value row appears once even if the link repeats it, and
        /// the result is not sorted.
        /// </summary>
        public TestVariantValueCollection GetTestVariantValues(TestCaseVariant parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT *
                            FROM [TestVariantValues]
                            WHERE [ID] IN
                            (
                                SELECT [TestCaseVariantValues].[TestVariantValueID]
                                FROM [TestCaseVariantValues]
                                WHERE [TestCaseVariantValues].[TestCaseVariantID] = @ID
                            )";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation(new string[] { "TestVariantValues", "TestCaseVariantValues" }));

                    return new TestVariantValueCollection(LoadArrayFromTable<TestVariantValue>(data));
                });
        }

        /// <summary>
        /// Returns only the linked value IDs, sorted ascending. Unlike the object query above,
        /// repeated links are kept.
        /// </summary>
        public int[] GetTestVariantValueIDs(TestCaseVariant parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT [TestVariantValueID]
                        FROM [TestCaseVariantValues]
                        WHERE [TestCaseVariantID] = @ID
                        ORDER BY [TestVariantValueID]";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation("TestCaseVariantValues"));

                    return LoadSimpleArrayFromTable<int>(data);
                });
        }

        /// <summary>
        /// Same shape as the test case variant overload, but it reads the
        /// RunnableTestCaseVariantValues link table keyed by RunnableTestCaseVariantID.
        /// </summary>
        public TestVariantValueCollection GetTestVariantValues(PlannedTestCaseVariant parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT *
                            FROM [TestVariantValues]
                            WHERE [ID] IN
                            (
                                SELECT [RunnableTestCaseVariantValues].[TestVariantValueID]
                                FROM [RunnableTestCaseVariantValues]
                                WHERE [RunnableTestCaseVariantValues].[RunnableTestCaseVariantID] = @ID
                            )";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation(new string[] { "TestVariantValues", "RunnableTestCaseVariantValues" }));

                    return new TestVariantValueCollection(LoadArrayFromTable<TestVariantValue>(data));
                });
        }

        /// <summary>
        /// ID-only reader for the runnable link table, sorted ascending, returning a plain int
        /// array.
        /// </summary>
        public int[] GetTestVariantValueIDs(PlannedTestCaseVariant parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT [TestVariantValueID]
                        FROM [RunnableTestCaseVariantValues]
                        WHERE [RunnableTestCaseVariantID] = @ID
                        ORDER BY [TestVariantValueID]";

                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation("RunnableTestCaseVariantValues"));

                    return LoadSimpleArrayFromTable<int>(data);
                });
        }

        /// <summary>
        /// Walks three levels: the preset's groups, the preset values in those groups, then the
        /// variant values they point to. A value used in several groups of the same preset is
        /// returned once.
        /// </summary>
        public TestVariantValueCollection GetTestVariantValues(TestVariantPreset parent)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    string sql = @"SELECT *
                            FROM [TestVariantValues]
                            WHERE [ID] IN
                            (
                                SELECT [TestVariantPresetValues].[TestVariantValueID]
                                FROM [TestVariantPresetValues]
                                WHERE [TestVariantPresetValues].[TestVariantPresetValueGroupID] IN
                                (
                                    SELECT [TestVariantPresetValueGroups].[ID]
                                    FROM [TestVariantPresetValueGroups]
                                    WHERE [TestVariantPresetValueGroups].[TestVariantPresetID] = @ID
                                )
                            )";

                    // All three tables in the chain are named in the cache entry, because a change
                    // to any of them can change the result.
                    DataTable data = Project.DataQuerier.ExecuteTable(sql, Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation(new string[]
                            {"TestVariantValues", "TestVariantPresetValueGroups", "TestVariantPresetValues"}));

                    return new TestVariantValueCollection(LoadArrayFromTable<TestVariantValue>(data));
                });
        }

        /// <summary>
        /// Public lookup that builds the variant from the Core row inside ProtectFunc.
        /// </summary>
        public TestVariant GetTestVariantByID(int id)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    return LoadObjectFromRow<TestVariant>(GetTestVariantByIDCore(id));
                });
        }

        /// <summary>
        /// Raw row fetch for one variant by primary key, cached against "TestVariants".
        /// </summary>
        internal DataRow GetTestVariantByIDCore(int id)
        {
            string sql = @"SELECT *
                        FROM [TestVariants]
                        WHERE [ID]=@ID";

            return Project.DataQuerier.ExecuteRow(sql, Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("TestVariants"));
        }

        /// <summary>
        /// Builds a variant value from its Core row inside ProtectFunc; this is also the branch
        /// LoadDynamicDBObject uses for the TestVariantValues table.
        /// </summary>
        public TestVariantValue GetTestVariantValueByID(int id)
        {
            return DataAccessProtector.ProtectFunc(Project,
                delegate
                {
                    return LoadObjectFromRow<TestVariantValue>(GetTestVariantValueByIDCore(id));
                });
        }

        /// <summary>
        /// Raw row fetch for one variant value by primary key, cached against "TestVariantValues".
        /// </summary>
        internal DataRow GetTestVariantValueByIDCore(int id)
        {
            string sql = @"SELECT *
                        FROM [TestVariantValues]
                        WHERE [ID]=@ID";

            return Project.DataQuerier.ExecuteRow(sql, Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("TestVariantValues"));
        }

        /// <summary>
        /// Only sets OwningManager on a new in-memory variant; no row is read or written here.
        /// </summary>
        public TestVariant CreateNewTestVariant()
        {
            return new TestVariant { OwningManager = this };
        }

        /// <summary>
        /// Only sets OwningManager on a new in-memory variant value; no row is read or written
        /// here.
        /// </summary>
        public TestVariantValue CreateNewTestVariantValue()
        {
            return new TestVariantValue { OwningManager = this };
        }

        #endregion
    }
}
