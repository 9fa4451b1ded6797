using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
	/// <summary>
	/// manager class of all test sets
	/// </summary>
	public class TestUnitManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
	{
		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		public TestUnitManager(Project project)
			: base(project)
		{
		}

		#endregion

        #region Aux-Methods

		/// <summary>
		/// Returns true if the project contains root test units
		/// </summary>
		public bool HasRootTestUnits
		{
			get
			{
				// Runs the full root query each time, so repeated reads hit the querier again.
				return GetRootTestUnits().Count > 0;
			}
		}

		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
		{
			// Compares against the table name of a throwaway instance, so only requests for the
			// TestUnit table are answered; any other table yields null.
			if (tableName == new TestUnit().TableName)
				return GetTestUnitByID(id);

			return null;
		}

		#endregion

        #region Data access

		/// <summary>
		/// provides accessor for document collection management
		/// </summary>
		/// <returns></returns>
		public TestUnitCollection GetAllTestUnits()
		{
			TestUnitCollection result = 
				new TestUnitCollection(
					LoadArrayFromTable<TestUnit>(Project.DataQuerier.
	                           ExecuteTable(@"SELECT *
							FROM [TestSuits]", 
							Project.DataQuerier.CreateParameterCollection(), 
							new DataCacheInformation("TestSuits"))));
			
			return result;
		}
        
		/// <summary>
		/// provides the hierarchically organized representation of the complete project.
		/// </summary>
		public ITree<TestUnitOrCaseOrVariantHolder> GetAllTestUnitsAndCasesAsTree()
		{
			ITree<TestUnitOrCaseOrVariantHolder> tree = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
			TestUnitController.DoGetTestUnitChildItems(Project, tree, null, null);

			return tree;
		}

		/// <summary>
		/// provides accessor for document collection management
		/// </summary>
		/// <returns></returns>
		public TestUnitCollection GetRootTestUnits()
		{
			// Roots are rows whose ParentID is NULL or 0, so both forms must be treated as "no
			// parent" when writing parent references.
			TestUnitCollection result = 
				new TestUnitCollection(
					LoadArrayFromTable<TestUnit>(Project.DataQuerier.
	                     ExecuteTable(@"SELECT *
							FROM [TestSuits]
							WHERE [ParentID] IS NULL OR [ParentID]=0
							ORDER BY [OrderPosition]", 
							Project.DataQuerier.CreateParameterCollection(), 
							new DataCacheInformation("TestSuits"))));

		    return result;
		}

        /// <summary>
        /// provides accessor for document collection management
        /// </summary>
        /// <returns></returns>
        public TestUnitCollection GetRootTestUnitsAC(User user)
        {
            var collection = new TestUnitCollection();
            
            // A root is included if the user has any permission on it or on anything beneath it
            // (deep check), or if the user is a project manager.
            foreach (TestUnit testUnit in GetRootTestUnits())
            {
                if (Project.ObjectPermissionManager.HasUserPermissionOnObject(
                        user, testUnit, AllowedObjectPermissions.Any, ChildCheckMode.Deep)
                    || UserManager.UserHasRole(user, UserRole.ProjectManager))
                    collection.Add(testUnit);
            }

            return collection;
        }

		/// <summary>
		/// provides child test units within the given test unit
		/// </summary>
		/// <param name="parent"></param>
		/// <returns>empty collection if nothing was found</returns>
		public TestUnitCollection GetChildTestUnits(TestUnit parent)
		{
			// Returns only direct children; grandchildren need GetChildTestUnitsDeepFlat.
			TestUnitCollection result =
				new TestUnitCollection(
					LoadArrayFromTable<TestUnit>(Project.DataQuerier.
						ExecuteTable(@"SELECT *
							FROM [TestSuits]
							WHERE [ParentID]=@ID",
							Project.DataQuerier.CreateParameterCollection(
								Project.DataQuerier.CreateParameter("@ID", parent.ID)),
							new DataCacheInformation("TestSuits"))));

			return result;
		}

		/// <summary>
		/// Returns true if the test unit has direct child test units.
		/// </summary>
		public bool HasChildTestUnits(TestUnit parent)
		{
			return GetChildTestUnits(parent).Count > 0;
		}

		/// <summary>
		/// provides child test units within the given test unit
		/// </summary>
		/// <param name="parent"></param>
		/// <returns>empty collection if nothing was found</returns>
		public TestUnitCollection GetChildTestUnitsDeepFlat(TestUnit parent)
		{
			// Matches every unit whose ParentHierarchyIDs starts with the parent's own hierarchy
			// string, so all descendants at any depth are returned, but not the parent itself.
			TestUnitCollection result =
				new TestUnitCollection(
					LoadArrayFromTable<TestUnit>(Project.DataQuerier.
							ExecuteTable(
		                     string.Format(@"SELECT *
								FROM [TestSuits]
								WHERE [ParentHierarchyIDs] LIKE '{0}%'", HierarchyHelper.RecalculateMyHierarchyIDs(parent)), 
							new DataCacheInformation("TestSuits"))));

			return result;
		}

		/// <summary>
		/// Returns true, if there are references in elements or child elements of an object to a test plan
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public bool HasElementOrChildrenTestPlanReferences(TestUnit element)
		{
			// All three counts run in one transaction scope so they see the same data.
			using (IAdoNetTransactionScope scope = Project.DataQuerier.CreateTransactionScope())
			{
				// Suites are matched by hierarchy prefix for descendants plus an explicit ID test,
				// because the element itself does not carry its own ID in its ParentHierarchyIDs.
				bool hasTestUnitReferences =
					ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(scope,
							string.Format(@"SELECT COUNT(*)
								FROM [RunnableTestSuits]
								WHERE [RunnableTestSuits].[TestSuitID] IN
								(
									SELECT [TestSuits].[ID]
									FROM [TestSuits]
									WHERE [TestSuits].[ParentHierarchyIDs] LIKE '{0}%'
								)
								OR [RunnableTestSuits].[TestSuitID]={1}",
							HierarchyHelper.RecalculateMyHierarchyIDs(element), element.ID), new DataCacheInformation("TestSuits", "RunnableTestSuits"))) > 0;

				// Returns as soon as any level has a reference, so later, more expensive queries
				// are skipped.
				if (hasTestUnitReferences)
					return true;

				// Cases and variants are matched by hierarchy prefix only, as none of them is the
				// element itself.
				bool hasTestCaseReferences =
					ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(scope,
							string.Format(@"SELECT COUNT(*)
									FROM [RunnableTestCases]
									WHERE [RunnableTestCases].[TestCaseID] IN
									(
										SELECT [TestCases].[ID]
										FROM [TestCases]
										WHERE [TestCases].[ParentHierarchyIDs] 
										LIKE '{0}%'
									)",
							HierarchyHelper.RecalculateMyHierarchyIDs(element)), new DataCacheInformation("TestCases", "RunnableTestCases"))) > 0;

				if (hasTestCaseReferences)
					return true;

				return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(scope,
					 string.Format(@"SELECT COUNT(*)
										FROM [RunnableTestCaseVariants]
										WHERE [RunnableTestCaseVariants].[TestCaseVariantID] IN
										(
											SELECT [TestCaseVariants].[ID]
											FROM [TestCaseVariants]
											WHERE [TestCaseVariants].[ParentHierarchyIDs] 
											LIKE '{0}%'
										)",
					HierarchyHelper.RecalculateMyHierarchyIDs(element)), new DataCacheInformation("RunnableTestCaseVariants", "TestCaseVariants"))) > 0;
			}
		}

		/// <summary>
		/// Sets all references in test units or child test units to a test plan to null.
		/// </summary>
		/// <param name="element"></param>
		public void NullifyElementOrChildrenTestPlanReferences(TestUnit element)
		{
			// Runnable test units
			using (IAdoNetTransactionScope scope = Project.DataQuerier.CreateTransactionScope())
			{
				// Clears references rather than deleting the runnable rows, so run history is kept
				// with an empty link; the same three table selections are used as in
				// HasElementOrChildrenTestPlanReferences and must be kept in step with it.
				Project.DataQuerier.ExecuteNonQuery(scope,
						string.Format(@"UPDATE [RunnableTestSuits]
						SET [RunnableTestSuits].[TestSuitID]=NULL
						WHERE [RunnableTestSuits].[TestSuitID] IN
						(
							SELECT [TestSuits].[ID]
							FROM [TestSuits]
							WHERE [TestSuits].[ParentHierarchyIDs] 
							LIKE '{0}%'
						)
						OR [RunnableTestSuits].[TestSuitID]={1}",
						HierarchyHelper.RecalculateMyHierarchyIDs(element), element.ID), new DataCacheInformation("TestSuits", "RunnableTestSuits"));

				// Runnable test cases
				Project.DataQuerier.ExecuteNonQuery(scope,
						string.Format(@"UPDATE [RunnableTestCases]
						SET [RunnableTestCases].[TestCaseID]=NULL
						WHERE [RunnableTestCases].[TestCaseID] IN
						(
							SELECT [TestCases].[ID]
							FROM [TestCases]
							WHERE [TestCases].[ParentHierarchyIDs] 
							LIKE '{0}%'
						)",
						HierarchyHelper.RecalculateMyHierarchyIDs(element)), new DataCacheInformation("TestCases", "RunnableTestCases"));

				// Runnable test variants
				Project.DataQuerier.ExecuteNonQuery(scope,
						string.Format(@"UPDATE [RunnableTestCaseVariants]
						SET [RunnableTestCaseVariants].[TestCaseVariantID]=NULL
						WHERE [RunnableTestCaseVariants].[TestCaseVariantID] IN
						(
							SELECT [TestCaseVariants].[ID]
							FROM [TestCaseVariants]
							WHERE [TestCaseVariants].[ParentHierarchyIDs] 
							LIKE '{0}%'
						)",
						HierarchyHelper.RecalculateMyHierarchyIDs(element)), new DataCacheInformation("RunnableTestCaseVariants", "TestCaseVariants"));
			}
		}

		/// <summary>
		/// provides the test units filtered by given ids
		/// </summary>
		/// <param name="ids"></param>
		/// <returns>An empty list if ids was null or empty</returns>
		public TestUnitCollection GetTestUnitsByIDs(int[] ids)
		{
			// Guards the IN clause, which would be invalid SQL with an empty list.
			if (ids == null || ids.Length <= 0)
				return new TestUnitCollection();
				
			// IDs are ints joined with commas, so the formatted IN list holds only digits and
			// separators.
			TestUnitCollection result =
				new TestUnitCollection(
					LoadArrayFromTable<TestUnit>(Project.DataQuerier.
					                             	ExecuteTable(
					                             		string.Format(@"SELECT *
									FROM [TestSuits]
									WHERE [ID] IN ({0})", SybeNixStringHelper.Join(",", ids)),
					                             		new DataCacheInformation("TestSuits"))));

			return result;
		}

		/// <summary>
		/// provides accessor for document collection management
		/// </summary>
		/// <param name="id"></param>
		/// <returns>null if not found</returns>
		public TestUnit GetTestUnitByID(int id)
		{
			// IDs of zero or less are treated as "no object" and skip the query.
			if (id > 0)
				return LoadObjectFromRow<TestUnit>(GetTestUnitByIDCore(id));
		   
			return null;
		}

		/// <summary>
		/// Internal core function
		/// </summary>
		internal DataRow GetTestUnitByIDCore(int id)
		{
			// Returns the raw row so Reload can refill an existing instance instead of creating a
			// new one.
			return 
				Project.DataQuerier.
				ExecuteRow(
					@"SELECT *
						FROM [TestSuits]
						WHERE [ID]=@ID",
					    Project.DataQuerier.CreateParameterCollection(
							Project.DataQuerier.CreateParameter("@ID", id)),
						new DataCacheInformation("TestSuits"));
		}
        
        /// <summary>
        /// Returns a new test unit
        /// </summary>
        /// <returns></returns>
        public TestUnit CreateNewTestUnit()
        {
            TestUnit result = new TestUnit();
            // Sets the owning manager so the new, not yet stored unit is tied to this manager.
            result.OwningManager = this;

            return result;
        }

        /// <summary>
        /// Provides the planned test unit by test run and test unit
        /// </summary>
        /// <param name="testRun"></param>
        /// <param name="testUnit"></param>
        /// <returns></returns>
        public PlannedTestUnit GetCorrespondingPlannedTestUnit(TestRun testRun, TestUnit testUnit)
        {
            // Looks up the run entry for exactly this run and suite pair.
            return LoadObjectFromRow<PlannedTestUnit>(
                       Project.DataQuerier.ExecuteRow(
                           @"SELECT *
						FROM [RunnableTestSuits]
						WHERE [TestRunID]=@TestRunID
						AND [TestSuitID]=@TestSuitID",
                            Project.DataQuerier.CreateParameterCollection(
                                Project.DataQuerier.CreateParameter("@TestRunID", testRun.ID),
                                Project.DataQuerier.CreateParameter("@TestSuitID", testUnit.ID)),
                           new DataCacheInformation("RunnableTestSuits")));
        }

		#endregion
    }
}
