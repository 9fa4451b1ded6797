/*
 * Each method brings a project's SQL Server database to one numbered schema version by running DDL
 * and data updates through _project.DataQuerier, and each returns true. Most steps first check
 * whether the column, table or constraint already exists, so a repeated run skips work that is
 * already done. Several steps call other steps before doing their own work, for example 064 calls
 * 065, 066, 152 and 161. Steps that recalculate ParentHierarchyIDs across the object graph switch
 * the project's DependencyManager off and restore its earlier state in a finally block. Data
 * migrations write either through entity objects and Store() or through IAdoNetUpdater rows.
 */
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

public sealed partial class ProjectUpgradeConverter
{
/// <summary>
/// Upgrades the database to version 059.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion059()
	{
		// The 152 step runs in full before anything below, so its changes are already in place
		// when the constraint check is made.
		performUpdateToVersion152();

		// The current state is saved, not assumed, so the finally block puts back exactly what the
		// caller had, even when one of the queries throws.
		bool dependencyManagerEnabled = _project.DependencyManager.IsEnabled;
		_project.DependencyManager.IsEnabled = false;

		try
		{
			// Everything in this block runs only while the named constraint is missing, which
			// makes the step a no-op once it has succeeded.
			if (!_project.DataQuerier.ContainsConstraint("[TestCaseVariants]", "[ForeignKey12387416394]"))
			{
				// Variants whose TestCaseID points at no existing test case are detached first,
				// because SQL Server checks existing rows when a foreign key is added and one
				// orphan would make the ALTER TABLE fail. Rows whose TestCaseID is already NULL do
				// not match NOT IN and stay untouched.
				_project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestCaseVariants]
                        SET [TestCaseID] = NULL
                        WHERE [TestCaseID] NOT IN
                        (
                            SELECT [TestCases].[ID]
                            FROM [TestCases]
                        )");

				// With ON DELETE NO ACTION, deleting a test case that still has variants is
				// rejected by the database instead of clearing or removing the variants.
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants]
                        ADD
                        CONSTRAINT [ForeignKey12387416394]
                        FOREIGN KEY ([TestCaseID])
                        REFERENCES [TestCases] ([ID]) ON DELETE NO ACTION");
			}
		}
		finally
		{
			// Restoring in finally keeps the manager from staying disabled after a failed upgrade.
			_project.DependencyManager.IsEnabled = dependencyManagerEnabled;
		}

		// The boxed true is the result every step in this class returns.
		return true;
	}

