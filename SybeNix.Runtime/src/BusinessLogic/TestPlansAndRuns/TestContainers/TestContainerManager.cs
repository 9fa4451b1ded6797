/*
 * Loads, counts and creates test containers for one project, sending SQL through the project's
 * data querier and turning rows into objects with the base manager's loaders. Subtree queries get
 * a hierarchy-ID string from HierarchyHelper and append a LIKE wildcard, so one query reaches
 * descendants at every depth. The project-wide deep-flat methods go through root test plans first
 * and then root containers, and each object collects its own descendants. The root-listing and
 * all-container methods return an empty collection when the project settings turn test containers
 * off.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers {

	public class TestContainerManager : DBObjectsManagerBase, IDynamicObjectDiscoverer {

		#region Ctor
		public TestContainerManager(Project project) : base(project) {
		}
		#endregion

		/// <summary>
		/// Answers only for the TestContainer table name, compared through EqualsNoCase against a
		/// fresh TestContainer's TableName. Any other table yields null; a match loads the
		/// container by id.
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName) {
			if (tableName.EqualsNoCase(new TestContainer().TableName) == false) { return null; }
			return this.GetTestContainerByID(id);
		}

		/// <summary>
		/// Returns the raw row for one ID. GetTestContainerByID wraps this in a TestContainer
		/// through LoadObjectFromRow.
		/// </summary>
		internal DataRow GetTestContainerByIDCore(int id) {
			return this.Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [TestContainers]
						WHERE [ID]=@ID",
				this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ID", id)),
				new DataCacheInformation("TestContainers")
			);
		}

		#region GetTestContainerByID
		public TestContainer GetTestContainerByID(int id) {
			return this.LoadObjectFromRow<TestContainer>(this.GetTestContainerByIDCore(id));
		}
		#endregion

		#region GetAllPlannedTestCasesDeepFlat
		/// <summary>
		/// Root test plans are added before root containers, so plan-owned cases come first. There
		/// is no settings check here, but GetRootTestContainers returns an empty collection when
		/// containers are disabled, so the second loop then adds nothing.
		/// </summary>
		public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation) {
			PlannedTestCaseCollection coll = new PlannedTestCaseCollection();
			foreach (TestPlan item in this.Project.TestPlanManager.GetAllRootTestPlans()) {
				coll.AddRange(item.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
			}
			foreach (TestContainer item in this.GetRootTestContainers()) {
				coll.AddRange(item.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
			}
			return coll;
		}
		#endregion

		#region GetGenericAllPlannedTestCaseVariantsDeepFlat
		public PlannedTestCaseVariantCollection GetGenericAllPlannedTestCaseVariantsDeepFlat(IHierarchy item, ItemGetInformation itemGetInformation) {
			// The item's recalculated hierarchy IDs become a prefix. For example, with prefix "A",
			// rows whose ParentHierarchyIDs are "A" or "AB" both match, which covers every depth
			// below the item.
			string parentHierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(item);
			// Only primary variants are loaded. Ordering by the parents' order positions and then
			// the row's own position keeps the flat list in tree order.
			PlannedTestCaseVariantCollection coll = new PlannedTestCaseVariantCollection(this.LoadArrayFromTable<PlannedTestCaseVariant>(
				this.Project.DataQuerier.ExecuteTable(@"
								SELECT *
								FROM [RunnableTestCaseVariants]
								WHERE [ParentHierarchyIDs] LIKE @ParentHierarchyIDs
								AND [IsPrimary]=$(true) 
								ORDER BY [ParentHierarchyOrderPositions], [OrderPosition]",
				this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", parentHierarchyIDs + "%")),
				new DataCacheInformation("RunnableTestCaseVariants"))), true
			);
			// The filter from itemGetInformation is applied after the rows are loaded, so the SQL
			// itself stays the same for every filter.
			TestRunFilterHelper.CheckApplyFilter(coll, itemGetInformation.Filter);
			return coll;
		}
		#endregion

		#region GetAllTestPlansDeepFlat
		public TestPlanCollection GetAllTestPlansDeepFlat(TestContainer item, AdHocBusinessLogicCache adHocCache) {
			string parentHierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(item);
			// Sorting first by the ParentHierarchyIDs text groups plans that share a parent path,
			// and OrderPosition orders them within that group.
			TestPlanCollection coll = new TestPlanCollection(this.LoadArrayFromTable<TestPlan>(
				this.Project.DataQuerier.ExecuteTable(@"
								SELECT *
								FROM [TestPlans]
								WHERE [ParentHierarchyIDs] LIKE @ParentHierarchyIDs
								ORDER BY [ParentHierarchyIDs], [OrderPosition]",
				this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ParentHierarchyIDs", parentHierarchyIDs + "%")),
				new DataCacheInformation("TestPlans")))
			);
			return coll;
		}
		#endregion

		#region GetAllPlannedTestCaseVariantsDeepFlat
		public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation) {
			PlannedTestCaseVariantCollection coll = new PlannedTestCaseVariantCollection();
			foreach (TestPlan item in this.Project.TestPlanManager.GetAllRootTestPlans()) {
				coll.AddRange(item.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
			}
			// Unlike GetAllPlannedTestCasesDeepFlat, this method checks the setting itself. The
			// result is the same, because GetRootTestContainers also returns an empty collection
			// when containers are disabled.
			if (this.Project.Settings.TestContainersEnabled) {
				foreach (TestContainer item in this.GetRootTestContainers()) {
					coll.AddRange(item.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
				}
			}
			return coll;
		}
		#endregion

		#region GetRootTestContainers
		/// <summary>
		/// A container counts as a root when its ParentID is either NULL or 0.
		/// </summary>
		public TestContainerCollection GetRootTestContainers() {
			if (this.Project.Settings.TestContainersEnabled) {
				return new TestContainerCollection(this.LoadArrayFromTable<TestContainer>(
					this.Project.DataQuerier.ExecuteTable(@"SELECT *
								FROM [TestContainers]
								WHERE [ParentID] IS NULL OR [ParentID]=0", this.Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestContainers")))
				);
			} else {
				return new TestContainerCollection();
			}
		}
		#endregion

		#region GetRootPackages
		public TestContainerCollection GetRootPackages() {
			if (this.Project.Settings.TestContainersEnabled) {
				return new TestContainerCollection(this.LoadArrayFromTable<TestContainer>(
					this.Project.DataQuerier.ExecuteTable(@"SELECT *
								FROM [TestContainers]
								WHERE ([ParentID] IS NULL OR [ParentID]=0)
								AND [IsPackage] = $(true) ",
					this.Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestContainers")))
				);
			} else {
				return new TestContainerCollection();
			}
		}
		#endregion

		#region GetChildTestContainers
		/// <summary>
		/// A null or empty parent falls back to GetRootTestContainers, which honours the enabled
		/// setting. The child branch queries by ParentID without checking that setting.
		/// </summary>
		public TestContainerCollection GetChildTestContainers(TestContainer parent) {
			if (DBObjectBase.IsNullOrEmpty(parent)) {
				return this.GetRootTestContainers();
			} else {
				return new TestContainerCollection(this.LoadArrayFromTable<TestContainer>(this.Project.DataQuerier.ExecuteTable(@"SELECT *
								FROM [TestContainers]
								WHERE [ParentID]=@ID",
					this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ID", parent.ID)), new DataCacheInformation("TestContainers")))
				);
			}
		}
		#endregion

		#region GetChildPackages
		public TestContainerCollection GetChildPackages(TestContainer parent) {
			if (DBObjectBase.IsNullOrEmpty(parent)) {
				// A null or empty parent returns the root packages, matching the filtered branch
				// below.
				return this.GetRootPackages();
			} else {
				return new TestContainerCollection(this.LoadArrayFromTable<TestContainer>(this.Project.DataQuerier.ExecuteTable(@"SELECT *
								FROM [TestContainers]
								WHERE [ParentID]=@ID
								AND [IsPackage] = $(true)",
					this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ID", parent.ID)), new DataCacheInformation("TestContainers")))
				);
			}
		}
		#endregion

		#region CountChildTestRunsDeepFlat
		/// <summary>
		/// Counts distinct test run IDs reached through runnable test cases whose plan lies under
		/// the hierarchy prefix. The plan's container must have IsPackage equal to the flag, so
		/// false counts only non-package containers. DISTINCT means a run linked by three runnable
		/// cases counts once.
		/// </summary>
		public int CountChildTestRunsDeepFlat(string hierarchyID, bool searchJustInPackages) {
			return (int)this.Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
				FROM(
				SELECT DISTINCT  
					tr.ID
				FROM    
					[RunnableTestCases] as rtc
					INNER JOIN [TestRuns] as tr ON tr.ID = rtc.TestRunID  
					INNER JOIN [TestPlans] as tp ON tp.ID = rtc.TestPlanID    
					INNER JOIN [TestContainers] as p on p.ID = tp.TestContainerID      
				WHERE tp.ParentHierarchyIDs LIKE @HierarchyIDs
					AND p.IsPackage =  @IsPackage
					) as TMPTABLE",
				 this.Project.DataQuerier.CreateParameterCollection(
					this.Project.DataQuerier.CreateParameter("@IsPackage", searchJustInPackages),
					this.Project.DataQuerier.CreateParameter("@HierarchyIDs", hierarchyID + "%")),
				 new DataCacheInformation("TestPlans"));
		}
		#endregion

		#region CountChildPackagesDeep
		/// <summary>
		/// A null or empty ID returns the count from GetRootTestContainers. Otherwise the method
		/// counts package containers at any depth under the prefix.
		/// </summary>
		public int CountChildPackagesDeep(string hierarchyID) {
			if (string.IsNullOrEmpty(hierarchyID)) {
				return this.GetRootTestContainers().Count;
			} else {
				return (int)this.Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
								FROM [TestContainers]
								WHERE [ParentHierarchyIDs] LIKE @HierarchyIDs
								AND [IsPackage] = $(true)",
					this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@HierarchyIDs", hierarchyID + "%")),
					new DataCacheInformation("TestContainers"));
			}
		}
		#endregion

		#region GetTestContainersByIDs
		/// <summary>
		/// A null or empty array returns early with no query, which also avoids sending "IN ()".
		/// For IDs {3, 12} the clause becomes "IN (3,12)"; repeated IDs still return each row once.
		/// </summary>
		public TestContainerCollection GetTestContainersByIDs(int[] ids) {
			if (ids == null || ids.Length <= 0) {
				return new TestContainerCollection();
			}

			return new TestContainerCollection(this.LoadArrayFromTable<TestContainer>(
				this.Project.DataQuerier.ExecuteTable(@"SELECT *
									FROM [TestContainers]
									WHERE [ID] IN (" + string.Join(",", convertArray(ids)) + ")",
				new DataCacheInformation("TestContainers")))
			);
		}
		#endregion

		/// <summary>
		/// Formatting with the invariant culture keeps the SQL text independent of the thread's
		/// culture.
		/// </summary>
		private static string[] convertArray(int[] ids) {
			return Array.ConvertAll<int, string>(ids, intParameter => intParameter.ToString(CultureInfo.InvariantCulture));
		}

		#region CreateNewTestContainer
		/// <summary>
		/// Only attaches this manager as OwningManager; nothing is written to the database here.
		/// </summary>
		public TestContainer CreateNewTestContainer() {
			return new TestContainer() { OwningManager = this };
		}
		#endregion

		#region GetAllTestContainersDeepFlat
		/// <summary>
		/// Returns every container row regardless of depth, or an empty collection when containers
		/// are disabled.
		/// </summary>
		public TestContainerCollection GetAllTestContainersDeepFlat() {
			if (this.Project.Settings.TestContainersEnabled) {
				return new TestContainerCollection(this.LoadArrayFromTable<TestContainer>(
					this.Project.DataQuerier.ExecuteTable(@"SELECT *
								FROM [TestContainers]", this.Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestContainers")))
				);
			} else {
				return new TestContainerCollection();
			}
		}
		#endregion

		#region CountChildTestPlansDeepFlat
		/// <summary>
		/// Counts distinct test plan IDs under the prefix whose container's IsPackage equals the
		/// flag. Because of the inner join with RunnableTestCases, plans with no runnable test case
		/// are not counted.
		/// </summary>
		public int CountChildTestPlansDeepFlat(string hierarchyIDs, bool searchJustInPackages) {
			return (int)this.Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
							FROM (
								SELECT DISTINCT  
									tp.ID
								FROM    
									[RunnableTestCases] as rtc
									INNER JOIN [TestPlans] as tp ON tp.ID = rtc.TestPlanID    
									INNER JOIN [TestContainers] as p on p.ID = tp.TestContainerID      
								WHERE tp.ParentHierarchyIDs LIKE @HierarchyIDs
									AND p.IsPackage = @IsPackage

							) as TMPTABLE", this.Project.DataQuerier.CreateParameterCollection(
								this.Project.DataQuerier.CreateParameter("@IsPackage", searchJustInPackages),
								this.Project.DataQuerier.CreateParameter("@HierarchyIDs", hierarchyIDs + "%")), new DataCacheInformation("TestPlans"));
		}
		#endregion
	}

}
