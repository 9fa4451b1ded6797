/*
 * Deletes a test plan's runnable test suites by reading their RunnableTestSuits rows and deleting
 * each through a planned test unit object; the plan itself is not deleted here.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    using System.Data;
    using System.Data.Common;
    using Ralvenor.VoyagerLibrary.Core.Data.Caching;
    using SybeNix.Runtime.Code.BusinessLogic.Projects;

    internal static class TestPlanSafeDeleter
    {
        #region methods

        public static void SafeDelete(TestPlan testPlan)
        {
            Project project = testPlan.Project;
            var querier = testPlan.Project.DataQuerier;
            var testUnits = querier.ExecuteTable(
                @"SELECT * FROM [RunnableTestSuits] WHERE [TestPlanID]=@ID",
                querier.CreateParameterCollection(new DbParameter[]
                    {
                        querier.CreateParameter("@ID", testPlan.ID)
                    }),
                new DataCacheInformation("RunnableTestSuits"));
            // A null table means nothing is deleted.
            if (testUnits != null)
            {
                foreach (var testUnit in testUnits.AsEnumerable())
                {
                    // Each row is loaded into a fresh planned test unit so that the unit's own
                    // Delete removes it.
                    var test = project.TestRunManager.CreateNewPlannedTestUnit();
                    test.Load(testUnit);
                    test.Delete();
                }
            }
        }
        #endregion
    }
}