/// <summary>
/// Upgrades the database to version 060.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion060()
	{
		// Steps 066 and 152 run first, in that order, before any hierarchy column is added here.
		performUpdateToVersion066();
		performUpdateToVersion152();

		// Same save, disable and restore pattern as step 059, here wrapped around four column
		// additions and their recalculation loops.
		bool dependencyManagerEnabled = _project.DependencyManager.IsEnabled;
		_project.DependencyManager.IsEnabled = false;

		try
		{
			// Each table gets its NVARCHAR(300) column just before the objects stored in it are
			// recalculated. The loops run whether or not the column was new, so every existing
			// object is recalculated on each run.
			if (!_project.DataQuerier.ContainsTableColumn("[TestSuits]", "[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestSuits]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
			}

			// Test units come from GetAllTestUnits, while the other three loops use the DeepFlat
			// or variant listing of their manager.
			foreach (TestUnit testUnit in _project.TestUnitManager.GetAllTestUnits())
				testUnit.RecalculateParentHierarchyIDs();

			if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCases]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
			}

			foreach (TestCase testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
				testCase.RecalculateParentHierarchyIDs();

			if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
			}

			foreach (TestCaseVariant testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
				testCaseVariant.RecalculateParentHierarchyIDs();

			// The column goes on RunnableTestCaseResultItems, and the objects recalculated after
			// it are the planned result items returned by the test run manager.
			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseResultItems]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
			}

			foreach (PlannedTestCaseResultItem plannedTestCaseResultItem
				in _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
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
/// Upgrades the database to version 061.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion061()
	{
		// Steps 057 and 161 run before the recalculation, and the manager state is saved only
		// after they finish.
		performUpdateToVersion057();
		performUpdateToVersion161();

		bool dependencyManagerEnabled = _project.DependencyManager.IsEnabled;
		_project.DependencyManager.IsEnabled = false;

		try
		{
			// No schema changes happen here. Nine kinds of objects are recalculated one kind after
			// another, and the last four loops repeat the recalculation already done in step 060
			// for units, cases, variants and result items.
			foreach (TestPlan testPlan in _project.TestPlanManager.GetAllTestPlansDeepFlat())
				testPlan.RecalculateParentHierarchyIDs();

			foreach (TestContainer testContainer in _project.TestContainerManager.GetAllTestContainersDeepFlat())
				testContainer.RecalculateParentHierarchyIDs();

			foreach (TestEnvironment testEnvironment in _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat())
				testEnvironment.RecalculateParentHierarchyIDs();

			foreach (PlannedTestCase plannedTestCase in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
				plannedTestCase.RecalculateParentHierarchyIDs();

			foreach (PlannedTestUnit plannedTestUnit in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
				plannedTestUnit.RecalculateParentHierarchyIDs();

			foreach (TestRun testRun in _project.TestRunManager.GetAllTestRunsDeepFlat())
				testRun.RecalculateParentHierarchyIDs();

			// Planned test case variants are listed by the test case manager, not by the test run
			// manager that supplies the other planned objects.
			foreach (PlannedTestCaseVariant plannedTestCaseVariant in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
				plannedTestCaseVariant.RecalculateParentHierarchyIDs();

			foreach (TestUnit testUnit in _project.TestUnitManager.GetAllTestUnits())
				testUnit.RecalculateParentHierarchyIDs();

			foreach (TestCase testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
				testCase.RecalculateParentHierarchyIDs();

			foreach (TestCaseVariant testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
				testCaseVariant.RecalculateParentHierarchyIDs();

			foreach (PlannedTestCaseResultItem plannedTestCaseResultItem
				in _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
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
/// Upgrades the database to version 062.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion062()
	{
		// Version 062 only repeats the whole 061 pass, including the calls to 057 and 161.
		performUpdateToVersion061();
		return true;
	}

/// <summary>
/// Upgrades the database to version 063.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion063()
	{
		// OrderPosition is added as a nullable INTEGER, so existing variants start with NULL until
		// something writes a position.
		if (!_project.DataQuerier.ContainsTableColumn("[TestVariants]", "[OrderPosition]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariants]
                    ADD [OrderPosition] INTEGER");
		}

		// The old UICategoryName column is dropped whenever it is present, and any data in it is
		// lost.
		if (_project.DataQuerier.ContainsTableColumn("[TestVariants]", "[UICategoryName]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariants]
                    DROP COLUMN [UICategoryName]");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 064.
/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion064()
	{
		// Step 065 is called first because it adds TestCaseVariants.OrderPosition, which the
		// migration below sets to 0 on every new variant.
		performUpdateToVersion065();
		performUpdateToVersion066();
		performUpdateToVersion152();
		performUpdateToVersion161();

		// The data migration is tied to adding IsPrimary, so it runs only once. A repeated run
		// finds the column and does not create a second primary variant for each test case.
		if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[IsPrimary]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants]
                    ADD [IsPrimary] BIT");

			foreach (TestCase testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
			{
				// Test cases that DBObjectBase.IsNullOrEmpty rejects get no variant.
				if (!DBObjectBase.IsNullOrEmpty(testCase))
				{
					// The raw TestCases row is fetched with a parameterized query so the three
					// description columns can be read by name, independent of the TestCase object.
					DataRow testCaseRow = _project.DataQuerier.ExecuteRow(@"SELECT *
                            FROM [TestCases]
                            WHERE [ID]=@ID",
                        _project.DataQuerier.CreateParameterCollection(
                            _project.DataQuerier.CreateParameter(@"@ID", testCase.ID)));

					// Each qualifying test case gets one new variant at OrderPosition 0, marked
					// primary, carrying copies of the case's expected results, prerequisites and
					// test steps descriptions.
					TestCaseVariant testCaseVariant =
                        _project.TestCaseManager.CreateNewTestCaseVariant();

					testCaseVariant.TestCase = testCase;
					testCaseVariant.OrderPosition = 0;

					testCaseVariant.IsPrimary = true;
					testCaseVariant.ExpectedResultsDescription =
                        DBHelper.ReadFieldString(testCaseRow[@"ExpectedResultsDescription"]);

					testCaseVariant.PrerequisitesDescription =
                        DBHelper.ReadFieldString(testCaseRow[@"PrerequisitesDescription"]);

					testCaseVariant.TestStepsDescription =
                        DBHelper.ReadFieldString(testCaseRow[@"TestStepsDescription"]);

					// Each variant is stored as soon as it is filled. Unlike steps 059 to 061,
					// this step leaves the DependencyManager in whatever state it already had.
					testCaseVariant.Store();
				}
			}
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 065.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion065()
	{
		// Existing variants get NULL in the new column; step 064 writes 0 only for the variants it
		// creates.
		if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[OrderPosition]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCaseVariants]
                    ADD [OrderPosition] INTEGER");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 066.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion066()
	{
		// The column and its foreign key are added together under one guard, so if the column
		// already exists the constraint is not checked or added. ON DELETE SET NULL clears a
		// suite's default preset when that preset is deleted.
		if (!_project.DataQuerier.ContainsTableColumn("[TestSuits]", "[DefaultTestVariantPresetID]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestSuits]
                    ADD [DefaultTestVariantPresetID] INTEGER");

			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestSuits]
                    ADD
                    CONSTRAINT [ForeignKey19872153]
                    FOREIGN KEY ([DefaultTestVariantPresetID])
                    REFERENCES [TestVariantPresets] ([ID]) ON DELETE SET NULL");
		}

		// Every existing suite is set to 1 only when the column is first created, so values
		// changed later survive a repeated run.
		if (!_project.DataQuerier.ContainsTableColumn("[TestSuits]", "[EntailDefaultTestVariantPreset]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestSuits]
                    ADD [EntailDefaultTestVariantPreset] BIT");

			_project.DataQuerier.ExecuteNonQuery(
				@"UPDATE [TestSuits]
                    SET [EntailDefaultTestVariantPreset] = 1");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 067.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion067()
	{
		// The new column is read by step 068 and dropped at the end of that step and again by step
		// 069.
		if (!_project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresets]
                    ADD [PrimaryGroupNumber] INTEGER");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 068.
/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion068()
	{
		// The group table gets an identity ID starting at 1 and stepping by 1, a primary key added
		// in a separate statement, and a cascading key, so deleting a preset deletes its groups.
		if (!_project.DataQuerier.ContainsTable("[TestVariantPresetValueGroups]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"CREATE TABLE dbo.[TestVariantPresetValueGroups]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [TestVariantPresetID] INT,
                        [IsPrimary] BIT
                    )");

			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestVariantPresetValueGroups]
                    ADD CONSTRAINT [Primary Key 1740348731] PRIMARY KEY ([ID])");

			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestVariantPresetValueGroups]
                    ADD
                    CONSTRAINT [ForeignKey23212242244]
                    FOREIGN KEY ([TestVariantPresetID])
                    REFERENCES [TestVariantPresets] ([ID]) ON DELETE CASCADE");
		}

		// The whole value-to-group migration, including the closing foreign key, is guarded by the
		// absence of the new group reference column.
		if (!_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValues]", "[TestVariantPresetValueGroupID]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresetValues]
                    ADD [TestVariantPresetValueGroupID] INTEGER");

			// Rows come sorted by preset and then group number, so all values of one preset and
			// group are read together.
			DataTable testVariantPresetValueTable = _project.DataQuerier.ExecuteTable(@"SELECT *
                    FROM [TestVariantPresetValues]
                    ORDER BY [TestVariantPresetID], [GroupNumber]");

			// A null result skips the migration loop, but the foreign key below is still added.
			if (testVariantPresetValueTable != null)
			{
				// groups maps a preset ID to a map from group number to the ID of the group row
				// created for it. For example, values 10 and 11 in preset 3 group 1 and value 12
				// in preset 3 group 2 give groups[3] = {1→a, 2→b}: two group rows are created,
				// rows 10 and 11 point to a, and row 12 points to b.
				Dictionary<int, System.Collections.Generic.Dictionary<int, int>> groups = [];

				foreach (DataRow row in testVariantPresetValueTable.AsEnumerable())
				{
					DBHelper.ReadField(out int testVariantPresetValueID, row[@"ID"]);
					DBHelper.ReadField(out int testVariantPresetID, row[@"TestVariantPresetID"]);
					DBHelper.ReadField(out int groupNumber, row[@"GroupNumber"]);

					Dictionary<int, int> subGroups;
					// The inner map for a preset is created the first time that preset is seen and
					// reused for all its later rows.
					if (!groups.TryGetValue(testVariantPresetID, out subGroups))
					{
						subGroups = [];
						groups[testVariantPresetID] = subGroups;
					}

					int subGroupID;
					// A group row is inserted only for the first value with a given preset and
					// group number; later values reuse the cached ID.
					if (!subGroups.TryGetValue(groupNumber, out subGroupID))
					{
						// The preset's PrimaryGroupNumber is read only while that column exists.
						// When it is absent, presetRow stays null and the new group is stored as
						// not primary.
						DataRow presetRow = _project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]")
							? _project.DataQuerier.ExecuteRow(@"SELECT [PrimaryGroupNumber]
                                    FROM [TestVariantPresets]
                                    WHERE [ID]=@ID",
								_project.DataQuerier.CreateParameterCollection(
									_project.DataQuerier.CreateParameter(@"@ID", testVariantPresetID)))
							: null;

						// The updater is opened on a TOP 1 query of the group table, and AddNewRow
						// then appends the row that Update inserts.
						using (IAdoNetUpdater groupUpdater = _project.DataQuerier.CreateUpdater())
						{
							groupUpdater.Open(
								new DataCacheInformation("TestVariantPresetValueGroups"),
								@"SELECT TOP 1 *
                                    FROM [TestVariantPresetValueGroups] ",
                                    _project.DataQuerier.CreateParameterCollection());

							DataRow groupRow = groupUpdater.AddNewRow();
							groupRow[@"TestVariantPresetID"] = DBHelper.WriteField(testVariantPresetID);
							// A migrated group is primary when its group number matches the preset's primary group number.
							groupRow[@"IsPrimary"] = DBHelper.WriteField(presetRow != null &&
								!presetRow.IsNull(@"PrimaryGroupNumber") &&
								System.Convert.ToInt32(presetRow[@"PrimaryGroupNumber"]) == groupNumber);

							// subGroupID is passed by ref, and the value Update leaves there is
							// what gets cached and written into the value rows.
							subGroupID = 0;
							groupUpdater.Update(ref subGroupID, "TestVariantPresetValueGroups");
						}

						subGroups[groupNumber] = subGroupID;
					}

					// Each value row is opened by its own ID and updated on its own, so the step
					// makes one round trip per value row plus one per new group.
					using (IAdoNetUpdater valueUpdater = _project.DataQuerier.CreateUpdater())
					{
						valueUpdater.Open(
							new DataCacheInformation("TestVariantPresetValues"),
							@"SELECT *
                                FROM [TestVariantPresetValues]
                                WHERE [ID]=@ID",
                            _project.DataQuerier.CreateParameterCollection(
								_project.DataQuerier.CreateParameter(@"@ID", testVariantPresetValueID)));

						valueUpdater.Row[@"TestVariantPresetValueGroupID"] = DBHelper.WriteField(subGroupID);
						valueUpdater.Update();
					}
				}
			}

			// The foreign key is added only after every value row has its group ID. With NO
			// ACTION, a group that values still reference cannot be deleted.
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestVariantPresetValues]
                    ADD
                    CONSTRAINT [ForeignKey01197891]
                    FOREIGN KEY ([TestVariantPresetValueGroupID])
                    REFERENCES [TestVariantPresetValueGroups] ([ID]) ON DELETE NO ACTION");
		}

		// The cleanup below runs outside the migration guard, so old columns are removed even when
		// the migration happened in an earlier run. PrimaryGroupNumber is dropped only after the
		// loop above has read it.
		if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]"))
		{
			_project.DataQuerier.DropTableColumn(
				"[TestVariantPresets]",
				"[PrimaryGroupNumber]");
		}

		// The named constraint is dropped before TestVariantPresetID, because SQL Server refuses
		// to drop a column that a constraint still references.
		if (_project.DataQuerier.ContainsConstraint("[TestVariantPresetValues]", "[ForeignKey23264524]"))
		{
			_project.DataQuerier.DropConstraint(
				"[TestVariantPresetValues]",
				"[ForeignKey23264524]");
		}

		if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValues]", "[TestVariantPresetID]"))
		{
			_project.DataQuerier.DropTableColumn(
				"[TestVariantPresetValues]",
				"[TestVariantPresetID]");
		}

		// GroupNumber goes last; both old grouping columns are now replaced by the group
		// reference.
		if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValues]", "[GroupNumber]"))
		{
			_project.DataQuerier.DropTableColumn(
				"[TestVariantPresetValues]",
				"[GroupNumber]");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 069.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion069()
	{
		// This repeats the last drop of step 068 and does nothing when that step has already
		// removed the column.
		if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]"))
		{
			_project.DataQuerier.DropTableColumn(
				"[TestVariantPresets]",
				"[PrimaryGroupNumber]");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 070.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion070()
	{
		// Groups get a nullable position, and existing groups start with NULL.
		if (!_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValueGroups]", "[OrderPosition]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresetValueGroups]
                    ADD [OrderPosition] INTEGER");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 071.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion071()
	{
		// Version 071 consists only of rerunning step 050.
		performUpdateToVersion050();
		return true;
	}

/// <summary>
/// Upgrades the database to version 072.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion072()
	{
		// Version 072 consists only of rerunning step 051.
		performUpdateToVersion051();
		return true;
	}

/// <summary>
/// Upgrades the database to version 073.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion073()
	{
		// The same helper is applied to eight variant-related tables in this order, covering test,
		// test case and runnable variants, their values, and presets.
		checkAddChangeProtocolFields(@"[TestCaseVariants]");
		checkAddChangeProtocolFields(@"[TestCaseVariantValues]");
		checkAddChangeProtocolFields(@"[RunnableTestCaseVariants]");
		checkAddChangeProtocolFields(@"[RunnableTestCaseVariantValues]");
		checkAddChangeProtocolFields(@"[TestVariantPresets]");
		checkAddChangeProtocolFields(@"[TestVariantPresetValues]");
		checkAddChangeProtocolFields(@"[TestVariants]");
		checkAddChangeProtocolFields(@"[TestVariantValues]");
		return true;
	}

/// <summary>
/// Upgrades the database to version 074.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion074()
	{
		// The constraint name here is passed without brackets, while most other checks in this
		// class pass bracketed names.
		if (!_project.DataQuerier.ContainsConstraint("RunnableTestCaseVariantValues", "ForeignKey3321122441135"))
		{
			// References to missing test case variant values are cleared first so that the new
			// foreign key can be created over existing rows.
			_project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseVariantValues]
                    SET [RunnableTestCaseVariantValues].[TestCaseVariantValueID] = NULL
                    WHERE [RunnableTestCaseVariantValues].[TestCaseVariantValueID] NOT IN
                    (
                        SELECT [TestCaseVariantValues].[ID]
                        FROM [TestCaseVariantValues]
                    )");

			// ON DELETE SET NULL clears this reference on runnable values when the test case
			// variant value is deleted.
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey3321122441135]
                    FOREIGN KEY ([TestCaseVariantValueID])
                    REFERENCES [TestCaseVariantValues] ([ID]) ON DELETE SET NULL");	
		}

		// Same orphan clearing for the test variant value reference, but this key uses NO ACTION,
		// so deleting a still-referenced test variant value is rejected.
		if (!_project.DataQuerier.ContainsConstraint("RunnableTestCaseVariantValues", "ForeignKey2320092592383"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseVariantValues]
                    SET [RunnableTestCaseVariantValues].[TestVariantValueID] = NULL
                    WHERE [RunnableTestCaseVariantValues].[TestVariantValueID] NOT IN
                    (
                        SELECT [TestVariantValues].[ID]
                        FROM [TestVariantValues]
                    )");

			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey2320092592383]
                    FOREIGN KEY ([TestVariantValueID])
                    REFERENCES [TestVariantValues] ([ID]) ON DELETE NO ACTION");
		}
		return true;
	}

/// <summary>
/// Upgrades the database to version 075.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion075()
	{
		// Runnable variant values pointing at missing runnable variants are detached before the NO
		// ACTION key is added.
		if (!_project.DataQuerier.ContainsConstraint("[RunnableTestCaseVariantValues]", "[ForeignKey23211224461]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseVariantValues]
                    SET [RunnableTestCaseVariantValues].[RunnableTestCaseVariantID] = NULL
                    WHERE [RunnableTestCaseVariantValues].[RunnableTestCaseVariantID] NOT IN
                    (
                        SELECT [RunnableTestCaseVariants].[ID]
                        FROM [RunnableTestCaseVariants]
                    )");

			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey23211224461]
                    FOREIGN KEY ([RunnableTestCaseVariantID])
                    REFERENCES [RunnableTestCaseVariants] ([ID]) ON DELETE NO ACTION");
		}
		return true;
	}

/// <summary>
/// Upgrades the database to version 076.
/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion076()
	{
		// Unlike the other steps, these three statements run without a guard, so every run makes
		// the three reference columns nullable again.
		_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                ALTER COLUMN [TestSuitID] int NULL");

		_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                ALTER COLUMN [TestCaseID] int NULL");

		_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                ALTER COLUMN [TestCaseVariantID] int NULL");

		return true;
	}

/// <summary>
/// Upgrades the database to version 077.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion077()
	{
		// Existing containers get NULL for IsActive, since no default or update is applied.
		if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", "[IsActive]"))
		{
			_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
                    ADD [IsActive] BIT");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 078.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion078()
	{
		// The six typed value columns are checked one by one, so a partly upgraded table gets only
		// the columns it is missing. DECIMAL(18,10) keeps 10 digits after the point and 8 before
		// it.
		if (!_project.DataQuerier.ContainsTableColumn(@"[PersistentCache]", @"[ValueString]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[PersistentCache]
                    ADD [ValueString] NVARCHAR (255)");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[PersistentCache]", @"[ValueInteger]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[PersistentCache]
                    ADD [ValueInteger] INT");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[PersistentCache]", @"[ValueLong]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[PersistentCache]
                    ADD [ValueLong] BIGINT");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[PersistentCache]", @"[ValueDecimal]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[PersistentCache]
                    ADD [ValueDecimal] DECIMAL (18,10)");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[PersistentCache]", @"[ValueBoolean]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[PersistentCache]
                    ADD [ValueBoolean] BIT");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[PersistentCache]", @"[ValueDateTime]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[PersistentCache]
                    ADD [ValueDateTime] DATETIME");
		}

		return true;
	}

/// <summary>
/// Upgrades the database to version 079.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion079()
	{
		// Six container columns are added independently. The BIT columns get no default and no
		// UPDATE, unlike step 066, so existing rows hold NULL in them.
		if (!_project.DataQuerier.ContainsTableColumn(@"[TestContainers]", @"[IsArchive]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestContainers]
                    ADD [IsArchive] BIT");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[TestContainers]", @"[IsPackage]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestContainers]
                    ADD [IsPackage] BIT");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[TestContainers]", @"[EnableBatchFinishTestCases]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestContainers]
                    ADD [EnableBatchFinishTestCases] BIT");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[TestContainers]", @"[EnableInlineFinishTestCases]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestContainers]
                    ADD [EnableInlineFinishTestCases] BIT");
		}

		if (!_project.DataQuerier.ContainsTableColumn(@"[TestContainers]", @"[DisplayOptionalWebViewColumns]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestContainers]
                    ADD [DisplayOptionalWebViewColumns] BIT");
		}

		// The column list is a single NVARCHAR(500) value, not a separate table.
		if (!_project.DataQuerier.ContainsTableColumn(@"[TestContainers]", @"[WebViewColumnsToDisplay]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestContainers]
                    ADD [WebViewColumnsToDisplay] NVARCHAR(500)");
		}
		return true;
	}

/// <summary>
/// Upgrades the database to version 080.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion080()
	{
		// Existing results get NULL for ShortName, since no value is written.
		if (!_project.DataQuerier.ContainsTableColumn(@"[TestResults]", @"[ShortName]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[TestResults]
                    ADD [ShortName] NVARCHAR(200)");
		}
		return true;
	}

/// <summary>
/// Upgrades the database to version 081.
/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	private object performUpdateToVersion081()
	{
		// The ChangeLog table is created only when missing. Its primary key is added in a second
		// statement, and the old and new XML texts use ntext columns.
		if (!_project.DataQuerier.ContainsTable(@"[ChangeLog]"))
		{
			_project.DataQuerier.ExecuteNonQuery(
				@"CREATE TABLE [dbo].[ChangeLog]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [DateOfOperation] [datetime] NULL,
                        [UserSamName] [nvarchar](300) NULL,
                        [OperationType] [nvarchar](20) NULL,
                        [TableID] [int] NULL,
                        [TableName] [nvarchar](300) NULL,
                        [Remarks] [nvarchar] (MAX) NULL,
                        [OldXmlText] [ntext] NULL,
                        [NewXmlText] [ntext] NULL
                    )");

			_project.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [dbo].[ChangeLog]
                    ADD CONSTRAINT [Primary Key 122828739] PRIMARY KEY ([ID])");
		}
		// Like step 080 and the others, this step reports true whether it changed anything or
		// found the table already there.
		return true;
	}
}
