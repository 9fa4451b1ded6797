/*
 * Manages stored TestResult records. It creates new instances bound to this manager and
 * auto-creates a stored "partially" result. It lists every result ordered by OrderPosition and
 * looks results up by name. Reads go through DataAccessProtector.ProtectFunc, and a null from it
 * becomes an empty collection, or the project's empty result for name lookups.
 */
using System.Data;

using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
    /// <summary>
    /// Summary description for TestResultManager.
    /// </summary>
    public sealed class TestResultManager : DBObjectsManagerBase
    {
        public TestResultManager(Project project) : base(project)
        {
        }

        #region CreateNewTestResult
        /// <summary>
        /// The new result is not stored; the caller must call Store on it.
        /// </summary>
        public TestResult CreateNewTestResult()
        {
            return new TestResult { OwningManager = this };
        }
        #endregion

        #region AutoGeneratePartialResult
        public TestResult AutoGeneratePartialResult()
        {
            TestResult result = CreateNewTestResult();
            result.Mode = TestResultMode.Partially;
            result.Name = Resources.SR_TestRunManager_AutoGeneratePartialResult_Partially;
            result.TextColorInfo.Color = TestResultColorInfo.PartialColor;
            result.ChartColorInfo.Color = TestResultColorInfo.PartialColor;
            result.IsSelectableByEndUser = false;
            result.ObjectID = "partially";
            result.ImageKey = "partially";

            // OrderPosition is set to the current number of stored results, read from the database
            // before this one is stored. With 5 existing results it gets 5, which sorts after any
            // result whose position is below 5.
            result.OrderPosition = GetAllTestResults().Count;
            result.Store();

            return result;
        }
        #endregion

        #region GetAllTestResults
        public TestResultCollection GetAllTestResults()
        {
            TestResultCollection result = DataAccessProtector.ProtectFunc(
                Project,
                delegate
                    {
                        string query = @"SELECT *
                            FROM [TestResults]
                            ORDER BY [OrderPosition]";
                        DataTable table = Project.DataQuerier.ExecuteTable(
                            query,
                            Project.DataQuerier.CreateParameterCollection(),
                            new DataCacheInformation("TestResults"));
                        return new TestResultCollection(LoadArrayFromTable<TestResult>(table));
                    }
                );
            // A null from the protected query becomes an empty collection, so callers never get
            // null.
            return result ?? new TestResultCollection();
        }
        #endregion

        #region GetTestResultByName
        public TestResult GetTestResultByName(string name)
        {
            // The empty result's own name returns that result without a database query.
            if (name == TestResult.GetEmpty(Project).Name)
            {
                return TestResult.GetEmpty(Project);
            }

            TestResult result = DataAccessProtector.ProtectFunc(Project, delegate { return LoadObjectFromRow<TestResult>(GetTestResultByNameCore(name)); });
            // A missing row or a null or empty loaded object also yields the project's empty
            // result, so this method never returns null.
            return result == null || DBObjectBase.IsNullOrEmpty(result) ? TestResult.GetEmpty(Project) : result;
        }

        internal DataRow GetTestResultByNameCore(string name)
        {
            // A null or empty name skips the query and yields no row, which GetTestResultByName
            // then turns into the empty result.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            string GetTestResultByNameQuery = @"SELECT *
                    FROM [TestResults]
                    WHERE [Name]=@Name";
            return Project.DataQuerier.ExecuteRow(
                GetTestResultByNameQuery,
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@Name", name)),
                new DataCacheInformation("TestResults"));
        }
        #endregion
    }
}
