/*
 * Loads the result items of runnable test cases below a hierarchy item, flat across every depth,
 * with an SQL query chosen by the test run cumulation mode. Rows match when their
 * ParentHierarchyIDs start with the item's recalculated hierarchy IDs. For the two Latest modes,
 * the query sorts the newest run first within each test plan and environment pair. A later pass
 * then drops rows from any other run of that pair. The remaining rows become
 * PlannedTestCaseResultItem objects through TestRunManager, and can be further filtered to allowed
 * test environments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Ralvenor.VoyagerLibrary.Core.Data.Caching;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
    public class TestResultItemController : BusinessLogicControllerBase
    {
        public TestResultItemController(Project project) : base(project)
        {
        }

        #region GetAllPlannedTestCaseVariantResultItemsDeepFlat
        /// <summary>
        /// Returns an empty collection without querying when the item opts out of result
        /// cumulation, unless the caller asked to ignore the cumulation settings.
        /// </summary>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseVariantResultItemsDeepFlat(IHierarchy item, ItemGetInformation itemGetInformation, AddNotTestedOnesToo addNotTestedOnesToo)
        {
            if (!itemGetInformation.IgnoreTestRunCumulationSettings && !item.DoParticipateInResultCumulation)
            {
                return new PlannedTestCaseResultItemCollection();
            }
            string query;
            DataCacheInformation dataCacheInformation;
            
            //Overwrite higher values when ignore
            //Do not use the new "always" Setting, because this method is used for the visualization of the test case results
            var trrModeTouse = itemGetInformation.IgnoreTestRunCumulationSettings ? TestRunCumulationMode.All : Project.Settings.TestRunCumulationMode;
            // Each case sets both the query and the DataCacheInformation naming exactly the tables
            // that query reads.
            switch (trrModeTouse)
            {
                case TestRunCumulationMode.LatestFinished:
                    // The Finished condition sits in the LEFT JOIN, so an unfinished run leaves
                    // the TestRuns columns null and the WHERE drops its items. The DESC ordering
                    // by plan, environment, run ID and item ID puts the highest run ID of each
                    // pair first, which the pruning pass below depends on.
                    query = @"SELECT 
                                [TestRuns].[TestPlanID] AS TestPlanID, 
                                [TestRuns].[TestEnvironmentID] AS TestEnvironmentID, 
                                [TestRuns].[ID] AS TestRunID, 
                                [RunnableTestCaseResultItems].*

                            FROM [RunnableTestCaseResultItems]

                            LEFT JOIN [RunnableTestCaseVariants]
                            ON [RunnableTestCaseVariants].ID = [RunnableTestCaseResultItems].[RunnableTestCaseVariantID]

                            LEFT JOIN [RunnableTestCases]
                            ON [RunnableTestCases].[ID] = [RunnableTestCaseVariants].[RunnableTestCaseID]

                            LEFT JOIN [TestRuns]
                            ON [TestRuns].[ID] = [RunnableTestCases].[TestRunID] AND [TestRuns].[State]='Finished'

                            WHERE 
                                [RunnableTestCaseResultItems].[ParentHierarchyIDs] LIKE @ParentHierarchyIDs
                                AND [TestRuns].[TestPlanID] IS NOT NULL
                                AND [TestRuns].[TestEnvironmentID] IS NOT NULL

                            ORDER BY 
                                [TestRuns].[TestPlanID] DESC, 
                                [TestRuns].[TestEnvironmentID] DESC, 
                                [TestRuns].[ID] DESC, 
                                [ID] DESC";
                    dataCacheInformation = new DataCacheInformation("RunnableTestCaseResultItems", "RunnableTestCaseVariants", "RunnableTestCases", "TestRuns");
                    break;

                case TestRunCumulationMode.Latest:
                    // Same as LatestFinished but without the state condition, so the latest run of
                    // each plan and environment counts whatever its state. A run with a plan and
                    // an environment is still required.
                    query = @"SELECT 
                                [TestRuns].[TestPlanID] AS TestPlanID, 
                                [TestRuns].[TestEnvironmentID] AS TestEnvironmentID, 
                                [TestRuns].[ID] AS TestRunID, 
                                [RunnableTestCaseResultItems].*

                            FROM [RunnableTestCaseResultItems]

                            LEFT JOIN [RunnableTestCaseVariants]
                            ON [RunnableTestCaseVariants].ID = [RunnableTestCaseResultItems].[RunnableTestCaseVariantID]

                            LEFT JOIN [RunnableTestCases]
                            ON [RunnableTestCases].[ID] = [RunnableTestCaseVariants].[RunnableTestCaseID]

                            LEFT JOIN [TestRuns]
                            ON [TestRuns].[ID] = [RunnableTestCases].[TestRunID] 

                            WHERE 
                                [RunnableTestCaseResultItems].[ParentHierarchyIDs] LIKE @ParentHierarchyIDs
                                AND [TestRuns].[TestPlanID] IS NOT NULL
                                AND [TestRuns].[TestEnvironmentID] IS NOT NULL

                            ORDER BY 
                                [TestRuns].[TestPlanID] DESC, 
                                [TestRuns].[TestEnvironmentID] DESC, 
                                [TestRuns].[ID] DESC, 
                                [ID] DESC";
                    dataCacheInformation = new DataCacheInformation("RunnableTestCaseResultItems", "RunnableTestCaseVariants", "RunnableTestCases", "TestRuns");
                    break;

                // This query returns no TestRunID column and is not pruned later, so items from
                // every finished run are kept.
                case TestRunCumulationMode.AllFinished:
                    // The finished-state condition sits in the LEFT JOIN, and the WHERE requires a
                    // joined run, so items from unfinished runs are left out.
                    query = @"
                            SELECT [RunnableTestCaseResultItems].*
                            FROM [RunnableTestCaseResultItems]

                            LEFT JOIN [RunnableTestCaseVariants]
                            ON [RunnableTestCaseVariants].ID = [RunnableTestCaseResultItems].[RunnableTestCaseVariantID]

                            LEFT JOIN [RunnableTestCases]
                            ON [RunnableTestCases].[ID] = [RunnableTestCaseVariants].[RunnableTestCaseID]

                            LEFT JOIN [TestRuns]
                            ON [TestRuns].[ID] = [RunnableTestCases].[TestRunID] AND [TestRuns].[State]='Finished'

                            WHERE [RunnableTestCaseResultItems].[ParentHierarchyIDs] LIKE @ParentHierarchyIDs
                                AND [TestRuns].[ID] IS NOT NULL

                            ORDER BY [ID] DESC";
                    dataCacheInformation = new DataCacheInformation("RunnableTestCaseResultItems", "RunnableTestCaseVariants", "RunnableTestCases", "TestRuns");
                    break;
                // These two modes read only the result items table, with no run join, so items are
                // included regardless of run state or plan.
                case TestRunCumulationMode.All:
                case TestRunCumulationMode.AllAllowDuplicates:
                    query = @"SELECT *
                            FROM [RunnableTestCaseResultItems]
                            WHERE [ParentHierarchyIDs] LIKE @ParentHierarchyIDs
                            ORDER BY [ID] DESC";
                    dataCacheInformation = new DataCacheInformation("RunnableTestCaseResultItems");
                    break;
                // Any other cumulation mode value throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Appending "%" turns LIKE into a prefix match, so every row whose ParentHierarchyIDs
            // begins with the item's hierarchy IDs is returned.
            DataTable table = Project.DataQuerier.ExecuteTable(
                query,
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(item) + "%")),
                dataCacheInformation);

            PlannedTestCaseResultItemCollection result;
            // Only the Latest modes select the TestPlanID, TestEnvironmentID and TestRunID columns
            // that the pruning below reads.
            if ((table != null) && (trrModeTouse == TestRunCumulationMode.Latest || trrModeTouse == TestRunCumulationMode.LatestFinished))
            {
                var rowsToBeRemoved = new List<DataRow>();
                var environments = new Dictionary<string, int>();

                foreach (DataRow row in table.AsEnumerable())
                {
                    // The key joins plan and environment IDs, so plan 7 with environment 3 gives
                    // "7-3".
                    var environment = $"{row["TestPlanID"]}-{row["TestEnvironmentID"]}";
                    var testRunID = (int)row["TestRunID"];
                    // The first row seen for a key records its run, which is the highest run ID
                    // thanks to the ordering. For rows 7-3/run 12, 7-3/run 12 and 7-3/run 9, the
                    // first two are kept and the run 9 row is removed. A same-run row only
                    // rewrites the stored value.
                    if (environments.ContainsKey(environment) && (environments[environment] != testRunID))
                    {
                        rowsToBeRemoved.Add(row);
                    }
                    else
                    {
                        environments[environment] = testRunID;
                    }
                }

                // Removal waits until the loop ends, because changing the row collection while
                // enumerating it would throw.
                rowsToBeRemoved.ForEach(row => table.Rows.Remove(row));
            }
            result = new PlannedTestCaseResultItemCollection(Project.TestRunManager.LoadArrayFromTable<PlannedTestCaseResultItem>(table));

            // #1205
            if (Project.Settings.AllowDisablingTestEnvironments)
            {
                // Keeps, in their original order, only the items whose run's environment
                // AllowedTestEnvironmentHelper accepts for that run's plan. The run is reached
                // through the item's planned test case and test unit.
                var plannedTestCaseResultItemCollection = new PlannedTestCaseResultItemCollection();
                foreach (var testCaseResultItem in result)
                {
                    var testRun = testCaseResultItem.PlannedTestCase.PlannedTestUnit.TestRun;
                    TestEnvironment testEnvironment = testRun.TestEnvironment;
                    TestPlan testPlan = testRun.TestPlan;
                    if (AllowedTestEnvironmentHelper.IsAllowedEnvironment(testEnvironment, testPlan))
                    {
                        plannedTestCaseResultItemCollection.Add(testCaseResultItem);
                    }
                }

                return plannedTestCaseResultItemCollection;
            }

            return result;
        }

        #endregion

    }
}
