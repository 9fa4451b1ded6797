using System.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
    /// <summary>
    /// Loads and creates test cases, test case variants and their related objects of a <see cref="Project"/>.
    /// </summary>
	public class TestCaseManager: DBObjectsManagerBase, IDynamicObjectDiscoverer
	{
        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="project"></param>
        public TestCaseManager(Project project): base(project)
		{
		}
        #endregion

        #region IDynamicObjectDiscoverer members
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            // Picks the loader by comparing table names; a throwaway instance of each type is
            // created only to read its TableName. Unknown tables give null.
            if (tableName == new TestCase().TableName)
            {
                return GetTestCaseByID(id);
            }
            if (tableName == new TestCaseVariant().TableName)
            {
                return GetTestCaseVariantByID(id);
            }
            if (tableName == new TestCaseVariantValue().TableName)
            {
                return GetTestCaseVariantValueByID(id);
            }
            return null;
        }
        #endregion

        #region GetAllTestCasesDeepFlat
        /// <summary>
        /// Loads the <see cref="TestCase"/>s from the project.
        /// </summary>
        /// <returns></returns>
        public TestCaseCollection GetAllTestCasesDeepFlat()
        {
            string sqlScript = @"SELECT *
							FROM [TestCases]";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection();
            DataCacheInformation dataCacheInformation = new DataCacheInformation("TestCases");
            return new TestCaseCollection(LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, dataCacheInformation)));
        }

	    public TestCaseCollection GetTestCasesDeepFlatByFilter(string filterText, int maxItems)
	    {
            // An empty or null filter returns everything through the cached full load, and
            // maxItems is not applied in that case.
            if (string.IsNullOrEmpty(filterText))
            {
                return GetAllTestCasesDeepFlat();
            }

	        // Wraps the text in wildcards for a contains match. Any % or _ typed by the user still
	        // acts as a LIKE wildcard.
	        filterText = string.Format("%{0}%", filterText);

            string sqlScript = @"SELECT *
							FROM [TestCases]
							WHERE [TestCases].[Title] LIKE @Filter";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Filter", filterText));
            DataCacheInformation dataCacheInformation = new DataCacheInformation("TestCases");
            // Starts at row 0 and returns at most maxItems rows.
            return new TestCaseCollection(LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, 0, maxItems, dataCacheInformation)));
        }
        #endregion

        #region GetAllTestCaseVariants
        /// <summary>
        /// Loads the <see cref="TestCaseVariant"/>s from the project.
        /// </summary>
        /// <returns></returns>
        public TestCaseVariantCollection GetAllTestCaseVariants()
        {
            string sqlScript = @"SELECT *
							FROM [TestCaseVariants]";
            return new TestCaseVariantCollection(LoadArrayFromTable<TestCaseVariant>(Project.DataQuerier.ExecuteTable(sqlScript, Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestCaseVariants"))));
        }

        /// <summary>
        /// Gets all distinct test case variants.
        /// Variants are distinct when the verification values are unique, even when the names are not.
        /// When there is more than one distinct test case variant with the same name,
        /// they are returned anyway.
        /// </summary>
        /// <returns></returns>
        public TestCaseVariantCollection GetAllDistinctTestCaseVariants()
        {
            // Groups variants by their VariantValueIDs text and keeps the lowest ID of each group,
            // so one representative per distinct value set is returned even when several variants
            // share a name. Example: variants 4, 9 and 12 with equal VariantValueIDs and variant 7
            // with its own give IDs 4 and 7. The LEFT JOIN to the duplicate counts does not change
            // which rows are grouped, since nothing from B is selected or filtered on.
            const string SQL = @"SELECT MIN(A.[ID]) AS [ID]

						FROM [TestCaseVariants] AS A LEFT JOIN
							(SELECT COUNT(*) AS C, X.[VariantValueIDs]
							FROM [TestCaseVariants] AS X
							GROUP BY X.[VariantValueIDs]
						HAVING COUNT(*) > 1 ) AS [B]

						ON A.[VariantValueIDs] = B.[VariantValueIDs] 

						GROUP BY A.[VariantValueIDs] 
						ORDER BY ID";

            int[] distinctTestCaseVariantIds = LoadSimpleArrayFromTable<int>(Project.DataQuerier.ExecuteTable(SQL, Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestCaseVariants")));
            // With no variants at all, an IN () clause would be invalid SQL, so an empty
            // collection is returned before the second query is built.
            if (distinctTestCaseVariantIds.Length <= 0)
            {
                return new TestCaseVariantCollection();
            }

            // IDs are integers from the first query, so joining them into the IN list by text
            // keeps the statement well formed. The second round trip loads full rows, which the
            // grouped query cannot return.
            string sqlScript = string.Format(@"SELECT * FROM [TestCaseVariants]
							WHERE [ID] IN ({0})", SybeNixStringHelper.Join(",", distinctTestCaseVariantIds));
            return new TestCaseVariantCollection(LoadArrayFromTable<TestCaseVariant>(Project.DataQuerier.ExecuteTable(sqlScript, Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestCaseVariants"))));
        }
        #endregion

        #region GetUnassignedTestCases
        /// <summary>
        /// Loads the <see cref="TestCase"/>s from the project.
        /// </summary>
        /// <returns></returns>
        public TestCaseCollection GetUnassignedTestCases()
        {
            // Returns test cases not referenced by any runnable test case that has no test run,
            // which are the planned entries. A test case used only inside runs still counts as
            // unassigned here. Rows with a NULL TestCaseID are left out of the subquery, since under
            // SQL null semantics NOT IN would otherwise yield no rows at all.
            string sqlScript = @"SELECT *
								FROM [TestCases]
								WHERE [ID] NOT IN 
								(
									 SELECT TestCaseID 
									 FROM RunnableTestCases
									 WHERE TestRunID is NULL
									 AND TestCaseID IS NOT NULL
								)";
            return new TestCaseCollection(LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestCases"))));
        }
        #endregion

        #region GetTestCases
        /// <summary>
        /// Loads the specified <see cref="TestCase"/>s from the project.
        /// </summary>
        /// <param name="parent">The parent <see cref="TestUnit"/> owning the <see cref="TestCase"/>s that should be loaded.</param>
        /// <returns></returns>
        public TestCaseCollection GetTestCases(TestUnit parent)
        {
            TestUnit parentTestUnit = parent;
            string sqlScript = @"SELECT *
							FROM [TestCases]
							WHERE [TestSuitID]=@ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", parent.ID));
            return new TestCaseCollection(parentTestUnit, LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("TestCases"))));
        }

        /// <summary>
        /// Loads all <see cref="TestCase"/>s below a parent <see cref="TestUnit"/>. 
        /// The items are collected hierarchically. So also the children from the children will be retrieved from the database.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public TestCaseCollection GetTestCasesDeepFlat(TestUnit parent)
        {
            // Matches every test case whose stored ancestor path starts with the parent's path, so
            // all descendants at any depth are found in one query. The path is put into the SQL
            // text rather than passed as a parameter; it comes from HierarchyHelper and not from
            // user input.
            string sqlScript = string.Format(@"SELECT *
								FROM [TestCases]
								WHERE [ParentHierarchyIDs] LIKE '{0}%'", HierarchyHelper.RecalculateMyHierarchyIDs(parent));
            return new TestCaseCollection(LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, new DataCacheInformation("TestCases"))));
        }

        public TestCaseCollection GetTestCasesDeepFlatWithAttributeName(TestUnit parent, string attributeName)
        {
            // Same prefix match on the hierarchy path as the deep flat load, further limited to
            // test cases that have an attribute with the given name. Only the attribute name is
            // passed as a parameter.
            string sqlScript = string.Format(@"SELECT *
								FROM [TestCases]
								WHERE [ParentHierarchyIDs] LIKE '{0}%'
								AND [TestCases].[ID] IN
								(
									SELECT [Attributes].[ObjectID]
									FROM [Attributes]
									WHERE [Attributes].[ObjectType]='TestCases'
									AND [Attributes].[Name] = @AttributeName
								)", HierarchyHelper.RecalculateMyHierarchyIDs(parent));
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@AttributeName", attributeName));
            return new TestCaseCollection(LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("TestCases"))));
        }
        #endregion

        #region GetTestCaseByID
        /// <summary>
        /// Loads the specified <see cref="TestCase"/> from the project.
        /// </summary>
        /// <param name="id">The identity of the <see cref="TestCase"/>.</param>
        /// <returns></returns>
        public TestCase GetTestCaseByID(int id)
        {
            // Zero and negative IDs mean "no object", so null is returned without querying the
            // database.
            if (id > 0)
            {
                return LoadObjectFromRow<TestCase>(GetTestCaseByIDCore(id));
            }
            return null;
        }

        public TestCaseCollection GetTestCasesByIDs(int[] ids)
        {
            // A null or empty ID array gives an empty collection, which also keeps an empty IN ()
            // out of the SQL.
            if (ids == null || ids.Length <= 0)
            {
                return new TestCaseCollection();
            }

            // IDs are integers, so joining them into the statement text keeps the SQL well formed
            // without parameters.
            string sqlScript = string.Format(@"SELECT *
									FROM [TestCases]
									WHERE [ID] IN ({0})", SybeNixStringHelper.Join(",", ids));
            return new TestCaseCollection(LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, new DataCacheInformation("TestCases"))));
        }

        internal DataRow GetTestCaseByIDCore(int id)
        {
            string sqlScript = @"SELECT *
						FROM [TestCases]
						WHERE [ID]=@ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id));
            return Project.DataQuerier.ExecuteRow(sqlScript, parameters, new DataCacheInformation("TestCases"));
        }
        #endregion

        #region CreateNewTestCase
        /// <summary>
        /// Creates a new <see cref="TestCase"/> instance. 
        /// The instance does not exist in the database. Use the <see cref="TestCase"/>.<see cref="DBObjectBase.SaveChanges"/> method to save the instance in the database.
        /// </summary>
        /// <returns></returns>
		public TestCase CreateNewTestCase()
		{
			// OwningManager must be set so later SaveChanges and lazy loads reach this project's
			// database. The title is a localized default so a new case never has an empty title.
			TestCase testCase = new TestCase();
			testCase.OwningManager = this;
            testCase.Title = Resources.SR_TestCaseManager_CreateNewTestCase_NewTestCase;
			return testCase;
		}
        #endregion

        #region GetTestCaseVariants

        /// <summary>
        /// Loads the <see cref="TestCaseVariant"/>s
        /// </summary>
        /// <param name="testCase"></param>
        /// <returns></returns>
        public TestCaseVariantCollection GetTestCaseVariants(TestCase testCase)
        {
            // Ordering by OrderPosition first keeps the user's order; IsPrimary and ID only break
            // ties so the order stays stable.
            string sqlScript = @"SELECT *
							FROM [TestCaseVariants]
							WHERE [TestCaseID] = @ID
							ORDER BY [OrderPosition], [IsPrimary], [ID]";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", testCase.ID));
            return new TestCaseVariantCollection(LoadArrayFromTable<TestCaseVariant>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("TestCaseVariants"))));
        }
        #endregion

        #region GetTestCaseVariantsDeepFlat
        /// <summary>
        /// Loads the <see cref="TestCaseVariant"/>s deep flat.
        /// </summary>
        /// <param name="testUnit">The parent test unit.</param>
        /// <returns></returns>
        public TestCaseVariantCollection GetTestCaseVariantsDeepFlat(TestUnit testUnit)
        {
            string recalculatedHierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(testUnit);
            // Loads the variants of all test cases below the unit in one query instead of one
            // query per test case. The cache information names both tables because the result
            // depends on both.
            string sqlScript = string.Format(@"SELECT *
								FROM [TestCaseVariants]
								WHERE [TestCaseID] IN
								(
									SELECT [TestCases].[ID]
									FROM [TestCases]
									WHERE [TestCases].[ParentHierarchyIDs]
									LIKE '{0}%'
								)
								ORDER BY [OrderPosition], [IsPrimary], [ID]", recalculatedHierarchyIDs);
            return new TestCaseVariantCollection(LoadArrayFromTable<TestCaseVariant>(Project.DataQuerier.ExecuteTable(sqlScript, new DataCacheInformation("TestCaseVariants", "TestCases"))));
        }
        #endregion

        #region GetTestCaseVariantValues

        /// <summary>
        /// Loads the <see cref="TestCaseVariantValue"/>s.
        /// </summary>
        /// <param name="parent">The parent <see cref="TestCaseVariant"/></param>
        /// <returns></returns>
        public TestCaseVariantValueCollection GetTestCaseVariantValues(TestCaseVariant parent)
        {
            string sqlScript = @"SELECT *
							FROM [TestCaseVariantValues]
							WHERE [TestCaseVariantID] = @ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", parent.ID));
            TestCaseVariant parentTestCaseVariant = parent;
            return new TestCaseVariantValueCollection(parentTestCaseVariant, LoadArrayFromTable<TestCaseVariantValue>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("TestCaseVariantValues"))));
        }

        public int[] GetTestCaseVariantValueIDs(TestCaseVariant parent)
        {
            // Ordered by ID so two calls for the same variant return the IDs in the same order and
            // can be compared element by element.
            string sqlScript = @"SELECT [ID]
						FROM [TestCaseVariantValues]
						WHERE [TestCaseVariantID] = @ID
						ORDER BY [ID]";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", parent.ID));
            return LoadSimpleArrayFromTable<int>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("TestCaseVariantValues")));
        }

        /// <summary>
        /// Loads the <see cref="TestCaseVariantValue"/> with the specified ID from the database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TestCaseVariantValue GetTestCaseVariantValueByID(int id)
        {
            return LoadObjectFromRow<TestCaseVariantValue>(GetTestCaseVariantValueByIDCore(id));
        }

        internal DataRow GetTestCaseVariantValueByIDCore(int id)
        {
            string sqlScript = @"SELECT *
						FROM [TestCaseVariantValues]
						WHERE [ID]=@ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id));
            return Project.DataQuerier.ExecuteRow(sqlScript, parameters, new DataCacheInformation("TestCaseVariantValues"));
        }
        #endregion

        #region GetTestCaseQuickRowByID
        /// <summary>
        /// Loads the <see cref="TestCaseQuickRow"/> with the specified ID from the database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TestCaseQuickRow GetTestCaseQuickRowByID(int id)
        {
            return LoadObjectFromRow<TestCaseQuickRow>(GetTestCaseQuickRowByIDCore(id));
        }

        internal DataRow GetTestCaseQuickRowByIDCore(int id)
        {
            string sqlScript = @"SELECT *
						FROM [TestCaseQuickRows]
						WHERE [ID]=@ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id));
            return Project.DataQuerier.ExecuteRow(sqlScript, parameters, new DataCacheInformation("TestCaseQuickRows"));
        }
        #endregion

        #region GetTestCaseQuickCellByID
        /// <summary>
        /// Loads the <see cref="TestCaseQuickCell"/> with the specified ID from the database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TestCaseQuickCell GetTestCaseQuickCellByID(int id)
        {
            return LoadObjectFromRow<TestCaseQuickCell>(GetTestCaseQuickCellByIDCore(id));
        }

        internal DataRow GetTestCaseQuickCellByIDCore(int id)
        {
            string sqlScript = @"SELECT *
						FROM [TestCaseQuickCells]
						WHERE [ID]=@ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id));
            return Project.DataQuerier.ExecuteRow(sqlScript, parameters, new DataCacheInformation("TestCaseQuickCells"));
        }
        #endregion

        #region GetTestCaseVariantByID
        /// <summary>
        /// Loads the <see cref="TestCaseVariant"/> with the specified ID from the project
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TestCaseVariant GetTestCaseVariantByID(int id)
        {
            return LoadObjectFromRow<TestCaseVariant>(GetTestCaseVariantByIDCore(id));
        }

        internal DataRow GetTestCaseVariantByIDCore(int id)
        {
            string sqlScript = @"SELECT *
						FROM [TestCaseVariants]
						WHERE [ID]=@ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id));
            return Project.DataQuerier.ExecuteRow(sqlScript, parameters, new DataCacheInformation("TestCaseVariants"));
        }
        #endregion



        #region GetTestCaseReviewItemByID
        /// <summary>
        /// Loads the <see cref="TestCaseReviewItem"/> with the specified ID from the project
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TestCaseReviewItem GetTestCaseReviewItemByID(int id)
        {
            return LoadObjectFromRow<TestCaseReviewItem>(GetTestCaseReviewItemByIDCore(id));
        }

        internal DataRow GetTestCaseReviewItemByIDCore(int id)
        {
            string sqlScript = @"SELECT *
						FROM [TestCaseReviewHistory]
						WHERE [ID]=@ID";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id));
            return Project.DataQuerier.ExecuteRow(sqlScript, parameters, new DataCacheInformation("TestCaseReviewHistory"));
        }
        #endregion

        #region CreateNewTestCaseVariantValue
        /// <summary>
        /// Creates a new <see cref="TestCaseVariantValue"/> instance. 
        /// The instance does not exist in the database. Use the <see cref="TestCaseVariantValue"/>.<see cref="DBObjectBase.SaveChanges"/> method to save the instance in the database.
        /// </summary>
        /// <returns></returns>
        public TestCaseVariantValue CreateNewTestCaseVariantValue()
        {
            TestCaseVariantValue testCaseVariantValue = new TestCaseVariantValue();
            testCaseVariantValue.OwningManager = this;
            return testCaseVariantValue;
        }
        #endregion

        #region CreateNewTestCaseVariant
        /// <summary>
        /// Creates a new <see cref="TestCaseVariant"/> instance. 
        /// The instance does not exist in the database. Use the <see cref="TestCaseVariant"/>.<see cref="DBObjectBase.SaveChanges"/> method to save the instance in the database.
        /// </summary>
        /// <returns></returns>
        public TestCaseVariant CreateNewTestCaseVariant()
        {
            TestCaseVariant testCaseVariant = new TestCaseVariant();
            testCaseVariant.OwningManager = this;
            return testCaseVariant;
        }
        #endregion

        #region CreateNewTestCaseQuickRow
        /// <summary>
        /// Creates a new <see cref="TestCaseQuickRow"/> instance. 
        /// The instance does not exist in the database. Use the <see cref="TestCaseQuickRow"/>.<see cref="DBObjectBase.SaveChanges"/> method to save the instance in the database.
        /// </summary>
        /// <returns></returns>
        public TestCaseQuickRow CreateNewTestCaseQuickRow()
        {
            TestCaseQuickRow testCaseQuickRow = new TestCaseQuickRow();
            testCaseQuickRow.OwningManager = this;
            return testCaseQuickRow;
        }
        #endregion

        #region CreateNewTestCaseQuickCell
        /// <summary>
        /// Creates a new <see cref="TestCaseQuickCell"/> instance. 
        /// The instance does not exist in the database. Use the <see cref="TestCaseQuickCell"/>.<see cref="DBObjectBase.SaveChanges"/> method to save the instance in the database.
        /// </summary>
        /// <returns></returns>
        public TestCaseQuickCell CreateNewTestCaseQuickCell()
        {
            TestCaseQuickCell testCaseQuickCell = new TestCaseQuickCell();
            testCaseQuickCell.OwningManager = this;
            return testCaseQuickCell;
        }
        #endregion

        #region GetAllPlannedTestCaseVariants
        /// <summary>
        /// Loads the <see cref="PlannedTestCaseVariant"/>s from the project.
        /// </summary>
        /// <returns>A collection of the <see cref="PlannedTestCaseVariant"/>s</returns>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat()
        {
            // Delegates to the test run manager, which owns planned variants; no query runs here.
            return Project.TestRunManager.GetAllPlannedTestCaseVariants();
        }
        #endregion

        #region GetTestCaseVariantsExcludingPrimary
        /// <summary>
        /// Loads the <see cref="TestCaseVariant"/>s exclusing primary variants.
        /// </summary>
        /// <param name="testCase">The parent <see cref="TestCase"/>.</param>
        /// <returns>The collection of the loaded <see cref="TestCaseVariant"/>.</returns>
        public TestCaseVariantCollection GetTestCaseVariantsExcludingPrimary(TestCase testCase)
        {
            // A NULL IsPrimary is treated like false, so variants where the flag was never set
            // still count as non-primary.
            string sqlScript = @"SELECT *
							FROM [TestCaseVariants]
							WHERE [TestCaseID] = @ID
							AND ([IsPrimary]=0 OR [IsPrimary] IS NULL)
							ORDER BY [OrderPosition], [IsPrimary], [ID]";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", testCase.ID));
            return new TestCaseVariantCollection(LoadArrayFromTable<TestCaseVariant>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("TestCaseVariants"))));
        }
        #endregion

        #region GetTestCaseReviewItemsForTestCase
        /// <summary>
        /// Loads the <see cref="TestCaseReviewItem"/>s for a specified <see cref="TestCase"/>.
        /// </summary>
        /// <param name="testCase">The <see cref="TestCase"/> for which <see cref="TestCaseReviewItem"/>s should be returned.</param>
        /// <returns>The collection of the loaded <see cref="TestCaseReviewItem"/>.</returns>
        public TestCaseReviewItemCollection GetTestCaseReviewItemsForTestCase(TestCase testCase)
        {
            // Newest review entries come first, assuming IDs grow with insertion.
            string sqlScript = @"SELECT *
							FROM [TestCaseReviewHistory]
							WHERE [TestCaseID] = @ID
							ORDER BY [ID] DESC";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", testCase.ID));
            return new TestCaseReviewItemCollection(LoadArrayFromTable<TestCaseReviewItem>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("TestCaseReviewHistory"))));
        }

        public TestCaseCollection GetTestCaseToReviewForUser(User user, TestCaseReviewItemEditState editState)
        {
            // With test case review turned off in the project settings, nothing is pending review,
            // so the database is not queried.
            if (!Project.Settings.EnableTestCaseReview)
            {
                return new TestCaseCollection();
            }

            // Joins memberships to test cases through the review user group, so a test case shows
            // up when the user belongs to its review group and its review state matches. A user in
            // the same group twice would see the case twice.
            string sqlScript = @"SELECT [TestCases].*
							    FROM [UserMemberships], [TestCases]
							    WHERE [UserID] = @UserID
							    AND [UserGroupID] = [ReviewUserGroupID]
							    AND [ReviewEditState] = @EditState
							    ORDER BY [ID] DESC";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@UserID", user.ID),
                Project.DataQuerier.CreateParameter("@EditState", ConvertHelper.ToInt32(editState)));
            return new TestCaseCollection(LoadArrayFromTable<TestCase>(Project.DataQuerier.ExecuteTable(sqlScript, parameters, new DataCacheInformation("UserMemberships", "TestCases"))));
        }
        public int GetTestCaseToReviewForUserCount(User user, TestCaseReviewItemEditState editState)
        {
            // Mirrors the list query so the count and the list always agree, including returning 0
            // when review is disabled.
            if (!Project.Settings.EnableTestCaseReview)
            {
                return 0;
            }

            string sqlScript = @"SELECT COUNT(*)
							FROM [UserMemberships], [TestCases]
							WHERE [UserID] = @UserID
							AND [UserGroupID] = [ReviewUserGroupID]
							AND [ReviewEditState] = @EditState";
            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@UserID", user.ID),
                Project.DataQuerier.CreateParameter("@EditState", ConvertHelper.ToInt32(editState)));
            // The result converts to an int, giving the number of matching rows.
            return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(sqlScript, parameters, new DataCacheInformation("UserMemberships", "TestCases")));
        }
        #endregion

        #region HasElementOrChildrenTestPlanReferences
        /// <summary>
        /// Returnes true when the testcase is used in the test runs
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool HasElementOrChildrenTestPlanReferences(TestCase element)
        {
            using (IAdoNetTransactionScope transactionScope = Project.DataQuerier.CreateTransactionScope())
            {
                // Both counts run inside one transaction scope so they see the same state. The
                // method returns as soon as a direct reference is found, so the variant query only
                // runs when the test case itself is unreferenced.
                string sqlScriptTestRun = @"SELECT COUNT(*)
							FROM [RunnableTestCases]
							WHERE [TestCaseID]=@ID";
                if (ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(transactionScope, sqlScriptTestRun, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", element.ID)), new DataCacheInformation("RunnableTestCases"))) > 0)
                {
                    return true;
                }

                // Scope is the variants of this test case that runnable test case variants point
                // at; the first query covered direct references from runnable test cases, so both
                // kinds together decide "used in a plan or run". The format call has no
                // placeholders, so the text passes through unchanged.
                string sqlScriptTestPlan = string.Format(@"SELECT COUNT(*)
								FROM [RunnableTestCaseVariants]
								WHERE [TestCaseVariantID] IN
								(
									SELECT [TestCaseVariants].[ID]
									FROM [TestCaseVariants]
									WHERE [TestCaseVariants].[TestCaseID]=@ID
								)");
                return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(transactionScope, sqlScriptTestPlan, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", element.ID)), new DataCacheInformation("TestCaseVariants", "RunnableTestCaseVariants"))) > 0;
            }
        }

        public bool HasElementOrChildrenTestPlanReferences(TestCaseVariantCollection elements)
        {
            // The IDs are put into the statement as text. An empty collection gives IN (), which
            // is invalid SQL, so callers must pass at least one variant.
            string[] idInStringArray = elements.ToIDArrayOfString();
            string sqlScriptTestPlan = string.Format(@"SELECT COUNT(*)
							FROM [RunnableTestCaseVariants]
							WHERE [TestCaseVariantID] IN ({0})", string.Join(",", idInStringArray));
            return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(sqlScriptTestPlan, new DataCacheInformation("RunnableTestCaseVariants"))) > 0;
        }
        #endregion

        #region NullifyElementOrChildrenTestPlanReferences
        /// <summary>
        /// Detaches a TestCase with any child elements from the assigned test runs.
        /// </summary>
        /// <param name="element"></param>
        public void NullifyElementOrChildrenTestPlanReferences(TestCase element)
        {
            using (IAdoNetTransactionScope transactionScope = Project.DataQuerier.CreateTransactionScope())
            {
                // Runnable entries are detached by setting the reference to NULL rather than
                // deleting them, so plan and run rows survive after the test case is gone. Both
                // updates share one transaction scope so the case and its variants are detached
                // together.
                string sqlScriptTestRun = @"UPDATE [RunnableTestCases]
					SET [TestCaseID]=NULL
					WHERE [TestCaseID]=@ID";
                Project.DataQuerier.ExecuteNonQuery(transactionScope, sqlScriptTestRun, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", element.ID)), new DataCacheInformation("RunnableTestCases"));
                // Variants are matched through their parent test case ID, so this works while the
                // variant rows still exist; it has to run before those variant rows are deleted,
                // or the subquery finds nothing to detach.
                string sqlScriptTestPlan = string.Format(@"UPDATE [RunnableTestCaseVariants]
					SET [TestCaseVariantID]=NULL
					WHERE [TestCaseVariantID] IN
					(
						SELECT [TestCaseVariants].[ID]
						FROM [TestCaseVariants]
						WHERE [TestCaseVariants].[TestCaseID]=@ID
					)");
                Project.DataQuerier.ExecuteNonQuery(transactionScope, sqlScriptTestPlan, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", element.ID)), new DataCacheInformation("TestCaseVariants", "RunnableTestCaseVariants"));
            }
        }

        /// <summary>
        /// Detaches a TestCaseVariant from the assigned test runs.
        /// </summary>
        /// <param name="element"></param>
        public void NullifyElementOrChildrenTestPlanReferences(TestCaseVariant element)
        {
            // Only this variant's runnable references are cleared; its test case and sibling
            // variants stay untouched. Unlike the test case overload, this uses no transaction
            // scope because there is only one statement.
            string sqlScriptTestPlan = string.Format(@"UPDATE [RunnableTestCaseVariants]
				SET [TestCaseVariantID]=NULL
				WHERE [TestCaseVariantID]=@ID");
            Project.DataQuerier.ExecuteNonQuery(sqlScriptTestPlan, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", element.ID)), new DataCacheInformation("RunnableTestCaseVariants"));
        }
        #endregion




        #region GetTestQuickCells
        /// <summary>
        /// Loads the <see cref="TestCaseQuickCell"/>s.
        /// </summary>
        /// <param name="row">The parent <see cref="TestCaseQuickRow"/></param>
        /// <returns></returns>
        public TestCaseQuickCellCollection GetTestQuickCells(TestCaseQuickRow row)
        {
            // OrderPosition keeps the display order of the cells, and ID breaks ties so the order
            // stays stable.
            string sqlScript = @"SELECT *
							FROM [TestCaseQuickCells]
							WHERE [TestCaseQuickRowID] = @ID
							ORDER BY [OrderPosition], [ID]";
            return new TestCaseQuickCellCollection(LoadArrayFromTable<TestCaseQuickCell>(Project.DataQuerier.ExecuteTable(sqlScript, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", row.ID)), new DataCacheInformation("TestCaseQuickCells"))));
        }
        #endregion

        #region GetTestQuickRows
        /// <summary>
        /// Loads the <see cref="TestCaseQuickRow"/>s.
        /// </summary>
        /// <param name="variant">The parent <see cref="TestCaseVariant"/></param>
        /// <returns></returns>
        public TestCaseQuickRowCollection GetTestCaseQuickRows(TestCaseVariant variant)
        {
            // Rows follow OrderPosition, with ID breaking ties so the order stays stable.
            string sqlScript = @"SELECT *
							FROM [TestCaseQuickRows]
							WHERE [TestCaseVariantID] = @ID
							ORDER BY [OrderPosition], [ID]";
            return new TestCaseQuickRowCollection(LoadArrayFromTable<TestCaseQuickRow>(Project.DataQuerier.ExecuteTable(sqlScript, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", variant.ID)), new DataCacheInformation("TestCaseQuickRows"))));
        }
        #endregion

    }
}
