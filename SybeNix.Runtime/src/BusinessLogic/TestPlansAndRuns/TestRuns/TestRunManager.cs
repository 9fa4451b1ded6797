using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
    public class TestRunManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
    {
        #region Constructors

        public TestRunManager(Projects.Project project)
            : base(project)
        {
        }

        #endregion

        #region IDynamicObjectDiscoverer Members

        /// <summary>
        /// Maps a table name to its loader. A new throwaway instance of each type is built only to
        /// read its table name. Names are compared case-insensitively, and an unknown table gives
        /// null.
        /// </summary>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            #region PlannedTestCases

            var plannedTestCaseTemplate = new PlannedTestCase();
            if (tableName.EqualsNoCase(plannedTestCaseTemplate.TableName))
            {
                return GetPlannedTestCaseByID(id);
            }

            var plannedTestCaseResultItemTemplate = new PlannedTestCaseResultItem();
            if (tableName.EqualsNoCase(plannedTestCaseResultItemTemplate.TableName))
            {
                return GetPlannedTestCaseResultItemByID(id);
            }

            // This template needs a user only because its constructor requires one.
            var plannedTestCaseResultItemDetailTemplate = new PlannedTestCaseResultItemDetail(Project.Context.Host.CurrentUser);
            if (tableName.EqualsNoCase(plannedTestCaseResultItemDetailTemplate.TableName))
            {
                return GetPlannedTestCaseResultItemDetailByID(id);
            }

            var plannedTestCaseVariantTemplate = new PlannedTestCaseVariant();
            if (tableName.EqualsNoCase(plannedTestCaseVariantTemplate.TableName))
            {
                return GetPlannedTestCaseVariantByID(id);
            }

            var plannedTestCaseVariantValueTemplate = new PlannedTestCaseVariantValue();
            if (tableName.EqualsNoCase(plannedTestCaseVariantValueTemplate.TableName))
            {
                return GetPlannedTestCaseVariantValueByID(id);
            }

            #endregion

            #region PlannedTestUnits

            var plannedTestUnitTemplate = new PlannedTestUnit();
            if (tableName.EqualsNoCase(plannedTestUnitTemplate.TableName))
            {
                return GetPlannedTestUnitByID(id);
            }

            #endregion

            #region TestRuns

            var testRunTemplate = new TestRun();
            if (tableName.EqualsNoCase(testRunTemplate.TableName))
            {
                return GetTestRunByID(id);
            }

            #endregion

            return null;
        }

        #endregion

        /// <summary>
        /// Gets all distinct planned test case variants out of one test plan.
        /// </summary>
        /// <param name="testPlan">The parent test plan.</param>
        /// <returns>The distinct planned test case variants.</returns>
        public PlannedTestCaseVariantCollection GetAllDistinctPlannedTestCaseVariants(TestPlan? testPlan)
        {
            if (testPlan == null)
            {
                return new PlannedTestCaseVariantCollection();
            }

            // Keeps one variant per distinct [VariantValueIDs] combination among the planned test
            // cases of this test plan: rows are grouped by that column and the lowest ID of each
            // group is taken. For example, if variants 5 and 9 carry the same value IDs and
            // variant 7 carries others, the IDs returned are 5 and 7.
            var ids = DataAccessProtector.ProtectFunc(Project, () =>
                LoadSimpleArrayFromTable<int>(Project.DataQuerier.ExecuteTable($"SELECT MIN([A].[ID]) AS [ID]" + Environment.NewLine + Environment.NewLine +
                        "FROM [RunnableTestCaseVariants] AS [A] LEFT JOIN" + Environment.NewLine +
                        "    (" + Environment.NewLine +
                        "        SELECT" + Environment.NewLine +
                        "            COUNT(*) AS [C]," + Environment.NewLine +
                        "            [X].[VariantValueIDs]" + Environment.NewLine +
                        "        FROM [RunnableTestCaseVariants] AS [X]" + Environment.NewLine +
                        "        GROUP BY [X].[VariantValueIDs]" + Environment.NewLine +
                        "        HAVING COUNT(*) > 1" + Environment.NewLine +
                        "    ) AS [B]" + Environment.NewLine + Environment.NewLine +
                        "ON [A].[VariantValueIDs] = [B].[VariantValueIDs]" + Environment.NewLine + Environment.NewLine +
                        "WHERE [A].[RunnableTestCaseID] IN" + Environment.NewLine +
                        "(" + Environment.NewLine +
                        "    SELECT [RunnableTestCases].[ID]" + Environment.NewLine +
                        "    FROM [RunnableTestCases]" + Environment.NewLine +
                        $"    WHERE [RunnableTestCases].[TestPlanID]={testPlan.ID}" + Environment.NewLine +
                        ")" + Environment.NewLine + Environment.NewLine +
                        "GROUP BY [A].[VariantValueIDs]" + Environment.NewLine +
                        "ORDER BY [ID]", Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("RunnableTestCaseVariants"))));
            // An empty ID list returns an empty collection here, so the second query is never
            // built with an empty IN list.
            if (ids?.Length == 0)
            {
                return new PlannedTestCaseVariantCollection();
            }

            // Loads the full rows for the chosen IDs, ordered by [OrderPosition] and then [ID], so
            // the result follows the planned order and not the grouping order of the first query.
            return DataAccessProtector.ProtectFunc(Project, () =>
            new PlannedTestCaseVariantCollection((IEnumerable<PlannedTestCaseVariant>?)this.LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable("SELECT * FROM [RunnableTestCaseVariants]" + Environment.NewLine +
            "WHERE [ID] IN (" + SybeNixStringHelper.Join(",", ids ?? Array.Empty<int>()) + ")" + Environment.NewLine +
            "ORDER BY [OrderPosition], [ID]", Project.DataQuerier.CreateParameterCollection(),
            new DataCacheInformation("RunnableTestCaseVariants"))) ?? [], true)) ?? new PlannedTestCaseVariantCollection();
        }

        #region Test run, test result and planned object lookup by ID

        internal DataRow GetTestResultByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [TestResults]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("TestResults"));
        }

        internal DataRow GetTestRunByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [TestRuns]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("TestRuns"));
        }

        internal DataRow GetPlannedTestCaseByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCases]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("RunnableTestCases"));
        }

        internal DataRow GetPlannedTestUnitByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestSuits]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("RunnableTestSuits"));
        }

        internal DataRow GetPlannedTestCaseResultItemByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseResultItems]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("RunnableTestCaseResultItems"));
        }

        /// <summary>
        /// Gets a test result by its ID, or the empty test result if none was found.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public TestResult GetTestResultByID(int id)
        {
            // The empty test result is answered without a database call. An ID that is not found
            // also gives the empty result, never null.
            if (id == TestResult.GetEmpty(Project).ID)
            {
                return TestResult.GetEmpty(Project);
            }

            var testResult = DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<TestResult>(GetTestResultByIDCore(id)));
            if (!DBObjectBase.IsNullOrEmpty(testResult))
            {
                return testResult!;
            }

            return TestResult.GetEmpty(Project);
        }

        /// <summary>
        /// Gets a test run by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public TestRun? GetTestRunByID(int id)
        {
            // IDs of 0 or below are never looked up and give null. The other by-ID getters follow
            // the same rule.
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<TestRun>(GetTestRunByIDCore(id)));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the IDs of all planned test cases.
        /// </summary>
        /// <returns>The IDs.</returns>
        public int[] GetAllPlannedTestCaseIDsDeepFlat()
        {
            return LoadSimpleArrayFromTable<int>(Project.DataQuerier.ExecuteTable(
                "SELECT [ID]" + Environment.NewLine +
                "FROM [RunnableTestCases]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("RunnableTestCases")));
        }

        /// <summary>
        /// Gets a planned test case by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCase? GetPlannedTestCaseByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestCase>(GetPlannedTestCaseByIDCore(id)));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a planned test unit by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnit? GetPlannedTestUnitByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestUnit>(GetPlannedTestUnitByIDCore(id)));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a new and initialized planned test case result item for this manager.
        /// </summary>
        /// <param name="user">The testing user.</param>
        /// <returns>The new planned test case result item.</returns>
        public PlannedTestCaseResultItem CreateNewPlannedTestCaseResultItem(User user)
        {
            // The manager and testing user are set here, so the item is tied to this project
            // before it is saved.
            return new PlannedTestCaseResultItem
            {
                OwningManager = this,
                TestingUser = user
            };
        }

        /// <summary>
        /// Creates a new and initialized planned test case result item detail for this manager.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>The new planned test case result item detail.</returns>
        public PlannedTestCaseResultItemDetail CreateNewPlannedTestCaseResultItemDetail(User user)
        {
            return new PlannedTestCaseResultItemDetail(user)
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates a new and initialized planned test case result item detail cell for this manager.
        /// </summary>
        /// <returns>The new planned test case result item detail cell.</returns>
        public PlannedTestCaseResultItemDetailCell CreateNewPlannedTestCaseResultItemDetailCell()
        {
            return new PlannedTestCaseResultItemDetailCell
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates a new and initialized planned test unit for this manager.
        /// </summary>
        /// <returns>The new planned test unit.</returns>
        public PlannedTestUnit CreateNewPlannedTestUnit()
        {
            return new PlannedTestUnit
            {
                OwningManager = this
            };
        }

        #endregion

        #region Planned test case variant value CRUD operations
        
        /// <summary>
        /// Gets a planned test case variant value by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseVariantValue? GetPlannedTestCaseVariantValueByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestCaseVariantValue>(GetPlannedTestCaseVariantValueByIDCore(id)));
            }
            else
            {
                return null;
            }
        }

        internal DataRow GetPlannedTestCaseVariantValueByIDCore(int id)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                    Project.DataQuerier.ExecuteRow(
                    "SELECT *" + Environment.NewLine +
                    "FROM [RunnableTestCaseVariantValues]" + Environment.NewLine +
                    "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                    new DataCacheInformation("RunnableTestCaseVariantValues")));
        }

        /// <summary>
        /// Gets a planned test case variant by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseVariant? GetPlannedTestCaseVariantByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestCaseVariant>(GetPlannedTestCaseVariantByIDCore(id)));
            }
            else
            {
                return null;
            }
        }

        internal DataRow GetPlannedTestCaseVariantByIDCore(int id)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                    Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseVariants]" + Environment.NewLine +
                "WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("RunnableTestCaseVariants")));
        }
        
        /// <summary>
        /// Creates a new and initialized planned test case variant value for this manager.
        /// </summary>
        /// <returns>The new planned test case variant value.</returns>
        public PlannedTestCaseVariantValue CreateNewPlannedTestCaseVariantValue()
        {
            return new PlannedTestCaseVariantValue
                       {
                           OwningManager = this
                       };
        }

        /// <summary>
        /// Creates a new and initialized planned test case variant for this manager.
        /// </summary>
        /// <returns>The new planned test case variant.</returns>
        public PlannedTestCaseVariant CreateNewPlannedTestCaseVariant()
        {
            return new PlannedTestCaseVariant
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets all planned test case variants in this manager.
        /// </summary>
        /// <returns>The result.</returns>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariants()
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseVariantCollection(this.LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseVariants]" + Environment.NewLine +
            "ORDER BY [OrderPosition], [ID]",
            Project.DataQuerier.CreateParameterCollection(),
            new DataCacheInformation("RunnableTestCaseVariants"))), true)!);
        }

        /// <summary>
        /// Gets the number of available planned test case variants.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns>The number of planned test case variants.</returns>
        public int GetAllPlannedTestCaseVariantCount(TestRun testRun)
        {
            // With test variants turned on, the count is the number of variant rows under the
            // run's planned test cases. With them turned off, the count is one per planned test
            // case plus the extra data-bound execution rows. The two modes therefore count
            // different things, and their results must not be compared.
            if (Project.Settings.UseTestVariants)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                        ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                    "SELECT COUNT(*)" + Environment.NewLine +
                    "FROM [RunnableTestCaseVariants]" + Environment.NewLine +
                    "WHERE [RunnableTestCaseID] IN" + Environment.NewLine +
                    "(" + Environment.NewLine +
                    "    SELECT [ID]" + Environment.NewLine +
                    "    FROM [RunnableTestCases]" + Environment.NewLine +
                    "    WHERE [RunnableTestCases].[TestRunID] = @ID" + Environment.NewLine +
                    ")",
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", testRun.ID)), new DataCacheInformation("RunnableTestCaseVariants", "RunnableTestCases"))));
            }
            else
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                        ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                    "SELECT COUNT(*)" + Environment.NewLine +
                    "FROM [RunnableTestCases]" + Environment.NewLine +
                    "WHERE [RunnableTestCases].[TestRunID] = @ID",
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", testRun.ID)), new DataCacheInformation("RunnableTestCases")))
                    + this.CountNonPrimaryExecutionDataRows(testRun));
            }
        }

        /// <summary>
        /// Counts the extra execution rows that come from data binding. A variant counts only if it
        /// belongs to this run, has a [DataBindingSetID], is not marked as primary (a NULL
        /// [IsPrimary] counts as not primary), and its payload JSON has an "ExecutionRowOrdinal"
        /// above 0. For example, three such variants with ordinals 0, 1 and 2 add 2.
        /// </summary>
        private int CountNonPrimaryExecutionDataRows(TestRun run)
        {
            // Returns 0 when the [DataBindingPayload] column does not exist in the project
            // database, so the query below never names a missing column.
            if (!Project.DataQuerier.ContainsTableColumn("RunnableTestCaseVariants", "DataBindingPayload")) return 0;
            const string sql = "SELECT v.[DataBindingPayload] FROM [RunnableTestCaseVariants] v" + "\n" +
                  "  INNER JOIN [RunnableTestCases] c ON c.[ID]=v.[RunnableTestCaseID]" + "\n" +
                  "  WHERE c.[TestRunID]=@ID AND v.[DataBindingSetID] IS NOT NULL" + "\n" +
                  "    AND (v.[IsPrimary] IS NULL OR v.[IsPrimary]=$(false))";
            var dt = Project.DataQuerier.ExecuteTable(sql,
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", run.ID)),
                new DataCacheInformation("RunnableTestCaseVariants", "RunnableTestCases"));
            return System.Linq.Enumerable.Count(dt.AsEnumerable(), row =>
            {
                // Skips rows whose payload is not a string, including DBNull, before parsing.
                if (row[0] is not string json) return false;
                // JObject.Parse throws on text that is not a JSON object, and that exception
                // leaves this count uncaught.
                var o = JObject.Parse(json);
                // A missing, null or non-positive ordinal does not count. The row with ordinal 0
                // is left out.
                return o["ExecutionRowOrdinal"]?.Value<int?>() is > 0;
            });
        }

        #endregion

        #region PlannedTestUnit CRUD operations
        
        /// <summary>
        /// Gets all planned test units beneath a planned test unit.
        /// </summary>
        /// <param name="parent">The planned test unit.</param>
        /// <param name="lazy">Specifies if the objects should be lazy loaded.</param>
        /// <returns>The list of planned test units.</returns>
        public PlannedTestUnitCollection GetPlannedTestUnits(PlannedTestUnit parent, bool lazy)
        {
            // The lazy path filters only by parent ID, whatever the run or plan.
            if (lazy)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    new PlannedTestUnitCollection(parent, this.LoadArrayFromTable<PlannedTestUnit>(
                        Project.DataQuerier.ExecuteTable(
                    "SELECT *" + Environment.NewLine +
                    "FROM [RunnableTestSuits]" + Environment.NewLine +
                    "WHERE [ParentID]=@RunnableTestSuitID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)),
                    new DataCacheInformation("RunnableTestSuits", "TestSuits")))));
            }

            // In the non-lazy path, rows are matched by owner. A unit that has no test run is a
            // template unit and gets only the template children of its plan. A unit with neither a
            // test run nor a plan gets an empty collection.
            if (DBObjectBase.IsNullOrEmpty(parent.TestRun))
            {
                if (DBObjectBase.IsNullOrEmpty(parent.TestPlan))
                {
                    return new PlannedTestUnitCollection();
                }

                return DataAccessProtector.ProtectFunc(Project, () =>
                    new PlannedTestUnitCollection(parent, this.LoadArrayFromTable<PlannedTestUnit>(
                        Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                "FROM [RunnableTestSuits]" + Environment.NewLine +
                "WHERE [TestPlanID]=@TestPlanID" + Environment.NewLine +
                "AND [TestRunID] IS NULL" + Environment.NewLine +
                "AND [ParentID]=@RunnableTestSuitID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@TestPlanID", parent.TestPlanID),
                    Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)), new DataCacheInformation("RunnableTestSuits", "TestSuits")))));
            }

            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(parent, this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID]=@TestRunID" + Environment.NewLine +
            "AND [ParentID]=@RunnableTestSuitID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", parent.TestRunID),
                Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)), new DataCacheInformation("RunnableTestSuits", "TestSuits")))));
        }
        
        /// <summary>
        /// Gets all planned test cases that are associated to a certain test run.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseCollection GetAllPlannedTestCases(TestRun testRun)
        {
            return new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCases]" + Environment.NewLine +
            "WHERE [TestRunID]=@TestRunID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID)), new DataCacheInformation("RunnableTestCases"))));
        }
        
        /// <summary>
        /// Gets all planned test cases that are associated to a certain test plan.
        /// </summary>
        /// <param name="testPlan">The test plan to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseCollection GetAllTemplatePlannedTestCases(TestPlan testPlan)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCases]" + Environment.NewLine +
            "WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)), new DataCacheInformation("RunnableTestCases")))));
        }

        /// <summary>
        /// Gets all template associated planned test cases.
        /// </summary>
        /// <param name="plannedTestCase">The planned test case.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseCollection GetAllTemplateAssociatedTestRunPlannedTestCases(PlannedTestCase plannedTestCase)
        {
            // In template context this returns the planned test cases of the test runs of the same
            // plan that come from the same test case. Otherwise it returns only the given case
            // itself.
            if (plannedTestCase.IsTemplateContext)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                    Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCases]" + Environment.NewLine +
                "WHERE [TestRunID] IS NOT NULL" + Environment.NewLine +
                "AND [TestPlanID]=@ID" + Environment.NewLine +
                "AND [TestCaseID]=@TestCaseID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", plannedTestCase.TestPlanID),
                    Project.DataQuerier.CreateParameter("@TestCaseID", plannedTestCase.TestCaseID)), new DataCacheInformation("RunnableTestCases")))));
            }

            return new PlannedTestCaseCollection
            {
                plannedTestCase
            };
        }

        /// <summary>
        /// Gets test all planned test cases that are associated to a certain test plan and can be synchronized deep flat.
        /// </summary>
        /// <param name="testPlan">The test plan to work with.</param>
        /// <param name="cancelable">The cancelation source.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseCollection GetAllTemplateSynchronizablePlannedTestCasesDeepFlat(TestPlan testPlan, Cancelable? cancelable)
        {
            // Finds the template planned test cases of the plan (rows with a NULL [TestRunID])
            // that are out of date with their source test case. A row qualifies when it was
            // modified earlier than the test case, or when one of its attributes is older than the
            // test case's attribute of the same name.
            var hierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(testPlan);
            // The cancel check runs after the hierarchy recalculation and before the query, so a
            // cancel request stops the method before any row is loaded.
            CancelHelper.CheckThrowCancel(cancelable, null);
            var dq = Project.DataQuerier;
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                dq.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCases]" + Environment.NewLine +
            "WHERE [RunnableTestCases].[TestPlanID]=@ID" + Environment.NewLine +
            "AND [RunnableTestCases].[TestRunID] IS NULL" + Environment.NewLine +
            "AND" + Environment.NewLine +
            "(" + Environment.NewLine +
            "    (" + Environment.NewLine +
            "        [RunnableTestCases].[DateModified] <" + Environment.NewLine +
            "        (" + Environment.NewLine +
            "            SELECT" + Environment.NewLine +
            "            [TestCases].[DateModified]" + Environment.NewLine +
            "            FROM [TestCases]" + Environment.NewLine +
            "            WHERE [TestCases].[ID]=[RunnableTestCases].[TestCaseID]" + Environment.NewLine +
            "        )" + Environment.NewLine +
            "    )" + Environment.NewLine +
            "    OR" + Environment.NewLine +
            "    (" + Environment.NewLine +
            "        [RunnableTestCases].[ID] IN" + Environment.NewLine +
            "        (" + Environment.NewLine +
            "            SELECT A1.[ObjectID]" + Environment.NewLine +
            "            FROM [Attributes] A1 LEFT JOIN [Attributes] A2" + Environment.NewLine +
            "                ON A1.[Name] = A2.[Name]" + Environment.NewLine +
            "            WHERE A1.[ObjectType]=@RtcObjectType" + Environment.NewLine +
            "                AND A2.[ObjectType]=@TcObjectType" + Environment.NewLine +
            "                AND A1.[Name] = A2.[Name]" + Environment.NewLine +
            "                AND A1.[DateModified] < A2.[DateModified]" + Environment.NewLine +
            "                AND A2.[ObjectID] = [RunnableTestCases].[TestCaseID]" + Environment.NewLine +
            "        )" + Environment.NewLine +
            "    )" + Environment.NewLine +
            ")",
            dq.CreateParameterCollection(
                dq.CreateParameter("@ID", testPlan.ID),
                dq.CreateParameter("@HierarchyIDs", hierarchyIDs),
                dq.CreateParameter("@TcObjectType", new TestCase().TableName),
                dq.CreateParameter("@RtcObjectType", new PlannedTestCase().TableName)), new DataCacheInformation("RunnableTestCases", "TestCases")))));
        }

        /// <summary>
        /// Gets all planned test units that are associated to a certain test run.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnitCollection GetAllPlannedTestUnits(TestRun testRun)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID]=@TestRunID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID)), new DataCacheInformation("RunnableTestSuits")))));
        }
        
        /// <summary>
        /// Gets all planned test units that are associated to a certain test plan.
        /// </summary>
        /// <param name="testPlan">The test plan to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnitCollection GetAllTemplatePlannedTestSuits(TestPlan testPlan)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)), new DataCacheInformation("RunnableTestSuits")))));
        }

        /// <summary>
        /// Gets the root element of the associated planned test units.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnitCollection GetRootPlannedTestUnits(TestRun testRun)
        {
            // A null run or an unsaved run (ID of 0 or below) gives an empty collection without a
            // query.
            if (testRun != null && testRun.ID > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                            Project?.DataQuerier?.ExecuteTable(
                        "SELECT *" + Environment.NewLine +
                        "FROM [RunnableTestSuits]" + Environment.NewLine +
                        "WHERE [TestRunID]=@TestRunID" + Environment.NewLine +
                        "AND [ParentID] IS NULL",
                        Project.DataQuerier.CreateParameterCollection(
                            Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID)), new DataCacheInformation("RunnableTestSuits", "TestSuits")))));
            }

            return new PlannedTestUnitCollection();
        }

        /// <summary>
        /// Gets the root element of the associated planned template test units.
        /// </summary>
        /// <param name="testPlan">The test plan to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnitCollection GetRootTemplatePlannedTestSuits(TestPlan testPlan)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID" + Environment.NewLine +
            "AND [ParentID] IS NULL",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)), new DataCacheInformation("RunnableTestSuits")))));
        }

        /// <summary>
        /// Gets a template planned test suit based on the test plan and the test unit.
        /// </summary>
        /// <param name="testPlan">The test plan to work with.</param>
        /// <param name="testUnit">The test unit.</param>
        /// <returns>Planned test unit.</returns>
        public PlannedTestUnit? GetTemplatePlannedTestSuit(TestPlan testPlan, TestUnit testUnit)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<PlannedTestUnit>(
                Project.DataQuerier.ExecuteRow(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID] IS NULL AND [TestPlanID]=@TestPlanID AND [TestSuitID]=@TestSuitID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestPlanID", testPlan.ID),
                Project.DataQuerier.CreateParameter("@TestSuitID", testUnit.ID)), new DataCacheInformation("RunnableTestSuits"))));
        }

        /// <summary>
        /// Gets a planned test suit based on the test run and the test unit.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <param name="testUnit">The test unit.</param>
        /// <returns>Planned test unit.</returns>
        public PlannedTestUnit? GetPlannedTestSuit(TestRun testRun, TestUnit testUnit)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<PlannedTestUnit>(
                Project.DataQuerier.ExecuteRow(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID]=@TestRunID AND [TestSuitID]=@TestSuitID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID),
                Project.DataQuerier.CreateParameter("@TestSuitID", testUnit.ID)), new DataCacheInformation("RunnableTestSuits"))));
        }
        
        /// <summary>
        /// Gets the planned test case quick cells.
        /// </summary>
        /// <param name="row">The planned test case quick row.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseQuickCellCollection GetPlannedTestQuickCells(PlannedTestCaseQuickRow row)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseQuickCellCollection(this.LoadArrayFromTable<PlannedTestCaseQuickCell>(Project.DataQuerier.ExecuteTable(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseQuickCells]" + Environment.NewLine +
                "WHERE [RunnableTestCaseQuickRowID] = @ID" + Environment.NewLine +
                "ORDER BY [OrderPosition], [ID]",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", row.ID)), new DataCacheInformation("RunnableTestCaseQuickCells")))));
        }

        /// <summary>
        /// Gets the planned test case quick rows.
        /// </summary>
        /// <param name="variant">The planned test case variant.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseQuickRowCollection GetPlannedTestCaseQuickRows(PlannedTestCaseVariant variant)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseQuickRowCollection(this.LoadArrayFromTable<PlannedTestCaseQuickRow>(
                Project.DataQuerier.ExecuteTable(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseQuickRows]" + Environment.NewLine +
                "WHERE [RunnableTestCaseVariantID] = @ID" + Environment.NewLine +
                "ORDER BY [OrderPosition], [ID]",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", variant.ID)), new DataCacheInformation("RunnableTestCaseQuickRows")))));
        }

        /// <summary>
        /// Creates a new and initialized planned test case quick row for this manager.
        /// </summary>
        /// <returns>The new planned test case quick row.</returns>
        public PlannedTestCaseQuickRow CreateNewPlannedTestCaseQuickRow()
        {
            return new PlannedTestCaseQuickRow
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates a new and initialized planned test case quick cell for this manager.
        /// </summary>
        /// <returns>The new planned test case quick cell.</returns>
        public PlannedTestCaseQuickCell CreateNewPlannedTestCaseQuickCell()
        {
            return new PlannedTestCaseQuickCell
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets a planned test case quick row by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseQuickRow? GetPlannedTestCaseQuickRowByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestCaseQuickRow>(GetPlannedTestCaseQuickRowByIDCore(id)));
            }
            else
            {
                return null;
            }
        }

        internal DataRow GetPlannedTestCaseQuickRowByIDCore(int id)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                    Project.DataQuerier.ExecuteRow(
                    "SELECT *" + Environment.NewLine +
                    "FROM [RunnableTestCaseQuickRows]" + Environment.NewLine +
                    "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                    new DataCacheInformation("RunnableTestCaseQuickRows")));
        }

        /// <summary>
        /// Gets a planned test case quick cell by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseQuickCell? GetPlannedTestCaseQuickCellByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestCaseQuickCell>(GetPlannedTestCaseQuickCellByIDCore(id)));
            }
            else
            {
                return null;
            }
        }

        internal DataRow GetPlannedTestCaseQuickCellByIDCore(int id)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                    Project.DataQuerier.ExecuteRow(
                    "SELECT *" + Environment.NewLine +
                    "FROM [RunnableTestCaseQuickCells]" + Environment.NewLine +
                    "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                    new DataCacheInformation("RunnableTestCaseQuickCells")));
        }

        /// <summary>
        /// Gets the planned test case result item detail that belongs to a planned test case quick row.
        /// </summary>
        /// <param name="plannedTestCaseQuickRow">The planned test case quick row.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemDetail? GetPlannedTestCaseResultItemDetailByQuickRow(PlannedTestCaseQuickRow plannedTestCaseQuickRow)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<PlannedTestCaseResultItemDetail>(
                Project.DataQuerier.ExecuteRow(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItemDetails]" + Environment.NewLine +
            "WHERE [RunnableTestCaseQuickRowID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", plannedTestCaseQuickRow.ID)), new DataCacheInformation("RunnableTestCaseResultItemDetails"))));
        }

        /// <summary>
        /// Gets the planned test case result item detail cell that belongs to a planned test case quick cell.
        /// </summary>
        /// <param name="plannedTestCaseQuickCell">The planned test case quick cell.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemDetailCell? GetPlannedTestCaseResultItemDetailCellByQuickCell(PlannedTestCaseQuickCell plannedTestCaseQuickCell)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<PlannedTestCaseResultItemDetailCell>(
                Project.DataQuerier.ExecuteRow(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItemDetailCells]" + Environment.NewLine +
            "WHERE [RunnableTestCaseQuickCellID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", plannedTestCaseQuickCell.ID)), new DataCacheInformation("RunnableTestCaseResultItemDetailCells"))));
        }
        
        #endregion

        #region PlannedTestCaseDependency CRUD operations

        /// <summary>
        /// Gets a collection of planned test case dependencies thatthe planned test case depends upon.
        /// </summary>
        /// <param name="testCase">The planned test case.</param>
        /// <returns>The result.</returns>
        public List<PlannedTestCaseDependency> GetPlannedTestCaseDependenciesThePlannedTestCaseDependsUpon(PlannedTestCase testCase)
        {
            return GetPlannedTestCaseDependenciesThePlannedTestCaseDependsUpon(testCase.ID);
        }

        /// <summary>
        /// Gets a collection of planned test case dependencies thatthe planned test case depends upon.
        /// </summary>
        /// <param name="plannedTestCaseID">The planned test case ID.</param>
        /// <returns>The result.</returns>
        public List<PlannedTestCaseDependency> GetPlannedTestCaseDependenciesThePlannedTestCaseDependsUpon(int plannedTestCaseID)
        {
            return new PlannedTestCaseDependencyCollection((IEnumerable<PlannedTestCaseDependency>?)this.LoadArrayFromTable<PlannedTestCaseDependency>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseDependencies]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] = @RunnableTestCaseID" + Environment.NewLine +
            "ORDER BY [OrderPosition]",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@RunnableTestCaseID", plannedTestCaseID)), new DataCacheInformation("RunnableTestCaseDependencies"))), true)!;
        }

        /// <summary>
        /// Gets a collectiob of planned test case dependencies that depend on the planned test case.
        /// </summary>
        /// <param name="testCase">The planned test case.</param>
        /// <returns>The result.</returns>
        public List<PlannedTestCaseDependency> GetPlannedTestCaseDependenciesThatDependOnThePlannedTestCase(PlannedTestCase testCase)
        {
            return GetPlannedTestCaseDependenciesThatDependOnThePlannedTestCase(testCase.ID);
        }

        /// <summary>
        /// Gets a collectiob of planned test case dependencies that depend on the planned test case.
        /// </summary>
        /// <param name="plannedTestCaseID">The planned test case ID.</param>
        /// <returns>The result.</returns>
        public List<PlannedTestCaseDependency> GetPlannedTestCaseDependenciesThatDependOnThePlannedTestCase(int plannedTestCaseID)
        {
            return new PlannedTestCaseDependencyCollection((IEnumerable<PlannedTestCaseDependency>?)this.LoadArrayFromTable<PlannedTestCaseDependency>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseDependencies]" + Environment.NewLine +
            "WHERE [DependsOnRunnableTestCaseID] = @RunnableTestCaseID" + Environment.NewLine +
            "ORDER BY [OrderPosition]",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@RunnableTestCaseID", plannedTestCaseID)), new DataCacheInformation("RunnableTestCaseDependencies"))), true)!;
        }

        #endregion

        #region PlannedTestCaseResultItem CRUD operations

        /// <summary>
        /// The parent must not be null, because its ID is read directly.
        /// </summary>
        internal PlannedTestCaseResultItem? GetPlannedTestCaseResultItem(PlannedTestCaseVariant? parent)
        {
            return GetPlannedTestCaseResultItem(parent!.ID);
        }
        
        /// <summary>
        /// Gets the latest planned test case result item for a specified planned test case variant.
        /// </summary>
        /// <param name="ptcvId">The planned test case variant ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItem? GetPlannedTestCaseResultItem(int ptcvId)
        {
            // TOP 1 with [ID] DESC returns the newest result item of the variant, or null if it
            // has none.
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteRow(
            "SELECT TOP 1 *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItems]" + Environment.NewLine +
            "WHERE [RunnableTestCaseVariantID]=@ID" + Environment.NewLine +
            "ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", ptcvId)), new DataCacheInformation("RunnableTestCaseResultItems"))));
        }
        
        /// <summary>
        /// The parent must not be null, because its ID is read directly.
        /// </summary>
        internal PlannedTestCaseResultItemDetailCollection? GetPlannedTestCaseResultItemDetails(PlannedTestCaseResultItem parent)
        {
            return GetPlannedTestCaseResultItemDetails(parent!.ID);
        }
        
        /// <summary>
        /// Gets the latest planned test case result items for a specified planned test case result item.
        /// </summary>
        /// <param name="ptcqrID">The planned test case result item ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemDetailCollection? GetPlannedTestCaseResultItemDetails(int ptcqrID)
        {
            // A null load falls back to an empty collection, so callers get a collection even
            // though the return type allows null.
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseResultItemDetailCollection((IEnumerable<PlannedTestCaseResultItemDetail>?)this.LoadArrayFromTable<PlannedTestCaseResultItemDetail>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItemDetails]" + Environment.NewLine +
            "WHERE [RunnableTestCaseResultItemID]=@ID" + Environment.NewLine +
            "ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", ptcqrID)), new DataCacheInformation("RunnableTestCaseResultItemDetails"))) ?? [])) ?? new PlannedTestCaseResultItemDetailCollection();
        }

        /// <summary>
        /// The parent must not be null, because its ID is read directly.
        /// </summary>
        internal PlannedTestCaseResultItemDetailCellCollection? GetPlannedTestCaseResultItemDetailCells(PlannedTestCaseResultItemDetail parent)
        {
            return GetPlannedTestCaseResultItemDetailCells(parent!.ID);
        }

        /// <summary>
        /// Gets the planned test case result item detail cells for a specified planned test case result item detail.
        /// </summary>
        /// <param name="ptcqrID">The planned test case result item detail ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemDetailCellCollection GetPlannedTestCaseResultItemDetailCells(int ptcqrID)
        {
            // Cells are ordered by [OrderPosition]. Within the same position, the newest ID comes
            // first.
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseResultItemDetailCellCollection((IEnumerable<PlannedTestCaseResultItemDetailCell>?)this.LoadArrayFromTable<PlannedTestCaseResultItemDetailCell>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItemDetailCells]" + Environment.NewLine +
            "WHERE [RunnableTestCaseResultItemDetailID]=@ID" + Environment.NewLine +
            "ORDER BY [OrderPosition], [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", ptcqrID)), new DataCacheInformation("RunnableTestCaseResultItemDetailCells")))));
        }
        
        #endregion

        /// <summary>
        /// Gets all test units that are associated to a certain test run.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnitCollection GetAllTestUnits(TestRun testRun)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testRun.ID)), new DataCacheInformation("RunnableTestSuits")))));
        }

        /// <summary>
        /// Gets all test units that are associated to a certain test plan.
        /// </summary>
        /// <param name="testPlan">The test plan to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnitCollection GetAllTemplateTestSuits(TestPlan testPlan)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)), new DataCacheInformation("RunnableTestSuits")))));
        }

        /// <summary>
        /// Gets planned test cases based on the test run.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>Planned test cases collection.</returns>
        public PlannedTestCaseCollection GetAllTestCases(TestRun testRun)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
    "FROM [RunnableTestCases]" + Environment.NewLine +
    "WHERE [TestRunID]=@ID",
    Project.DataQuerier.CreateParameterCollection(
        Project.DataQuerier.CreateParameter("@ID", testRun.ID)), new DataCacheInformation("RunnableTestCases")))));
        }

        /// <summary>
        /// Gets the template planned test cases based on the test plan.
        /// </summary>
        /// <param name="testPlan">The test plan to work with.</param>
        /// <returns>Planned test cases collection.</returns>
        public PlannedTestCaseCollection GetAllTemplateTestCases(TestPlan testPlan)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCases]" + Environment.NewLine +
            "WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)), new DataCacheInformation("RunnableTestCases")))));
        }

        /// <summary>
        /// Gets planned test cases based on the query.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <returns>Planned test cases collection.</returns>
        public PlannedTestCaseCollection GetPlannedTestCases(string query)
        {
            // The query text is executed as given, with no parameters. The rows it returns must
            // match the columns of PlannedTestCase.
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(query))));
        }

        /// <summary>
        /// Gets the planned test cases of a planned test suit based on the planned test suit.
        /// </summary>
        /// <param name="parent">The planned test suit.</param>
        /// <param name="lazy">Specifies if the objects should be lazy loaded.</param>
        /// <returns>Planned test cases collection.</returns>
        public PlannedTestCaseCollection GetPlannedTestCases(PlannedTestUnit parent, bool lazy)
        {
            // The lazy path filters only by the suite ID.
            if (lazy)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    new PlannedTestCaseCollection(parent, this.LoadArrayFromTable<PlannedTestCase>(
                    Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                    "FROM [RunnableTestCases]" + Environment.NewLine +
                    "WHERE [RunnableTestSuitID]=@RunnableTestSuitID",
                    Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)), new DataCacheInformation("RunnableTestCases")))));
            }

            // Same owner rule as for planned test units: no run ID means template rows of the
            // plan, and no IDs at all means an empty collection.
            if (DBObjectBase.IsEmptyID(parent.TestRunID))
            {
                if (DBObjectBase.IsEmptyID(parent.TestPlanID))
                {
                    return new PlannedTestCaseCollection();
                }

                return DataAccessProtector.ProtectFunc(Project, () =>
                    new PlannedTestCaseCollection(parent, this.LoadArrayFromTable<PlannedTestCase>(
                        Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                    "FROM [RunnableTestCases]" + Environment.NewLine +
                    "WHERE [TestPlanID]=@TestPlanID" + Environment.NewLine +
                    "AND [TestRunID] IS NULL" + Environment.NewLine +
                    "AND [RunnableTestSuitID]=@RunnableTestSuitID",
                    Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@TestPlanID", parent.TestPlanID),
                        Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)), new DataCacheInformation("RunnableTestCases")))));
            }

            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseCollection(parent, this.LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCases]" + Environment.NewLine +
            "WHERE [TestRunID]=@TestRunID" + Environment.NewLine +
            "AND [RunnableTestSuitID]=@RunnableTestSuitID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", parent.TestRunID),
                Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)), new DataCacheInformation("RunnableTestCases")))));
        }

        /// <summary>
        /// Creates a new and initialized planned test case for this manager.
        /// </summary>
        /// <returns>The new planned test case.</returns>
        public PlannedTestCase CreateNewPlannedTestCase()
        {
            return new PlannedTestCase
            {
                OwningManager = this
            };
        }

        #region Planned test case result items and test runs

        /// <summary>
        /// Gets the latest planned test case result item per planned test case of a test run.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItems(TestRun testRun)
        {
            var items = DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseResultItemCollection(this.LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItems]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] IN" + Environment.NewLine +
            "(" + Environment.NewLine +
            "    SELECT [RunnableTestCases].[ID]" + Environment.NewLine +
            "    FROM [RunnableTestCases]" + Environment.NewLine +
            "    WHERE [RunnableTestCases].[TestRunID]=@ID" + Environment.NewLine +
            ")" + Environment.NewLine +
            "ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testRun.ID)), new DataCacheInformation("RunnableTestCases", "RunnableTestCaseResultItems")))));

            // Items arrive newest first ([ID] DESC), so the first item seen for each planned test
            // case is its latest. For example, items 12 (case 3), 10 (case 3) and 8 (case 4) give
            // 12 and 8. The result keeps the newest-first order.
            var parentIDs = new List<int>();
            var result = new PlannedTestCaseResultItemCollection();
            items.ForEach(x =>
            {
                // List.Contains is a linear search, so this loop grows with the square of the item
                // count.
                if (!parentIDs.Contains(x.PlannedTestCaseID))
                {
                    parentIDs.Add(x.PlannedTestCaseID);
                    result.Add(x);
                }
            });

            return result;
        }

        /// <summary>
        /// Gets the latest planned test case result item per planned test case of a test run for a certain test case.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <param name="testCaseID">The test case ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsForTestCase(TestRun testRun, int testCaseID)
        {
            var items = DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseResultItemCollection(this.LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItems]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] IN" + Environment.NewLine +
            "(" + Environment.NewLine +
            "    SELECT [RunnableTestCases].[ID]" + Environment.NewLine +
            "    FROM [RunnableTestCases]" + Environment.NewLine +
            "    WHERE [RunnableTestCases].[TestRunID]=@ID1" + Environment.NewLine +
            "    AND [RunnableTestCases].[TestCaseID]=@ID2" + Environment.NewLine +
            ")" + Environment.NewLine +
            "ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID1", testRun.ID),
                Project.DataQuerier.CreateParameter("@ID2", testCaseID)), new DataCacheInformation("RunnableTestCases", "RunnableTestCaseResultItems")))));

            // Same rule as above: the newest item per planned test case is kept because the query
            // sorts by [ID] descending.
            var parentIDs = new List<int>();
            var result = new PlannedTestCaseResultItemCollection();
            items.ForEach(x =>
            {
                if (!parentIDs.Contains(x.PlannedTestCaseID))
                {
                    parentIDs.Add(x.PlannedTestCaseID);
                    result.Add(x);
                }
            });

            return result;
        }

        /// <summary>
        /// Gets all planned test case result items for a certain test case.
        /// </summary>
        /// <param name="testCaseID">The test case ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsForTestCase(int testCaseID)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseResultItemCollection(this.LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItems]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] IN" + Environment.NewLine +
            "(" + Environment.NewLine +
            "    SELECT [RunnableTestCases].[ID]" + Environment.NewLine +
            "    FROM [RunnableTestCases]" + Environment.NewLine +
            "    WHERE [RunnableTestCases].[TestCaseID]=@ID1" + Environment.NewLine +
            ")" + Environment.NewLine +
            "ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID1", testCaseID)), new DataCacheInformation("RunnableTestCases", "RunnableTestCaseResultItems")))));
        }

        /// <summary>
        /// Gets all planned test case result items.
        /// </summary>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat()
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseResultItemCollection(this.LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseResultItems]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("RunnableTestCaseResultItems")))));
        }

        /// <summary>
        /// Gets the IDs of all planned test case result items.
        /// </summary>
        /// <returns>The IDs.</returns>
        public int[] GetAllPlannedTestCaseResultItemIDsDeepFlat()
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                LoadSimpleArrayFromTable<int>(Project.DataQuerier.ExecuteTable("SELECT [ID]" + Environment.NewLine +
                "FROM [RunnableTestCaseResultItems]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("RunnableTestCaseResultItems"))));
        }

        /// <summary>
        /// Gets all test runs of a test plan.
        /// </summary>
        /// <param name="parent">The test plan.</param>
        /// <returns>The result.</returns>
        public TestRunCollection GetAllTestRuns(TestPlan parent)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new TestRunCollection(parent, this.LoadArrayFromTable<TestRun>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [TestRuns]" + Environment.NewLine +
            "WHERE [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", parent.ID)), new DataCacheInformation("TestRuns")))));
        }

        /// <summary>
        /// Gets all test runs of a test environment.
        /// </summary>
        /// <param name="parent">The test environment.</param>
        /// <returns>The result.</returns>
        public TestRunCollection GetAllTestRuns(TestEnvironment parent)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new TestRunCollection(this.LoadArrayFromTable<TestRun>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [TestRuns]" + Environment.NewLine +
            "WHERE [TestEnvironmentID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", parent.ID)), new DataCacheInformation("TestRuns")))));
        }

        /// <summary>
        /// Gets all test runs of a test environment that are in a certain state.
        /// </summary>
        /// <param name="parent">The test environment.</param>
        /// <param name="state">The state.</param>
        /// <returns>The result.</returns>
        public TestRunCollection GetAllTestRunsWithState(TestEnvironment parent, TestRunState state)
        {
            // The state is stored as the enum name, so renaming a TestRunState member breaks
            // matching against existing rows.
            return DataAccessProtector.ProtectFunc(Project, () =>
                new TestRunCollection(this.LoadArrayFromTable<TestRun>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [TestRuns]" + Environment.NewLine +
            "WHERE [TestEnvironmentID]=@ID" + Environment.NewLine +
            "AND [State]=@State",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", parent.ID),
                Project.DataQuerier.CreateParameter("@State", state.DeclaredName())), new DataCacheInformation("TestRuns")))));
        }

        /// <summary>
        /// Gets all test runs.
        /// </summary>
        /// <returns>The result.</returns>
        public TestRunCollection GetAllTestRunsDeepFlat()
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new TestRunCollection(this.LoadArrayFromTable<TestRun>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                "FROM [TestRuns]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestRuns")))));
        }

        /// <summary>
        /// Gets the test runs of a test environment according to the cumulation mode of the project settings,
        /// newest first.
        /// </summary>
        /// <param name="environment">The test environment.</param>
        /// <returns>The result.</returns>
        public TestRunCollection GetLatestTestRunsIntelligent(TestEnvironment environment)
        {
            // Chooses which runs of the environment count towards results. The Latest modes return
            // at most one run. The All modes return every matching run, sorted by ID descending so
            // that the newest run comes first.
            switch (Project.Settings.TestRunCumulationMode)
            {
                case TestRunCumulationMode.LatestFinished:
                {
                    var latestFinished = GetLatestTestRunWithState(environment, TestRunState.Finished);
                    if (latestFinished != null)
                    {
                        // An environment that has no finished run gives an empty collection, never
                        // null.
                        return new TestRunCollection { latestFinished };
                    }

                    return new TestRunCollection();
                }
                case TestRunCumulationMode.Latest:
                {
                    var latest = GetLatestTestRun(environment);
                    if (latest != null)
                    {
                        return new TestRunCollection { latest };
                    }

                    return new TestRunCollection();
                }
                case TestRunCumulationMode.AllFinished:
                {
                    var allFinished = GetAllTestRunsWithState(environment, TestRunState.Finished);
                    // The database order is not guaranteed, so the runs are sorted here by ID,
                    // highest first.
                    allFinished.Sort((x, y) => y.ID.CompareTo(x.ID));
                    return allFinished;
                }
                case TestRunCumulationMode.All:
                {
                    var all = GetAllTestRuns(environment);
                    all.Sort((x, y) => y.ID.CompareTo(x.ID));
                    return all;
                }
                // Loads the same runs as All. Any difference between the two modes lies with the
                // callers, not in this method.
                case TestRunCumulationMode.AllAllowDuplicates:
                {
                    var allWithDuplicates = GetAllTestRuns(environment);
                    allWithDuplicates.Sort((x, y) => y.ID.CompareTo(x.ID));
                    return allWithDuplicates;
                }
                default:
                    // Any mode value not listed above throws, so a new cumulation mode must be
                    // added to this switch.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the latest test run of a test environment that is in a certain state.
        /// </summary>
        /// <param name="environment">The test environment.</param>
        /// <param name="state">The state.</param>
        /// <returns>The result.</returns>
        public TestRun? GetLatestTestRunWithState(TestEnvironment environment, TestRunState state)
        {
            // TOP 1 with [ID] DESC picks the highest-ID run in that state.
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<TestRun>(
                Project.DataQuerier.ExecuteRow(
            "SELECT TOP 1 *" + Environment.NewLine +
            "FROM [TestRuns]" + Environment.NewLine +
            "WHERE [TestEnvironmentID]=@ID" + Environment.NewLine +
            "AND [State]=@State" + Environment.NewLine +
            "ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", environment.ID),
                Project.DataQuerier.CreateParameter("@State", state.DeclaredName())), new DataCacheInformation("TestRuns"))));
        }

        /// <summary>
        /// Gets the latest test run of a test environment.
        /// </summary>
        /// <param name="environment">The test environment.</param>
        /// <returns>The result.</returns>
        public TestRun? GetLatestTestRun(TestEnvironment environment)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<TestRun>(
                Project.DataQuerier.ExecuteRow(
            "SELECT TOP 1 *" + Environment.NewLine +
            "FROM [TestRuns]" + Environment.NewLine +
            "WHERE [TestEnvironmentID]=@ID" + Environment.NewLine +
            "ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", environment.ID)), new DataCacheInformation("TestRuns"))));
        }

        /// <summary>
        /// Creates a new and initialized test run for this manager.
        /// </summary>
        /// <returns>The new test run.</returns>
        public TestRun CreateNewTestRun()
        {
            return new TestRun
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets a planned test case result item by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItem? GetPlannedTestCaseResultItemByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestCaseResultItem>(
                    Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseResultItems]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("RunnableTestCaseResultItems"))));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a planned test case result item detail by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemDetail? GetPlannedTestCaseResultItemDetailByID(int id)
        {
            if (id > 0)
            {
                return this.LoadObjectFromRow<PlannedTestCaseResultItemDetail>(
                    Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseResultItemDetails]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("RunnableTestCaseResultItemDetails")));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a planned test case result item detail cell by its ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemDetailCell? GetPlannedTestCaseResultItemDetailCellByID(int id)
        {
            if (id > 0)
            {
                return DataAccessProtector.ProtectFunc(Project, () =>
                    this.LoadObjectFromRow<PlannedTestCaseResultItemDetailCell>(
                    Project.DataQuerier.ExecuteRow(
                "SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCaseResultItemDetailCells]" + Environment.NewLine +
                "WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("RunnableTestCaseResultItemDetailCells"))));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a new and initialized test plan for this manager.
        /// </summary>
        /// <returns>The new test plan.</returns>
        public TestPlan CreateNewTestPlan()
        {
            return new TestPlan
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets all planned test units that were created from a certain test unit.
        /// </summary>
        /// <param name="testUnit">The test unit.</param>
        /// <returns>The result.</returns>
        public PlannedTestUnitCollection GetPlannedTestUnitsByTestUnit(TestUnit testUnit)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestSuits]" + Environment.NewLine +
            "WHERE [TestSuitID]=@TestSuitID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestSuitID", testUnit.ID)), new DataCacheInformation("RunnableTestSuits")))));
        }

        /// <summary>
        /// Gets all planned test case variants of the planned test cases that were created from a certain test case.
        /// </summary>
        /// <param name="testCase">The test case.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariantsByTestCase(TestCase testCase)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseVariantCollection(this.LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseVariants]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] IN" + Environment.NewLine +
            "(" + Environment.NewLine +
            "    SELECT [RunnableTestCases].[ID]" + Environment.NewLine +
            "    FROM [RunnableTestCases]" + Environment.NewLine +
            "    WHERE [RunnableTestCases].[TestCaseID]=@TestCaseID" + Environment.NewLine +
            ")",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestCaseID", testCase.ID)), new DataCacheInformation("RunnableTestCases", "RunnableTestCaseVariants"))), true)!);
        }

        /// <summary>
        /// Gets the planned test case result items without variant of the planned test cases that were created from a certain test case.
        /// </summary>
        /// <param name="testCase">The test case.</param>
        /// <returns>The result.</returns>
        public PlannedTestCaseResultItemCollection GetPlannedTestCaseResultItemsByTestCase(TestCase testCase)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseResultItemCollection(this.LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseResultItems]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] IN" + Environment.NewLine +
            "(" + Environment.NewLine +
            "    SELECT [RunnableTestCases].[ID]" + Environment.NewLine +
            "    FROM [RunnableTestCases]" + Environment.NewLine +
            "    WHERE [RunnableTestCases].[TestCaseID]=@ID" + Environment.NewLine +
            ")" + Environment.NewLine +
            "    AND [RunnableTestCaseVariantID] IS NULL",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testCase.ID)), new DataCacheInformation("RunnableTestCaseResultItems")))));
        }

        /// <summary>
        /// The mode is stored as its integer value, so the numeric values of TestResultMode must
        /// stay stable.
        /// </summary>
        internal TestResult? GetTestResultWithMode(TestResultMode mode)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<TestResult>(
                Project.DataQuerier.ExecuteRow(
            "SELECT *" + Environment.NewLine +
            "FROM [TestResults]" + Environment.NewLine +
            "WHERE [Mode] = @Mode",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@Mode", (int)mode)), new DataCacheInformation("TestResults"))));
        }

        #endregion

        /// <summary>
        /// Gets a planned test case based on the test run and the test case.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <param name="testCase">The test case.</param>
        /// <returns>Planned test case.</returns>
        public PlannedTestCase? GetPlannedTestCaseForTestCase(TestRun testRun, TestCase testCase)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                this.LoadObjectFromRow<PlannedTestCase>(
                Project.DataQuerier.ExecuteRow(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCases]" + Environment.NewLine +
            "WHERE [TestRunID]=@TestRunID AND [TestCaseID]=@TestCaseID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID),
                Project.DataQuerier.CreateParameter("@TestCaseID", testCase.ID)), new DataCacheInformation("RunnableTestCases"))));
        }

        /// <summary>
        /// Gets planned test cases deep flat from a certain test run.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>Planned test cases collection.</returns>
        public static PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(TestRun testRun)
        {
            // Starts from the root units of the run and collects the test cases of each subtree in
            // root order.
            var list = new PlannedTestCaseCollection();
            var rootList = testRun.GetRootPlannedTestUnits();
            foreach (var plannedTestUnit in rootList)
            {
                PlannedTestUnitController.DoGetAllPlannedTestCasesDeepFlat(plannedTestUnit, list);
            }

            return list;
        }

        /// <summary>
        /// Gets planned test units deep flat from a certain test run.
        /// </summary>
        /// <param name="testRun">The test run to work with.</param>
        /// <returns>Planned test units collection.</returns>
        public static PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat(TestRun testRun)
        {
            var list = new PlannedTestUnitCollection();
            var rootList = testRun.GetRootPlannedTestUnits();
            foreach (var plannedTestUnit in rootList)
            {
                // Each root is added before its descendants, so parents always come before their
                // children in the list.
                list.Add(plannedTestUnit);
                PlannedTestUnitController.DoGetAllPlannedTestUnitsDeepFlat(plannedTestUnit, list);
            }

            return list;
        }

        public static int GetAllPlannedTestCaseVariantsDeepFlatCount(TestRun testRun, AdHocBusinessLogicCache? adHocCache)
        {
            // The cache stores the count under a key built from the run ID. -1 marks a miss, both
            // when no cache is given and when the value is absent or cannot be converted.
            var id = adHocCache == null ? -1 : ConvertHelper.ToInt32(adHocCache.GetValue("gaptcvdfc-tr-" + testRun.ID, null), -1);
            if (id < 0)
            {
                // On a miss the count is read from the database and stored, so later calls with
                // the same cache do not query again.
                id = getAllPlannedTestCasesVariantsDeepFlatCount(testRun);
                adHocCache?.SetValue("gaptcvdfc-tr-" + testRun.ID, id);
            }
            // Clamps the result to 0 or more, so a negative value never reaches the caller.
            return Math.Max(0, id);
        }

        public static PlannedTestCaseVariant? GetFirstPlannedTestCaseVariant(TestRun? testRun, AdHocBusinessLogicCache? adHocCache = null, Common.TestRunContentFilter? contentFilter = null)
        {
            // Takes the first variant in the order returned by the deep-flat loader, with the
            // cumulation settings applied and the given content filter. Returns null when the run
            // is null or has no matching variant. The cache argument is not used here.
            var a = testRun?.GetAllPlannedTestCaseVariantsDeepFlat(new() { IgnoreTestRunCumulationSettings = false, ItemGetMethod = Common.ItemGetMethod.Native, Filter = contentFilter ?? default });
            var b = a?.Count > 0 ? a[0] : null;
            return b;
        }

        /// <summary>
        /// Goes through the run's own project manager, so the count always uses that project's
        /// settings and database.
        /// </summary>
        private static int getAllPlannedTestCasesVariantsDeepFlatCount(TestRun testRun)
            => testRun.OwningManager!.Project.TestRunManager.GetAllPlannedTestCaseVariantCount(testRun);

        /// <summary>
        /// Checks if the specified test environment has test runs.
        /// </summary>
        /// <param name="item">The test environment.</param>
        /// <returns>The result.</returns>
        public bool HasTestRuns(TestEnvironment item)
        {
            // Loads every run of the environment, whatever its state, and reports whether there is
            // at least one.
            return this.GetAllTestRuns(item).Count > 0;
        }

        /// <summary>
        /// Gets all planned test cases deep flat.
        /// </summary>
        /// <returns>List that contains all test cases.</returns>
        public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat()
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseCollection(this.LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                "FROM [RunnableTestCases]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("RunnableTestCases")))));
        }

        /// <summary>
        /// Gets all planned test units deep flat.
        /// </summary>
        /// <returns>List that contains all test units.</returns>
        public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat()
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestUnitCollection(this.LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable("SELECT *" + Environment.NewLine +
                "FROM [RunnableTestSuits]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("RunnableTestSuits")))));
        }

        /// <summary>
        /// Gets all planned test case variants based on the planned test case.
        /// </summary>
        /// <param name="plannedPlannedTestCase">The planned test case to work with.</param>
        /// <returns>Planned test case variants collection.</returns>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariants(PlannedTestCase plannedPlannedTestCase)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseVariantCollection(this.LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseVariants]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] = @ID" + Environment.NewLine +
            "ORDER BY [OrderPosition], [ID]",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", plannedPlannedTestCase.ID)), new DataCacheInformation("RunnableTestCaseVariants"))), true)!);
        }

        public int GetPlannedTestCaseVariantsCount(PlannedTestCase plannedPlannedTestCase)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                    "SELECT COUNT(*)" + Environment.NewLine +
                    "FROM [RunnableTestCaseVariants]" + Environment.NewLine +
                    "WHERE [RunnableTestCaseID] = @ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", plannedPlannedTestCase.ID)), new DataCacheInformation("RunnableTestCaseVariants"))));
        }

        /// <summary>
        /// A NULL [IsPrimary] is treated as non-primary, the same as 0.
        /// </summary>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariantsExcludingPrimary(PlannedTestCase plannedPlannedTestCase)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseVariantCollection(this.LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseVariants]" + Environment.NewLine +
            "WHERE [RunnableTestCaseID] = @ID" + Environment.NewLine +
            "AND ([IsPrimary]=0 OR [IsPrimary] IS NULL)" + Environment.NewLine +
            "ORDER BY [OrderPosition], [ID]",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", plannedPlannedTestCase.ID)), new DataCacheInformation("RunnableTestCaseVariants"))), true)!);
        }

        /// <summary>
        /// Gets all planned test case variant values testCaseVariant value based on the planned test case varaint.
        /// </summary>
        /// <param name="parent">The planned test case variant to work with.</param>
        /// <returns>Planned test case variants collection.</returns>
        public PlannedTestCaseVariantValueCollection GetPlannedTestCaseVariantValues(PlannedTestCaseVariant parent)
        {
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseVariantValueCollection(this.LoadArrayFromTable<PlannedTestCaseVariantValue>(
                Project.DataQuerier.ExecuteTable(
            "SELECT *" + Environment.NewLine +
            "FROM [RunnableTestCaseVariantValues]" + Environment.NewLine +
            "WHERE [RunnableTestCaseVariantID] = @ID",
            Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", parent.ID)), new DataCacheInformation("RunnableTestCaseVariantValues")))));
        }
        
        /// <summary>
        /// Gets planned test case variants based on the query.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <returns>Planned test case variants collection.</returns>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariants(string query)
        {
            // The query text is executed as given, with no parameters. The rows it returns must
            // match the columns of PlannedTestCaseVariant.
            return DataAccessProtector.ProtectFunc(Project, () =>
                new PlannedTestCaseVariantCollection((IEnumerable<PlannedTestCaseVariant>?)this.LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(query)), true)!);
        }
    }
}
