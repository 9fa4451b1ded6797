using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using ZetaShortPaths;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	/// <summary>
	/// The helper class for <see cref="TestCase"/> instances.
	/// </summary>
	public class TestCaseManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
	{
		#region Constructor

		/// <summary>
		/// Creates a new object instance.
		/// </summary>
		/// <param name="project"></param>
		public TestCaseManager( Project project )
			: base( project) { }

		#endregion

		#region IDynamicObjectDiscoverer Members

		/// <summary>
		/// Loads a dynamic database object.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="tableName"></param>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject( int id, string tableName )
		{
			// Table names are compared case-insensitively. Any table this manager does not own
			// yields null, so the caller can try other discoverers.
			if ( tableName.EqualsNoCase( new TestCase().TableName ) )
				return GetTestCaseByID( id );
			if ( tableName.EqualsNoCase( new TestCaseVariant().TableName ) )
				return GetTestCaseVariantByID( id );
			if ( tableName.EqualsNoCase( new TestCaseVariantValue().TableName ) )
				return GetTestCaseVariantValueByID(id);

			return null;
		}

		#endregion

		#region GetAllTestCaseIDsDeepFlat

		/// <summary>
		/// Returns all robustness test case IDs that are stored in the database.
		/// </summary>
		/// <returns></returns>
		public int[] GetAllTestCaseIDsDeepFlat()
		{
			return LoadSimpleArrayFromTable<int>( 
				Project.DataQuerier.ExecuteTable(@"SELECT [ID]
                        FROM [TestCases]",
						Project.DataQuerier.CreateParameterCollection(new DbParameter[] { }),
						new DataCacheInformation("TestCases") ) );
		}

		#endregion

		#region GetAllTestCasesDeepFlat

		/// <summary>
		/// Returns all robustness test cases that are stored in the database.
		/// </summary>
		/// <returns></returns>
		public TestCaseCollection GetAllTestCasesDeepFlat(
			bool checkDependencies = false, int? checkDependenciesTestCaseId = null, Cancelable cancelable = null)
		{
			TestCase[] testCases =
				LoadArrayFromTable<TestCase>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCases]",
						Project.DataQuerier.CreateParameterCollection(new DbParameter[] { }),
						new DataCacheInformation("TestCases") ) );

			// Filtering happens only when both the flag is set and a test case ID is given. Either
			// alone leaves the list untouched.
			if ( ( testCases != null )
				&& ( checkDependencies )
				&& ( checkDependenciesTestCaseId.HasValue ) )
			{
				// This costs one recursive CanUseAsDependency walk per loaded test case.
				testCases =
					testCases
						.Where( x => CanUseAsDependency( x.ID, checkDependenciesTestCaseId.Value, cancelable ) )
						.ToArray();
			}

			// A null load result becomes an empty collection.
			return new TestCaseCollection( testCases ?? [], true );
		}

		#endregion Method: GetAllTestCasesDeepFlat

		#region Method: GetTestCasesDeepFlatByFilter

		/// <summary>
		/// Returns all test cases that are stored in the database filtered by a text.
		/// </summary>
		/// <param name="filterText">The text to filter the test cases by.</param>
		/// <param name="maxItems">The maximum items to return.</param>
		/// <param name="checkDependencies">Have to check dependencies?</param>
		/// <param name="checkDependenciesTestCaseId">Check dependencies for which test case ID?</param>
		/// <returns></returns>
		public TestCaseCollection GetTestCasesDeepFlatByFilter(string filterText, int maxItems,
			bool checkDependencies = false, int? checkDependenciesTestCaseId = null, Cancelable cancelable = null )
		{
			// An empty or null filter falls back to the full, unpaged list, and maxItems is
			// ignored then.
			if ( string.IsNullOrEmpty( filterText ) )
				return GetAllTestCasesDeepFlat( checkDependencies, checkDependenciesTestCaseId, cancelable );

			// The filter text is also tried as a number, so typing an ID matches that test case as
			// well as titles containing the text.
			var filterTextAsNumber = ConvertHelper.ToInt32( filterText );

			// Matches substring
			filterText = "%" + filterText + "%";

			// Rows are read from offset 0 up to maxItems. The dependency filtering below runs
			// afterwards, so fewer than maxItems may come back.
			TestCase[] testCases =
				LoadArrayFromTable<TestCase>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCases]
                            WHERE [TestCases].[Title] LIKE @Filter
                            OR [TestCases].[ID] = @ID",
						Project.DataQuerier.CreateParameterCollection(new[]
						{
							Project.DataQuerier.CreateParameter("@Filter", filterText),
							Project.DataQuerier.CreateParameter("@ID", filterTextAsNumber)
						}),
						0, maxItems,
						new DataCacheInformation( "TestCases" ) ) );

			// The same dependency filtering as in GetAllTestCasesDeepFlat applies, with the
			// cancelable passed through.
			if ( ( testCases != null )
				&& ( checkDependencies )
				&& ( checkDependenciesTestCaseId.HasValue ) )
			{
				testCases =
					testCases
						.Where( x => CanUseAsDependency( x.ID, checkDependenciesTestCaseId.Value, cancelable ) )
						.ToArray();
			}

			return new TestCaseCollection( testCases ?? [], true );
		}

		#endregion Method: GetTestCasesDeepFlatByFilter

		#region GetAllTestCaseVariants

		/// <summary>
		/// Returns all test case variants
		/// </summary>
		/// <returns></returns>
		public TestCaseVariantCollection GetAllTestCaseVariants()
		{
			return new TestCaseVariantCollection(
				LoadArrayFromTable<TestCaseVariant>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseVariants]",
						Project.DataQuerier.CreateParameterCollection(new DbParameter[] { }),
						new DataCacheInformation( "TestCaseVariants" ) ) ) );
		}

		#endregion

		#region Method: GetAllDistinctTestCaseVariants

		/// <summary>
		/// Returns all distinct test case variants.
		/// </summary>
		/// <returns></returns>
		public TestCaseVariantCollection GetAllDistinctTestCaseVariants()
		{
			// Get IDs, not all objects, because that is more efficient

			int[] testCaseVariantIDs =
				LoadSimpleArrayFromTable<int>(
				Project.DataQuerier.ExecuteTable( "SELECT MIN(A.[ID]) AS [ID]\r\n" +
												  "\r\n" +
												  "                        FROM [TestCaseVariants] AS A LEFT JOIN\r\n" +
												  "                            (SELECT COUNT(*) AS C, X.[VariantValueIDs]\r\n" +
												  "                            FROM [TestCaseVariants] AS X\r\n" +
												  "                            GROUP BY X.[VariantValueIDs]\r\n" +
												  "                        HAVING COUNT(*) > 1 ) AS [B]\r\n" +
												  "\r\n" +
												  "                        ON A.[VariantValueIDs] = B.[VariantValueIDs]\r\n" +
												  "\r\n" +
												  "                        GROUP BY A.[VariantValueIDs]\r\n" +
												  "                        ORDER BY ID",
						Project.DataQuerier.CreateParameterCollection(new DbParameter[] { }),
						new DataCacheInformation( "TestCaseVariants" ) ) );

			// If no IDs come back, the method returns early, so the IN list below is never built
			// empty.
			if ( testCaseVariantIDs.Length == 0 )
				return new TestCaseVariantCollection();
			return new TestCaseVariantCollection(
					LoadArrayFromTable<TestCaseVariant>(
					Project.DataQuerier.ExecuteTable(@"SELECT * FROM [TestCaseVariants]
                            WHERE [ID] IN (" + SybeNixStringHelper.Join( ",", testCaseVariantIDs ) + ")",
						Project.DataQuerier.CreateParameterCollection(new DbParameter[] { }),
						new DataCacheInformation( "TestCaseVariants" ) ) ) );
		}

		#endregion

		#region GetUnassignedTestCases

		/// <summary>
		/// Returns those robustness test cases that aren't assigned to any <see
		/// cref="TestRun"/>.
		/// </summary>
		/// <returns>A collection of robustness test cases</returns>
		public TestCaseCollection GetUnassignedTestCases()
		{
			// Test cases that appear in RunnableTestCases rows without a TestRunID are excluded.
			return new TestCaseCollection(
				LoadArrayFromTable<TestCase>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                                FROM [TestCases]
                                WHERE [ID] NOT IN
                                (
                                     SELECT TestCaseID
                                     FROM RunnableTestCases
                                     WHERE TestRunID is NULL
                                     AND TestCaseID IS NOT NULL
                                )",
						Project.DataQuerier.CreateParameterCollection(new DbParameter[] { }),
						new DataCacheInformation("TestCases") ) ), true );
		}

		#endregion

		#region GetTestCases
		/// <summary>
		/// Returns all robustness test cases that are children of a specified parent test unit.
		/// </summary>
		/// <param name="parent">The parent test unit</param>
		/// <returns>A collection of robustness test cases.</returns>
		public TestCaseCollection GetTestCases( TestUnit parent,
			bool checkDependencies = false, int? checkDependenciesTestCaseId = null )
		{
			// Only direct children are read here, matched through TestSuitID. The DeepFlat
			// variants use the hierarchy prefix instead.
			TestCase[] testCases =
				LoadArrayFromTable<TestCase>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCases]
                            WHERE [TestSuitID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", parent.ID) }),
						new DataCacheInformation("TestCases") ) );

			if ( ( testCases != null )
				&& ( checkDependencies )
				&& ( checkDependenciesTestCaseId.HasValue ) )
			{
				testCases =
					testCases
						.Where( x => CanUseAsDependency( x.ID, checkDependenciesTestCaseId.Value ) )
						.ToArray();
			}

			// This collection is built with the parent. The other loaders pass a bool flag
			// instead.
			return new TestCaseCollection( parent, testCases );
		}
		#endregion

		#region GetTestCasesDeepFlat
		/// <summary>
		/// Returns all robustness test cases that are children of a specified parent test unit
		/// (deep flat).
		/// </summary>
		/// <param name="parent">The parent test unit.</param>
		/// <returns>A collection of robustness test cases.</returns>
		public TestCaseCollection GetTestCasesDeepFlat( TestUnit parent )
		{
			// A prefix LIKE on ParentHierarchyIDs matches every test case anywhere below the
			// parent, not just its direct children.
			return new TestCaseCollection(
				LoadArrayFromTable<TestCase>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                                FROM [TestCases]
                                WHERE [ParentHierarchyIDs] LIKE '" + HierarchyHelper.RecalculateMyHierarchyIDs( parent ) + @"%'
                                ORDER BY [ParentHierarchyIDs]",
						new DataCacheInformation("TestCases") ) ), false );
		}
		#endregion

		#region Method: GetTestCasesDeepFlatWithAttributeName

		/// <summary>
		/// Returns test cases with a certain attribute from a certain test unit.
		/// </summary>
		/// <param name="parent">Search at this test unit.</param>
		/// <param name="attributeName">Search for this attribute.</param>
		/// <returns></returns>
		public TestCaseCollection GetTestCasesDeepFlatWithAttributeName(TestUnit parent, string attributeName)
		{
			// This combines the hierarchy prefix match with an attribute name lookup in Attributes
			// rows of object type TestCases.
			return new TestCaseCollection(
				LoadArrayFromTable<TestCase>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                                FROM [TestCases]
                                WHERE [ParentHierarchyIDs] LIKE '" + HierarchyHelper.RecalculateMyHierarchyIDs(parent) + @"%'
                                AND [TestCases].[ID] IN
                                (
                                    SELECT [Attributes].[ObjectID]
                                    FROM [Attributes]
                                    WHERE [Attributes].[ObjectType]='TestCases'
                                    AND [Attributes].[Name] = @AttributeName
                                )",
						Project.DataQuerier.CreateParameterCollection(new[]{
							Project.DataQuerier.CreateParameter("@AttributeName", attributeName)
						}),
						new DataCacheInformation("TestCases") ) ), true);
		}

		#endregion

		#region GetTestCaseByID
		/// <summary>
		/// Returns the robustness test case with a certain ID.
		/// </summary>
		/// <param name="id">The ID of the test case.</param>
		/// <returns>The robustness test case.</returns>
		public TestCase GetTestCaseByID( int id )
		{
			// IDs of zero or below return null without querying the database.
			if ( id > 0 )
				return LoadObjectFromRow<TestCase>(
					GetTestCaseByIDCore( id ) );

			return null;
		}
		#endregion

		#region Method: GetTestCasesByIDs

		/// <summary>
		/// Returns all robustness test cases with certains IDs
		/// </summary>
		/// <param name="ids">The IDs of items to return.</param>
		/// <returns></returns>
		public TestCaseCollection GetTestCasesByIDs(int[] ids)
		{
			// A null or empty array returns an empty collection before the query, so the IN list
			// is never empty.
			if ( ( ids == null ) || ( ids.Length <= 0 ) ) 
				return new TestCaseCollection();

			return new TestCaseCollection(
				LoadArrayFromTable<TestCase>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                                    FROM [TestCases]
                                    WHERE [ID] IN (" + SybeNixStringHelper.Join(",", ids) + ")",
						new DataCacheInformation("TestCases") ) ), true);
		}

		#endregion

		#region GetTestCaseByIDCore
		/// <summary>
		/// This specialized method returns a robustness test case by its ID.
		/// </summary>
		/// <param name="id">The ID of the test case.</param>
		/// <returns>The robustness test case as <see cref="DataRow"/>.</returns>
		internal DataRow GetTestCaseByIDCore( int id )
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
                        FROM [TestCases]
                        WHERE [ID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", id) }),
						new DataCacheInformation("TestCases") );
		}
		#endregion

		#region CreateNewTestCase
		/// <summary>
		/// This method returns a new, unsaved <see cref="TestCase"/>.
		/// </summary>
		/// <returns>The new TestCase.</returns>
		public TestCase CreateNewTestCase()
		{
			// The new test case is not stored. It only gets its manager and a default localized
			// title.
			TestCase testCase = new TestCase();
			testCase.OwningManager = this;
			testCase.Title = Properties.Resources.SR_TestCaseManager_CreateNewTestCase_NewTestCase;
			return testCase;
		}
		#endregion

		/// <summary>
		/// Unlike the other CreateNew methods, this one stores the dependency right away. It also
		/// does not check for cycles, so callers should test CanUseAsDependency first.
		/// </summary>
		public TestCaseDependency CreateNewTestCaseDependency(
			TestCase testCase, TestCase dependsOnTestCase )
		{
			TestCaseDependency testCaseDependency = new TestCaseDependency();
			testCaseDependency.TestCaseID = testCase.ID;
			testCaseDependency.DependsOnTestCaseID = dependsOnTestCase.ID;
			testCaseDependency.OwningManager = this;
			// The order position is derived from this manager's type, not from the dependency
			// type.
			testCaseDependency.OrderPosition =
				DBObjectBase.GetOrderPositionForNewItem( this.GetType() );
			testCaseDependency.Store( null );

			return testCaseDependency;
		}

		#region GetTestCaseVariants
		/// <summary>
		/// Returns all test case variants that are stored in the database for a certain <see cref="TestCase"/>.
		/// </summary>
		/// <param name="testCase"></param>
		/// <returns>A collection of robustness test case variants.</returns>
		public TestCaseVariantCollection GetTestCaseVariants(TestCase testCase)
		{
			// Variants are ordered by OrderPosition, then IsPrimary, then ID, so equal positions
			// keep a stable order.
			return new TestCaseVariantCollection(
				LoadArrayFromTable<TestCaseVariant>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseVariants]
                            WHERE [TestCaseID] = @ID
                            ORDER BY [OrderPosition], [IsPrimary], [ID]",
						Project.DataQuerier.CreateParameterCollection(new[]{
							Project.DataQuerier.CreateParameter("@ID", testCase.ID)
						}),
						new DataCacheInformation( "TestCaseVariants" ) ) ) );
		}
		#endregion

		#region GetTestCaseVariantsDeepFlat

		/// <summary>
		/// Returns all test case variants that are stored in the database for a specific <see
		/// cref="TestUnit"/>.
		/// </summary>
		/// <param name="testUnit"></param>
		/// <returns></returns>
		public TestCaseVariantCollection GetTestCaseVariantsDeepFlat( TestUnit testUnit )
		{
			// Variants are collected for every test case below the unit through the hierarchy
			// prefix. Both tables are listed for caching.
			return new TestCaseVariantCollection(
				LoadArrayFromTable<TestCaseVariant>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                                FROM [TestCaseVariants]
                                WHERE [TestCaseID] IN
                                (
                                    SELECT [TestCases].[ID]
                                    FROM [TestCases]
                                    WHERE [TestCases].[ParentHierarchyIDs]
                                    LIKE '" + HierarchyHelper.RecalculateMyHierarchyIDs( testUnit ) + @"%'
                                )
                                ORDER BY [OrderPosition], [IsPrimary], [ID]",
						new DataCacheInformation( "TestCaseVariants", "TestCases" ) ) ) );
		}
		#endregion

		/// <summary>
		/// The values are attached to the given parent variant.
		/// </summary>
		public TestCaseVariantValueCollection GetTestCaseVariantValues(TestCaseVariant parent)
		{
			return new TestCaseVariantValueCollection(
				parent, LoadArrayFromTable<TestCaseVariantValue>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseVariantValues]
                            WHERE [TestCaseVariantID] = @ID",
						Project.DataQuerier.CreateParameterCollection(new[]{
							Project.DataQuerier.CreateParameter("@ID", parent.ID)
						}),
						new DataCacheInformation( "TestCaseVariantValues" ) ) ) );
		}

		/// <summary>
		/// The IDs are returned sorted ascending.
		/// </summary>
		public int[] GetTestCaseVariantValueIDs(TestCaseVariant parent)
		{
			return LoadSimpleArrayFromTable<int>( 
				Project.DataQuerier.ExecuteTable(@"SELECT [ID]
                        FROM [TestCaseVariantValues]
                        WHERE [TestCaseVariantID] = @ID
                        ORDER BY [ID]",
						Project.DataQuerier.CreateParameterCollection(new[]{
							Project.DataQuerier.CreateParameter("@ID", parent.ID)
						}),
						new DataCacheInformation( "TestCaseVariantValues" ) ) );
		}

		public TestCaseVariantValue GetTestCaseVariantValueByID(int id)
		{
			return LoadObjectFromRow<TestCaseVariantValue>(
				 GetTestCaseVariantValueByIDCore( id ) );
		}

		internal DataRow GetTestCaseVariantValueByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
                        FROM [TestCaseVariantValues]
                        WHERE [ID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", id) }),
						new DataCacheInformation( "TestCaseVariantValues" ) );
		}

		/// <summary>
		/// Returns a test case quick value row by its ID.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public TestCaseQuickRow GetTestCaseQuickRowByID( int id )
		{
			return LoadObjectFromRow<TestCaseQuickRow>(
				GetTestCaseQuickRowByIDCore( id ) );
		}

		/// <summary>
		/// Returns a robustness test case quick value row by its ID.
		/// </summary>
		/// <param name="id">The ID of the test case quick value row.</param>
		/// <returns>A test case quick value row as <see cref="DataRow"/>.</returns>
		internal DataRow GetTestCaseQuickRowByIDCore( int id )
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
                        FROM [TestCaseQuickRows]
                        WHERE [ID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", id) }),
						new DataCacheInformation( "TestCaseQuickRows" ) );
		}

		/// <summary>
		/// Returns a robustness test case variant by its ID.
		/// </summary>
		/// <param name="id">The ID of the test case variant.</param>
		/// <returns>A robustness test case variant.</returns>
		public TestCaseVariant GetTestCaseVariantByID( int id )
		{
			return LoadObjectFromRow<TestCaseVariant>(
				GetTestCaseVariantByIDCore( id ) );
		}

		/// <summary>
		/// Returns a robustness test case variant by its ID.
		/// </summary>
		/// <param name="id">The ID of the robustness test case variant.</param>
		/// <returns>A robustness test case variant as <see cref="DataRow"/>.</returns>
		internal DataRow GetTestCaseVariantByIDCore( int id )
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
                        FROM [TestCaseVariants]
                        WHERE [ID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", id) }),
						new DataCacheInformation( "TestCaseVariants" ) );
		}

		#region Method: CreateNewTestCaseVariantValue

		/// <summary>
		/// Returns a new, unsaved test case variant value.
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
		/// This method returns a new, unsaved <see cref="TestCaseVariant"/>.
		/// </summary>
		public TestCaseVariant CreateNewTestCaseVariant()
		{
			TestCaseVariant testCaseVariant = new TestCaseVariant();
			testCaseVariant.OwningManager = this;
			return testCaseVariant;
		}
		#endregion

		#region CreateNewTestCaseQuickRow

		/// <summary>
		/// Creates a new, unsaved test quick row.
		/// </summary>
		public TestCaseQuickRow CreateNewTestCaseQuickRow()
		{
			TestCaseQuickRow testQuickRow = new TestCaseQuickRow();
			testQuickRow.OwningManager = this;
			return testQuickRow;
		}
		#endregion

		#region Method: CreateNewTestCaseQuickCell

		/// <summary>
		/// This method returns a new un-saved <see cref="TestCaseQuickCell"/>.
		/// </summary>
		/// <returns></returns>
		public TestCaseQuickCell CreateNewTestCaseQuickCell()
		{
			TestCaseQuickCell testCaseQuickCell = new TestCaseQuickCell();
			testCaseQuickCell.OwningManager = this;
			return testCaseQuickCell;
		}

		#endregion

		/// <summary>
		/// This delegates to the test run manager, because planned variants belong to test runs.
		/// </summary>
		public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat()
		{
			return Project.TestRunManager.GetAllPlannedTestCaseVariants();
		}

		#region Method: GetTestCaseVariantsExcludingPrimary

		/// <summary>
		/// Returns all (non abstract) test case variants that are stored in the database for a certain <see
		/// cref="TestCase"/> excluding primary variants.
		/// </summary>
		/// <param name="testCase"></param>
		/// <returns></returns>
		public TestCaseVariantCollection GetTestCaseVariantsExcludingPrimary(
			TestCase testCase )
		{
			// A NULL IsPrimary counts as non-primary, so variants without the flag set are
			// included.
			return new TestCaseVariantCollection(
				LoadArrayFromTable<TestCaseVariant>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseVariants]
                            WHERE [TestCaseID] = @ID
                            AND ([IsPrimary]=0 OR [IsPrimary] IS NULL)
                            ORDER BY [OrderPosition], [IsPrimary], [ID]",
						Project.DataQuerier.CreateParameterCollection(new[]
						{
							Project.DataQuerier.CreateParameter("@ID", testCase.ID)
						}),
						new DataCacheInformation( "TestCaseVariants" ) ) ) );
		}

		#endregion

		#region Method: HasElementOrChildrenTestPlanReferences(TestCase)

		/// <summary>
		/// Checks if the test case or any of its variants is referenced in the test plans.
		/// </summary>
		/// <returns>True if the test cases variant is referenced in a test plan.</returns>
		public bool HasElementOrChildrenTestPlanReferences(TestCase element)
		{
			// Direct references to the test case are checked first. If one exists, the variant
			// query is skipped.
			if ( ConvertHelper.ToInt32(
					Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
                            FROM [RunnableTestCases]
                            WHERE [TestCaseID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", element.ID) }),
						new DataCacheInformation( "RunnableTestCases" ) ) ) > 0 )
			{
				return true;
			}
			// Otherwise this counts references to any variant owned by the test case.
			return ConvertHelper.ToInt32(
					Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
                                FROM [RunnableTestCaseVariants]
                                WHERE [TestCaseVariantID] IN
                                (
                                    SELECT [TestCaseVariants].[ID]
                                    FROM [TestCaseVariants]
                                    WHERE [TestCaseVariants].[TestCaseID]=@ID
                                )",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", element.ID) }),
						new DataCacheInformation( "TestCaseVariants", "RunnableTestCaseVariants" ) ) ) > 0;
		}

		#endregion

		#region Method: NullifyElementOrChildrenTestPlanReferences(TestCase)

		/// <summary>
		/// Nulls any references of to the specified test case or its child variants in test plans that use it.
		/// </summary>
		/// <param name="element"></param>
		public void NullifyElementOrChildrenTestPlanReferences(TestCase element )
		{
			// Null references in robustness test cases
			Project.DataQuerier.ExecuteNonQuery(
				@"UPDATE [RunnableTestCases]
                    SET [TestCaseID]=NULL
                    WHERE [TestCaseID]=@ID",
				Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", element.ID) }),
				new DataCacheInformation( "RunnableTestCases") );

			// Null references in robustness test cases variants
			Project.DataQuerier.ExecuteNonQuery(
				@"UPDATE [RunnableTestCaseVariants]
                    SET [TestCaseVariantID]=NULL
                    WHERE [TestCaseVariantID] IN
                    (
                        SELECT [TestCaseVariants].[ID]
                        FROM [TestCaseVariants]
                        WHERE [TestCaseVariants].[TestCaseID]=@ID
                    )",
				Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", element.ID) }),
				new DataCacheInformation( "TestCaseVariants", "RunnableTestCaseVariants" ) );
		}
		#endregion

		#region Method: HasElementOrChildrenTestPlanReferences(TestCaseVariant)

		/// <summary>
		/// Checks if a test case variant is used in any robustness test plans.
		/// </summary>
		/// <returns>True if the test cases variant is referenced in a test
		/// plan.</returns>
		public bool HasElementOrChildrenTestPlanReferences(
			TestCaseVariantCollection elements )
		{
			// The variant IDs are joined into an IN list.
			string[] testCaseVariantIDs = elements.ToIDArrayOfString();
			if ( testCaseVariantIDs.Length == 0 )
				return false;

			return ConvertHelper.ToInt32(
					Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
                            FROM [RunnableTestCaseVariants]
                            WHERE [TestCaseVariantID] IN (" +
							 string.Join( ",", testCaseVariantIDs ) + ")",
						new DataCacheInformation(
						"RunnableTestCaseVariants" ) ) ) > 0;
		}
		#endregion

		#region Method: NullifyElementOrChildrenTestPlanReferences(TestCaseVariant tcv)

		/// <summary>
		/// Nulls any references of to the specified test case or its child variants in test plans that use it.
		/// </summary>
		/// <param name="element"></param>
		public void NullifyElementOrChildrenTestPlanReferences( TestCaseVariant element )
		{
			// Null references in robustness test cases variants
			Project.DataQuerier.ExecuteNonQuery(
				@"UPDATE [RunnableTestCaseVariants]
                SET [TestCaseVariantID]=NULL
                WHERE [TestCaseVariantID]=@ID",
				Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", element.ID) }),
				new DataCacheInformation( "RunnableTestCaseVariants") );
		}

		#endregion

		#region Method: GetTestQuickCells

		/// <summary>
		/// Return all quick cells for a certain quick row.
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public TestCaseQuickCellCollection GetTestQuickCells(
			TestCaseQuickRow row )
		{
			// Cells are ordered by OrderPosition, then ID.
			return new TestCaseQuickCellCollection(
				LoadArrayFromTable<TestCaseQuickCell>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseQuickCells]
                            WHERE [TestCaseQuickRowID] = @ID
                            ORDER BY [OrderPosition], [ID]",
						Project.DataQuerier.CreateParameterCollection(new[]
						{
							Project.DataQuerier.CreateParameter("@ID", row.ID)
						}),
						new DataCacheInformation(
						"TestCaseQuickCells" ) ) ) );
		}

		#endregion

		#region Method: GetTestQuickRows

		/// <summary>
		/// Returns all quick rows for a test case variant.
		/// </summary>
		/// <param name="variant"></param>
		/// <returns></returns>
		public TestCaseQuickRowCollection GetTestCaseQuickRows(
			TestCaseVariant variant )
		{
			// Rows are ordered by OrderPosition, then ID.
			return new TestCaseQuickRowCollection(
				LoadArrayFromTable<TestCaseQuickRow>(
				Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseQuickRows]
                            WHERE [TestCaseVariantID] = @ID
                            ORDER BY [OrderPosition], [ID]",
						Project.DataQuerier.CreateParameterCollection(new[]
						{
							Project.DataQuerier.CreateParameter("@ID", variant.ID)
						}),
						new DataCacheInformation(
						"TestCaseQuickRows" ) ) ) );
		}

		#endregion

		#region Method: GetTestCaseDependenciesTheTestCaseDependsUpon

		/// <summary>
		/// Returns all test case dependencies for a specified test case.
		/// </summary>
		/// <param name="testCase">The test case to check.</param>
		/// <returns>A list of test case dependencies that the test cases depends upon.</returns>
		public List<TestCaseDependency> GetTestCaseDependenciesTheTestCaseDependsUpon( TestCase testCase )
		{
			// This is the outgoing direction: rows where this test case is TestCaseID.
			return GetTestCaseDependenciesTheTestCaseDependsUpon( testCase.ID );
		}

		/// <summary>
		/// Returns all test case dependencies for a specified test case.
		/// </summary>
		/// <param name="testCaseID">The test case ID to check.</param>
		/// <returns>A list of test case dependencies that the test cases depends upon.</returns>
		public List<TestCaseDependency> GetTestCaseDependenciesTheTestCaseDependsUpon( int testCaseID )
		{
			// These rows are what CanUseAsDependency recurses through.
			return new TestCaseDependencyCollection(
				LoadArrayFromTable<TestCaseDependency>(
					Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseDependencies]
                            WHERE [TestCaseID] = @TestCaseID
                            ORDER BY [OrderPosition]",
						Project.DataQuerier.CreateParameterCollection(new[]
						{
							Project.DataQuerier.CreateParameter("@TestCaseID", testCaseID)
						}),
						new DataCacheInformation( "TestCaseDependencies" ) ) ), true );
		}

		#endregion

		#region Method: GetTestCaseDependenciesThatDependOnTheTestCase

		/// <summary>
		/// Returns all test case dependencies that depend on the specified test case.
		/// </summary>
		/// <param name="testCase">The test case to check.</param>
		/// <returns>A list of test case dependencies that this test cases depends on.</returns>
		public List<TestCaseDependency> GetTestCaseDependenciesThatDependOnTheTestCase( TestCase testCase )
		{
			// This is the incoming direction: rows where this test case is DependsOnTestCaseID.
			return GetTestCaseDependenciesThatDependOnTheTestCase( testCase.ID );
		}

		/// <summary>
		/// Returns all test case dependencies that depend on the specified test case.
		/// </summary>
		/// <param name="testCaseID">The test case ID to check.</param>
		/// <returns>A list of test case dependencies that this test cases depends on.</returns>
		public List<TestCaseDependency> GetTestCaseDependenciesThatDependOnTheTestCase( int testCaseID )
		{
			return new TestCaseDependencyCollection(
				LoadArrayFromTable<TestCaseDependency>(
					Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [TestCaseDependencies]
                            WHERE [DependsOnTestCaseID] = @TestCaseID
                            ORDER BY [OrderPosition]",
						Project.DataQuerier.CreateParameterCollection(new[]
						{
							Project.DataQuerier.CreateParameter("@TestCaseID", testCaseID)
						}),
						new DataCacheInformation( "TestCaseDependencies" ) ) ), true );
		}

		#endregion

		#region Method: CanUseAsDependency

		/// <summary>
		/// Quick check if the dependent test case can depend on the root test case.
		/// </summary>
		/// <param name="dependentTestCaseId">Check this test case.</param>
		/// <param name="rootTestCaseId">Now check this test case.</param>
		/// <returns>True if can be used as dependency.</returns>
		public bool CanUseAsDependency( int dependentTestCaseId, int rootTestCaseId,
			Cancelable cancelable = null )
		{
			// A test case may never depend on itself.
			if ( dependentTestCaseId == rootTestCaseId )
				return false;

			// This walks the dependency graph downward from rootTestCaseId. If dependentTestCaseId
			// is reachable through the root's dependencies, letting it depend on the root would
			// close a cycle. Example: root 5 depends on 7 and 7 depends on 3. Checking dependent 3
			// against root 5 finds 3 under 7 and returns false.
			List<TestCaseDependency> testCaseDependencies =
				GetTestCaseDependenciesTheTestCaseDependsUpon( rootTestCaseId );

			if ( testCaseDependencies.Any() )
			{
				// The counter is local to each recursive call, so the cancel check runs every
				// tenth dependency within one level, not every tenth overall.
				int traversalCount = 0;

				foreach ( TestCaseDependency testCaseDependency in testCaseDependencies )
				{
					// Check for cancel every tenth dependency
					if ( ( ++traversalCount % 10 ) == 0 )
						CancelHelper.CheckThrowCancel( cancelable );

					// This is a direct hit: the root already depends on the candidate.
					if ( testCaseDependency.DependsOnTestCaseID == dependentTestCaseId )
						return false;

					// This recurses into each dependency. Recursion depth equals the length of the
					// longest dependency chain below the root.
					if ( !CanUseAsDependency( dependentTestCaseId,
						testCaseDependency.DependsOnTestCaseID, cancelable ) )
					{
						return false;
					}
				}
			}

			// This is reached when the root has no dependencies, or when none of them lead to the
			// candidate.
			return true;
		}

		#endregion

		#region Method: HasChildTestCases

		/// <summary>
		/// Checks if a test unit has any child test cases.
		/// </summary>
		/// <param name="parent">The test unit to check.</param>
		/// <param name="checkDependencies">Exclude those that can't be used as dependency.</param>
		/// <param name="checkDependenciesTestCaseId">For this test case ID.</param>
		/// <returns>True if has any.</returns>
		public bool HasChildTestCases( TestUnit parent,
			bool checkDependencies = false, int? checkDependenciesTestCaseId = null )
		{
			// Only IDs are loaded, because the method needs only a count.
			int[] ids =
				LoadSimpleArrayFromTable<int>(
					Project.DataQuerier.ExecuteTable(@"SELECT ID
                            FROM [TestCases]
                            WHERE [TestSuitID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", parent.ID) }),
						new DataCacheInformation( "TestCases" ) ) );

			// If there are no children, the method returns before any dependency walk.
			if ( ids.Length == 0 )
				return false;

			if ( ( checkDependencies )
				&& ( checkDependenciesTestCaseId.HasValue ) )
			{
				// Each ID costs one CanUseAsDependency walk. The result is true if at least one
				// child remains usable.
				ids =
					ids
						.Where( x => CanUseAsDependency( x, checkDependenciesTestCaseId.Value ) )
						.ToArray();
			}

			return ( ids.Length > 0 );
		}

		#endregion

		/// <summary>
		/// Internal common implementation for paginated library search.
		/// Returns a page of test cases filtered by text and review state,
		/// ordered by ID ascending, starting strictly after <paramref name="afterId"/>.
		/// </summary>
		/// <param name="filterText">Text filter applied to title and ID; empty string disables it.</param>
		/// <param name="reviewState">Optional review state filter.</param>
		/// <param name="pageSize">Maximum number of rows to return.</param>
		/// <param name="afterId">Keyset pagination lower bound (exclusive). Pass 0 for the first page.</param>
		/// <returns>The requested page, possibly empty, never null.</returns>
		internal TestCaseCollection ReadLibrarySearchPage(
			string filterText,
			ReviewItemState? reviewState,
			int pageSize,
			int afterId )
		{
			IAdoNetQuerier querier = Project.DataQuerier;

			// The title/ID condition is emitted only for a non-empty filter, so @Filter and @ID
			// are added only in that case. The clause text and the parameters must stay in step.
			string filterClause = string.IsNullOrEmpty(filterText) ? string.Empty : "AND ([Title] LIKE @Filter OR [ID] = @ID)";
			// @After is always bound, because the WHERE clause always contains [ID] > @After.
			// Passing 0 therefore starts at the first row, assuming IDs are positive.
			IAdoNetParameterCollection parameters = querier.CreateParameterCollection(
				new[] { querier.CreateParameter("@After", afterId) });
			if ( !string.IsNullOrEmpty( filterText ) )
			{
				parameters.Add( querier.CreateParameter( "@Filter", "%" + filterText + "%" ) );
				parameters.Add( querier.CreateParameter( "@ID", ConvertHelper.ToInt32( filterText ) ) );
			}
			// Editing also matches rows whose ReviewEditState is NULL, so unreviewed test cases
			// count as being edited. Every other state needs an exact match.
			string reviewStateClause =
				reviewState == null
					? string.Empty
					: ( reviewState == ReviewItemState.Editing
						? "AND ([ReviewEditState] = @ReviewState OR [ReviewEditState] IS NULL)"
						: "AND [ReviewEditState] = @ReviewState" );
			if ( reviewState != null )
				parameters.Add( querier.CreateParameter( "@ReviewState", ( int ) reviewState.Value ) );

			// Ordering by ID together with [ID] > @After gives keyset paging. The caller passes
			// the last ID of the previous page to get the next one. Example: pageSize 50 with
			// afterId 0 returns IDs 1–50 at most; passing 50 continues from 51. pageSize is
			// written into the SQL text as TOP, not bound as a parameter.
			DataTable table = querier.ExecuteTable(
				$@"SELECT TOP {pageSize} *
FROM [TestCases]
WHERE [ID] > @After {filterClause} {reviewStateClause}
ORDER BY [ID]",
				parameters,
				new DataCacheInformation(
					afterId == 0 ? DataCacheUsage.ResultAndAffectAffectedRelations : DataCacheUsage.Affect,
					"TestCases" ) );

			// A null load result becomes an empty collection, so callers always get an instance.
			return new TestCaseCollection( LoadArrayFromTable<TestCase>( table ) ?? Array.Empty<TestCase>(), true );
		}

		#region GetTestCaseQuickCellByID

		/// <summary>
		/// This method returns a test case quick cell by its ID.
		/// </summary>
		/// <param name="id">The ID of the test case quick cell.</param>
		/// <returns>The test case quick cell.</returns>
		public TestCaseQuickCell GetTestCaseQuickCellByID(int id)
		{
			return LoadObjectFromRow<TestCaseQuickCell>(
				GetTestCaseQuickCellByIDCore( id ) );
		}

		/// <summary>
		/// This method returns a test case quick cell by its ID.
		/// </summary>
		/// <param name="id">The ID of the test case quick cell.</param>
		/// <returns>A test case quick cell as <see cref="DataRow"/>.</returns>
		internal DataRow GetTestCaseQuickCellByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
                        FROM [TestCaseQuickCells]
                        WHERE [ID]=@ID",
						Project.DataQuerier.CreateParameterCollection(new[] { Project.DataQuerier.CreateParameter("@ID", id) }),
						new DataCacheInformation( "TestCaseQuickCells" ) );
		}

		#endregion

		#region Method: LoadTitleSnapshot

		/// <summary>
		/// Lightweight load: ID plus Title columns only.
		/// </summary>
		public DataTable LoadTitleSnapshot()
		{
			// Only ID and Title are read, for callers that need no full objects.
			return Project.DataQuerier.ExecuteTable(
				"SELECT [ID], [Title] FROM [TestCases]",
				Project.DataQuerier.CreateParameterCollection(new DbParameter[] { }), new DataCacheInformation("TestCases"));
		}

		#endregion
	}
}
