namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    using SybeNix.Runtime.Code.BusinessObjects.Base;
    using SybeNix.Runtime.Code.BusinessObjects.Projects;
    using SybeNix.Runtime.Code.BusinessObjects.Sys;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
    using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
    using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
    using SybeNix.Runtime.Code.BusinessLogic;
    using SybeNix.Runtime.Code.Helper;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
    using SybeNix.Runtime.Properties;

    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;

    /// <summary>
    /// Manages <see cref="TestRun"/> instances.
    /// </summary>
    public class TestRunManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TestRunManager"/> class.
        /// </summary>
        /// <param name="project">The current project.</param>
        public TestRunManager(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// Loads the dynamic DB object.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="tableName">The table name.</param>
        /// <returns></returns>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            // Maps a table name to the loader for that type, comparing against the TableName of a
            // throwaway instance of each type; an unknown table gives null.
            if (tableName == new PlannedTestCase().TableName)
            {
                return GetPlannedTestCaseByID(id);
            }

            if (tableName == new PlannedTestCaseResultItem().TableName)
            {
                return GetPlannedTestCaseResultItemByID(id);
            }

            if (tableName == new PlannedTestCaseResultItemDetail().TableName)
            {
                return GetPlannedTestCaseResultItemDetailByID(id);
            }

            if (tableName == new PlannedTestCaseVariant().TableName)
            {
                return GetPlannedTestCaseVariantByID(id);
            }

            if (tableName == new PlannedTestCaseVariantValue().TableName)
            {
                return GetPlannedTestCaseVariantValueByID(id);
            }

            if (tableName == new PlannedTestUnit().TableName)
            {
                return GetPlannedTestUnitByID(id);
            }

            if (tableName == new TestRun().TableName)
            {
                return GetTestRunByID(id);
            }

            return null;
        }

        /// <summary>
        /// Gets all distinct planned test cases varaints.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <returns>All distinct planned test cases varaints.</returns>
        public PlannedTestCaseVariantCollection GetAllDistinctPlannedTestCaseVariants(TestPlan testPlan)
        {
            // Within the plan's planned cases, groups variants by their VariantValueIDs and keeps
            // the lowest variant ID per group, so variants with the same value set appear once.
            // The plan ID is formatted straight into the SQL text as an integer.
            DataTable dataTable = Project.DataQuerier.ExecuteTable(
                string.Format
                (
					@"SELECT MIN(A.[ID]) AS [ID]

						FROM [RunnableTestCaseVariants] AS A LEFT JOIN
							(SELECT COUNT(*) AS C, X.[VariantValueIDs]
							FROM [RunnableTestCaseVariants] AS X
							GROUP BY X.[VariantValueIDs]
						HAVING COUNT(*) > 1 ) AS [B]

						ON A.[VariantValueIDs] = B.[VariantValueIDs] 

						WHERE A.[RunnableTestCaseID] IN
						(
							SELECT [RunnableTestCases].[ID]
							FROM [RunnableTestCases]
							WHERE [RunnableTestCases].[TestPlanID]={0}
						)

						GROUP BY A.[VariantValueIDs] 
						ORDER BY ID",
                    testPlan.ID),
                Project.DataQuerier.CreateParameterCollection(),
                new DataCacheInformation("RunnableTestCaseVariants")
                );

            // When the plan has no variants the second query is skipped, because an empty IN ()
            // list is not valid SQL.
            int[] values = LoadSimpleArrayFromTable<int>(dataTable);

            if (values.Length == 0)
            {
                return new PlannedTestCaseVariantCollection();
            }

            // Reloads the full rows for the chosen IDs and orders them by OrderPosition, then ID;
            // the ID order of the first query is not kept.
            return new PlannedTestCaseVariantCollection(LoadArrayFromTable<PlannedTestCaseVariant>
                (
                Project.DataQuerier.ExecuteTable
                (
                string.Format
                (
                @"SELECT * FROM [RunnableTestCaseVariants]
							WHERE [ID] IN ({0})
							ORDER BY [OrderPosition], [ID]",
                SybeNixStringHelper.Join(",", values)),
                Project.DataQuerier.CreateParameterCollection(),
                new DataCacheInformation("RunnableTestCaseVariants"))
                ));
        }

        /// <summary>
        /// Gets the test result by id core.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        internal DataRow GetTestResultByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow
            (
            @"SELECT *
						FROM [TestResults]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("TestResults")
            );
        }

        /// <summary>
        /// Gets the test result by name core.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        internal DataRow GetTestResultByNameCore(string name)
        {
            return Project.DataQuerier.ExecuteRow
            (
            @"SELECT *
					FROM [TestResults]
					WHERE [Name]=@Name",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@Name", name)),
            new DataCacheInformation("TestResults")
            );
        }

        /// <summary>
        /// Gets the test run by id core.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        internal DataRow GetTestRunByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow
            (
            @"SELECT *
						FROM [TestRuns]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("TestRuns")
            );
        }

        /// <summary>
        /// Gets the planned test case by id core.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        internal DataRow GetPlannedTestCaseByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow
            (
            @"SELECT *
						FROM [RunnableTestCases]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("RunnableTestCases")
            );
        }

        /// <summary>
        /// Gets the planned test unit by id core.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        internal DataRow GetPlannedTestUnitByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow
            (
            @"SELECT *
						FROM [RunnableTestSuits]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("RunnableTestSuits")
            );
        }

        /// <summary>
        /// Gets the planned test case result item by id core.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        internal DataRow GetPlannedTestCaseResultItemByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow
            (
            @"SELECT *
						FROM [RunnableTestCaseResultItems]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("RunnableTestCaseResultItems")
            );
        }

        /// <summary>
        /// Gets the test result by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public TestResult GetTestResultByID(int id)
        {
            // The Empty placeholder's ID is answered without a query, and a missing row also
            // yields Empty rather than null.
            if (id == TestResult.Empty.ID)
            {
                return TestResult.Empty;
            }

            TestResult ret = LoadObjectFromRow<TestResult>(GetTestResultByIDCore(id));
            if (DBObjectBase.IsNullOrEmpty(ret))
            {
                return TestResult.Empty;
            }

            return ret;
        }

        /// <summary>
        /// Gets the test result by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public TestResult GetTestResultByName(string name)
        {
            // A name equal to the Empty placeholder's name returns Empty without a query; an
            // unknown name also yields Empty.
            if (name == TestResult.Empty.Name)
            {
                return TestResult.Empty;
            }

            TestResult ret = LoadObjectFromRow<TestResult>(GetTestResultByNameCore(name));
            if (!DBObjectBase.IsNullOrEmpty(ret))
            {
                return ret;
            }

            return TestResult.Empty;
        }

        /// <summary>
        /// Gets the test run by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public TestRun GetTestRunByID(int id)
        {
            return LoadObjectFromRow<TestRun>(GetTestRunByIDCore(id));
        }

        /// <summary>
        /// Gets the planned test case by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCase GetPlannedTestCaseByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCase>(GetPlannedTestCaseByIDCore(id));
        }

        /// <summary>
        /// Gets the planned test unit by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestUnit GetPlannedTestUnitByID(int id)
        {
            return LoadObjectFromRow<PlannedTestUnit>(GetPlannedTestUnitByIDCore(id));
        }

        /// <summary>
        /// Creates a new planned test case instance.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCase CreateNewPlannedTestCase()
        {
            return new PlannedTestCase
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates a new planned test case result item instance.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseResultItem CreateNewPlannedTestCaseResultItem()
        {
            return new PlannedTestCaseResultItem
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates a new planned test case result item detail instance.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetail CreateNewPlannedTestCaseResultItemDetail()
        {
            return new PlannedTestCaseResultItemDetail
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates a new planned test case result item detail cell instance.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetailCell CreateNewPlannedTestCaseResultItemDetailCell()
        {
            return new PlannedTestCaseResultItemDetailCell
            {
                OwningManager = this
            };
        }


        /// <summary>
        /// Creates the new planned test unit.
        /// </summary>
        /// <returns></returns>
        public PlannedTestUnit CreateNewPlannedTestUnit()
        {
            return new PlannedTestUnit
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets all test resutls.
        /// </summary>
        /// <returns></returns>
        public TestResultCollection GetAllTestResults()
        {
            return new TestResultCollection(
                LoadArrayFromTable<TestResult>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [TestResults]
							ORDER BY [OrderPosition]"
            , Project.DataQuerier.CreateParameterCollection(),
            new DataCacheInformation("TestResults")
            )));
        }

       
        /// <summary>
        /// Gets all test suits.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetAllTestUnits(TestRun testRun)
        {
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestRunID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", testRun.ID)),
            new DataCacheInformation("RunnableTestSuits")
            )));
        }

        /// <summary>
        /// Gets all template test suits.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetAllTemplateTestSuits(TestPlan testPlan)
        {
            // Template units are those of the plan that have no run ID.
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", testPlan.ID)),
            new DataCacheInformation("RunnableTestSuits")
            )));
        }

        /// <summary>
        /// Gets all test cases.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetAllTestCases(TestRun testRun)
        {
            return new PlannedTestCaseCollection(
                LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCases]
							WHERE [TestRunID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", testRun.ID)),
            new DataCacheInformation("RunnableTestCases")
            )));
        }

        /// <summary>
        /// Gets all template test cases.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetAllTemplateTestCases(TestPlan testPlan)
        {
            return new PlannedTestCaseCollection(
                LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCases]
							WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", testPlan.ID)),
            new DataCacheInformation("RunnableTestCases")
            )));
        }

        /// <summary>
        /// Gets the planned test cases.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetPlannedTestCases(string query)
        {
            // Runs the given SQL text as-is, without parameters or cache information.
            return new PlannedTestCaseCollection(LoadArrayFromTable<PlannedTestCase>(Project.DataQuerier.ExecuteTable(query)));
        }

        /// <summary>
        /// Gets the planned test cases.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetPlannedTestCases(PlannedTestUnit parent)
        {
            // A planned unit with no run ID is a template of a plan: its cases are the plan's
            // cases with no run. A unit with neither a run nor a plan ID has no cases, and no
            // query is run.
            if (DBObjectBase.IsEmptyID(parent.TestRunID))
            {
                if (DBObjectBase.IsEmptyID(parent.TestPlanID))
                {
                    return new PlannedTestCaseCollection();
                }

                return new PlannedTestCaseCollection(parent,
                    LoadArrayFromTable<PlannedTestCase>(
                    Project.DataQuerier.ExecuteTable(
                        @"SELECT *
									FROM [RunnableTestCases]
									WHERE [TestPlanID]=@TestPlanID
									AND [TestRunID] IS NULL
									AND [RunnableTestSuitID]=@RunnableTestSuitID",
                        Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@TestPlanID", parent.TestPlanID),
						Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)),
						new DataCacheInformation("RunnableTestCases"))));
            }

            return new PlannedTestCaseCollection(parent,
                LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestCases]
							WHERE [TestRunID]=@TestRunID
							AND [RunnableTestSuitID]=@RunnableTestSuitID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", parent.TestRunID),
                Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)),
                new DataCacheInformation("RunnableTestCases"))
				));
        }

        /// <summary>
        /// Gets all planned test case result items.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItems(TestRun testRun)
        {
            // Returns one result item per planned test case of the run: the one with the highest
            // ID.
            PlannedTestCaseResultItemCollection unfiltered = new PlannedTestCaseResultItemCollection(
                LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
                    @"SELECT *
							FROM [RunnableTestCaseResultItems]
							WHERE [RunnableTestCaseID] IN
							(
								SELECT [RunnableTestCases].[ID]
								FROM [RunnableTestCases]
								WHERE [RunnableTestCases].[TestRunID]=@ID
							)
							ORDER BY [ID] DESC",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", testRun.ID)),
                     new DataCacheInformation("RunnableTestCases", "RunnableTestCaseResultItems"))
				));

            List<int> parentIDs = new List<int>();
            PlannedTestCaseResultItemCollection result = new PlannedTestCaseResultItemCollection();

            // Rows arrive newest first (ID descending), so the first row seen for each planned
            // test case is its latest result; later, older rows for the same case are skipped.
            // Example: rows 9, 7 and 5 where 9 and 5 share a case give 9 and 7. The List lookup is
            // linear, so cost grows with rows times distinct cases.
            unfiltered.ForEach(delegate(PlannedTestCaseResultItem x)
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
        /// Gets all planned test case result items for test case.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <param name="testCaseID">The test case id.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsForTestCase(TestRun testRun, int testCaseID)
        {
            // Same as GetAllPlannedTestCaseResultItems, narrowed to planned cases of the run that
            // come from the given test case ID.
            PlannedTestCaseResultItemCollection unfiltered = new PlannedTestCaseResultItemCollection(
                LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
                    @"SELECT *
							FROM [RunnableTestCaseResultItems]
							WHERE [RunnableTestCaseID] IN
							(
								SELECT [RunnableTestCases].[ID]
								FROM [RunnableTestCases]
								WHERE [RunnableTestCases].[TestRunID]=@ID1
								AND [RunnableTestCases].[TestCaseID]=@ID2
							)
							ORDER BY [ID] DESC",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID1", testRun.ID),
                    Project.DataQuerier.CreateParameter("@ID2", testCaseID)),
                     new DataCacheInformation("RunnableTestCases", "RunnableTestCaseResultItems"))
				));

            List<int> parentIDs = new List<int>();
            PlannedTestCaseResultItemCollection result = new PlannedTestCaseResultItemCollection();

            // Keeps only the newest result item per planned test case, relying on the
            // ID-descending order of the query above.
            unfiltered.ForEach(delegate(PlannedTestCaseResultItem x)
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
        /// Gets all planned test case result items delpth flat.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat()
        {
            return new PlannedTestCaseResultItemCollection(
                LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestCaseResultItems]",
                Project.DataQuerier.CreateParameterCollection(),
                new DataCacheInformation("RunnableTestCaseResultItems"))
                ));
        }

       
        /// <summary>
        /// Gets the planned test units.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetPlannedTestUnits(PlannedTestUnit parent)
        {
            // Same template rule as for planned cases, but decided by the loaded TestRun and
            // TestPlan objects rather than their ID fields.
            if (SybeNix.Runtime.Code.BusinessObjects.Base.DBObjectBase.IsNullOrEmpty(parent.TestRun))
            {
                if (SybeNix.Runtime.Code.BusinessObjects.Base.DBObjectBase.IsNullOrEmpty(parent.TestPlan))
                {
                    return new PlannedTestUnitCollection();
                }

                return new PlannedTestUnitCollection(parent,
                    LoadArrayFromTable<PlannedTestUnit>(
                    Project.DataQuerier.ExecuteTable(
                        @"SELECT *
									FROM [RunnableTestSuits]
									WHERE [TestPlanID]=@TestPlanID
									AND [TestRunID] IS NULL
									AND [ParentID]=@RunnableTestSuitID",
                        Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@TestPlanID", parent.TestPlanID),
						Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)),
						new DataCacheInformation("RunnableTestSuits", "TestSuits"))));
            }

            return new PlannedTestUnitCollection(parent,
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestRunID]=@TestRunID
							AND [ParentID]=@RunnableTestSuitID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", parent.TestRunID),
                Project.DataQuerier.CreateParameter("@RunnableTestSuitID", parent.ID)),
                new DataCacheInformation("RunnableTestSuits", "TestSuits"))
				));
        }

        /// <summary>
        /// Gets all planned test cases.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetAllPlannedTestCases(TestRun testRun)
        {
            return new PlannedTestCaseCollection(
                LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestCases]
							WHERE [TestRunID]=@TestRunID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID)),
                new DataCacheInformation("RunnableTestCases"))
                ));
        }

        /// <summary>
        /// Gets all template planned test cases.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetAllTemplatePlannedTestCases(TestPlan testPlan)
        {
            return new PlannedTestCaseCollection(
                LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestCases]
							WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)),
                new DataCacheInformation("RunnableTestCases"))
                ));
        }

        /// <summary>
        /// Gets all template associated test run planned test cases.
        /// </summary>
        /// <param name="plannedTestCase">The planned test case.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetAllTemplateAssociatedTestRunPlannedTestCases(PlannedTestCase plannedTestCase)
        {
            // For a template case every run copy of the same test case in the same plan is
            // returned; outside the template context only the case itself is returned.
            if (plannedTestCase.IsTemplateContext)
            {
                return new PlannedTestCaseCollection(
                    LoadArrayFromTable<PlannedTestCase>(
                    Project.DataQuerier.ExecuteTable(
                    @"SELECT *
								FROM [RunnableTestCases]
								WHERE [TestRunID] IS NOT NULL AND [TestPlanID]=@ID
								AND [TestCaseID] =
								(SELECT T.[TestCaseID]
									FROM [RunnableTestCases] AS T
									WHERE T.[ID]=@PlannedTestCaseID)",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", plannedTestCase.TestPlanID),
                    Project.DataQuerier.CreateParameter("@PlannedTestCaseID", plannedTestCase.ID)),
                    new DataCacheInformation("RunnableTestCases"))
                    ));
            }

            return new PlannedTestCaseCollection
            {
                plannedTestCase
            };
        }

        /// <summary>
        /// Gets all template syncronizable planned test cases delpth flat.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <returns></returns>
        public PlannedTestCaseCollection GetAllTemplateSynchronizablePlannedTestCasesDeepFlat(TestPlan testPlan)
        {
            // Selects planned cases of the plan whose source test case was modified after the
            // planned copy. A row whose DateModified is NULL on either side gives an unknown
            // result and is left out.
            return new PlannedTestCaseCollection(
                LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
                    @"SELECT *
							FROM [RunnableTestCases]
							WHERE [RunnableTestCases].[TestPlanID]=@ID
							AND
							(
								[RunnableTestCases].[DateModified]<
								(SELECT
									[TestCases].[DateModified]
									FROM [TestCases]
									WHERE [TestCases].[ID]=[RunnableTestCases].[TestCaseID])
							)",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", testPlan.ID)),
                    new DataCacheInformation("RunnableTestCases", "TestCases"))
                    ));
        }

        /// <summary>
        /// Gets all planned test suits.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetAllPlannedTestSuits(TestRun testRun)
        {
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestRunID]=@TestRunID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID)),
                new DataCacheInformation("RunnableTestSuits"))
                ));
        }

        /// <summary>
        /// Gets all template planned test suits.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetAllTemplatePlannedTestSuits(TestPlan testPlan)
        {
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)),
                new DataCacheInformation("RunnableTestSuits"))
                ));
        }

        /// <summary>
        /// Gets the root planned test suits.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetRootPlannedTestSuits(TestRun testRun)
        {
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestRunID]=@TestRunID
							AND [ParentID] IS NULL",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID)),
                new DataCacheInformation("RunnableTestSuits", "TestSuits"))
				));
        }

        /// <summary>
        /// Gets the root template planned test suits.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetRootTemplatePlannedTestSuits(TestPlan testPlan)
        {
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestRunID] IS NULL AND [TestPlanID]=@ID
							AND [ParentID] IS NULL",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testPlan.ID)),
                new DataCacheInformation("RunnableTestSuits"))
                ));
        }

        /// <summary>
        /// Gets the template planned test suits.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <param name="testUnit">The test unit.</param>
        /// <returns></returns>
        public PlannedTestUnit GetTemplatePlannedTestSuit(TestPlan testPlan, TestUnit testUnit)
        {
            return LoadObjectFromRow<PlannedTestUnit>(Project.DataQuerier.ExecuteRow
                (
                    @"SELECT *
						FROM [RunnableTestSuits]
						WHERE [TestRunID] IS NULL AND [TestPlanID]=@TestPlanID AND [TestSuitID]=@TestSuitID",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@TestPlanID", testPlan.ID),
                    Project.DataQuerier.CreateParameter("@TestSuitID", testUnit.ID)),
                    new DataCacheInformation("RunnableTestSuits")
                ));
        }

        /// <summary>
        /// Gets the planned test suits.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <param name="testUnit">The test unit.</param>
        /// <returns></returns>
        public PlannedTestUnit GetPlannedTestSuit(TestRun testRun, TestUnit testUnit)
        {
            return LoadObjectFromRow<PlannedTestUnit>(Project.DataQuerier.ExecuteRow
                (
                    @"SELECT *
						FROM [RunnableTestSuits]
						WHERE [TestRunID]=@TestRunID AND [TestSuitID]=@TestSuitID",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID),
                    Project.DataQuerier.CreateParameter("@TestSuitID", testUnit.ID)),
                    new DataCacheInformation("RunnableTestSuits")
                ));
        }

        /// <summary>
        /// Gets the planned test case result item.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        internal PlannedTestCaseResultItem GetPlannedTestCaseResultItem(PlannedTestCaseVariant parent)
		{
			return GetPlannedTestCaseResultItem(parent.ID);
		}

		/// <summary>
		/// Gets the planned test case result item.
		/// </summary>
		/// <param name="ptcvId">The ptcv id.</param>
		/// <returns></returns>
		public PlannedTestCaseResultItem GetPlannedTestCaseResultItem(int ptcvId)
		{
			// Only the result item with the highest ID for the variant is loaded.
			return LoadObjectFromRow<PlannedTestCaseResultItem>(
				Project.DataQuerier.ExecuteRow
				(
					@"SELECT TOP 1 *
							FROM [RunnableTestCaseResultItems]
							WHERE [RunnableTestCaseVariantID]=@ID
							ORDER BY [ID] DESC",
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ID", ptcvId)),
					new DataCacheInformation("RunnableTestCaseResultItems")
				));
		}

        /// <summary>
        /// Gets the planned test case result item detail.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        internal PlannedTestCaseResultItemDetailCollection GetPlannedTestCaseResultItemDetails(PlannedTestCaseResultItem parent)
		{
			return GetPlannedTestCaseResultItemDetails(parent.ID);
		}

        /// <summary>
        /// Gets the planned test case result item details.
        /// </summary>
        /// <param name="ptcqrID">The ptcqr ID.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetailCollection GetPlannedTestCaseResultItemDetails(int ptcqrID)
        {
            return new PlannedTestCaseResultItemDetailCollection(
                LoadArrayFromTable<PlannedTestCaseResultItemDetail>
                (
                Project.DataQuerier.ExecuteTable
                (
                    @"SELECT *
							FROM [RunnableTestCaseResultItemDetails]
							WHERE [RunnableTestCaseResultItemID]=@ID
							ORDER BY [ID] DESC",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", ptcqrID)),
                    new DataCacheInformation("RunnableTestCaseResultItemDetails"))));
        }

        /// <summary>
        /// Gets the planned test case result item detail cells.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        internal PlannedTestCaseResultItemDetailCellCollection GetPlannedTestCaseResultItemDetailCells(PlannedTestCaseResultItemDetail parent)
		{
			return GetPlannedTestCaseResultItemDetailCells(parent.ID);
		}

        /// <summary>
        /// Gets the planned test case result item detail cells.
        /// </summary>
        /// <param name="ptcqrID">The ptcqr ID.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetailCellCollection GetPlannedTestCaseResultItemDetailCells(int ptcqrID)
        {
            return new PlannedTestCaseResultItemDetailCellCollection(
                LoadArrayFromTable<PlannedTestCaseResultItemDetailCell>
                (
                Project.DataQuerier.ExecuteTable
                (
                    @"SELECT *
							FROM [RunnableTestCaseResultItemDetailCells]
							WHERE [RunnableTestCaseResultItemDetailID]=@ID
							ORDER BY [OrderPosition], [ID] DESC",
                    Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", ptcqrID)),
                    new DataCacheInformation("RunnableTestCaseResultItemDetailCells"))));
        }

        /// <summary>
        /// Gets all test runs.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public TestRunCollection GetAllTestRuns(TestPlan parent)
        {
            return new TestRunCollection(parent,
                LoadArrayFromTable<TestRun>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [TestRuns]
							WHERE [TestPlanID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", parent.ID)),
            new DataCacheInformation("TestRuns"))
            ));
        }

        /// <summary>
        /// Gets all test runs.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public TestRunCollection GetAllTestRuns(TestEnvironment parent)
        {
            return new TestRunCollection(LoadArrayFromTable<TestRun>
                (
                    Project.DataQuerier.ExecuteTable(
                        @"SELECT *
							FROM [TestRuns]
							WHERE [TestEnvironmentID]=@ID",
                        Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                        new DataCacheInformation("TestRuns"))));
        }

        /// <summary>
        /// Gets all test runs with state.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        public TestRunCollection GetAllTestRunsWithState(TestEnvironment parent, TestRunState state)
        {
            // State is matched by its enum name string, so the stored value must be that name.
            return new TestRunCollection(LoadArrayFromTable<TestRun>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [TestRuns]
							WHERE [TestEnvironmentID]=@ID
							AND [State]=@State",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", parent.ID),
            Project.DataQuerier.CreateParameter("@State", state.ToString())),
            new DataCacheInformation("TestRuns"))
            ));
        }

        /// <summary>
        /// Gets all test runs delpth flat.
        /// </summary>
        /// <returns></returns>
        public TestRunCollection GetAllTestRunsDeepFlat()
        {
            return new TestRunCollection(LoadArrayFromTable<TestRun>
                (
                    Project.DataQuerier.ExecuteTable(
                        @"SELECT *
							FROM [TestRuns]",
                    Project.DataQuerier.CreateParameterCollection(),
                    new DataCacheInformation("TestRuns")
                    )));
        }

       
        /// <summary>
        /// Gets the latest test runs intelligent.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <returns></returns>
        public TestRunCollection GetLatestTestRunsIntelligent(TestEnvironment environment)
        {
            // Which runs count as "latest" depends on the project setting; the two All modes
            // return runs newest first by ID, and an unknown mode throws.
            switch (Project.Settings.TestRunCumulationMode)
            {
                case TestRunCumulationMode.LatestFinished:
                    TestRun testRun = GetLatestTestRunWithState(environment, TestRunState.Finished);
                    // With no finished run in the environment the result is an empty collection,
                    // never null.
                    if (testRun != null)
                    {
                        TestRunCollection coll = new TestRunCollection();
                        coll.Add(testRun);
                        return coll;
                    }
                    return new TestRunCollection();

                case TestRunCumulationMode.Latest:
                    TestRun testRun2 = GetLatestTestRun(environment);
                    if (testRun2 != null)
                    {
                        TestRunCollection coll = new TestRunCollection();
                        coll.Add(testRun2);
                        return coll;
                    }
                    return new TestRunCollection();

                case TestRunCumulationMode.AllFinished:
                    TestRunCollection coll3 = GetAllTestRunsWithState(environment, TestRunState.Finished);
                    // Sorts descending by ID so the newest run comes first, matching the
                    // single-run modes that pick by highest ID.
                    coll3.Sort(delegate(TestRun x, TestRun y)
                    {
                        return y.ID.CompareTo(x.ID);
                    });
                    return coll3;

                case TestRunCumulationMode.All:
                    TestRunCollection coll2 = GetAllTestRuns(environment);
                    coll2.Sort(delegate(TestRun x, TestRun y)
                    {
                        return y.ID.CompareTo(x.ID);
                    });
                    return coll2;


                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the latest test run with state.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        public TestRun GetLatestTestRunWithState(TestEnvironment environment, TestRunState state)
        {
            return LoadObjectFromRow<TestRun>(
                Project.DataQuerier.ExecuteRow(
            @"SELECT TOP 1 *
						FROM [TestRuns]
						WHERE [TestEnvironmentID]=@ID
						AND [State]=@State
						ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", environment.ID),
            Project.DataQuerier.CreateParameter("@State", state.ToString())),
            new DataCacheInformation("TestRuns")
            ));
        }

        /// <summary>
        /// Gets the latest test run.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <returns></returns>
        public TestRun GetLatestTestRun(TestEnvironment environment)
        {
            return LoadObjectFromRow<TestRun>(
                Project.DataQuerier.ExecuteRow(
            @"SELECT TOP 1 *
						FROM [TestRuns]
						WHERE [TestEnvironmentID]=@ID
						ORDER BY [ID] DESC",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", environment.ID)),
            new DataCacheInformation("TestRuns")
        ));
        }

        /// <summary>
        /// Creates the new test run.
        /// </summary>
        /// <returns></returns>
        public TestRun CreateNewTestRun()
        {
            return new TestRun
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates the new test result.
        /// </summary>
        /// <returns></returns>
        public TestResult CreateNewTestResult()
        {
            return new TestResult
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets the planned test case result item by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItem GetPlannedTestCaseResultItemByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteRow(
            @"SELECT *
						FROM [RunnableTestCaseResultItems]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("RunnableTestCaseResultItems")
            ));
        }

        /// <summary>
        /// Gets the planned test case result item detail by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetail GetPlannedTestCaseResultItemDetailByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCaseResultItemDetail>(
                Project.DataQuerier.ExecuteRow(
            @"SELECT *
						FROM [RunnableTestCaseResultItemDetails]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("RunnableTestCaseResultItemDetails")
            ));
        }

        /// <summary>
        /// Gets the planned test case result item detail cell by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetailCell GetPlannedTestCaseResultItemDetailCellByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCaseResultItemDetailCell>(
                Project.DataQuerier.ExecuteRow(
            @"SELECT *
						FROM [RunnableTestCaseResultItemDetailCells]
						WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", id)),
            new DataCacheInformation("RunnableTestCaseResultItemDetailCells")
            ));
        }

        /// <summary>
        /// Creates the new test plan.
        /// </summary>
        /// <returns></returns>
        public TestPlan CreateNewTestPlan()
        {
            return new TestPlan
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets the planned test units by test unit.
        /// </summary>
        /// <param name="testUnit">The test unit.</param>
        /// <returns></returns>
        public PlannedTestUnitCollection GetPlannedTestUnitsByTestUnit(TestUnit testUnit)
        {
            // Covers both template and run copies of the unit.
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestSuits]
							WHERE [TestSuitID]=@TestSuitID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestSuitID", testUnit.ID)),
                new DataCacheInformation("RunnableTestSuits"))
                ));
        }

        /// <summary>
        /// Gets the planned test case variants by test case.
        /// </summary>
        /// <param name="testCase">The test case.</param>
        /// <returns></returns>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariantsByTestCase(TestCase testCase)
        {
            return new PlannedTestCaseVariantCollection(
                LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestCaseVariants]
							WHERE [RunnableTestCaseID] IN
							(
								SELECT [RunnableTestCases].[ID]
								FROM [RunnableTestCases]
								WHERE [RunnableTestCases].[TestCaseID]=@TestCaseID
							)",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@TestCaseID", testCase.ID)),
                new DataCacheInformation("RunnableTestCases", "RunnableTestCaseVariants"))
                ));
        }

        /// <summary>
        /// Gets the planned test case result items by test case.
        /// </summary>
        /// <param name="testCase">The test case.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemCollection GetPlannedTestCaseResultItemsByTestCase(TestCase testCase)
        {
            return new PlannedTestCaseResultItemCollection(
                LoadArrayFromTable<PlannedTestCaseResultItem>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestCaseResultItems]
							WHERE [RunnableTestCaseID] IN
							(
								SELECT [RunnableTestCases].[ID]
								FROM [RunnableTestCases]
								WHERE [RunnableTestCases].[TestCaseID]=@ID
							)
								AND [RunnableTestCaseVariantID] IS NULL",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testCase.ID)),
                new DataCacheInformation("RunnableTestCaseResultItems"))
                ));
        }

        /// <summary>
        /// Gets the test result with mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <returns></returns>
        internal TestResult GetTestResultWithMode(TestResultMode mode)
        {
            // Mode is matched by its integer value; when several results share a mode, the row
            // that comes back is up to the database.
            return LoadObjectFromRow<TestResult>(
                Project.DataQuerier.ExecuteRow(
                @"SELECT *
						FROM [TestResults]
						WHERE [Mode] = @Mode",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@Mode", (int)mode)),
                new DataCacheInformation("TestResults"))
                );
        }

        /// <summary>
        /// Determines whether [has test runs] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        ///     <c>true</c> if [has test runs] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasTestRuns(TestEnvironment item)
        {
            // Loads every run of the environment just to test whether the list is non-empty.
            return GetAllTestRuns(item).Count > 0;
        }

        /// <summary>
        /// Gets all planned test cases depth flat.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat()
        {
            return new PlannedTestCaseCollection(
                LoadArrayFromTable<PlannedTestCase>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCases]",
            Project.DataQuerier.CreateParameterCollection(),
            new DataCacheInformation("RunnableTestCases"))));
        }

        /// <summary>
        /// Gets all planned test suites depth flat.
        /// </summary>
        /// <returns></returns>
        public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat()
        {
            return new PlannedTestUnitCollection(
                LoadArrayFromTable<PlannedTestUnit>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestSuits]",
            Project.DataQuerier.CreateParameterCollection(),
            new DataCacheInformation("RunnableTestSuits"))
                ));
        }

        /// <summary>
        /// Gets the planned test case variants.
        /// </summary>
        /// <param name="plannedPlannedTestCase">The planned planned test case.</param>
        /// <returns></returns>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariants(PlannedTestCase plannedPlannedTestCase)
        {
            return new PlannedTestCaseVariantCollection(
                LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCaseVariants]
							WHERE [RunnableTestCaseID] = @ID
							ORDER BY [OrderPosition], [ID]",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", plannedPlannedTestCase.ID)),
            new DataCacheInformation("RunnableTestCaseVariants"))
            ));
        }

        /// <summary>
        /// Gets the planned test case variants count.
        /// </summary>
        /// <param name="plannedPlannedTestCase">The planned planned test case.</param>
        /// <returns></returns>
        public int GetPlannedTestCaseVariantsCount(PlannedTestCase plannedPlannedTestCase)
        {
            return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                @"SELECT COUNT(*)
						FROM [RunnableTestCaseVariants]
						WHERE [RunnableTestCaseID] = @ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", plannedPlannedTestCase.ID)),
                new DataCacheInformation("RunnableTestCaseVariants")));
        }

        /// <summary>
        /// Gets the planned test case variants that are not primary.
        /// </summary>
        /// <param name="plannedPlannedTestCase">The planned planned test case.</param>
        /// <returns></returns>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariantsExcludingPrimary(PlannedTestCase plannedPlannedTestCase)
        {
            return new PlannedTestCaseVariantCollection(
                LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCaseVariants]
							WHERE [RunnableTestCaseID] = @ID
							AND ([IsPrimary]=0 OR [IsPrimary] IS NULL)
							ORDER BY [OrderPosition], [ID]",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", plannedPlannedTestCase.ID)),
            new DataCacheInformation("RunnableTestCaseVariants"))
            ));
        }

        /// <summary>
        /// Gets the planned test case variant values.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public PlannedTestCaseVariantValueCollection GetPlannedTestCaseVariantValues(PlannedTestCaseVariant parent)
        {
            return new PlannedTestCaseVariantValueCollection(
                LoadArrayFromTable<PlannedTestCaseVariantValue>(
                Project.DataQuerier.ExecuteTable(
                @"SELECT *
							FROM [RunnableTestCaseVariantValues]
							WHERE [RunnableTestCaseVariantID] = @ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                new DataCacheInformation("RunnableTestCaseVariantValues"))
                ));
        }

        /// <summary>
        /// Gets the planned test case variant value by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCaseVariantValue GetPlannedTestCaseVariantValueByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCaseVariantValue>(GetPlannedTestCaseVariantValueByIDCore(id));
        }

        internal DataRow GetPlannedTestCaseVariantValueByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                @"SELECT *
						FROM [RunnableTestCaseVariantValues]
						WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("RunnableTestCaseVariantValues"));
        }

        /// <summary>
        /// Gets the planned test case variant by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCaseVariant GetPlannedTestCaseVariantByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCaseVariant>(GetPlannedTestCaseVariantByIDCore(id));
        }

        internal DataRow GetPlannedTestCaseVariantByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                @"SELECT *
						FROM [RunnableTestCaseVariants]
						WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
               new DataCacheInformation("RunnableTestCaseVariants"));
        }

        /// <summary>
        /// Creates the new planned test case variant value.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseVariantValue CreateNewPlannedTestCaseVariantValue()
        {
            return new PlannedTestCaseVariantValue()
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates the new planned test case variant.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseVariant CreateNewPlannedTestCaseVariant()
        {
            return new PlannedTestCaseVariant
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Autogenerates the partial result.
        /// </summary>
        /// <returns></returns>
        public TestResult AutoGeneratePartialResult()
        {
            TestResult result = CreateNewTestResult();

            result.Mode = TestResultMode.Partially;
            result.Name = Resources.SR_TestRunManager_AutoGeneratePartialResult_Partially;

            result.TextColorInfo.Color = TestResultColorInfo.PartialColor;
            result.ChartColorInfo.Color = TestResultColorInfo.PartialColor;

            result.ObjectID = "partially";
            result.ImageKey = "partially";
            // Appends the new result after all existing results; the count comes from a fresh
            // load, so two concurrent calls can receive the same position.
            result.OrderPosition = GetAllTestResults().Count;

            // Stored at once, so each call adds a new row to TestResults.
            result.Store();
            return result;
        }

        /// <summary>
        /// Gets all planned test case variants.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariants()
        {
            return new PlannedTestCaseVariantCollection(
                LoadArrayFromTable<PlannedTestCaseVariant>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCaseVariants]
							ORDER BY [OrderPosition], [ID]",
            Project.DataQuerier.CreateParameterCollection(),
            new DataCacheInformation("RunnableTestCaseVariants"))
            ));
        }

        /// <summary>
        /// Gets the count of all planned test case variants.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public int GetAllPlannedTestCaseVariantCount(TestRun testRun)
        {
            // With test variants on, the count is of variants of the run's planned cases;
            // otherwise each planned case counts as one.
            bool caseCompatible = Project.Settings.UseTestVariants;
            if (caseCompatible)
            {
                return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                        @"SELECT COUNT(*)
							FROM [RunnableTestCaseVariants]
							WHERE [RunnableTestCaseID] IN 
							(
								SELECT [ID]
								FROM [RunnableTestCases]
								WHERE [RunnableTestCases].[TestRunID] = @ID
							)",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testRun.ID)),
                new DataCacheInformation("RunnableTestCaseVariants", "RunnableTestCases")));
            }

            return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                        @"SELECT COUNT(*)
							FROM [RunnableTestCases]
							WHERE [RunnableTestCases].[TestRunID] = @ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", testRun.ID)),
                new DataCacheInformation("RunnableTestCases")));
           
        }

        /// <summary>
        /// Gets the first planned test case variant.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <param name="adHocCache">The ad hoc cache.</param>
        /// <returns></returns>
        public static PlannedTestCaseVariant GetFirstPlannedTestCaseVariant(TestRun testRun, AdHocBusinessLogicCache adHocCache)
        {
            PlannedTestCaseVariantCollection plannedTestCaseVariants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
            {
                IgnoreTestRunCumulationSettings = false,

                ItemGetMethod = ItemGetMethod.Native
            });

            // The first variant in the order the run returns, or null when the run has none; the
            // cache argument is not used here.
            if (plannedTestCaseVariants.Count > 0)
            {
                return plannedTestCaseVariants[0];
            }

            return null;
        }

        /// <summary>
        /// Same figure as GetAllPlannedTestCaseVariantCount, reached through the run's own manager
        /// so the static caller needs no manager instance; the figure switches meaning with the
        /// UseTestVariants setting.
        /// </summary>
        private static int getAllPlannedTestCasesVariantsDeepFlatCount(TestRun testRun)
        {
            return testRun.OwningManager.Project.TestRunManager.GetAllPlannedTestCaseVariantCount(testRun);
        }

        /// <summary>
        /// Gets all planned test cases depth flat.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public static PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(TestRun testRun)
        {
            PlannedTestCaseCollection result = new PlannedTestCaseCollection();
            // Walks the run's root units and collects their cases recursively into a single list.
            foreach (PlannedTestUnit testUnit in testRun.GetRootPlannedTestUnits())
            {
                PlannedTestUnitController.DoGetAllPlannedTestCasesDeepFlat(testUnit, result);
            }

            return result;
        }

        /// <summary>
        /// Gets all planned test suites depth flat.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <returns></returns>
        public static PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat(TestRun testRun)
        {
            PlannedTestUnitCollection result = new PlannedTestUnitCollection();
            foreach (PlannedTestUnit testUnit in testRun.GetRootPlannedTestUnits())
            {
                // Each root is added before its descendants, so parents precede their children in
                // the list.
                result.Add(testUnit);
                PlannedTestUnitController.DoGetAllPlannedTestUnitsDeepFlat(testUnit, result);
            }

            return result;
        }

        /// <summary>
        /// Gets the count of all planned test case variants depth flat.
        /// </summary>
        /// <param name="testRun">The test run.</param>
        /// <param name="adHocCache">The ad hoc cache.</param>
        /// <returns></returns>
        public static int GetAllPlannedTestCaseVariantsDeepFlatCount(TestRun testRun, AdHocBusinessLogicCache adHocCache)
        {
            // Reads the variant count for a run from the per-call cache when one is given, and
            // otherwise queries it.
            int ret;
            if (adHocCache == null)
            {
                ret = -1;
            }
            else
            {
                // A missing or unconvertible cache entry comes back as -1, which the check below
                // treats as "not cached"; a cached 0 is a real count and is reused. The key holds
                // the run ID, so runs never share an entry: run 42 uses "gaptcvdfc-tr-42".
                ret = ConvertHelper.ToInt32(adHocCache.GetValue("gaptcvdfc-tr-" + testRun.ID), -1);
            }

            // A negative value means the count still has to be read from the database; with no
            // cache it is read on every call.
            if (ret < 0)
            {
                ret = getAllPlannedTestCasesVariantsDeepFlatCount(testRun);
                // The count is stored only when a cache was passed, and it stays until that cache
                // is dropped, so rows added to the run afterwards are not reflected while the same
                // cache is in use.
                if (adHocCache != null)
                {
                    adHocCache.SetValue("gaptcvdfc-tr-" + testRun.ID, ret);
                }
            }

            // Clamps to zero so callers never see the -1 "not cached" marker.
            return Math.Max(0, ret);
        }

        /// <summary>
        /// Gets the planned test case variants.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public PlannedTestCaseVariantCollection GetPlannedTestCaseVariants(string query)
        {
            // Runs the given SQL text as-is, without parameters or cache information.
            return new PlannedTestCaseVariantCollection(LoadArrayFromTable<PlannedTestCaseVariant>(Project.DataQuerier.ExecuteTable(query)));
        }

        /// <summary>
        /// Gets the planned test quick cells.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        public PlannedTestCaseQuickCellCollection GetPlannedTestQuickCells(PlannedTestCaseQuickRow row)
        {
            return new PlannedTestCaseQuickCellCollection(LoadArrayFromTable<PlannedTestCaseQuickCell>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCaseQuickCells]
							WHERE [RunnableTestCaseQuickRowID] = @ID
							ORDER BY [OrderPosition], [ID]"
            , Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", row.ID)),
            new DataCacheInformation("RunnableTestCaseQuickCells"))
                                                      ));
        }

        /// <summary>
        /// Gets the planned test var quick rows.
        /// </summary>
        /// <param name="variant">The variant.</param>
        /// <returns></returns>
        public PlannedTestCaseQuickRowCollection GetPlannedTestCaseQuickRows(PlannedTestCaseVariant variant)
        {
            return new PlannedTestCaseQuickRowCollection(LoadArrayFromTable<PlannedTestCaseQuickRow>(
                Project.DataQuerier.ExecuteTable(
            @"SELECT *
							FROM [RunnableTestCaseQuickRows]
							WHERE [RunnableTestCaseVariantID] = @ID
							ORDER BY [OrderPosition], [ID]"
            , Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", variant.ID)),
            new DataCacheInformation("RunnableTestCaseQuickRows"))
                                                      ));
        }

        /// <summary>
        /// Creates the new planned test quick row.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseQuickRow CreateNewPlannedTestCaseQuickRow()
        {
            return new PlannedTestCaseQuickRow
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Creates the new planned test quick cell.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseQuickCell CreateNewPlannedTestCaseQuickCell()
        {
            return new PlannedTestCaseQuickCell
            {
                OwningManager = this
            };
        }

        /// <summary>
        /// Gets the planned test quick row by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCaseQuickRow GetPlannedTestCaseQuickRowByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCaseQuickRow>(GetPlannedTestCaseQuickRowByIDCore(id));
        }

        internal DataRow GetPlannedTestCaseQuickRowByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                @"SELECT *
						FROM [RunnableTestCaseQuickRows]
						WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("RunnableTestCaseQuickRows"));
        }

        /// <summary>
        /// Gets the planned test quick cell by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public PlannedTestCaseQuickCell GetPlannedTestCaseQuickCellByID(int id)
        {
            return LoadObjectFromRow<PlannedTestCaseQuickCell>(GetPlannedTestCaseQuickCellByIDCore(id));
        }

        internal DataRow GetPlannedTestCaseQuickCellByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                @"SELECT *
						FROM [RunnableTestCaseQuickCells]
						WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("RunnableTestCaseQuickCells"));
        }

        /// <summary>
        /// Gets the planned test case result item detail by quick row.
        /// </summary>
        /// <param name="plannedTestCaseQuickRow">The planned test case quick row.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetail GetPlannedTestCaseResultItemDetailByQuickRow(PlannedTestCaseQuickRow plannedTestCaseQuickRow)
        {
            return LoadObjectFromRow<PlannedTestCaseResultItemDetail>(
                Project.DataQuerier.ExecuteRow(
            @"SELECT *
						FROM [RunnableTestCaseResultItemDetails]
						WHERE [RunnableTestCaseQuickRowID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", plannedTestCaseQuickRow.ID)),
            new DataCacheInformation("RunnableTestCaseResultItemDetails")
            ));
        }

        /// <summary>
        /// Gets the planned test case result item detail cell by quick cell.
        /// </summary>
        /// <param name="plannedTestCaseQuickCell">The planned test case quick cell.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemDetailCell GetPlannedTestCaseResultItemDetailCellByQuickCell(PlannedTestCaseQuickCell plannedTestCaseQuickCell)
        {
            return LoadObjectFromRow<PlannedTestCaseResultItemDetailCell>(
                Project.DataQuerier.ExecuteRow(
            @"SELECT *
						FROM [RunnableTestCaseResultItemDetailCells]
						WHERE [RunnableTestCaseQuickCellID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@ID", plannedTestCaseQuickCell.ID)),
            new DataCacheInformation("RunnableTestCaseResultItemDetailCells")
            ));
        }

        #endregion
    }
}
