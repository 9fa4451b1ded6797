/*
 * Upgrade steps for versions 39 to 58 of a project database, each a private method that returns
 * boxed true and sends all its SQL through the shared _project.DataQuerier. Most steps first check
 * for a column, index, table or constraint and run their DDL only when it is absent, so running a
 * step again issues none of what it already applied. Several steps call other version steps
 * directly: 044 re-runs 042, and 050 runs 055; these extra calls rely on those existence checks.
 * After changing the schema, some steps load objects through the project's managers, recompute
 * derived columns such as ParentHierarchyIDs or VariantValueIDs and store them, so the new columns
 * must already exist by then.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using System.Reflection;

using VistaDB.DDA;

using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Tools;

using VelbeLio;

using ZetaShortPaths;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    /// <summary>
    /// Used to convert an older ZETA!Test project to new database formats or features.
    /// </summary>
    public sealed partial class ProjectUpgradeConverter : IDisposable
    {
        /// <summary>
        /// Adds a ParentHierarchyIDs NVARCHAR(300) column to six tables where it is missing. Then,
        /// only if at least one column was added, it recomputes the value for every object in all
        /// six hierarchies. Example: if only TestRuns lacked the column, the flag becomes true and
        /// test plans, containers, environments and the rest are all recalculated, not just test
        /// runs.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion039()
        {
            // Stays false when all six columns already exist, so a rerun skips the walk over every
            // object.
            bool hierarchyIdsProcessed = false;

            // Each table is checked on its own, so a database where only some tables have the
            // column gets ALTER statements for the missing ones only.
            if (!_project.DataQuerier.ContainsTableColumn("[TestPlans]", "[ParentHierarchyIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestPlans]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
                hierarchyIdsProcessed = true;
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestContainers]", "[ParentHierarchyIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestContainers]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
                hierarchyIdsProcessed = true;
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestEnvironments]", "[ParentHierarchyIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestEnvironments]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
                hierarchyIdsProcessed = true;
            }

            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[ParentHierarchyIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
                hierarchyIdsProcessed = true;
            }

            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[ParentHierarchyIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
                hierarchyIdsProcessed = true;
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[ParentHierarchyIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestRuns]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
                hierarchyIdsProcessed = true;
            }

            // Runs after all the column additions and before any object is loaded through the
            // managers below, so whatever it changes is in place when the objects are read.
            performUpdateToVersion161();

            // The recalculation writes into the columns added above, so it has to come after all
            // six ALTER statements. Each loop calls RecalculateParentHierarchyIDs through the
            // IHierarchy interface.
            if (hierarchyIdsProcessed)
            {
                foreach (var t in _project.TestPlanManager.GetAllTestPlansDeepFlat())
                {
                    ((IHierarchy)t).RecalculateParentHierarchyIDs();
                }
                foreach (var t in _project.TestContainerManager.GetAllTestContainersDeepFlat())
                {
                    ((IHierarchy)t).RecalculateParentHierarchyIDs();
                }
                foreach (var t in _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat())
                {
                    ((IHierarchy)t).RecalculateParentHierarchyIDs();
                }
                // These three loops cover the planned test cases, planned test units and test
                // runs, all reached through TestRunManager.
                foreach (var t in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
                {
                    ((IHierarchy)t).RecalculateParentHierarchyIDs();
                }
                foreach (var t in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
                {
                    ((IHierarchy)t).RecalculateParentHierarchyIDs();
                }
                foreach (var t in _project.TestRunManager.GetAllTestRunsDeepFlat())
                {
                    ((IHierarchy)t).RecalculateParentHierarchyIDs();
                }
            }

            // Every path returns boxed true. An exception from any statement is not caught here
            // and leaves the rest of this step unrun.
            return true;
        }

        /// <summary>
        /// Adds three indexes on PersistentCache and two on Attachments. Each index is checked by
        /// table and index name, so existing ones are left alone and only the missing ones are
        /// created.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion040()
        {
            // 40: Add PersistentCache-Index
            if (!_project.DataQuerier.ContainsIndex("[PersistentCache]", "[IX_PersistentCache_01]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_PersistentCache_01]
                    ON [PersistentCache]
                    ([ObjectID], [ObjectType])");
            }
            if (!_project.DataQuerier.ContainsIndex("[PersistentCache]", "[IX_PersistentCache_02]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_PersistentCache_02]
                    ON [PersistentCache]
                    ([ObjectID])");
            }
            // This index has the same leading columns as IX_PersistentCache_01 plus Name, for
            // lookups by object and name together.
            if (!_project.DataQuerier.ContainsIndex("[PersistentCache]", "[IX_PersistentCache_03]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_PersistentCache_03]
                    ON [PersistentCache]
                    ([ObjectID], [ObjectType], [Name])");
            }
            if (!_project.DataQuerier.ContainsIndex("[Attachments]", "[IX_Attachments_01]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_Attachments_01]
                    ON [Attachments]
                    ([ObjectID], [ObjectType])");
            }
            if (!_project.DataQuerier.ContainsIndex("[Attachments]", "[IX_Attachments_02]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_Attachments_02]
                    ON [Attachments]
                    ([UserReadableName])");
            }
            return true;
        }

        /// <summary>
        /// Creates the Attributes table with its key and identity, adds two indexes and then the
        /// change protocol fields.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion041()
        {
            // 41: Create table for attributes and upgrade history.

            if (!_project.DataQuerier.ContainsTable("[Attributes]"))
            {
                // Create table for "Attributes" which store value fields in owned objects.
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[Attributes]
                    (
                        [ID] INTEGER NOT NULL,
                        [ObjectID] INTEGER,
                        [ObjectType] NVARCHAR(250),
                        [Name] NVARCHAR(300),
                        [Value] NTEXT,
                        [Entail] BIT,
                        [UICategoryName] NVARCHAR(300)
                    )");
                // The primary key goes on the NOT NULL ID column right after the table is created.
                // Only after that is ID made an identity that starts at 1 and steps by 1. All
                // three statements run together, and only when the table was absent.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[Attributes]
                    ADD
                    CONSTRAINT [Primary Key 457348957] PRIMARY KEY ([ID])");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[Attributes]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
            }
            // The index checks sit outside the table check, so a table that existed without these
            // indexes still gets them.
            if (!_project.DataQuerier.ContainsIndex("[Attributes]", "[IX_Attributes_01]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_Attributes_01]
                    ON [Attributes]
                    ([ObjectID], [ObjectType])");
            }
            if (!_project.DataQuerier.ContainsIndex("[Attributes]", "[IX_Attributes_02]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_Attributes_02]
                    ON [Attributes]
                    ([Name])");
            }
            // Called on every run, whether or not the table was just created, with the same
            // bracketed table name used by the checks above.
            checkAddChangeProtocolFields("[Attributes]");

            return true;
        }

        /// <summary>
        /// Creates AttributeStyles and AttributeStyleFields, then links Attributes rows to a style
        /// field. The order matters: each foreign key names a table created earlier in this method.
        /// The last block alters Attributes, which the version 41 step creates.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion042()
        {
            // 42: Create table for attribute styles

            if (!_project.DataQuerier.ContainsTable("[AttributeStyles]"))
            {
                // Create table for "AttributeStyles" which store value fields in owned objects.
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[AttributeStyles]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [Name] NVARCHAR (300) NOT NULL,
                        [UICategoryName] NVARCHAR (300),
                        [Description] NTEXT
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[AttributeStyles]
                    ADD CONSTRAINT [Primary Key 472398472398] PRIMARY KEY ([ID])");
            }

            if (!_project.DataQuerier.ContainsTable("[AttributeStyleFields]"))
            {
                // Create table for "AttributeStyleFields" which store value fields in owned objects.
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[AttributeStyleFields]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [AttributeStyleID] INT NOT NULL,
                        [Name] NVARCHAR (300) NOT NULL,
                        [OrderPosition] INT NOT NULL,
                        [FieldType] NVARCHAR (50) NOT NULL
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[AttributeStyleFields]
                    ADD CONSTRAINT [Primary Key 887348246238] PRIMARY KEY ([ID])");
                // Deleting or renumbering a style cascades to its fields, so no field row is left
                // pointing at a missing style.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[AttributeStyleFields]
                    ADD
                    CONSTRAINT [ForeignKey208932748723] FOREIGN KEY ([AttributeStyleID])
                    REFERENCES [AttributeStyles] ([ID]) ON UPDATE CASCADE ON DELETE CASCADE");
            }

            // Only the column is checked, so the foreign key below is added together with the
            // column and never on its own.
            if (!_project.DataQuerier.ContainsTableColumn("[Attributes]", "[AttributeStyleFieldID]"))
            {
                // Add Foreign key to table "AttributeStyles" if table exists and column does not exist already:
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[Attributes]
                    ADD [AttributeStyleFieldID] INTEGER");
                // SET NULL keeps attribute rows when their style field is deleted; the attribute
                // only loses its link.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[Attributes]
                    ADD
                    CONSTRAINT [ForeignKey93849347523] FOREIGN KEY ([AttributeStyleFieldID])
                    REFERENCES [AttributeStyleFields] ([ID]) ON UPDATE CASCADE ON DELETE SET NULL");
            }

            return true;
        }

        /// <summary>
        /// Keeps only the highest-ID history row for each runnable test case and deletes the rest.
        /// Rows arrive ordered by RunnableTestCaseID ascending and, within each test case, by ID
        /// descending, so the first row of every group holds the highest ID.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion043()
        {
            // 43: remove some historical result items.
            var previousData = _project.DataQuerier.ExecuteTable(
                @"SELECT *
                    FROM [RunnableTestCasesHistory]
                    ORDER BY [RunnableTestCaseID] ASC, [ID] DESC");
            // A null result skips the whole cleanup.
            if (previousData != null)
            {
                // Holds the IDs to keep as strings, which are later joined into a literal IN list.
                var stayIDs = new List<string>();
                // The starting value -1 makes the first row read count as the start of a new
                // group.
                var runnableTestCaseID = -1;
                foreach (var row in previousData.AsEnumerable())
                {
                    int currentRunnableTestCaseID;
                    DBHelper.ReadField(out currentRunnableTestCaseID, row["RunnableTestCaseID"]);
                    // Worked example with (test case, ID) rows (5,12), (5,9), (7,20), (7,3): only
                    // the first row after a change of test case is kept. That keeps 12 and 20; 9
                    // and 3 are deleted.
                    if (currentRunnableTestCaseID != runnableTestCaseID)
                    {
                        int id;
                        DBHelper.ReadField(out id, row["ID"]);
                        // Invariant culture keeps the number text free of culture-specific
                        // formatting inside the SQL.
                        stayIDs.Add(id.ToString(CultureInfo.InvariantCulture));
                    }

                    // Updated on every row, so each comparison is with the test case of the
                    // previous row.
                    runnableTestCaseID = currentRunnableTestCaseID;
                }
                // With no rows the IN list would be empty, which is not valid SQL, and there would
                // be nothing to delete anyway.
                if (stayIDs.Count > 0)
                {
                    _project.DataQuerier.ExecuteNonQuery(
@"DELETE FROM [RunnableTestCasesHistory]
                            WHERE NOT ([ID] IN (" + string.Join(",", stayIDs.ToArray()) + "))");
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the version 42 step again. Its table and column checks make this second pass add
        /// only what is still missing.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion044()
        {
            // 44: Update to table "AttributeStyles"
            performUpdateToVersion042();
            return true;
        }

        /// <summary>
        /// Creates TestVariants and then TestVariantValues. The values table references the
        /// variants table, so the variants table has to exist first.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion045()
        {
            // 45: Create table for test variant system

            if (!_project.DataQuerier.ContainsTable("[TestVariants]"))
            {
                // Create table for "TestVariants" which store value combinations in owned objects.
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[TestVariants]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [Name] NVARCHAR (300) NOT NULL,
                        [Description] NTEXT,
                        [OrderPosition] INTEGER
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestVariants]
                    ADD CONSTRAINT [Primary Key 972346232] PRIMARY KEY ([ID])");
            }

            if (!_project.DataQuerier.ContainsTable("[TestVariantValues]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[TestVariantValues]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [TestVariantID] INT,
                        [Name] NVARCHAR (300) NOT NULL,
                        [OrderPosition] INT
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestVariantValues]
                    ADD CONSTRAINT [Primary Key 223526435444] PRIMARY KEY ([ID])");
                // Deleting a variant cascades to its values. No ON UPDATE rule is given, unlike
                // the AttributeStyleFields key.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey98871564]
                    FOREIGN KEY ([TestVariantID])
                    REFERENCES [TestVariants] ([ID]) ON DELETE CASCADE");
            }

            return true;
        }

        /// <summary>
        /// Creates presets and their value rows. Each preset value links a preset to a
        /// TestVariantValues row, which the version 45 step creates.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion046()
        {
            // 46: Create table for test variant presets system

            if (!_project.DataQuerier.ContainsTable("[TestVariantPresets]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[TestVariantPresets]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [Name] NVARCHAR (300) NOT NULL,
                        [UICategoryName] NVARCHAR (300)
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestVariantPresets]
                    ADD CONSTRAINT [Primary Key 121893549] PRIMARY KEY ([ID])");
            }

            if (!_project.DataQuerier.ContainsTable("[TestVariantPresetValues]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[TestVariantPresetValues]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [GroupNumber] INT,
                        [TestVariantPresetID] INT,
                        [TestVariantValueID] INT
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestVariantPresetValues]
                    ADD CONSTRAINT [Primary Key 2235269897644] PRIMARY KEY ([ID])");
                // Both keys cascade on delete: removing either the preset or the referenced
                // variant value also removes the preset value row.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestVariantPresetValues]
                    ADD
                    CONSTRAINT [ForeignKey23264524]
                    FOREIGN KEY ([TestVariantPresetID])
                    REFERENCES [TestVariantPresets] ([ID]) ON DELETE CASCADE");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestVariantPresetValues]
                    ADD
                    CONSTRAINT [ForeignKey23200924]
                    FOREIGN KEY ([TestVariantValueID])
                    REFERENCES [TestVariantValues] ([ID]) ON DELETE CASCADE");
            }

            return true;
        }

        /// <summary>
        /// Creates TestCaseVariants and the table that links each test case variant to variant
        /// values. TestCaseID gets no foreign key here.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion047()
        {
            // 47: Create table for test case variant system

            if (!_project.DataQuerier.ContainsTable("[TestCaseVariants]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[TestCaseVariants]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [TestCaseID] INT,
                        [TestStepsDescription] NTEXT,
                        [PrerequisitesDescription] NTEXT,
                        [ExpectedResultsDescription] NTEXT
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCaseVariants]
                    ADD CONSTRAINT [Primary Key 8710363348] PRIMARY KEY ([ID])");
            }

            if (!_project.DataQuerier.ContainsTable("[TestCaseVariantValues]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[TestCaseVariantValues]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [TestCaseVariantID] INT,
                        [TestVariantValueID] INT
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCaseVariantValues]
                    ADD CONSTRAINT [Primary Key 191834783423] PRIMARY KEY ([ID])");
                // Deleting either the test case variant or the variant value cascades to the link
                // rows.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey232112244]
                    FOREIGN KEY ([TestCaseVariantID])
                    REFERENCES [TestCaseVariants] ([ID]) ON DELETE CASCADE");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey23200925]
                    FOREIGN KEY ([TestVariantValueID])
                    REFERENCES [TestVariantValues] ([ID]) ON DELETE CASCADE");
            }

            return true;
        }

        /// <summary>
        /// Creates the runnable versions of the test case variant tables, with a different delete
        /// rule per key. A TestCaseVariants row cascades to its runnable variants, and a runnable
        /// variant cascades to its values. A TestCaseVariantValues row is set to NULL where it is
        /// referenced. RunnableTestCases and TestVariantValues use NO ACTION.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion048()
        {
            // 48: Create table for runnable test case variant system

            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseVariants]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[RunnableTestCaseVariants]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [RunnableTestCaseID] INT,
                        [TestCaseVariantID] INT,
                        [TestCaseTestStepsDescription] NTEXT,
                        [TestCasePrerequisitesDescription] NTEXT,
                        [TestCaseExpectedResultsDescription] NTEXT
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD CONSTRAINT [Primary Key 87199363348] PRIMARY KEY ([ID])");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD
                    CONSTRAINT [ForeignKey232989972244]
                    FOREIGN KEY ([TestCaseVariantID])
                    REFERENCES [TestCaseVariants] ([ID]) ON DELETE CASCADE");
                // With NO ACTION, deleting a RunnableTestCases row fails while a variant still
                // references it. The version 58 step adds this same constraint when it is absent.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD
                    CONSTRAINT [ForeignKey02387416394]
                    FOREIGN KEY ([RunnableTestCaseID])
                    REFERENCES [RunnableTestCases] ([ID]) ON DELETE NO ACTION");
            }

            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseVariantValues]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[RunnableTestCaseVariantValues]
                    (
                        [ID] INT NOT NULL IDENTITY (1, 1),
                        [RunnableTestCaseVariantID] INT,
                        [TestCaseVariantValueID] INT,
                        [TestVariantValueID] INT
                    )");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
                    ADD CONSTRAINT [Primary Key 3391834783423] PRIMARY KEY ([ID])");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey23211224461]
                    FOREIGN KEY ([RunnableTestCaseVariantID])
                    REFERENCES [RunnableTestCaseVariants] ([ID]) ON DELETE CASCADE");
                // SET NULL keeps the runnable value row when its source test case variant value is
                // deleted.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey3321122441135]
                    FOREIGN KEY ([TestCaseVariantValueID])
                    REFERENCES [TestCaseVariantValues] ([ID]) ON DELETE SET NULL");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseVariantValues]
                    ADD
                    CONSTRAINT [ForeignKey2320092592383]
                    FOREIGN KEY ([TestVariantValueID])
                    REFERENCES [TestVariantValues] ([ID]) ON DELETE NO ACTION");
            }

            return true;
        }

        /// <summary>
        /// Renames the history table to RunnableTestCaseResultItems. The check uses the new name,
        /// so after the rename a rerun does nothing. The version 43 step queries the old name, so
        /// it has to run before this one.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion049()
        {
            // 49: Rename table RunnableTestCasesHistory into RunnableTestCaseResultItems.

            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseResultItems]"))
            {
                renameTable("RunnableTestCasesHistory", "RunnableTestCaseResultItems");
            }

            return true;
        }

        /// <summary>
        /// Adds a variant link to result items and ParentHierarchyIDs to runnable test case
        /// variants, then recomputes that column for planned test case variants. The version 55
        /// step runs first, so OrderPosition exists on RunnableTestCaseVariants before any variant
        /// objects are loaded.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion050()
        {
            // 50: Add variants fields to "RunnableTestCaseResultItems", which point to runnable test case variants.

            performUpdateToVersion055();
            performUpdateToVersion082();

            // The table altered here is the one renamed by the version 49 step. The referenced
            // table comes from the version 48 step.
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[RunnableTestCaseVariantID]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseResultItems]
                    ADD [RunnableTestCaseVariantID] INT");
                // Deleting a runnable variant keeps the result item and clears its link.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseResultItems]
                    ADD
                    CONSTRAINT [ForeignKey34835628]
                    FOREIGN KEY ([RunnableTestCaseVariantID])
                    REFERENCES [RunnableTestCaseVariants] ([ID]) ON DELETE SET NULL");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[ParentHierarchyIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD [ParentHierarchyIDs] NVARCHAR(300)");
            }
            // Runs after both column additions and before the manager loads the variants.
            performUpdateToVersion161();
            // Unlike the version 39 step, this loop does not depend on whether the column was just
            // added, so each run recalculates every planned test case variant.
            foreach (var testCaseVariant in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
            {
                ((IHierarchy)testCaseVariant).RecalculateParentHierarchyIDs();
            }

            return true;
        }

        /// <summary>
        /// Adds IsBold and IsItalic to TestResults with separate checks, so a table that already
        /// has one flag gets only the other.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion051()
        {
            // 51: Add "IsBold" and "IsItalic" to table "TestResults".

            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsBold]"))
            {
                // Update (only) table "TestResults" to add style flags IsBold and IsItalic (which were formerly not available in older ZETA!Test versions):
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[TestResults]
                    ADD [IsBold] BIT");
            }
            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsItalic]"))
            {
                // Update (only) table "TestResults" to add style flags IsBold and IsItalic (which were formerly not available in older ZETA!Test versions):
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[TestResults]
                    ADD [IsItalic] BIT");
            }

            return true;
        }

        /// <summary>
        /// Adds VariantValueIDs to TestCaseVariants and fills it in for the existing rows.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion052()
        {
            // 52: Add 'VariantValueIDs' to TestCaseVariant.

            if (!_project.DataQuerier.ContainsTableColumn("[TestCaseVariants]", "[VariantValueIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[TestCaseVariants]
                    ADD [VariantValueIDs] NVARCHAR(300)");

                // Runs once the column exists and before any variant is loaded.
                performUpdateToVersion161();

                // Sits inside the column check, so a rerun finds the column and does not rewrite
                // every variant. Each variant recomputes its value and Store writes it back.
                foreach (var testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
                {
                    testCaseVariant.RecalculateVariantValueIDs();
                    testCaseVariant.Store();
                }
            }

            return true;
        }

        /// <summary>
        /// Adds IgnoreMyselfAsVariant BIT to RunnableTestCases and TestCases. The version 152 step
        /// runs before the columns are added and the version 103 step after them.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion053()
        {
            // 53: Add "IgnoreMyselfAsVariant" for test cases and runnable test cases.
            performUpdateToVersion152();

            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[IgnoreMyselfAsVariant]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [IgnoreMyselfAsVariant] BIT");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[IgnoreMyselfAsVariant]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[TestCases]
                    ADD [IgnoreMyselfAsVariant] BIT");
            }

            performUpdateToVersion103();

            return true;
        }

        /// <summary>
        /// Follows the version 52 step, applied to runnable test case variants loaded through
        /// TestRunManager. The recalculation and Store run only when the column was just added.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion054()
        {
            // 54: Add 'VariantValueIDs' to RunnableTestCaseVariant.

            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[VariantValueIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD [VariantValueIDs] NVARCHAR(300)");

                performUpdateToVersion161();

                foreach (var testCaseVariant in _project.TestRunManager.GetAllPlannedTestCaseVariants())
                {
                    testCaseVariant.RecalculateVariantValueIDs();
                    testCaseVariant.Store();
                }
            }

            return true;
        }

        /// <summary>
        /// Also called by the version 50 step before that step loads variants. The column check
        /// makes the second call do nothing.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion055()
        {
            // 55: Add Order positions to variants field in RunnableTestCaseVariants.
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[OrderPosition]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD [OrderPosition] INT");
            }
            return true;
        }

        /// <summary>
        /// Adds IsPrimary to RunnableTestCaseVariants and, in the same branch, gives every existing
        /// planned test case one primary variant. Because the creation sits inside the column
        /// check, a rerun does not add a second primary variant.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion056()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseVariants]", "[IsPrimary]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD [IsPrimary] BIT");

                // Add first variant to all PlannedTestCases system (else nothing will be shown in variant form):
                performUpdateToVersion161();
                foreach (var item in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
                {
                    var plannedTestCase = item;
                    // Null or empty entries are skipped, so they get neither a row lookup nor a
                    // variant.
                    if (DBObjectBase.IsNullOrEmpty(plannedTestCase)) // Possibly deleted-but-not-stored test plan (used only for variants i.e.)
                    {
                        continue;
                    }

                    // Reads the three description fields directly from the RunnableTestCases row,
                    // using a parameterized query on the planned test case ID.
                    var row = _project.DataQuerier.ExecuteRow(
                        @"SELECT *
                            FROM [RunnableTestCases]
                            WHERE [ID]=@ID", _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter("@ID", plannedTestCase.ID)));
                    // The new variant belongs to this planned test case, is first in order at
                    // position 0, is marked primary and carries copies of the three descriptions
                    // read above. Store then persists it.
                    var plannedTestCaseVariant = _project.TestRunManager.CreateNewPlannedTestCaseVariant();
                    plannedTestCaseVariant.PlannedTestCase = plannedTestCase;
                    ((IOrderPosition)plannedTestCaseVariant).OrderPosition = 0;
                    plannedTestCaseVariant.IsPrimary = true;
                    plannedTestCaseVariant.TestCaseExpectedResultsDescription = DBHelper.ReadFieldString(row["TestCaseExpectedResultsDescription"]);
                    plannedTestCaseVariant.TestCasePrerequisitesDescription = DBHelper.ReadFieldString(row["TestCasePrerequisitesDescription"]);
                    plannedTestCaseVariant.TestCaseTestStepsDescription = DBHelper.ReadFieldString(row["TestCaseTestStepsDescription"]);
                    plannedTestCaseVariant.Store();
                }
            }

            return true;
        }

        /// <summary>
        /// Links a test run to the last performed runnable variant and adds ValidFrom and ValidTo
        /// DATETIME columns, each behind its own column check.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion057()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[LastPerformedRunnableTestCaseVariantID]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE[dbo]. [TestRuns]
                    ADD [LastPerformedRunnableTestCaseVariantID] INT");
                // No ON DELETE rule is given for this key, unlike the other foreign keys in this
                // file.
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[TestRuns]
                    ADD
                    CONSTRAINT [ForeignKey9127429144411218]
                    FOREIGN KEY ([LastPerformedRunnableTestCaseVariantID])
                    REFERENCES [RunnableTestCaseVariants] ([ID])");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[ValidFrom]"))
            {
                // Create table column:
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[TestRuns]
                    ADD [ValidFrom] DATETIME");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[ValidTo]"))
            {
                // Create table column:
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[TestRuns]
                    ADD [ValidTo] DATETIME");
            }

            return true;
        }

        /// <summary>
        /// Adds ForeignKey02387416394 on RunnableTestCaseVariants only when the constraint is
        /// absent, with the same definition as in the version 48 step. If the constraint exists,
        /// nothing changes.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion058()
        {
            // OnDeleteAction for "ForeignKey02387416394" was wrong

            if (!_project.DataQuerier.ContainsConstraint("[RunnableTestCaseVariants]", "[ForeignKey02387416394]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
@"ALTER TABLE [dbo].[RunnableTestCaseVariants]
                    ADD
                    CONSTRAINT [ForeignKey02387416394]
                    FOREIGN KEY ([RunnableTestCaseID])
                    REFERENCES [RunnableTestCases] ([ID]) ON DELETE NO ACTION");
            }

            return true;
        }
    }
}
