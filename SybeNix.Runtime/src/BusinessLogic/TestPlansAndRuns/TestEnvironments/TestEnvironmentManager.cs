/*
 * Loads test environments and predefined test environments from the TestEnvironments and
 * PredefinedTestEnvironments tables, and creates new unsaved instances bound to this manager. The
 * Core methods run a parameterized query through Project.DataQuerier and return a raw DataRow; the
 * public wrappers turn rows into objects with LoadObjectFromRow or LoadArrayFromTable. Every query
 * passes a DataCacheInformation naming the tables it reads. FillFromPredefined combines the
 * predefined lookups: it picks a name, finds or stores the matching predefined environment, and
 * copies its text onto a test environment.
 */
using System.Data;
using System.Data.Common;
using System.Linq;

using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

using ZetaShortPaths;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    public class TestEnvironmentManager
        :
        DBObjectsManagerBase, IDynamicObjectDiscoverer
    {
        public TestEnvironmentManager(Project project)
            :
            base(project)
        {
        }

        /// <summary>
        /// A throwaway TestEnvironment supplies the table name to compare against; any other table
        /// name, compared with EqualsNoCase, returns null without querying.
        /// </summary>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            if (!tableName.EqualsNoCase(new TestEnvironment().TableName))
                return null;

            return GetTestEnvironmentByID(id);
        }

        /// <summary>
        /// The new environment is not stored. OwningManager binds it to this manager, which is why
        /// DeepClone calls this on the destination project's manager.
        /// </summary>
        public TestEnvironment CreateNewTestEnvironment()
        {
            return new TestEnvironment { OwningManager = this };
        }

        public PredefinedTestEnvironment.PredefinedTestEnvironment CreateNewPredefinedTestEnvironment()
        {
            return new PredefinedTestEnvironment.PredefinedTestEnvironment { OwningManager = this };
        }

        public TestEnvironment GetTestEnvironmentByID(int id)
        {
            DataRow row = GetTestEnvironmentByIDCore(id);
            return LoadObjectFromRow<TestEnvironment>(row);
        }

        internal DataRow GetTestEnvironmentByIDCore(int id)
        {
            IAdoNetParameterCreator pc = Project.DataQuerier;

            DbParameter[] parameters = new[]
										{
											pc.CreateParameter("@ID", id)
										};
            IAdoNetParameterCollection pars = Project.DataQuerier.CreateParameterCollection(parameters);
            const string SQL = @"SELECT *
					FROM [TestEnvironments]
					WHERE [ID]=@ID";

            DataRow row = Project.DataQuerier.ExecuteRow(SQL, pars, new DataCacheInformation("TestEnvironments"));
            return row;
        }

        /// <summary>
        /// Same lookup as GetTestEnvironmentByIDCore, but against PredefinedTestEnvironments and
        /// with its own cache table name.
        /// </summary>
        internal DataRow GetPredefinedTestEnvironmentByIDCore(int id)
        {
            IAdoNetParameterCreator pc = Project.DataQuerier;

            DbParameter[] parameters = new[]
										{
											pc.CreateParameter("@ID", id)
										};
            IAdoNetParameterCollection pars = Project.DataQuerier.CreateParameterCollection(parameters);
            const string SQL = @"SELECT *
					FROM [PredefinedTestEnvironments]
					WHERE [ID]=@ID";

            DataRow row = Project.DataQuerier.ExecuteRow(SQL, pars, new DataCacheInformation("PredefinedTestEnvironments"));
            return row;
        }

        /// <summary>
        /// Returns null without querying when the plan is null or the name is blank. Otherwise the
        /// trimmed name must equal [Name] within the given plan only, so an environment with the
        /// same name in another plan is not found.
        /// </summary>
        internal DataRow GetTestEnvironmentByNameCore(TestPlan testPlan, string name)
        {
            if (testPlan == null)
                return null;

            if (string.IsNullOrWhiteSpace(name))
                return null;

            name = name.Trim();

            IAdoNetParameterCreator pc = Project.DataQuerier;
            DbParameter[] parameters = new[]
										{
											pc.CreateParameter("@Name", name),              
											pc.CreateParameter("@ID", testPlan.ID)
										};
            IAdoNetParameterCollection pars = Project.DataQuerier.CreateParameterCollection(parameters);
            const string SQL = @"SELECT *
					FROM [TestEnvironments]
					WHERE [Name]=@Name
					AND [TestPlanID]=@ID";

            DataRow row = Project.DataQuerier.ExecuteRow(SQL, pars, new DataCacheInformation("TestEnvironments"));
            return row;
        }

        /// <summary>
        /// Unlike the test environment lookup, predefined environments are matched by name alone,
        /// with no plan filter; blank names return null and other names are trimmed first.
        /// </summary>
        internal DataRow GetPredefinedTestEnvironmentByNameCore(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;

            name = name.Trim();

            IAdoNetParameterCreator pc = Project.DataQuerier;
            DbParameter[] parameters = new[]
										{
											pc.CreateParameter("@Name", name)
										};
            IAdoNetParameterCollection pars = Project.DataQuerier.CreateParameterCollection(parameters);
            const string SQL = @"SELECT *
					FROM [PredefinedTestEnvironments]
					WHERE [Name]=@Name";

            DataRow row = Project.DataQuerier.ExecuteRow(SQL, pars, new DataCacheInformation("PredefinedTestEnvironments"));
            return row;
        }

        /// <summary>
        /// Rows are sorted by OrderPosition, then Name; GetDefaultPredefinedEnvironmentName depends
        /// on this order to choose its result.
        /// </summary>
        public PredefinedTestEnvironmentCollection GetAllPredefinedEnvironments()
        {
            DataTable table = Project.DataQuerier.ExecuteTable
                           (@"SELECT *
							FROM [PredefinedTestEnvironments]
							ORDER BY [OrderPosition], [Name]",
                        new DataCacheInformation("PredefinedTestEnvironments"));

            return new PredefinedTestEnvironmentCollection(LoadArrayFromTable<PredefinedTestEnvironment.PredefinedTestEnvironment>(table));
        }

        public PredefinedTestEnvironment.PredefinedTestEnvironment GetPredefinedTestEnvironmentByID(int id)
        {
            DataRow row = GetPredefinedTestEnvironmentByIDCore(id);
            return LoadObjectFromRow<PredefinedTestEnvironment.PredefinedTestEnvironment>(row);
        }

        public PredefinedTestEnvironment.PredefinedTestEnvironment GetPredefinedTestEnvironmentByName(string name)
        {
            DataRow row = GetPredefinedTestEnvironmentByNameCore(name);
            return LoadObjectFromRow<PredefinedTestEnvironment.PredefinedTestEnvironment>(row);
        }

        /// <summary>
        /// Returns the trimmed name of the first predefined environment in list order whose name is
        /// not blank, or TestEnvironment.StandardName when there is none. Example: entries ordered
        /// as a blank name, then " Windows ", give "Windows".
        /// </summary>
        public string GetDefaultPredefinedEnvironmentName()
        {
            PredefinedTestEnvironmentCollection col = GetAllPredefinedEnvironments();
            PredefinedTestEnvironment.PredefinedTestEnvironment first = col.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e.Name));
            if (first == null)
                return TestEnvironment.StandardName;
            return first.Name?.Trim() ?? TestEnvironment.StandardName;
        }

        public TestEnvironment GetTestEnvironmentByName(TestPlan testPlan, string name)
        {

            DataRow row = GetTestEnvironmentByNameCore(testPlan, name);
            return LoadObjectFromRow<TestEnvironment>(row);

        }

        /// <summary>
        /// parent must not be null, because its ID is read before the query; the result holds every
        /// environment whose TestPlanID equals that ID.
        /// </summary>
        public TestEnvironmentCollection GetAllTestEnvironments(TestPlan parent)
        {
            IAdoNetParameterCreator pc = Project.DataQuerier;

            DbParameter[] parameters = new[]
										{
											pc.CreateParameter("@ID", parent.ID)
										};

            IAdoNetParameterCollection pars = Project.DataQuerier.CreateParameterCollection(parameters);
            const string SQL = @"SELECT *
							FROM [TestEnvironments]
							WHERE [TestPlanID]=@ID";

            DataTable table = Project.DataQuerier.ExecuteTable
                           (SQL,
                            pars,
                            new DataCacheInformation("TestEnvironments"));

            return new TestEnvironmentCollection(LoadArrayFromTable<TestEnvironment>(table));
        }

        /// <summary>
        /// Keeps only those environments of the plan that at least one TestRuns row references
        /// through TestEnvironmentID. The subquery scans all runs, but the outer TestPlanID filter
        /// still limits the result to this plan.
        /// </summary>
        public TestEnvironmentCollection GetAllTestEnvironmentsWithTestRuns(TestPlan parent)
        {
            IAdoNetParameterCreator pc = Project.DataQuerier;

            DbParameter[] parameters = new[]
										{
											pc.CreateParameter("@ID", parent.ID)
										};

            IAdoNetParameterCollection pars = Project.DataQuerier.CreateParameterCollection(parameters);
            const string SQL = @"SELECT *
							FROM [TestEnvironments]
							WHERE [TestPlanID]=@ID 
							AND [TestEnvironments].[ID] IN
							(
								SELECT [TestRuns].[TestEnvironmentID]
								FROM [TestRuns]
							)";

            // Both tables are named for the cache because the result depends on rows in each.
            DataTable table = Project.DataQuerier.ExecuteTable
                           (SQL,
                            pars,
                            new DataCacheInformation("TestEnvironments", "TestRuns"));

            return new TestEnvironmentCollection(LoadArrayFromTable<TestEnvironment>(table));
        }
        /// <summary>
        /// Returns all environments ignoring test plan membership.
        /// </summary>
        public TestEnvironmentCollection GetAllTestEnvironmentsDeepFlat()
        {
            // Passes an empty parameter collection and returns every TestEnvironments row,
            // whatever plan it belongs to.
            DataTable table = Project.DataQuerier.ExecuteTable
                           (@"SELECT *
							FROM [TestEnvironments]",
                            Project.DataQuerier.CreateParameterCollection(),
                            new DataCacheInformation("TestEnvironments"));

            return new TestEnvironmentCollection(LoadArrayFromTable<TestEnvironment>(table));
        }

        /// <summary>
        /// Sets env's name and descriptions from a predefined environment. A blank newEnvironment
        /// is replaced by the default name. A name with no predefined match first causes a new
        /// predefined environment with that name to be stored. env itself is changed only in
        /// memory, so the caller must store it. Example: "  Linux " becomes "Linux"; if no Linux
        /// entry exists, one is stored and env.Name becomes "Linux".
        /// </summary>
        public void FillFromPredefined(TestEnvironment env, string newEnvironment)
        {
            newEnvironment = string.IsNullOrWhiteSpace(newEnvironment)
                ? this.GetDefaultPredefinedEnvironmentName()
                : newEnvironment.Trim();

            var e = this.GetPredefinedTestEnvironmentByName(newEnvironment);
            if (e == null)
            {
                // Because of this step, a lookup by name can add rows to
                // PredefinedTestEnvironments. With an empty table and a blank name, the stored
                // entry is named TestEnvironment.StandardName.
                e = CreateNewPredefinedTestEnvironment();
                e.Name = newEnvironment;
                e.Store();
            }
            env.Name = e.Name;
            env.Description = e.GetDescription();
            env.DescriptionRaw = e.GetDescriptionRaw();
        }
    }
}
