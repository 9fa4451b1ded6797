using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Items;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using System.Data;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.Base.DynamicObjects;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments
{
	/// <summary>
	/// Handles all tasks regarding the manipulation/fetching of TestEnvironment objects within the SybeNix.
	/// </summary>
	public class TestEnvironmentManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
	{
		#region IDynamicObjectDiscoverer Members

		/// <summary>
		/// Only answers for the TestEnvironments table; for any other table name it returns null so
		/// another discoverer can handle it.
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
		{
			// A throwaway instance is created only to read the table name the entity maps to, so
			// the check follows that mapping.
			TestEnvironment testEnvironmentSearch = new TestEnvironment();

			if (tableName == testEnvironmentSearch.TableName)
				return GetTestEnvironmentByID(id);

			return null;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public TestEnvironmentManager(Project project)
			: base(project)
		{
		}

		#endregion

		#region Methods

		#region CreateNewTestEnvironment
		/// <summary>
		/// Creates an empty TestEnvironment. This object is not (yet) in the database.
		/// </summary>
		/// <returns>An empty TestEnvironment object.</returns>
		public TestEnvironment CreateNewTestEnvironment()
		{
			var testEnvironment = new TestEnvironment { OwningManager = this };
			return testEnvironment;
		}
		#endregion

		#region GetTestEnvironmentByID
		/// <summary>
		/// Gets a specific TestEnvironment object by ID.
		/// </summary>
		/// <param name="id">The id of the TestEnvironment in the database.</param>
		/// <returns>The resulting TestEnvironment object.</returns>
		public TestEnvironment GetTestEnvironmentByID(int id)
		{
			return LoadObjectFromRow<TestEnvironment>(GetTestEnvironmentByIDCore(id));
		}

		internal DataRow GetTestEnvironmentByIDCore(int id)
		{
			IAdoNetQuerier querier = Project.DataQuerier;
			string sql = @"SELECT *
					FROM [TestEnvironments]
					WHERE [ID]=@ID";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", id));
			return querier.ExecuteRow(sql, parameters, new DataCacheInformation(new string[] { "TestEnvironments" }));
		}
		#endregion

		#region GetTestEnvironmentByName
		/// <summary>
		/// Returns null when no plan is given, because names are unique only within one plan.
		/// </summary>
		internal DataRow GetTestEnvironmentByNameCore(TestPlan testPlan, string name)
		{
			if (testPlan == null)
			{
				return null; // Environments are local to a plan, so without any plan, we cannot find an environment
			}

			IAdoNetQuerier querier = Project.DataQuerier;
			// Matches on both name and plan id; the same name may exist in several plans.
			string sql = @"SELECT *
					FROM [TestEnvironments]
					WHERE [Name]=@Name
					AND [TestPlanID]=@ID";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@Name", name),
				Project.DataQuerier.CreateParameter("@ID", testPlan.ID));
			// The result is cached under the TestEnvironments key, as in the other queries here.
			return querier.ExecuteRow(sql, parameters, new DataCacheInformation(new string[] { "TestEnvironments" }));
		}

		/// <summary>
		/// Lists only the predefined names from the project settings, not the names stored in the
		/// database.
		/// </summary>
		public string[] GetAllEnvironmentNames()
		{
			// The set drops duplicate predefined names, so each name comes back once; the order of
			// the array is not defined.
			HashSet<string> names = new HashSet<string>();

			// With no predefined environments configured, an empty array is returned.
			if (Project.Settings.PredefinedEnvironments != null)
			{
				names.UnionWith(Project.Settings.PredefinedEnvironments);
			}

			return names.ToArray();
		}

		/// <summary>
		/// Gets a specific TestEnvironment object by Name and testPlan.
		/// </summary>
		/// <param name="testPlan">The test plan the TestEnvironment belongs to.</param>
		/// <param name="name">The name of the TestEnvironment.</param>
		/// <returns>The resulting TestEnvironment object.</returns>
		public TestEnvironment GetTestEnvironmentByName(TestPlan testPlan, string name)
		{
			// When the plan is null no row is read, and the null row goes to LoadObjectFromRow.
			return LoadObjectFromRow<TestEnvironment>(GetTestEnvironmentByNameCore(testPlan, name));
		}
		#endregion

		#region GetAllTestEnvironments
		/// <summary>
		/// Gets all TestEnvironment objects that belong to a specific test plan.
		/// </summary>
		/// <returns>A strongly typed collection of TestEnvironment objects.</returns>
		public TestEnvironmentCollection GetAllTestEnvironments(TestPlan parent)
		{
			// Requires a non-null plan: parent.ID is read when the parameters are built.
			IAdoNetQuerier querier = Project.DataQuerier;
			string sql = @"SELECT *
							FROM [TestEnvironments]
							WHERE [TestPlanID]=@ID";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", parent.ID));
			TestEnvironmentCollection result = new TestEnvironmentCollection(
				LoadArrayFromTable<TestEnvironment>(querier.ExecuteTable(sql, parameters, new DataCacheInformation(new string[] { "TestEnvironments" }))));
			return result;
		}

		/// <summary>
		/// Keeps only environments that at least one test run refers to, across all runs in the
		/// project; a plan that is null fails as above.
		/// </summary>
		public TestEnvironmentCollection GetAllTestEnvironmentsWithTestRuns(TestPlan parent)
		{
			IAdoNetQuerier querier = Project.DataQuerier;
			string sql = @"SELECT *
							FROM [TestEnvironments]
							WHERE [TestPlanID]=@ID 
							AND [TestEnvironments].[ID] IN
							(
								SELECT [TestRuns].[TestEnvironmentID]
								FROM [TestRuns]
							)";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", parent.ID));
			TestEnvironmentCollection result = new TestEnvironmentCollection(
				LoadArrayFromTable<TestEnvironment>(querier.ExecuteTable(sql, parameters, new DataCacheInformation(new string[] { "TestEnvironments", "TestRuns" }))));
			return result;
		}

		/// <summary>
		/// Loads every environment in the project, regardless of plan.
		/// </summary>
		public TestEnvironmentCollection GetAllTestEnvironmentsDeepFlat()
		{
			IAdoNetQuerier querier = Project.DataQuerier;
			string sql = @"SELECT *
							FROM [TestEnvironments]";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection();
			var resultArray = LoadArrayFromTable<TestEnvironment>(
				querier.ExecuteTable(sql, parameters, new DataCacheInformation(new string[] { "TestEnvironments" })));
			TestEnvironmentCollection result = new TestEnvironmentCollection(resultArray);
			return result;
		}
		#endregion
		#endregion
	}
}
