using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Manager for loading and creating <see cref="TestPlan"/> instances.
    /// </summary>
    public class TestPlanManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestPlanManager"/> class.
        /// </summary>
        /// <param name="project">The project that owns this manager.</param>
        public TestPlanManager(Project project) : base(project)
        {
        }

        /// <inheritdoc/>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            // A name matching neither table returns null so another discoverer can claim it;
            // matching is case-insensitive.
            if (!tableName.EqualsNoCase(new TestPlan().TableName))
            {
                if (!tableName.EqualsNoCase(new TestPlanRoot().TableName))
                {
                    return null;
                }
                // The root is virtual, so a new instance is returned and the id is ignored.
                return new TestPlanRoot();
            }
            return GetTestPlanByID(id);
        }
        /// <summary>
        /// Gets the data row for the test plan with the specified ID.
        /// </summary>
        /// <param name="id">The test plan ID.</param>
        /// <returns>The data row.</returns>
        internal DataRow GetTestPlanByIDCore(int id)
        {
            // Results are cached under the "TestPlans" key, so writes to that table must
            // invalidate the same key.
            var dataRow = Project.DataQuerier.ExecuteRow(@"SELECT *
                        FROM [TestPlans]
                        WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)),
                        new DataCacheInformation("TestPlans"));
            return dataRow;
        }
        /// <summary>
        /// Gets a flat collection of all planned test cases from all root test plans.
        /// </summary>
        /// <param name="itemGetInformation">Load options.</param>
        /// <returns>The planned test case collection.</returns>
        public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
        {
            var result = new PlannedTestCaseCollection();
            foreach (var testPlan in GetAllRootTestPlans())
            {
                result.AddRange(testPlan.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
            }
            return result;
        }
        /// <summary>
        /// Gets the test plan with the specified ID.
        /// </summary>
        /// <param name="id">The test plan ID.</param>
        /// <returns>The loaded test plan.</returns>
        public TestPlan GetTestPlanByID(int id)
        {
            // GetTestPlanByIDCore returns one row for an existing ID, so IDs are expected to be
            // unique.
            var result = LoadObjectFromRow<TestPlan>(GetTestPlanByIDCore(id));
            return result;
        }
        /// <summary>
        /// Creates a new test plan instance.
        /// </summary>
        /// <returns>The new test plan.</returns>
        public TestPlan CreateNewTestPlan()
        {
            return new TestPlan() { OwningManager = this };
        }
        /// <summary>
        /// Gets test plans by an array of IDs.
        /// </summary>
        /// <param name="ids">The test plan IDs.</param>
        /// <returns>The loaded test plans.</returns>
        public TestPlanCollection GetTestPlansByIDs(int[] ids)
        {
            // An empty array would produce "IN ()", which is invalid SQL, so it returns early with
            // an empty collection.
            if (ids == null || ids.Length <= 0)
            {
                return new TestPlanCollection();
            }
            // Ids are inlined rather than passed as parameters; they are ints, so the text holds
            // digits only.
            return new TestPlanCollection(LoadArrayFromTable<TestPlan>(Project.DataQuerier.ExecuteTable(
                $"SELECT *{Environment.NewLine}" +
                $"                                    FROM [TestPlans]{Environment.NewLine}" +
                $"                                    WHERE [ID] IN ({string.Join(",", convertArray(ids))})",
                new DataCacheInformation("TestPlans"))));
        }

        /// <summary>
        /// Invariant culture keeps the inlined ids free of culture-specific formatting, e.g. 1234
        /// stays "1234".
        /// </summary>
        private static string[] convertArray(int[] ids) => Array.ConvertAll(ids, intParameter => intParameter.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Gets all root test plans (without parent container).
        /// </summary>
        /// <returns>The root test plans.</returns>
        public TestPlanCollection GetAllRootTestPlans()
        {
            // Root plans are those whose TestContainerID is NULL.
            return new TestPlanCollection(LoadArrayFromTable<TestPlan>(Project.DataQuerier.ExecuteTable(
                $"SELECT *{Environment.NewLine}" +
                $"                            FROM [TestPlans]{Environment.NewLine}" +
                $"                            WHERE [TestContainerID] IS NULL",
                new DataCacheInformation("TestPlans"))));
        }
        /// <summary>
        /// Gets all test plans in a flat list.
        /// </summary>
        /// <returns>All test plans.</returns>
        public TestPlanCollection GetAllTestPlansDeepFlat()
        {
            return new TestPlanCollection(LoadArrayFromTable<TestPlan>(Project.DataQuerier.ExecuteTable(
                $"SELECT *{Environment.NewLine}" +
                $"                            FROM [TestPlans]",
                new DataCacheInformation("TestPlans"))));
        }
        /// <summary>
        /// Gets test plans directly under the specified container.
        /// </summary>
        /// <param name="parent">The parent container.</param>
        /// <returns>The child test plans.</returns>
        public TestPlanCollection GetChildTestPlans(TestContainer parent)
        {
            // Returns direct children only; deeper plans need a walk through the containers.
            return new TestPlanCollection(LoadArrayFromTable<TestPlan>(Project.DataQuerier.ExecuteTable(
                $"SELECT *{Environment.NewLine}" +
                $"                            FROM [TestPlans]{Environment.NewLine}" +
                $"                            WHERE [TestContainerID]=@ID",
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", parent.ID)),
                new DataCacheInformation("TestPlans"))));
        }
    }

    /// <summary>
    /// Extension methods for access control on TestPlanManager.
    /// </summary>
    public static class TestPlanManagerAccessControlExtensions
    {
        /// <summary>
        /// Gets all root test plans filtered by access control.
        /// </summary>
        /// <param name="item">The test plan manager.</param>
        /// <param name="user">The user.</param>
        /// <returns>The access-controlled test plan collection.</returns>
        public static TestPlanCollection GetAllRootTestPlansAC(this TestPlanManager item, User user)
        {
            var permissionController = new TestPlanTreeController(item.Project, user);
            // Only root plans are filtered; plans inside containers are not covered here.
            return new TestPlanCollection(item.GetAllRootTestPlans().Where(permissionController.CanViewTestPlan));
        }
    }
}
