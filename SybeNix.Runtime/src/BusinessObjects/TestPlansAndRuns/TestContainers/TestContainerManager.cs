/*
 * Loads test containers and counts or collects what sits beneath them. Each loader runs a SQL
 * query through the project's data querier and turns the rows into objects with the base-class
 * LoadArrayFromTable or LoadObjectFromRow helpers. The root and whole-table loaders return an
 * empty collection without querying when the project setting TestContainersEnabled is off. Deep
 * queries select by prefix: the caller's hierarchy ID plus a trailing % is matched with LIKE
 * against ParentHierarchyIDs. The project-wide collectors start from the root test plans and root
 * containers and let each item gather its own descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using System.Data;
using SybeNix.Runtime.Code.BusinessObjects.Files;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.BusinessObjects.History;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using Ralvenor.VoyagerLibrary.Common;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers {
	/// <summary>
	/// Also acts as an IDynamicObjectDiscoverer, so test containers can be loaded from a table name
	/// and an ID.
	/// </summary>
	public class TestContainerManager : DBObjectsManagerBase, IDynamicObjectDiscoverer {
	#region Constructors
		public TestContainerManager(Project project)
			: base(project) { }
	#endregion
		#region IDynamicObjectDiscoverer Members
		/// <summary>
		/// Reachable only through the interface. A request is answered only when tableName equals
		/// the TableName of a freshly constructed TestContainer; any other table name returns null.
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName) {
			if(tableName == new TestContainer().TableName) {
				return GetTestContainerByID(id);
			}
			return null;
		}
		#endregion
		#region Loaders
		/// <summary>
		/// Fetches the raw row for one container by primary key, and GetTestContainerByID turns it
		/// into an object.
		/// </summary>
		internal DataRow GetTestContainerByIDCore(int id) {
			IAdoNetQuerier querier = Project.DataQuerier;
			string sql = @"SELECT *
						FROM [TestContainers]
						WHERE [ID]=@ID";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", id));
			// Cache descriptor named after the TestContainers table, the same name used by every
			// query in this class that reads only that table.
			DataCacheInformation cacheInfo = new DataCacheInformation("TestContainers");
			return querier.ExecuteRow(sql, parameters, cacheInfo);
		}
		public TestContainer GetTestContainerByID(int id) {
			return LoadObjectFromRow<TestContainer>(GetTestContainerByIDCore(id));
		}
		
		/// <summary>
		/// Root test plans are gathered first, then root containers, and each item contributes its
		/// own deep flat list. Containers add nothing when TestContainersEnabled is off, because
		/// GetRootTestContainers then returns an empty collection.
		/// </summary>
		public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation) {
			PlannedTestCaseCollection ret = new PlannedTestCaseCollection();
			foreach(TestPlan testPlan in Project.TestPlanManager.GetAllRootTestPlans()) {
				ret.AddRange(testPlan.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
			}
			foreach(TestContainer package in GetRootTestContainers()) {
				ret.AddRange(package.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
			}
			return ret;
		}
		
		/// <summary>
		/// Unlike the item-by-item collectors, this reads every primary variant under item in a
		/// single query against RunnableTestCaseVariants.
		/// </summary>
		public PlannedTestCaseVariantCollection GetGenericAllPlannedTestCaseVariantsDeepFlat(IHierarchy item, ItemGetInformation itemGetInformation) {
			// With "%" appended, the recalculated ID matches any ParentHierarchyIDs value that
			// begins with this string, not only an exact match.
			string hierarchyID = HierarchyHelper.RecalculateMyHierarchyIDs(item);
			// Sorting by ParentHierarchyOrderPositions and then OrderPosition groups variants by
			// their parents' position path and orders siblings by their own position.
			PlannedTestCaseVariantCollection variants = new PlannedTestCaseVariantCollection(
				LoadArrayFromTable<PlannedTestCaseVariant>(
					Project.DataQuerier.ExecuteTable(
						@"
								SELECT *
								FROM [RunnableTestCaseVariants]
								WHERE [ParentHierarchyIDs] LIKE @ParentHierarchyIDs
								AND [IsPrimary]=$(true) 
								ORDER BY [ParentHierarchyOrderPositions], [OrderPosition]",
						Project.DataQuerier.CreateParameterCollection(
							Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", hierarchyID + "%")),
						new DataCacheInformation("RunnableTestCaseVariants"))
					));
			return variants;
		}
		
		/// <summary>
		/// Returns each test plan whose ParentHierarchyIDs starts with item's hierarchy ID, sorted
		/// by that path string and then by OrderPosition.
		/// </summary>
		public TestPlanCollection GetAllTestPlansDeepFlat(TestContainer item, BusinessLogic.AdHocBusinessLogicCache adHocCache) {
			string test_ParentIDs = HierarchyHelper.RecalculateMyHierarchyIDs(item);
			return new TestPlanCollection(
				LoadArrayFromTable<TestPlan>(
				Project.DataQuerier.ExecuteTable(
				@"
								SELECT *
								FROM [TestPlans]
								WHERE [ParentHierarchyIDs] LIKE @ParentHierarchyIDs
								ORDER BY [ParentHierarchyIDs], [OrderPosition]",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", test_ParentIDs + "%")),
				new DataCacheInformation("TestPlans"))
				));
		}
		
		/// <summary>
		/// Follows the same pattern as GetAllPlannedTestCasesDeepFlat, but collects variants and
		/// checks TestContainersEnabled here before asking for root containers.
		/// </summary>
		public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation) {
			PlannedTestCaseVariantCollection testCaseVariants = new PlannedTestCaseVariantCollection();
			//root test plans
			foreach(TestPlan testPlan in Project.TestPlanManager.GetAllRootTestPlans()) {
				testCaseVariants.AddRange(testPlan.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
			}
			if(Project.Settings.TestContainersEnabled) {
				foreach(TestContainer package in GetRootTestContainers()) {
					testCaseVariants.AddRange(package.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
				}
			}
			return testCaseVariants;
		}
		/// <summary>
		/// A container counts as a root when ParentID is NULL or 0, so the query accepts both
		/// encodings.
		/// </summary>
		public TestContainerCollection GetRootTestContainers() {
			if(Project.Settings.TestContainersEnabled) {
				return new TestContainerCollection(
					LoadArrayFromTable<TestContainer>(
					Project.DataQuerier.ExecuteTable(
					@"SELECT *
								FROM [TestContainers]
								WHERE [ParentID] IS NULL OR [ParentID]=0",
					Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestContainers"))
					));
			} else {
				return new TestContainerCollection();
			}
		}
		/// <summary>
		/// Keeps a root container if the user holds any permission on it or on anything below it
		/// (ChildCheckMode.Deep), or if the user has the ProjectManager role. The role test runs
		/// only when the permission test fails, and it gives the same answer for every container.
		/// </summary>
		public TestContainerCollection GetRootTestContainersAC(SybeNix.Runtime.Code.BusinessObjects.UserManagement.User user) {
			TestContainerCollection testContainers = new TestContainerCollection();
			Project project = this.Project;
			foreach(TestContainer testContainer in GetRootTestContainers()) {
				if(project.ObjectPermissionManager.HasUserPermissionOnObject(user, testContainer, AllowedObjectPermissions.Any, ChildCheckMode.Deep)
					|| SybeNix.Runtime.Code.BusinessObjects.UserManagement.UserManager.UserHasRole(user, UserRole.ProjectManager)) {
					testContainers.Add(testContainer);
				}
			}
			return testContainers;
		}
		/// <summary>
		/// Gets all runnable root testcontainers
		/// </summary>
		/// <returns>Runnable packages</returns>
		public TestContainerCollection GetRootPackages() {
			// Uses the same root test as GetRootTestContainers, narrowed to rows flagged
			// IsPackage. When containers are disabled, the result is an empty collection and no
			// query runs.
			if(Project.Settings.TestContainersEnabled) {
				return new TestContainerCollection(
					LoadArrayFromTable<TestContainer>(
					Project.DataQuerier.ExecuteTable(
					@"SELECT *
								FROM [TestContainers]
								WHERE ([ParentID] IS NULL OR [ParentID]=0)
								AND [IsPackage] = $(true) ",
					Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestContainers"))
					));
			} else {
				return new TestContainerCollection();
			}
		}
		/// <summary>
		/// Returns direct children only, matched on ParentID. A parent for which IsNullOrEmpty
		/// holds falls back to the root containers.
		/// </summary>
		public TestContainerCollection GetChildTestContainers(TestContainer parent) {
			if(parent.IsNullOrEmpty()) {
				return GetRootTestContainers();
			}
			IAdoNetQuerier querier = Project.DataQuerier;
			string query = @"SELECT *
								FROM [TestContainers]
								WHERE [ParentID]=@ID";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", parent.ID));
			return new TestContainerCollection(
				LoadArrayFromTable<TestContainer>(
				querier.ExecuteTable(query, parameters, new DataCacheInformation("TestContainers"))));
		}
		/// <summary>
		/// Gets the subpackages of the parent package (the root test containers if parent is empty)
		/// </summary>
		/// <param name="parent">Optional (is not required)</param>
		public TestContainerCollection GetChildPackages(TestContainer parent) {
			// For a null or empty parent this returns GetRootTestContainers, which does not filter
			// by IsPackage. Only the branch below restricts the result to packages.
			if(parent.IsNullOrEmpty()) {
				return GetRootTestContainers();
			}
			IAdoNetQuerier querier = Project.DataQuerier;
			string query = @"SELECT *
								FROM [TestContainers]
								WHERE [ParentID]=@ID
								AND [IsPackage] = $(true)";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", parent.ID));
			return new TestContainerCollection(
				LoadArrayFromTable<TestContainer>(
				querier.ExecuteTable(query, parameters, new DataCacheInformation("TestContainers"))));
		}
		/// <summary>
		/// Counts all child testruns of this package (including grandchild)
		/// </summary>
		/// <param name="searchJustInPackages">Should just test inside packages be searched</param>
		public int CountChildTestRunsDeepFlat(string hierarchyID, bool searchJustInPackages) {			
			// Counts distinct test runs reached through runnable test cases whose test plan lies
			// under hierarchyID. With searchJustInPackages false, the condition reads
			// IsPackage=false OR IsPackage=true and admits every container; with true it reduces
			// to packages only. Plans without a container drop out through the inner join, and
			// DISTINCT makes a run linked by several runnable test cases count once.
			IAdoNetQuerier querier = Project.DataQuerier;
			string query = 
			@"SELECT COUNT(*)
				FROM(
				SELECT DISTINCT  
					tr.ID
				FROM    
					[RunnableTestCases] as rtc
					INNER JOIN [TestRuns] as tr ON tr.ID = rtc.TestRunID  
					INNER JOIN [TestPlans] as tp ON tp.ID = rtc.TestPlanID    
					INNER JOIN [TestContainers] as p on p.ID = tp.TestContainerID      
				WHERE tp.ParentHierarchyIDs LIKE @ParentHierarchyIDs
					AND (p.IsPackage = @IsPackage OR p.IsPackage = $(true))
					) as TMPTABLE";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", hierarchyID + "%"),
				Project.DataQuerier.CreateParameter("@IsPackage", searchJustInPackages));
			// The result is unboxed straight to int, so the provider must return COUNT(*) as a
			// 32-bit integer. The cache descriptor here is named after TestPlans, not TestRuns.
			return (int) querier.ExecuteValue(query, parameters, new DataCacheInformation("TestPlans"));
		}
		/// <summary>
		/// Gets the number of child packages 
		/// </summary>
		public int CountChildPackagesDeep(string hierarchyID) {
			// A null or empty hierarchy ID means the top level. The count is then of all root
			// containers, packages or not, and it is 0 when containers are disabled. Otherwise
			// packages at any depth under the prefix are counted, and the setting is not checked.
			if(String.IsNullOrEmpty(hierarchyID)) {
				return GetRootTestContainers().Count;
			} else {
				return (int) Project.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*)
								FROM [TestContainers]
								WHERE [ParentHierarchyIDs] LIKE @ParentHierarchyIDs
								AND [IsPackage] = $(true)",
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", hierarchyID + "%")),
					new DataCacheInformation("TestContainers"));
			}
		}
		/// <summary>
		/// Gets the containers with the given IDs. Returns an empty collection if the id array is empty or null.
		/// </summary>
		public TestContainerCollection GetTestContainersByIDs(int[] ids) {
			// Null and empty arrays return early, which also keeps the IN list below from being
			// empty.
			if(ids == null || ids.Length <= 0) {
				return new TestContainerCollection();
			} else {
				// The IDs are formatted directly into the IN list, and no parameter collection is
				// passed. For example, {3, 17} becomes WHERE [ID] IN (3,17).
				return new TestContainerCollection(
					LoadArrayFromTable<TestContainer>(
					Project.DataQuerier.ExecuteTable(
					String.Format(@"SELECT *
									FROM [TestContainers]
									WHERE [ID] IN ({0})", String.Join(",", convertArray(ids))), 
					new DataCacheInformation("TestContainers"))));
			}
		}
		/// <summary>
		/// Invariant culture keeps each number's text independent of the current thread culture,
		/// which the SQL text relies on.
		/// </summary>
		static string[] convertArray(int[] ids) {
			return Array.ConvertAll<int, string>(ids, delegate(int intParameter) {
					   return intParameter.ToString(System.Globalization.CultureInfo.InvariantCulture);
				   });
		}
		#endregion
		#region Container object
		/// <summary>
		/// Creates a new test container owned by this manager
		/// </summary>
		public TestContainer CreateNewTestContainer() {
			TestContainer testContainer = new TestContainer();
			// Setting OwningManager ties the new container to this manager. Nothing is written to
			// the database here.
			testContainer.OwningManager = this;
			return testContainer;
		}
		/// <summary>
		/// Gets all test containers
		/// </summary>
		public TestContainerCollection GetAllTestContainersDeepFlat() {
			// Returns every container row, unfiltered and in no specified order, or an empty
			// collection when containers are disabled.
			if(Project.Settings.TestContainersEnabled) {
				return new TestContainerCollection(
					LoadArrayFromTable<TestContainer>(
					Project.DataQuerier.ExecuteTable(
					@"SELECT *
								FROM [TestContainers]",
					Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestContainers"))
					));
			} else {
				return new TestContainerCollection();
			}
		}
		#endregion
		/// <summary>
		/// Counts distinct test plans under the prefix that have at least one runnable test case,
		/// because the inner join to RunnableTestCases drops plans without one. Here IsPackage must
		/// equal the flag exactly, so false counts only plans in non-package containers, unlike
		/// CountChildTestRunsDeepFlat, where false admits both kinds.
		/// </summary>
		public int CountChildTestPlansDeepFlat(string hierarchyIDs, bool searchJustInPackages) {
			IAdoNetQuerier querier = Project.DataQuerier;
			string query = @"SELECT COUNT(*)
							FROM (
							SELECT DISTINCT  
								tp.ID
							FROM    
								[RunnableTestCases] as rtc
								INNER JOIN [TestPlans] as tp ON tp.ID = rtc.TestPlanID    
								INNER JOIN [TestContainers] as p on p.ID = tp.TestContainerID      
							WHERE tp.ParentHierarchyIDs LIKE @ParentHierarchyIDs
								AND p.IsPackage = @IsPackage

						) as TMPTABLE";
			IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", hierarchyIDs + "%"),
				Project.DataQuerier.CreateParameter("@IsPackage", searchJustInPackages));
			return (int) querier.ExecuteValue(query, parameters, new DataCacheInformation("TestPlans"));
		}
	}
}
