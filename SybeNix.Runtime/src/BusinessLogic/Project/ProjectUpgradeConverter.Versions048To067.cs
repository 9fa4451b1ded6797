/*
 * Brings a project database's schema and stored data up to the versions 048 to 067 layouts, one
 * method per version. Each method checks for a table, column or constraint before creating it, so
 * most steps do nothing when run a second time. Several steps call other version steps first,
 * including higher-numbered ones, to get the columns they rely on. Steps that add a column also
 * rebuild the derived values it holds by loading business objects from the project's managers,
 * recalculating them and storing them back. Every method returns true boxed as object.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public sealed partial class ProjectUpgradeConverter : System.IDisposable
    {
		/// <summary>
		/// Creates the tables linking runnable test cases to test case variants and their values.
		/// Deleting a test case variant cascades to its runnable variants, and from those to their
		/// values. Deleting a runnable test case or a test variant value is refused while rows
		/// still point at it, and deleting a test case variant value only nulls the link.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion048()
		{
			// Each table is guarded only by its own existence, so the primary key and foreign keys
			// are added only in the run that creates the table.
			if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseVariants]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[RunnableTestCaseVariants]
					(
						[ID] INT NOT NULL IDENTITY (1, 1),
						[RunnableTestCaseID] INT,
						[TestCaseVariantID] INT,
						[TestCaseTestStepsDescription] NTEXT,
						[TestCasePrerequisitesDescription] NTEXT,
						[TestCaseExpectedResultsDescription] NTEXT
					)");

				// The key is added in its own statement after the table exists. The constraint
				// name is fixed, and version 058 looks for the runnable-test-case foreign key by
				// its name.
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
					ADD CONSTRAINT [Primary Key 87199363348] PRIMARY KEY ([ID])");

				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
					ADD
					CONSTRAINT [ForeignKey232989972244] 
					FOREIGN KEY ([TestCaseVariantID]) 
					REFERENCES [TestCaseVariants] ([ID]) ON DELETE CASCADE");

				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
					ADD
					CONSTRAINT [ForeignKey02387416394] 
					FOREIGN KEY ([RunnableTestCaseID]) 
					REFERENCES [RunnableTestCases] ([ID]) ON DELETE NO ACTION");
			}

			// This block has to run after the first one, because its cascade key references
			// [RunnableTestCaseVariants].
			if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseVariantValues]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[RunnableTestCaseVariantValues]
					(
						[ID] INT NOT NULL IDENTITY (1, 1),
						[RunnableTestCaseVariantID] INT,
						[TestCaseVariantValueID] INT,
						[TestVariantValueID] INT
					)");

				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
					ADD CONSTRAINT [Primary Key 3391834783423] PRIMARY KEY ([ID])");

				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
					ADD
					CONSTRAINT [ForeignKey23211224461] 
					FOREIGN KEY ([RunnableTestCaseVariantID]) 
					REFERENCES [RunnableTestCaseVariants] ([ID]) ON DELETE CASCADE");

				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
					ADD
					CONSTRAINT [ForeignKey3321122441135] 
					FOREIGN KEY ([TestCaseVariantValueID]) 
					REFERENCES [TestCaseVariantValues] ([ID]) ON DELETE SET NULL");

				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
					ADD
					CONSTRAINT [ForeignKey2320092592383] 
					FOREIGN KEY ([TestVariantValueID]) 
					REFERENCES [TestVariantValues] ([ID]) ON DELETE NO ACTION");
			}

			// The boxed true is the only result; any failure shows up as an exception from the
			// data querier.
			return true;
		}
		
		/// <summary>
		/// Renames the history table to [RunnableTestCaseResultItems] unless the new name already
		/// exists. It first tries the parenthesised EXEC form, and if that raises a DbException it
		/// tries the plain form.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion049()
		{
			if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseResultItems]"))
			{
				// The counter only records whether the first attempt failed and so decides whether
				// the second form is tried.
				int tries = 0;
				try
				{
					_project.DataQuerier.ExecuteNonQuery("EXEC sp_rename( 'RunnableTestCasesHistory', 'RunnableTestCaseResultItems' )");
				}
				catch (System.Data.Common.DbException)
				{
					tries++;
				}

				if (tries > 0)
				{
					try
					{
						// The second attempt is made only after a failure, so tries is at least 1
						// here. Any DbException from this call is therefore rethrown to the
						// caller.
						_project.DataQuerier.ExecuteNonQuery("EXEC sp_rename 'RunnableTestCasesHistory', 'RunnableTestCaseResultItems' ");
					}
					catch (System.Data.Common.DbException)
					{
						if (tries > 0)
						{
							throw;
						}
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Adds the link from result items to runnable test case variants and the hierarchy path
		/// column on runnable variants. It then recalculates that path for every planned test case
		/// variant.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion050()
		{
			// These steps run first so their columns exist before the planned variants are loaded
			// and stored below. The version-055 step does nothing when [OrderPosition] is already
			// there.
			performUpdateToVersion055();
			performUpdateToVersion082();

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[RunnableTestCaseVariantID]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseResultItems] 
					ADD [RunnableTestCaseVariantID] INT");

				// ON DELETE SET NULL keeps a result item when its runnable variant is deleted and
				// only clears the reference.
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseResultItems]
					ADD
					CONSTRAINT [ForeignKey34835628] 
					FOREIGN KEY ([RunnableTestCaseVariantID]) 
					REFERENCES [RunnableTestCaseVariants] ([ID]) ON DELETE SET NULL");
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
			}

			// The recalculation runs on every call, not only when the column was just added, so a
			// rerun rewrites the paths again.
			foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy dbObject in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
			{
				dbObject.RecalculateParentHierarchyIDs();
			}

			return true;
		}
		
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion051()
		{
			// add some text formattings to result items
			if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsBold]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults] 
					ADD [IsBold] BIT");
			}

			if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsItalic]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults] 
					ADD [IsItalic] BIT");
			}

			return true;
		}
		
		/// <summary>
		/// The variant-value list is rebuilt and stored only in the run that adds the column.
		/// Existing values are left alone when the step is repeated.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion052()
		{
			// optimize..
			if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[VariantValueIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants] 
					ADD [VariantValueIDs] NVARCHAR(300)");

				foreach (SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases.TestCaseVariant testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
				{
					testCaseVariant.RecalculateVariantValueIDs();
					// Store is needed after each recalculation, otherwise the new value would stay
					// only in memory.
					testCaseVariant.Store();
				}
			}

			return true;
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion053()
		{
			// add flag to RunnableTestCase
			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[IgnoreMyselfAsVariant]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [IgnoreMyselfAsVariant] BIT");
			}

			// add flag to TestCase
			if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[IgnoreMyselfAsVariant]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCases] 
					ADD [IgnoreMyselfAsVariant] BIT");
			}

			// The version-103 step runs after both flag columns exist.
			performUpdateToVersion103();

			return true;
		}

		/// <summary>
		/// Fills the new [VariantValueIDs] column for planned variants the same way version 052
		/// does for test case variants, and only when the column is first added.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion054()
		{
			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[VariantValueIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants] 
					ADD [VariantValueIDs] NVARCHAR(300)");

				foreach (SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant plannedTestCaseVariant in _project.TestRunManager.GetAllPlannedTestCaseVariants())
				{
					plannedTestCaseVariant.RecalculateVariantValueIDs();
					plannedTestCaseVariant.Store();
				}
			}

			return true;
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion055()
		{
			// add position column
			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[OrderPosition]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants] 
					ADD [OrderPosition] INT");
			}

			return true;
		}

		/// <summary>
		/// Adds [IsPrimary] to runnable variants and gives each planned test case one primary
		/// variant. The variant takes its three description texts from that case's
		/// [RunnableTestCases] row.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion056()
		{
			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[IsPrimary]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants] 
					ADD [IsPrimary] BIT");

				// The loop and the row copies run only in the run that adds the column. Repeating
				// the step therefore does not create a second primary variant per case.
				SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseCollection plannedTestCases = _project.TestRunManager.GetAllPlannedTestCasesDeepFlat();

				foreach (SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases.PlannedTestCase plannedTestCase in plannedTestCases)
				{
					// Null or empty planned test cases are skipped, so no variant gets an empty
					// parent.
					if (!SybeNix.Runtime.Code.BusinessObjects.Base.DBObjectBase.IsNullOrEmpty(plannedTestCase))
					{
						System.Data.DataRow row;
						// The descriptions are read from the raw table row by the case's ID rather
						// than from the business object.
						row = _project.DataQuerier.ExecuteRow(@"SELECT *
							FROM [RunnableTestCases]
							WHERE [ID]=@ID", _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter(@"@ID", plannedTestCase.ID)));

						// For example, a case with ID 7 gets a new variant with OrderPosition 0,
						// IsPrimary true and the three texts from row 7.
						SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant plannedTestCaseVariant = _project.TestRunManager.CreateNewPlannedTestCaseVariant();
						plannedTestCaseVariant.PlannedTestCase = plannedTestCase;
						((VelbeLio.IOrderPosition)plannedTestCaseVariant).OrderPosition = 0;
						plannedTestCaseVariant.IsPrimary = true;
						plannedTestCaseVariant.TestCaseExpectedResultsDescription = Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldString(row["TestCaseExpectedResultsDescription"]);
						plannedTestCaseVariant.TestCasePrerequisitesDescription = Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldString(row["TestCasePrerequisitesDescription"]);
						plannedTestCaseVariant.TestCaseTestStepsDescription = Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldString(row["TestCaseTestStepsDescription"]);
						// Store writes the new variant; without it nothing would be persisted.
						plannedTestCaseVariant.Store();
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Adds three columns to [TestRuns]: the last performed runnable variant and a validity
		/// start and end time. Each column is guarded on its own.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion057()
		{
			if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[LastPerformedRunnableTestCaseVariantID]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE[dbo]. [TestRuns] 
					ADD [LastPerformedRunnableTestCaseVariantID] INT");

				// No ON DELETE clause is given, so SQL Server applies NO ACTION and refuses to
				// delete a variant that a test run still references.
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
					ADD
					CONSTRAINT [ForeignKey9127429144411218] 
					FOREIGN KEY ([LastPerformedRunnableTestCaseVariantID]) 
					REFERENCES [RunnableTestCaseVariants] ([ID])");
			}

			if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[ValidFrom]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns] 
					ADD [ValidFrom] DATETIME");
			}

			if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[ValidTo]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns] 
					ADD [ValidTo] DATETIME");
			}

			return true;
		}
		
		/// <summary>
		/// Adds the runnable-test-case foreign key of version 048 to databases that lack it. It
		/// checks by the same constraint name so the key is never added twice.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion058()
		{
			if (!_project.DataQuerier.ContainsConstraint("[RunnableTestCaseVariants]", "[ForeignKey02387416394]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
					ADD
					CONSTRAINT [ForeignKey02387416394] 
					FOREIGN KEY ([RunnableTestCaseID]) 
					REFERENCES [RunnableTestCases] ([ID]) ON DELETE NO ACTION");
			}

			return true;
		}
		
		/// <summary>
		/// Adds a foreign key from test case variants to test cases, removing dangling references
		/// first.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion059()
		{
			// The dependency manager is switched off for the duration of the step and its earlier
			// state is restored in finally, even if a statement throws.
			bool dependencyManagerEnabled = _project.DependencyManager.IsEnabled;
			_project.DependencyManager.IsEnabled = false;
			try
			{
				if (!_project.DataQuerier.ContainsConstraint("[TestCaseVariants]", "[ForeignKey12387416394]"))
				{
					// SQL Server checks existing rows when a foreign key is added, so variants
					// pointing at missing test cases have their reference set to NULL first.
					// Without this the ALTER would fail.
					_project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestCaseVariants]
						SET [TestCaseID] = NULL
						WHERE [TestCaseID] NOT IN
						(
							SELECT [TestCases].[ID]
							FROM [TestCases]
						)");
					_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants]
						ADD
						CONSTRAINT [ForeignKey12387416394] 
						FOREIGN KEY ([TestCaseID]) 
						REFERENCES [TestCases] ([ID]) ON DELETE NO ACTION");
				}
			}
			finally
			{
				_project.DependencyManager.IsEnabled = dependencyManagerEnabled;
			}

			return true;
		}
		
		/// <summary>
		/// Adds [ParentHierarchyIDs] to test suites, test cases, test case variants and result
		/// items, then recalculates it for each object kind.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion060()
		{
			// The version-066 step runs first so its [TestSuits] columns are in place before test
			// units are loaded.
			performUpdateToVersion066();

			bool dependencyManagerEnabled = _project.DependencyManager.IsEnabled;
			_project.DependencyManager.IsEnabled = false;
			try
			{

				if (!_project.DataQuerier.ContainsTableColumn("[TestSuits]", "[ParentHierarchyIDs]"))
				{
					_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestSuits] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				}
				// Test units are recalculated after [TestSuits] gets its column. The recalculation
				// loops run on every call, whether or not a column was just added.
				foreach (SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits.TestUnit testUnit in _project.TestUnitManager.GetAllTestUnits())
				{
					((SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy)testUnit).RecalculateParentHierarchyIDs();
				}

				if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[ParentHierarchyIDs]"))
				{
					_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCases] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
				{
					testCase.RecalculateParentHierarchyIDs();
				}

				if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[ParentHierarchyIDs]"))
				{
					_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
				{
					testCaseVariant.RecalculateParentHierarchyIDs();
				}

				if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[ParentHierarchyIDs]"))
				{
					_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseResultItems] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy plannedTestCaseResultItem in _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
				{
					plannedTestCaseResultItem.RecalculateParentHierarchyIDs();
				}
			}
			finally
			{
				_project.DependencyManager.IsEnabled = dependencyManagerEnabled;
			}

			return true;
		}
		
		/// <summary>
		/// Recalculates the hierarchy paths of eleven object kinds, including plans, containers,
		/// environments, runs and the planned and unplanned units, cases, variants and result
		/// items. It adds no columns itself.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion061()
		{
			// The version-057 step first adds the [TestRuns] columns, which are in place before
			// the runs are loaded below.
			performUpdateToVersion057();

			// optimize..
			bool dependencyManagerEnabled = _project.DependencyManager.IsEnabled;
			_project.DependencyManager.IsEnabled = false;
			try
			{
				// Each loop handles one object kind in turn. All of them run with the dependency
				// manager off, and its earlier state is restored in finally.
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testPlan in _project.TestPlanManager.GetAllTestPlansDeepFlat())
				{
					testPlan.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testContainer in _project.TestContainerManager.GetAllTestContainersDeepFlat())
				{
					testContainer.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testEnvironment in _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat())
				{
					testEnvironment.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy plannedTestCase in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
				{
					plannedTestCase.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy plannedTestUnit in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
				{
					plannedTestUnit.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testRun in _project.TestRunManager.GetAllTestRunsDeepFlat())
				{
					testRun.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy plannedTestCaseVariant in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
				{
					plannedTestCaseVariant.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testUnit in _project.TestUnitManager.GetAllTestUnits())
				{
					testUnit.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
				{
					testCase.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
				{
					testCaseVariant.RecalculateParentHierarchyIDs();
				}
				foreach (SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy plannedTestCaseResultItem in _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
				{
					plannedTestCaseResultItem.RecalculateParentHierarchyIDs();
				}
			}
			finally
			{
				_project.DependencyManager.IsEnabled = dependencyManagerEnabled;
			}

			return true;
		}

		/// <summary>
		/// Repeats the full version-061 recalculation.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion062()
		{
			performUpdateToVersion061();

			return true;
		}

		/// <summary>
		/// Adds [OrderPosition] to test variants and drops [UICategoryName] if it is still present.
		/// Both parts are guarded, so a rerun changes nothing.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion063()
		{
			if (!_project.DataQuerier.ContainsTableColumn("[TestVariants]", "[OrderPosition]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariants] 
					ADD [OrderPosition] INTEGER");
			}

			if (_project.DataQuerier.ContainsTableColumn("[TestVariants]", "[UICategoryName]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariants] 
					DROP COLUMN [UICategoryName]");
			}

			return true;
		}

		/// <summary>
		/// Adds [IsPrimary] to test case variants and gives each test case one primary variant,
		/// built from the description columns of its [TestCases] row.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion064()
		{
			// The version-065 and version-066 steps run first. Version 065 adds the
			// [OrderPosition] column on [TestCaseVariants] that the new variants set to 0 before
			// they are stored.
			performUpdateToVersion065();
			performUpdateToVersion066();

			// add IsPrimary column
			if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[IsPrimary]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants] 
					ADD [IsPrimary] BIT");

				// The test cases are loaded and variants created only in the run that adds
				// [IsPrimary], so no case gets a duplicate primary variant on a rerun.
				SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases.TestCaseCollection testCases = _project.TestCaseManager.GetAllTestCasesDeepFlat();

				foreach (SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases.TestCase testCase in testCases)
				{
					if (!SybeNix.Runtime.Code.BusinessObjects.Base.DBObjectBase.IsNullOrEmpty(testCase))
					{
						System.Data.DataRow row;
						// The three description texts are read straight from the case's table row
						// by ID, one row per non-empty test case.
						row = _project.DataQuerier.ExecuteRow(@"SELECT *
							FROM [TestCases]
							WHERE [ID]=@ID", _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter(@"@ID", testCase.ID)));

						SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases.TestCaseVariant testCaseVariant = _project.TestCaseManager.CreateNewTestCaseVariant();
						testCaseVariant.TestCase = testCase;
						((VelbeLio.IOrderPosition)testCaseVariant).OrderPosition = 0;
						testCaseVariant.IsPrimary = true;
						testCaseVariant.ExpectedResultsDescription = Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldString(row["ExpectedResultsDescription"]);
						testCaseVariant.PrerequisitesDescription = Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldString(row["PrerequisitesDescription"]);
						testCaseVariant.TestStepsDescription = Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldString(row["TestStepsDescription"]);
						// The stored variant becomes the test case's position-0 primary variant.
						testCaseVariant.Store();
					}
				}
			}

			return true;
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion065()
		{
			// add position column
			if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[OrderPosition]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants] 
					ADD [OrderPosition] INTEGER");
			}

			return true;
		}
		
		/// <summary>
		/// Adds the default test variant preset link and its entail flag to [TestSuits].
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion066()
		{
			// add default test-variant-preset column
			if (!_project.DataQuerier.ContainsTableColumn("[TestSuits]", "[DefaultTestVariantPresetID]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestSuits] 
					ADD [DefaultTestVariantPresetID] INTEGER");

				// ON DELETE SET NULL leaves a suite in place when its default preset is deleted
				// and only clears the link.
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestSuits]
					ADD
					CONSTRAINT [ForeignKey19872153] 
					FOREIGN KEY ([DefaultTestVariantPresetID]) 
					REFERENCES [TestVariantPresets] ([ID]) ON DELETE SET NULL");
			}

			// add entail default test-variant preset to test-suites flag
			if (!_project.DataQuerier.ContainsTableColumn("[TestSuits]", "[EntailDefaultTestVariantPreset]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestSuits] 
					ADD [EntailDefaultTestVariantPreset] BIT");

				// Only in the run that adds the flag, every existing suite is set to 1. Rows added
				// later are left as they are.
				_project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestSuits] 
					SET [EntailDefaultTestVariantPreset] = 1");
			}

			return true;
		}
		
		/// <summary>
		/// Adds [PrimaryGroupNumber] to test variant presets if it is missing. Existing rows get no
		/// value.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private object performUpdateToVersion067()
		{
			// add PrimaryGroupNumber column
			if (!_project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresets] 
					ADD [PrimaryGroupNumber] INTEGER");
			}

			return true;
		}
	}
}
