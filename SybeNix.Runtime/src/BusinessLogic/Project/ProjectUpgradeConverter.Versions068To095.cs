/*
 * Schema upgrade steps that bring a project database from version 068 to version 095, each one a
 * private method that issues T-SQL through _project.DataQuerier. Many steps first check whether a
 * table, column, constraint or index exists and only then create or drop it, so running such a
 * step twice changes nothing. Step 068 moves data row by row: the old group numbers of preset
 * values become rows of a new group table, and only then are the old columns dropped. Several
 * steps rerun another step's method (050, 051, 057, 076, 082, 108) instead of repeating its SQL.
 * Step 082 also recalculates order positions through the project's managers while the dependency
 * manager is switched off.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Features;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.UnderConstructionSupport;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Settings;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.ToolSupportObjects.Searching;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;

#endregion

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public sealed partial class ProjectUpgradeConverter : IDisposable
    {
        /// <summary>
        /// Step 068 replaces the GroupNumber and TestVariantPresetID columns of preset values with
        /// a link to a new TestVariantPresetValueGroups row, and moves the primary-group flag from
        /// the preset onto the group. The order matters: the group table must exist before values
        /// can point at it, and the old columns are read before they are dropped at the end.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion068()
        {
            // The group table is created only when it is missing. Because of ON DELETE CASCADE,
            // deleting a preset also deletes its groups.
            if (!_project.DataQuerier.ContainsTable("[TestVariantPresetValueGroups]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[TestVariantPresetValueGroups]
					(
						[ID] INT NOT NULL IDENTITY (1, 1),
						[TestVariantPresetID] INT,
						[IsPrimary] BIT
					)");

                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresetValueGroups]
					ADD CONSTRAINT [Primary Key 1740348731] PRIMARY KEY ([ID])");

                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresetValueGroups]
					ADD
					CONSTRAINT [ForeignKey23212242244] 
					FOREIGN KEY ([TestVariantPresetID]) 
					REFERENCES [TestVariantPresets] ([ID]) ON DELETE CASCADE");
            }

            // The whole data migration depends on the new column being absent. Once
            // TestVariantPresetValueGroupID exists, this block is skipped on later runs.
            if (!_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValues]", "[TestVariantPresetValueGroupID]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresetValues] 
					ADD [TestVariantPresetValueGroupID] INTEGER");

                // This reads every preset value while the old TestVariantPresetID and GroupNumber
                // columns still exist. The ORDER BY keeps each preset's rows together, but the
                // dictionary lookup below gives the same result in any order.
                DataTable tmpTable = _project.DataQuerier.ExecuteTable(@"SELECT *
					FROM [TestVariantPresetValues]
					ORDER BY [TestVariantPresetID], [GroupNumber]");
                // If no table comes back, no value gets a group ID, but the foreign key on the new
                // column is still added below.
                if (tmpTable != null)
                {
                    // This maps preset ID to a second map from old group number to new group ID,
                    // so each (preset, group number) pair yields exactly one group row. For
                    // example, preset 7 with values in groups 1, 1 and 2 gets two group rows. The
                    // same group number under two presets gives two separate groups.
                    Dictionary<int, Dictionary<int, int>> presetValueGroups = new Dictionary<int, Dictionary<int, int>>();
                    foreach (DataRow row in tmpTable.AsEnumerable())
                    {
                        int id, presetID, groupNumber;
                        DBHelper.ReadField(out id, row["ID"]);
                        DBHelper.ReadField(out presetID, row["TestVariantPresetID"]);
                        DBHelper.ReadField(out groupNumber, row["GroupNumber"]);

                        Dictionary<int, int> groups;
                        // The inner map for a preset is created the first time one of its values
                        // is seen.
                        if (!presetValueGroups.TryGetValue(presetID, out groups))
                        {
                            groups = new Dictionary<int, int>();
                            presetValueGroups[presetID] = groups;
                        }

                        int groupNr;
                        // A group row is inserted only the first time this preset and group number
                        // pair appears. Later values of the same pair reuse the cached ID.
                        if (!groups.TryGetValue(groupNumber, out groupNr))
                        {
                            // insert new group

                            using (IAdoNetUpdater newGroupUpdater = _project.DataQuerier.CreateUpdater())
                            {
                                // The updater is opened on the group table with a one-row query,
                                // and a new row is appended to it instead of editing the row that
                                // was read.
                                newGroupUpdater.Open(new DataCacheInformation("TestVariantPresetValueGroups"), @"SELECT TOP 1 * 
									FROM [TestVariantPresetValueGroups] ",
                                                           _project.DataQuerier.CreateParameterCollection());

                                DataRow newGroupRow = newGroupUpdater.AddNewRow();
                                newGroupRow["TestVariantPresetID"] = DBHelper.WriteField(presetID);
                                // A migrated group is primary when its number matches the
                                // preset's PrimaryGroupNumber, which is dropped below.
                                object primaryGroupNumber = _project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]")
                                    ? _project.DataQuerier.ExecuteValue(@"SELECT [PrimaryGroupNumber] FROM [TestVariantPresets] WHERE [ID]=@ID",
                                        _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter("@ID", presetID)))
                                    : null;
                                // IsPrimary is true only when the preset's PrimaryGroupNumber is
                                // present, is not DBNull and equals this group number. With
                                // PrimaryGroupNumber 2, group 2 becomes primary and group 1 does
                                // not. If the column has already been dropped, every new group
                                // gets false.
                                newGroupRow["IsPrimary"] = DBHelper.WriteField(primaryGroupNumber != null && !(primaryGroupNumber is DBNull) &&
                                    System.Convert.ToInt32(primaryGroupNumber) == groupNumber);
                                // groupNr is reset to 0 before it is passed by reference. The
                                // value it holds after Update is what gets cached and written into
                                // the value rows.
                                groupNr = 0;
                                newGroupUpdater.Update(ref groupNr, "TestVariantPresetValueGroups");
                            }

                            groups[groupNumber] = groupNr;
                        }

                        // Every value row, whether its group is new or cached, is reopened by its
                        // own ID and given the group ID held in groupNr.
                        using (IAdoNetUpdater updater = _project.DataQuerier.CreateUpdater())
                        {
                            updater.Open(new DataCacheInformation("TestVariantPresetValues"), @"SELECT * 
								FROM [TestVariantPresetValues] 
								WHERE [ID]=@ID",
                               _project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)_project.DataQuerier).CreateParameter("@ID", (object)id)));

                            DataRow row2 = updater.Row;
                            row2["TestVariantPresetValueGroupID"] = DBHelper.WriteField(groupNr);
                            updater.Update();
                        }
                    }
                }

                // The foreign key is added only after the rows have been assigned group IDs. With
                // ON DELETE NO ACTION, a group that values still reference cannot be deleted.
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresetValues]
					ADD
					CONSTRAINT [ForeignKey01197891] 
					FOREIGN KEY ([TestVariantPresetValueGroupID]) 
					REFERENCES [TestVariantPresetValueGroups] ([ID]) ON DELETE NO ACTION");
            }

            // [TestVariantPresets].[PrimaryGroupNumber]
            if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]"))
            {
                // PrimaryGroupNumber is dropped only here, after the loop above has read it for
                // each new group.
                _project.DataQuerier.DropTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]");
            }
            // /[TestVariantPresets].[PrimaryGroupNumber]

            //[ForeignKey23264524]
            if (_project.DataQuerier.ContainsConstraint(@"[TestVariantPresetValues]", "[ForeignKey23264524]"))
            {
                _project.DataQuerier.DropConstraint("[TestVariantPresetValues]", "[ForeignKey23264524]");
            }
            //[ForeignKey23264524]

            //[TestVariantPresetValues].[TestVariantPresetID]
            if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValues]", "[TestVariantPresetID]"))
            {
                // After this drop, a preset value reaches its preset only through its group row.
                _project.DataQuerier.DropTableColumn("[TestVariantPresetValues]", "[TestVariantPresetID]");
            }
            // /[TestVariantPresetValues].[TestVariantPresetID]

            // [TestVariantPresetValues].[GroupNumber]
            if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValues]", "[GroupNumber]"))
            {
                _project.DataQuerier.DropTableColumn("[TestVariantPresetValues]", "[GroupNumber]");
            }
            // /[TestVariantPresetValues].[GroupNumber]

            return true;
        }

        /// <summary>
        /// Step 069 repeats the drop of PrimaryGroupNumber for databases that still have the
        /// column. After step 068 has run, the check makes it a no-op.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion069()
        {
            // [TestVariantPresets].[PrimaryGroupNumber]
            if (_project.DataQuerier.ContainsTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]"))
            {
                _project.DataQuerier.DropTableColumn("[TestVariantPresets]", "[PrimaryGroupNumber]");
            }
            // /[TestVariantPresets].[PrimaryGroupNumber]

            return true;
        }

        /// <summary>
        /// Step 070 adds a nullable OrderPosition to groups, so groups that already exist get NULL.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion070()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestVariantPresetValueGroups]", @"[OrderPosition]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestVariantPresetValueGroups]
					ADD [OrderPosition] INTEGER");
            }

            return true;
        }

        /// <summary>
        /// Step 071 reruns the version 050 step, ignores its result and reports true.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion071()
        {
#pragma warning disable 612,618
            performUpdateToVersion050();
#pragma warning restore 612,618

            return true;
        }

        /// <summary>
        /// Step 072 reruns the version 051 step, ignores its result and reports true.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion072()
        {
#pragma warning disable 612,618
            performUpdateToVersion051();
#pragma warning restore 612,618

            return true;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion073()
        {
            // The change protocol fields are ensured on all eight variant-related tables, both the
            // design-time tables and the runnable ones.
            checkAddChangeProtocolFields("[TestCaseVariants]");
            checkAddChangeProtocolFields("[TestCaseVariantValues]");
            checkAddChangeProtocolFields("[RunnableTestCaseVariants]");
            checkAddChangeProtocolFields("[RunnableTestCaseVariantValues]");
            checkAddChangeProtocolFields("[TestVariantPresets]");
            checkAddChangeProtocolFields("[TestVariantPresetValues]");
            checkAddChangeProtocolFields("[TestVariants]");
            checkAddChangeProtocolFields("[TestVariantValues]");

            return true;
        }

        /// <summary>
        /// Step 074 adds two foreign keys from RunnableTestCaseVariantValues. Each key is added
        /// only if it is not already present, and the orphaned references are cleared first.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion074()
        {
            // dbo.RunnableTestCaseVariantsValues.TestCaseVariantValueID
            const string fkName1 = @"ForeignKey3321122441135";
            const string pkTable1 = @"[TestCaseVariantValues]";

            if (!_project.DataQuerier.ContainsConstraint(@"RunnableTestCaseVariantValues", fkName1))
            {
                // Adding a foreign key checks the existing rows, so any reference to a
                // TestCaseVariantValues ID that no longer exists is set to NULL first. For
                // example, a row pointing at ID 42 with no matching row becomes NULL. Rows already
                // NULL are not affected.
                _project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseVariantValues]
					SET [RunnableTestCaseVariantValues].[TestCaseVariantValueID] = NULL
					WHERE [RunnableTestCaseVariantValues].[TestCaseVariantValueID] NOT IN
					(
						SELECT " + pkTable1 + @".[ID]
						FROM " + pkTable1 + @"
					)");

                // With ON DELETE SET NULL, deleting a TestCaseVariantValues row later clears the
                // reference here instead of blocking the delete.
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
					ADD
					CONSTRAINT [" + fkName1 + @"] 
					FOREIGN KEY ([TestCaseVariantValueID]) 
					REFERENCES " + pkTable1 + @" ([ID]) ON DELETE SET NULL");
            }
            // /dbo.RunnableTestCaseVariantsValues.TestCaseVariantValueID

            // dbo.RunnableTestCaseVariantsValues.TestVariantValueID
            const string fkName2 = @"ForeignKey2320092592383";
            const string pkTable2 = @"[TestVariantValues]";

            if (!_project.DataQuerier.ContainsConstraint(@"RunnableTestCaseVariantValues", fkName2))
            {
                // This applies the same orphan cleanup to TestVariantValueID before its key is
                // added.
                _project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseVariantValues]
					SET [RunnableTestCaseVariantValues].[TestVariantValueID] = NULL
					WHERE [RunnableTestCaseVariantValues].[TestVariantValueID] NOT IN
					(
						SELECT " + pkTable2 + @".[ID]
						FROM " + pkTable2 + @"
					)");

                // Unlike the first key, this one uses ON DELETE NO ACTION, so a TestVariantValues
                // row that is still referenced cannot be deleted.
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
					ADD
					CONSTRAINT [" + fkName2 + @"] 
					FOREIGN KEY ([TestVariantValueID]) 
					REFERENCES " + pkTable2 + @" ([ID]) ON DELETE NO ACTION");
            }
            // /dbo.RunnableTestCaseVariantsValues.TestVariantValueID

            return true;
        }

        /// <summary>
        /// Step 075 applies the same clear-then-constrain pattern to RunnableTestCaseVariantID,
        /// with ON DELETE NO ACTION.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion075()
        {
            // dbo.RunnableTestCaseVariantsValues.RunnableTestCaseVariantID
            const string fkName = @"ForeignKey23211224461";
            const string pkTable = @"[RunnableTestCaseVariants]";

            if (!_project.DataQuerier.ContainsConstraint(@"[RunnableTestCaseVariantValues]", "[" + fkName + "]"))
            {
                // Any reference to a RunnableTestCaseVariants ID that no longer exists is set to
                // NULL so that the key below can be created.
                _project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCaseVariantValues]
					SET [RunnableTestCaseVariantValues].[RunnableTestCaseVariantID] = NULL
					WHERE [RunnableTestCaseVariantValues].[RunnableTestCaseVariantID] NOT IN
					(
						SELECT " + pkTable + @".[ID]
						FROM " + pkTable + @"
					)");

                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
					ADD
					CONSTRAINT [" + fkName + @"] 
					FOREIGN KEY ([RunnableTestCaseVariantID]) 
					REFERENCES " + pkTable + @" ([ID]) ON DELETE NO ACTION");
            }
            // /dbo.RunnableTestCaseVariantsValues.RunnableTestCaseVariantID

            return true;
        }

        /// <summary>
        /// Step 076 makes the source-ID columns of the runnable suite, case and variant tables
        /// nullable. There is no existence check, so each run reissues all three ALTERs. Step 089
        /// relies on this by calling it again.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion076()
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
				ALTER COLUMN [TestSuitID] int NULL");

            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
				ALTER COLUMN [TestCaseID] int NULL");

            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
				ALTER COLUMN [TestCaseVariantID] int NULL");

            return true;
        }

        /// <summary>
        /// Step 077 adds a nullable IsActive flag to TestContainers if it is missing.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion077()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", @"[IsActive]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
					ADD [IsActive] BIT");
            }

            return true;
        }

        /// <summary>
        /// Step 078 adds six typed value columns to PersistentCache. Each one is checked
        /// separately, so a table that already has some of them gets only the missing ones.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion078()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[PersistentCache]", @"[ValueString]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
					ADD [ValueString] NVARCHAR (255)");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[PersistentCache]", @"[ValueInteger]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
					ADD [ValueInteger] INT");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[PersistentCache]", @"[ValueLong]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
					ADD [ValueLong] BIGINT");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[PersistentCache]", @"[ValueDecimal]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
					ADD [ValueDecimal] DECIMAL (18,10)");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[PersistentCache]", @"[ValueBoolean]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
					ADD [ValueBoolean] BIT");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[PersistentCache]", @"[ValueDateTime]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
					ADD [ValueDateTime] DATETIME");
            }

            return true;
        }

        /// <summary>
        /// Step 079 adds six TestContainers columns, each guarded by its own existence check: five
        /// BIT flags and one NVARCHAR(500) column list.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion079()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", @"[IsArchive]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
					ADD [IsArchive] BIT");
            }
            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", @"[IsPackage]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
					ADD [IsPackage] BIT");
            }
            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", @"[EnableBatchFinishTestCases]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
					ADD [EnableBatchFinishTestCases] BIT");
            }
            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", @"[EnableInlineFinishTestCases]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
					ADD [EnableInlineFinishTestCases] BIT");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", @"[DisplayOptionalWebViewColumns]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
					ADD [DisplayOptionalWebViewColumns] BIT");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", @"[WebViewColumnsToDisplay]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
					ADD [WebViewColumnsToDisplay] NVARCHAR(500)");
            }

            return true;
        }

        /// <summary>
        /// Step 080 adds a ShortName column to TestResults if it is missing.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion080()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", @"[ShortName]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
					ADD [ShortName] NVARCHAR(200)");
            }

            return true;
        }

        /// <summary>
        /// Step 081 creates the ChangeLog table with an identity ID as its primary key. Step 088
        /// later adds a UniqueID column to this table, so it must exist by then.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion081()
        {
            if (!_project.DataQuerier.ContainsTable("[ChangeLog]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[ChangeLog]
					(
						[ID] INT NOT NULL IDENTITY (1, 1),
						[DateOfOperation] [datetime] NULL,
						[UserSamName] [nvarchar](300) NULL,
						[OperationType] [nvarchar](20) NULL,
						[TableID] [int] NULL,
						[TableName] [nvarchar](300) NULL,
						[OldXmlText] [ntext] NULL,
						[NewXmlText] [ntext] NULL
					)");

                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ChangeLog]
					ADD CONSTRAINT [Primary Key 122828739] PRIMARY KEY ([ID])");
            }

            return true;
        }

        /// <summary>
        /// Step 082 reruns step 057, ensures the extended order-position columns exist, and then
        /// recalculates the parent and child hierarchy order positions of every planned and
        /// design-time test object.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion082()
        {
#pragma warning disable 612,618
            performUpdateToVersion057();
#pragma warning restore 612,618

            // The six hierarchy tables get their extended columns before any object below
            // recalculates its positions.
            checkAddOrderPositionExtendedColumns("[dbo].[TestSuits]");
            checkAddOrderPositionExtendedColumns("[dbo].[TestCases]");
            checkAddOrderPositionExtendedColumns("[dbo].[TestCaseVariants]");
            checkAddOrderPositionExtendedColumns("[dbo].[RunnableTestSuits]");
            checkAddOrderPositionExtendedColumns("[dbo].[RunnableTestCases]");
            checkAddOrderPositionExtendedColumns("[dbo].[RunnableTestCaseVariants]");

            // The dependency manager is disabled while positions are recalculated. The finally
            // block puts back the value it had before instead of forcing it on, even if a
            // recalculation throws.
            bool oldEnabled = _project.DependencyManager.IsEnabled;
            _project.DependencyManager.IsEnabled = false;
            try
            {
                // Each object kind is processed in its own pass: planned test cases, planned units
                // and planned variants, then test units, test cases and variants. Each object
                // recalculates its parent positions and then its child positions synchronously,
                // before the next object starts.
                foreach (PlannedTestCase plannedTestCase in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
                {
                    ((IOrderPositionExtended)plannedTestCase).RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                    ((IOrderPositionExtended)plannedTestCase).RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
                }

                foreach (PlannedTestUnit plannedTestUnit in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
                {
                    ((IOrderPositionExtended)plannedTestUnit).RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                    ((IOrderPositionExtended)plannedTestUnit).RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
                }

                foreach (PlannedTestCaseVariant plannedTestCaseVariant in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
                {
                    ((IOrderPositionExtended)plannedTestCaseVariant).RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                    ((IOrderPositionExtended)plannedTestCaseVariant).RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
                }

                foreach (TestUnit testUnit in _project.TestUnitManager.GetAllTestUnits())
                {
                    ((IOrderPositionExtended)testUnit).RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                    ((IOrderPositionExtended)testUnit).RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
                }

                foreach (TestCase testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
                {
                    ((IOrderPositionExtended)testCase).RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                    ((IOrderPositionExtended)testCase).RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
                }

                foreach (TestCaseVariant testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
                {
                    ((IOrderPositionExtended)testCaseVariant).RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                    ((IOrderPositionExtended)testCaseVariant).RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
                }
            }
            finally
            {
                _project.DependencyManager.IsEnabled = oldEnabled;
            }

            return true;
        }

        /// <summary>
        /// Step 083 reruns the whole of step 082, including all the order-position recalculation,
        /// and reports true.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion083()
        {
#pragma warning disable 612,618
            performUpdateToVersion082();
#pragma warning restore 612,618

            return true;
        }

        /// <summary>
        /// Step 084 turns Attributes.ID into an identity column only if it is not one already. The
        /// connection string is passed to both the check and the change.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion084()
        {
            if (!_project.DataQuerier.IsIdentityColumn(_project.ConnectionString, "Attributes", "ID"))
            {
                _project.DataQuerier.MakeIdentityColumn(_project.ConnectionString, "Attributes", "ID");
            }

            return true;
        }

        /// <summary>
        /// Step 085 adds a primary key on Attributes.ID only when containsPrimaryKey finds that the
        /// table has none.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion085()
        {
            if (!containsPrimaryKey("[Attributes]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Attributes]
					ADD
					CONSTRAINT [Primary Key 24358974389574389] PRIMARY KEY ([ID])");
            }

            return true;
        }

        /// <summary>
        /// Step 086 runs the version 108 step first and then adds a nullable UniqueID GUID column
        /// to Users if it is missing.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion086()
        {
#pragma warning disable 612,618
            performUpdateToVersion108();
#pragma warning restore 612,618

            if (!_project.DataQuerier.ContainsTableColumn("[Users]", "[UniqueID]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Users]
					ADD [UniqueID] UNIQUEIDENTIFIER");
            }

            return true;
        }

        /// <summary>
        /// Step 087 also runs the version 108 step first, then adds ImportConfigurationID GUID
        /// columns to Users and UserGroups, each one separately checked.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion087()
        {
#pragma warning disable 612,618
            performUpdateToVersion108();
#pragma warning restore 612,618

            if (!_project.DataQuerier.ContainsTableColumn("[Users]", "[ImportConfigurationID]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Users]
					ADD [ImportConfigurationID] UNIQUEIDENTIFIER");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[UserGroups]", "[ImportConfigurationID]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserGroups]
					ADD [ImportConfigurationID] UNIQUEIDENTIFIER");
            }

            return true;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion088()
        {
            // checkAddUniqueID is applied to 35 tables one after another. This list includes
            // ChangeLog, which step 081 creates, and TestVariantPresetValueGroups, which step 068
            // creates.
            checkAddUniqueID("[Attachments]");
            checkAddUniqueID("[Attributes]");
            checkAddUniqueID("[AttributeStyleFields]");
            checkAddUniqueID("[AttributeStyles]");
            checkAddUniqueID("[ConfiguredReportParameters]");
            checkAddUniqueID("[ConfiguredReports]");
            checkAddUniqueID("[KeepAlives]");
            checkAddUniqueID("[Locks]");
            checkAddUniqueID("[ObjectPermissions]");
            checkAddUniqueID("[PersistentCache]");
            checkAddUniqueID("[RunnableTestCaseResultItems]");
            checkAddUniqueID("[RunnableTestCases]");
            checkAddUniqueID("[RunnableTestCaseVariants]");
            checkAddUniqueID("[RunnableTestCaseVariantValues]");
            checkAddUniqueID("[RunnableTestSuits]");
            checkAddUniqueID("[Settings]");
            checkAddUniqueID("[TestCases]");
            checkAddUniqueID("[TestCaseVariants]");
            checkAddUniqueID("[TestCaseVariantValues]");
            checkAddUniqueID("[TestContainers]");
            checkAddUniqueID("[TestEnvironments]");
            checkAddUniqueID("[TestPlans]");
            checkAddUniqueID("[TestResults]");
            checkAddUniqueID("[TestRuns]");
            checkAddUniqueID("[TestSuits]");
            checkAddUniqueID("[TestVariantPresets]");
            checkAddUniqueID("[TestVariantPresetValueGroups]");
            checkAddUniqueID("[TestVariantPresetValues]");
            checkAddUniqueID("[TestVariants]");
            checkAddUniqueID("[TestVariantValues]");
            checkAddUniqueID("[UserGroups]");
            checkAddUniqueID("[UserNotifications]");
            checkAddUniqueID("[UserMemberships]");
            checkAddUniqueID("[Users]");
            checkAddUniqueID("[ChangeLog]");
            return true;
        }

        /// <summary>
        /// Step 089 reruns step 076, which again makes the three runnable source-ID columns
        /// nullable.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion089()
        {
#pragma warning disable 612,618
            performUpdateToVersion076();
#pragma warning restore 612,618

            return true;
        }

        /// <summary>
        /// Step 090 delegates to createIndexes. Like steps 092 to 095, it returns false where most
        /// steps return true.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion090()
        {
            createIndexes();

            return false;
        }

        /// <summary>
        /// Step 091 makes no schema change and only reports true.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion091()
        {
            return true;
        }

        /// <summary>
        /// Step 092 adds nonclustered indexes on ParentHierarchyIDs for RunnableTestCaseResultItems
        /// and RunnableTestCaseVariants, each only if an index of that name is not already there.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion092()
        {
            if (!_project.DataQuerier.ContainsIndex("[RunnableTestCaseResultItems]", @"[IX_RTCRI_43782564378]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCRI_43782564378] 
					ON [RunnableTestCaseResultItems] 
					([ParentHierarchyIDs])");
            }

            if (!_project.DataQuerier.ContainsIndex("[RunnableTestCaseVariants]", @"[IX_RTCV_489723489]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_489723489] 
					ON [RunnableTestCaseVariants] 
					([ParentHierarchyIDs])");
            }

            return false;
        }

        /// <summary>
        /// Step 093 indexes ParentHierarchyIDs on TestCases, TestSuits and TestCaseVariants. Each
        /// index is checked by name before it is created.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion093()
        {
            if (!_project.DataQuerier.ContainsIndex("[TestCases]", @"[IX_RTCV_472367843]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_472367843] 
					ON [TestCases] 
					([ParentHierarchyIDs])");
            }

            if (!_project.DataQuerier.ContainsIndex("[TestSuits]", @"[IX_RTCV_269438732]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_269438732] 
					ON [TestSuits] 
					([ParentHierarchyIDs])");
            }

            if (!_project.DataQuerier.ContainsIndex("[TestCaseVariants]", @"[IX_RTCV_23876723]"))
            {
                _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_23876723] 
					ON [TestCaseVariants] 
					([ParentHierarchyIDs])");
            }

            return false;
        }

        /// <summary>
        /// Step 094 runs createIndexes again and returns false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion094()
        {
            createIndexes();

            return false;
        }

        /// <summary>
        /// Step 095 runs createIndexes once more and returns false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion095()
        {
            createIndexes();

            return false;
        }
    }
}
