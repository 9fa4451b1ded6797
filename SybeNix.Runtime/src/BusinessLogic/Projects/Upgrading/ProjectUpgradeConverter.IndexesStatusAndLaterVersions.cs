// NOTE: Do not remove obfuscate annotations - used to prevent obfuscation of performUpdateToVersion.

using System;
using System.Data;
using System.Reflection;

using Microsoft.Data.SqlClient;

using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Data.VistaDB;
using SybeNix.Runtime.Properties;

using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    public sealed partial class ProjectUpgradeConverter : IDisposable
    {
        /// <summary>
        /// Runs the version 127 step and then the version 119 step before any index script. It then
        /// splits one of two resource scripts into statements with SplitSqlStatementsOnGO and sends
        /// them as a single batch through the project's querier.
        /// </summary>
        private void createIndexes()
        {
            performUpdateToVersion127();
            performUpdateToVersion119();

            // The script is chosen by the runtime type of the querier. An AdoNetVistaDBQuerier
            // gets the VistaDB index script, and any other querier gets the SQL Server script.
            if (_project.DataQuerier is AdoNetVistaDBQuerier)
                _project.DataQuerier.ExecuteNonQueryBatch(AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(Resources.Str_ProjectMoverIndexesVistaDB));
            else
                _project.DataQuerier.ExecuteNonQueryBatch(AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(Resources.Str_ProjectMoverIndexesSqlServer));
        }

        /// <summary>
        /// Builds a conversion controller around the current project and runs Convert once. The
        /// controller is not kept after the call.
        /// </summary>
        private void convertActiveDirectoryImportSettings()
        {
            var _controller = new ConvertOldUserImportConfigurationToNewUserImportConfigurationController(_project);
            _controller.Convert();
        }

        #region Helper methods
        /// <summary>
        /// Passes the fixed column name DescriptionRaw to checkAddMemoColumn. The table name goes
        /// in without brackets because checkAddMemoColumn adds them to the ALTER statement itself.
        /// </summary>
        private void checkAddDescriptionRawColumn(string tableName)
        {
            checkAddMemoColumn(tableName, "DescriptionRaw");
        }

        /// <summary>
        /// Adds a nullable column only when ContainsTableColumn reports it missing, so a second
        /// call for the same table and column does nothing. The names are checked without brackets,
        /// and the column type is written as the $(memo) token rather than a concrete SQL type.
        /// </summary>
        private void checkAddMemoColumn(string tableName, string columnName)
        {
            if (!_project.DataQuerier.ContainsTableColumn(tableName, columnName))
                _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [" + tableName + "]"
                                                        + " ADD [" + columnName + "] $(memo) NULL");
        }
        #endregion

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion187()
        {
            // Creates the ObjectComments table and its two indexes. Each statement has its own
            // existence check, so a rerun skips what is already there. A table that exists without
            // its indexes still gets them.
            IAdoNetQuerier querier = _project.DataQuerier;

            if (!querier.ContainsTable("[ObjectComments]"))
                querier.ExecuteNonQuery("CREATE TABLE [ObjectComments] ("
                    + "[ID] NVARCHAR(36) NOT NULL PRIMARY KEY,"
                    + "[ObjectKind] NVARCHAR(16) NOT NULL,"
                    + "[ObjectID] INTEGER NOT NULL,"
                    + "[AuthorID] INTEGER NOT NULL,"
                    + "[AuthorName] NVARCHAR(350) NOT NULL,"
                    + "[CreatedTicksUtc] BIGINT NOT NULL,"
                    + "[Markdown] NTEXT NULL,"
                    + "[ParentID] NVARCHAR(36) NULL,"
                    + "[State] INTEGER NOT NULL,"
                    + "[RequestHash] NVARCHAR(64) NOT NULL)");

            // Columns are ordered kind, object, creation ticks, ID. Comments for one object can
            // then be read by this index in creation order, with ID settling equal tick values.
            if (!querier.ContainsIndex("[ObjectComments]", "[IX_ObjectComments_Target]"))
                querier.ExecuteNonQuery("CREATE INDEX [IX_ObjectComments_Target] ON [ObjectComments] (" +
                    "[ObjectKind],[ObjectID],[CreatedTicksUtc],[ID])");

            if (!querier.ContainsIndex("[ObjectComments]", "[IX_ObjectComments_Parent]"))
                querier.ExecuteNonQuery("CREATE INDEX [IX_ObjectComments_Parent] ON [ObjectComments] (" +
                    "[ParentID])");

            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion199()
        {
            // Makes no schema change for this version and only returns false, like every other
            // version step here.
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion198()
        {
            // Adds the nullable PasswordSyncHistory column to Users, using the same $(memo) type
            // token as checkAddMemoColumn, unless the column already exists.
            IAdoNetQuerier querier = _project.DataQuerier;
            if (!querier.ContainsTableColumn("[Users]", "[PasswordSyncHistory]"))
                querier.ExecuteNonQuery("ALTER TABLE [dbo].[Users] ADD [PasswordSyncHistory] $(memo) NULL");
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion188()
        {
            // RunnableTestCaseID is the primary key here, so each runnable test case can hold at
            // most one assignment row.
            IAdoNetQuerier querier = _project.DataQuerier;
            if (!querier.ContainsTable("[RunnableTestCaseAssignments]"))
                querier.ExecuteNonQuery("CREATE TABLE [RunnableTestCaseAssignments] (" +
                    "[RunnableTestCaseID] INT NOT NULL PRIMARY KEY," +
                    "[AssignedUserID] INT NOT NULL," +
                    "[AssignedUtc] BIGINT NOT NULL," +
                    "[AssignedByUserID] INT NOT NULL)");

            // A foreign key has no ContainsIndex-style check, so its existence is counted from the
            // catalog. VistaDB reads its [database schema] table filtered by the type id and
            // constraint name used here, while SQL Server reads sys.foreign_keys by name.
            const string isVistaDBString = "SELECT COUNT(*) FROM [database schema] WHERE [typeid]=7 AND [name]='FK_RunnableTestCaseAssignment_Case'";
            const string isSqlServerString = "SELECT COUNT(*) FROM sys.foreign_keys WHERE [name]='FK_RunnableTestCaseAssignment_Case'";
            // The count comes back as an object and is converted to int. Any value above zero
            // means the constraint already exists and the ALTER is skipped.
            bool alreadyHasForeignKey = Convert.ToInt32(querier.ExecuteValue(
                querier.ConnectionString.IsVistaDB() ? isVistaDBString : isSqlServerString)) > 0;
            // With ON DELETE CASCADE, deleting a row from RunnableTestCases removes the assignment
            // that points at it.
            if (!alreadyHasForeignKey)
                querier.ExecuteNonQuery("ALTER TABLE [RunnableTestCaseAssignments] " +
                    "ADD CONSTRAINT [FK_RunnableTestCaseAssignment_Case] " +
                    "FOREIGN KEY ([RunnableTestCaseID]) " +
                    "REFERENCES [RunnableTestCases] ([ID]) ON DELETE CASCADE");

            // Leading with AssignedUserID lets all cases assigned to one user be found through
            // this index alone.
            if (!querier.ContainsIndex("[RunnableTestCaseAssignments]", "[IX_RunnableTestCaseAssignment_User]"))
                querier.ExecuteNonQuery("CREATE INDEX [IX_RunnableTestCaseAssignment_User] ON [RunnableTestCaseAssignments] " +
                    "([AssignedUserID],[RunnableTestCaseID])");

            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion173()
        {
            // For both dependency tables, adds a nullable Rule column when it is missing. The
            // UPDATE then runs whether or not the column was just added, so every NULL Rule
            // becomes 0, including rows left NULL by an earlier partial run.
            foreach (var tableName in new[] { "TestCaseDependencies", "RunnableTestCaseDependencies" })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[" + tableName + "]", "[Rule]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(
                        "ALTER TABLE [dbo].[" + tableName + "] ADD [Rule] INTEGER NULL");
                }
                _project.DataQuerier.ExecuteNonQuery(
                    "UPDATE [" + tableName + "] SET [Rule]=0 WHERE [Rule] IS NULL");
            }

            // Each tuple is (table, column). Every listed column is added as nullable NTEXT when
            // missing, and existing rows are not backfilled.
            foreach (var definition in new[]
            {
                Tuple.Create("RunnableTestCases", "PrerequisiteSnapshot"),
                Tuple.Create("RunnableTestCaseResultItems", "PrerequisiteEvidence"),
                Tuple.Create("RunnableTestCaseResultItemDetails", "PrerequisiteEvidence"),
            })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[" + definition.Item1 + "]",
                    "[" + definition.Item2 + "]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(
                        "ALTER TABLE [dbo].[" + definition.Item1 + "] ADD [" + definition.Item2 + "] NTEXT NULL");
                }
            }

            // Each of the three result tables gets a nullable ExecutionRevision column. Existing
            // NULLs are then set to 0 on every run, the same way Rule is handled above.
            foreach (var revisionTable in new[]
                     {
                         "RunnableTestCaseResultItems",
                         "RunnableTestCaseResultItemDetails",
                         "RunnableTestCaseResultItemDetailCells"
                     })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[" + revisionTable + "]", "[ExecutionRevision]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(
                        "ALTER TABLE [dbo].[" + revisionTable + "] ADD [ExecutionRevision] INTEGER NULL");
                }
                _project.DataQuerier.ExecuteNonQuery(
                    "UPDATE [" + revisionTable + "] SET [ExecutionRevision]=0 WHERE [ExecutionRevision] IS NULL");
            }

            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion190()
        {
            // Delegates table creation to the two stores' own EnsureCreated methods, passing false
            // to each. The trash schema is created first.
            ProjectTrashSchema.EnsureCreated(_project.DataQuerier, false);
            TestUnitsAndCases.TestCases.DuplicateTestCaseDismissalStore.EnsureCreated(_project.DataQuerier, false);
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion170()
        {
            // Passes false for preserveImportedRuns, so the repair covers rows from imported test
            // runs as well.
            RepairInvalidQuickReferences(_project, false);
            return false;
        }

        // Stale optional links can otherwise be followed during copy/filter
        // operations and violate self or foreign-key constraints.
        internal static void RepairInvalidQuickReferences(Project project, bool preserveImportedRuns)
        {
            // When imported runs are preserved, this correlated NOT EXISTS clause is appended to
            // the WHERE of the quick-row update. It excludes any quick row whose variant belongs,
            // through its test case, to a test run with a non-null VendorImportSource. When they
            // are not preserved, the clause is an empty string.
            string importedRowGuard = preserveImportedRuns ? " AND NOT EXISTS (SELECT 1\r\n" +
                "FROM [RunnableTestCaseVariants] v\r\n" +
                "JOIN [RunnableTestCases] c ON c.[ID] = v.[RunnableTestCaseID]\r\n" +
                "JOIN [TestRuns] r ON r.[ID] = c.[TestRunID]\r\n" +
                "WHERE r.[VendorImportSource] IS NOT NULL AND v.[ID] = [RunnableTestCaseQuickRows].[RunnableTestCaseVariantID])" : "";
            // Same exclusion for quick cells. A cell reaches its variant through its quick row,
            // found by matching the row ID against the cell's RunnableTestCaseQuickRowID, and the
            // cell is skipped if that variant sits in an imported run.
            string importedCellGuard = preserveImportedRuns ? " AND NOT EXISTS (SELECT 1\r\n" +
                "FROM [RunnableTestCaseVariants] v\r\n" +
                "JOIN [RunnableTestCases] c ON c.[ID] = v.[RunnableTestCaseID]\r\n" +
                "JOIN [TestRuns] r ON r.[ID] = c.[TestRunID]\r\n" +
                "WHERE r.[VendorImportSource] IS NOT NULL AND    v.[ID] IN (\r\n" +
                "        SELECT q.[RunnableTestCaseVariantID] FROM [RunnableTestCaseQuickRows] q\r\n" +
                "        WHERE q.[ID] = [RunnableTestCaseQuickCells].[RunnableTestCaseQuickRowID]\r\n" +
                "    ))" : "";
            // Clears dangling links only. A quick row with TestCaseQuickRowID 42 is set to NULL
            // when no TestCaseQuickRows row has ID 42, while rows already NULL are untouched.
            project.DataQuerier.ExecuteNonQuery(
                "UPDATE [dbo].[RunnableTestCaseQuickRows]\r\n" +
                "SET [TestCaseQuickRowID] = NULL\r\n" +
                "WHERE [TestCaseQuickRowID] IS NOT NULL AND\r\n" +
                "[TestCaseQuickRowID] NOT IN (SELECT [ID] FROM [TestCaseQuickRows])" + importedRowGuard);
            // Applies the same rule to quick cells against TestCaseQuickCells, with the cell guard
            // appended when imported runs are preserved.
            project.DataQuerier.ExecuteNonQuery(
                "UPDATE [dbo].[RunnableTestCaseQuickCells]\r\n" +
                "SET [TestCaseQuickCellID] = NULL\r\n" +
                "WHERE [TestCaseQuickCellID] IS NOT NULL AND\r\n" +
                "[TestCaseQuickCellID] NOT IN (SELECT [ID] FROM [TestCaseQuickCells])" + importedCellGuard);
            // Clears only a chapter whose parent is itself. A loop through two or more chapters is
            // left as it is, and this step ignores preserveImportedRuns.
            project.DataQuerier.ExecuteNonQuery(
                "UPDATE [dbo].[ReqChapters]\r\n" +
                "SET [ParentChapterID] = NULL\r\n" +
                "WHERE [ParentChapterID] IS NOT NULL AND [ParentChapterID] = [ID]");
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion175()
        {
            // Creates the single-row guard table. The row with ID 1 and Revision 0 is seeded in a
            // separate check, so a guard table that already exists but is empty still gets its
            // row.
            if (!_project.DataQuerier.ContainsTable("[ReleaseReviewGuard]"))
                _project.DataQuerier.ExecuteNonQuery(
                    "CREATE TABLE [dbo].[ReleaseReviewGuard] " +
                    "([ID] INTEGER NOT NULL PRIMARY KEY, [Revision] BIGINT NOT NULL)");
            int guardRows = Convert.ToInt32(_project.DataQuerier.ExecuteValue(
                "SELECT COUNT(*) FROM [ReleaseReviewGuard] WHERE [ID]=1"));
            if (guardRows == 0)
                _project.DataQuerier.ExecuteNonQuery(
                    "INSERT INTO [ReleaseReviewGuard] ([ID],[Revision]) VALUES (1,0)");

            // Snapshots are keyed by a 36-character ID and tied to a target context by
            // TargetContextID.
            if (!_project.DataQuerier.ContainsTable("[ReleaseReviewSnapshots]"))
                _project.DataQuerier.ExecuteNonQuery(
                    "CREATE TABLE [dbo].[ReleaseReviewSnapshots] " +
                    "([ID] NVARCHAR(36) NOT NULL PRIMARY KEY, " +
                    "[TargetContextID] NVARCHAR(36) NOT NULL, " +
                    "[Snapshot] NTEXT NOT NULL)");

            // Creates the decisions table. The two unique indexes below are each checked
            // separately, so they are created even when the table already existed.
            if (!_project.DataQuerier.ContainsTable("[ReleaseAcceptanceDecisions]"))
                _project.DataQuerier.ExecuteNonQuery(
                    "CREATE TABLE [dbo].[ReleaseAcceptanceDecisions] " +
                    "([ID] NVARCHAR(36) NOT NULL PRIMARY KEY, " +
                    "[TargetContextID] NVARCHAR(36) NOT NULL, " +
                    "[Revision] BIGINT NOT NULL, " +
                    "[IdempotencyKey] NVARCHAR(36) NOT NULL, " +
                    "[Decision] NTEXT NOT NULL)");
            // Allows only one decision per revision of a target context. Inserting a second row
            // for the same context and revision is rejected, and if existing rows already repeat a
            // pair, creating the index itself fails.
            if (!_project.DataQuerier.ContainsIndex(
                    "[ReleaseAcceptanceDecisions]", "[UX_ReleaseAcceptanceRevision]"))
                _project.DataQuerier.ExecuteNonQuery(
                    "CREATE UNIQUE INDEX [UX_ReleaseAcceptanceRevision] ON " +
                    "[ReleaseAcceptanceDecisions] ([TargetContextID],[Revision])");
            // Each IdempotencyKey can be stored once, so a repeated insert with the same key is
            // rejected by the database rather than creating a second decision.
            if (!_project.DataQuerier.ContainsIndex(
                    "[ReleaseAcceptanceDecisions]", "[UX_ReleaseAcceptanceIdempotency]"))
                _project.DataQuerier.ExecuteNonQuery(
                    "CREATE UNIQUE INDEX [UX_ReleaseAcceptanceIdempotency] ON " +
                    "[ReleaseAcceptanceDecisions] ([IdempotencyKey])");
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion176()
        {
            // Adds Header as NTEXT and CapturedUtc as DATETIME to ReleaseReviewSnapshots when they
            // are missing. Both columns are nullable so existing rows stay valid until the loop
            // below fills them.
            foreach (var definition in new[]
                     {
                         Tuple.Create("Header", "NTEXT"),
                         Tuple.Create("CapturedUtc", "DATETIME"),
                     })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[ReleaseReviewSnapshots]",
                        "[" + definition.Item1 + "]"))
                    _project.DataQuerier.ExecuteNonQuery(
                        "ALTER TABLE [dbo].[ReleaseReviewSnapshots] ADD [" + definition.Item1 + "] " + definition.Item2 + " NULL");
            }
            // The explicit cast throws InvalidCastException if the project's querier does not also
            // implement IAdoNetParameterCreator.
            var parameterCreator = (IAdoNetParameterCreator)_project.DataQuerier;
            // Paging cursor over snapshot IDs. Starting from the empty string makes the first
            // query match any non-empty ID.
            string after = "";
            // Backfills one snapshot per round trip, picking the lowest ID above the cursor that
            // still lacks Header or CapturedUtc. Because the cursor moves past every row it
            // handles, a row is visited once even if its update still leaves a NULL. For example,
            // IDs a, b, c are read as a, then b, then c, and then no row remains.
            while (true)
            {
                DataRow row = _project.DataQuerier.ExecuteRow(
                    "SELECT TOP 1 [ID],[Snapshot] FROM [ReleaseReviewSnapshots] " +
                    "WHERE [ID]>@After AND ([Header] IS NULL OR [CapturedUtc] IS NULL) " +
                    "ORDER BY [ID]",
                    _project.DataQuerier.CreateParameterCollection(
                        parameterCreator.CreateParameter("@After", after)));
                // No row left above the cursor that needs a header, so the backfill is complete.
                if (row == null)
                    break;
                // The cursor moves before the row is processed, and the same value is used as @ID
                // in the update below.
                after = DBHelper.ReadFieldString(row["ID"]);
                // The stored JSON is deserialized and turned into a header. If deserialization
                // yields null, the step stops with
                // ReleaseReviewConflictException("SnapshotInvalid"), and later rows are not
                // processed.
                ReleaseReviewSnapshotHeader header = ReleaseAcceptanceStore.CreateHeader(
                    Newtonsoft.Json.JsonConvert.DeserializeObject<ReleaseReviewSnapshot>(DBHelper.ReadFieldString(row["Snapshot"]))
                    ?? throw new ReleaseReviewConflictException("SnapshotInvalid"));
                // Writes the header back as JSON and copies its CapturedUtc into the column of the
                // same name, matching the row by the cursor ID.
                _project.DataQuerier.ExecuteNonQuery(
                    "UPDATE [ReleaseReviewSnapshots] SET [Header]=@Header,[CapturedUtc]=@Captured WHERE [ID]=@ID",
                    _project.DataQuerier.CreateParameterCollection(
                        parameterCreator.CreateParameter("@Header",
                            Newtonsoft.Json.JsonConvert.SerializeObject(header)),
                        parameterCreator.CreateParameter("@Captured", header.CapturedUtc),
                        parameterCreator.CreateParameter("@ID", after)));
            }
            // Created only after the backfill. It indexes CapturedUtc and then ID, which orders
            // snapshots by capture time with ID settling equal times.
            if (!_project.DataQuerier.ContainsIndex(
                    "[ReleaseReviewSnapshots]", "[IX_ReleaseReviewSnapshotPage]"))
                _project.DataQuerier.ExecuteNonQuery(
                    "CREATE INDEX [IX_ReleaseReviewSnapshotPage] ON [ReleaseReviewSnapshots] " +
                    "([CapturedUtc],[ID])");
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion192()
        {
            IAdoNetQuerier querier = _project.DataQuerier;
            // VistaDB gets DATETIME and SQL Server gets DATETIME2 for the single date column added
            // below.
            string dateTimeType = querier.ConnectionString.IsVistaDB() ? "DATETIME" : "DATETIME2";
            // Eight external-ticket columns are added to ReqChapters. Each is nullable and checked
            // on its own, so a rerun adds only the ones still missing.
            foreach (var definition in new[]
                     {
                         Tuple.Create("ExternalTicketSystem", "NVARCHAR(64)"),
                         Tuple.Create("ExternalTicketSource", "NVARCHAR(256)"),
                         Tuple.Create("ExternalTicketId", "NVARCHAR(128)"),
                         Tuple.Create("ExternalTicketUrl", "NVARCHAR(2048)"),
                         Tuple.Create(
                             "ExternalTicketUpdatedUtc", dateTimeType),
                         Tuple.Create("ExternalTicketMissing", "BIT"),
                         Tuple.Create("ExternalTicketAppliedHash", "NVARCHAR(64)"),
                         Tuple.Create("ExternalTicketHistory", "NTEXT"),
                     })
            {
                string columnName = definition.Item1;
                string sqlType = definition.Item2;
                if (!querier.ContainsTableColumn("[ReqChapters]", "[" + columnName + "]"))
                    querier.ExecuteNonQuery(
                        "ALTER TABLE [dbo].[ReqChapters] ADD [" + columnName + "] " +
                        sqlType + " NULL");
            }
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion174()
        {
            // Adds a nullable RetestEvidence NTEXT column to both result tables when it is
            // missing.
            foreach (var executionTable in new[]
                     {
                         "RunnableTestCaseResultItems",
                         "RunnableTestCaseResultItemDetails",
                     })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[" + executionTable + "]", "[RetestEvidence]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(
                        "ALTER TABLE [dbo].[" + executionTable + "] ADD [RetestEvidence] NTEXT NULL");
                }
            }
            // Each tuple is (table, key column). Both origin tables map a runnable case or variant
            // ID, as primary key, to one OriginID.
            foreach (var definition in new[]
                     {
                         Tuple.Create("RetestCaseOrigins", "RunnableTestCaseID"),
                         Tuple.Create("RetestVariantOrigins", "RunnableTestCaseVariantID"),
                     })
            {
                if (!_project.DataQuerier.ContainsTable("[" + definition.Item1 + "]"))
                {
                    _project.DataQuerier.ExecuteNonQuery("CREATE TABLE [dbo].[" + definition.Item1 + "] ([" +
                        definition.Item2 + "] INTEGER NOT NULL PRIMARY KEY, [OriginID] INTEGER NOT NULL)");
                }
            }
            // One provenance row per test run, because TestRunID is the primary key.
            if (!_project.DataQuerier.ContainsTable("[RetestRunProvenance]"))
            {
                _project.DataQuerier.ExecuteNonQuery("CREATE TABLE [dbo].[RetestRunProvenance] (" +
                    "[TestRunID] INTEGER NOT NULL PRIMARY KEY, [Provenance] NTEXT NULL)");
            }
            // Existence of RetestCreations is judged by whether it has a CreationKey column, not
            // by ContainsTable as for the other tables here.
            if (!_project.DataQuerier.ContainsTableColumn("[RetestCreations]", "[CreationKey]"))
            {
                _project.DataQuerier.ExecuteNonQuery("CREATE TABLE [dbo].[RetestCreations] (" +
                    "[CreationKey] NVARCHAR(36) NOT NULL PRIMARY KEY, [TestPlanID] INTEGER NOT NULL, " +
                    "[TestRunID] INTEGER NULL, [SelectionHash] NVARCHAR(64) NOT NULL, [Completed] INTEGER NULL)");
            }
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion194()
        {
            // Both stores create their own tables first, each called with false, before the retest
            // note columns are added.
            IAdoNetQuerier querier = _project.DataQuerier;
            ProjectLocalFactorStore.EnsureCreated(querier, false);
            ProjectLocalSignInPolicy.EnsureCreated(querier, false);
            // Adds RetestNotesPending as NTEXT and RetestNotesStamp as NVARCHAR(32), both
            // nullable, to RunnableTestCaseResultItems when missing.
            foreach (var definition in new[]
                     {
                         Tuple.Create("RetestNotesPending", "NTEXT"),
                         Tuple.Create("RetestNotesStamp", "NVARCHAR(32)"),
                     })
            {
                string columnName = definition.Item1;
                string sqlType = definition.Item2;
                if (!querier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[" + columnName + "]"))
                {
                    querier.ExecuteNonQuery("ALTER TABLE [dbo].[RunnableTestCaseResultItems] ADD [" +
                        columnName + "] " + sqlType + " NULL");
                }
            }
            // The index on RetestNotesStamp is checked separately from the columns, so it is
            // created even when both columns already existed.
            if (!querier.ContainsIndex("[RunnableTestCaseResultItems]", "[IX_RetestNotesStamp]"))
            {
                querier.ExecuteNonQuery("CREATE INDEX [IX_RetestNotesStamp] ON " +
                    "[RunnableTestCaseResultItems] ([RetestNotesStamp])");
            }
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion178()
        {
            // Each schema script is run only when its table is missing. The table name is taken as
            // the text between the first '[' and the next ']', so CREATE TABLE [Foo] ( … gives
            // Foo, passed to ContainsTable without brackets. A script with no '[' would make the
            // [1] index throw IndexOutOfRangeException.
            foreach (string tableScript in ReusableTestStepsSchema.Tables)
            {
                string tableName = tableScript.Split('[')[1].Split(']')[0];
                if (!_project.DataQuerier.ContainsTable(tableName))
                    _project.DataQuerier.ExecuteNonQuery(tableScript);
            }
            // Four checks in all: each of the two variant tables gets the two managed columns as
            // nullable INTEGER when missing.
            foreach (var table in new[] { "TestCaseVariants", "RunnableTestCaseVariants" })
            {
                foreach (var column in new[] { "ManagedTestSteps", "ManagedExpectedResults" })
                {
                    if (!_project.DataQuerier.ContainsTableColumn(table, column))
                        _project.DataQuerier.ExecuteNonQuery(
                            "ALTER TABLE [" + table + "] ADD [" + column + "] INTEGER NULL");
                }
            }
            return false;
        }

		/// <summary>
		/// Both public entry points forward to one UpgradeDatabase(bool) overload. This one passes
		/// false, and the password-migrating entry point below passes true.
		/// </summary>
		public void UpgradeDatabase() => UpgradeDatabase(false);

        public void UpgradeDatabaseAndMigratePasswords() => UpgradeDatabase(true);

        /// <summary>
        /// Reads the upgrade status (database schema version) of a project.
        /// </summary>
        /// <param name="project">Project instance</param>
        public static ProjectUpgradeStatus ReadStatus(Project project)
        {
            // Reuses the querier the project already holds, so no new connection setup is done
            // here.
            return ReadStatus(project.DataQuerier);
        }

        /// <summary>
        /// Reads status without an open Project. The connection string is first marked by
        /// ProjectWriteProtocol, then a new querier is built from the marked string and initialized
        /// with no cache. The null is cast so the compiler picks the DataCacheManager overload of
        /// Initialize, and the marked string is assigned to the querier afterwards.
        /// </summary>
        public static ProjectUpgradeStatus ReadStatus(SmartConnectionString connectionString)
        {
            SmartConnectionString markedConnectionString = ProjectWriteProtocol.MarkConnectionString(connectionString);
            IAdoNetQuerier querier = new SybeNixConnectionStringInfo(markedConnectionString, true).CreateQuerierInstance();
            querier.Initialize((Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheManager)null);
            querier.ConnectionString = markedConnectionString;
            return ReadStatus(querier);
        }

        /// <summary>
        /// The version is the DatabaseVersion row of Settings, converted with the invariant
        /// culture. The third status value is true only when the version is not above
        /// latestDatabaseVersion and ProjectWriteProtocol.NeedsCompletion agrees. With a latest of
        /// 199, version 199 asks NeedsCompletion, while version 200 yields false without querying
        /// it.
        /// </summary>
        private static ProjectUpgradeStatus ReadStatus(IAdoNetQuerier querier)
        {
            int version = Convert.ToInt32(
                querier.ExecuteValue("SELECT [Value] FROM [Settings] WHERE [Name]='DatabaseVersion'"),
                System.Globalization.CultureInfo.InvariantCulture);
            return new ProjectUpgradeStatus(version, latestDatabaseVersion,
                version <= latestDatabaseVersion && ProjectWriteProtocol.NeedsCompletion(querier));
        }

        /// <summary>
        /// Performs the changes since database version 186 for release reviews
        /// </summary>
        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion186()
        {
            // On VistaDB the index on SnapshotID is dropped if present before the column is made
            // nullable, then created again without a check because the drop has just removed it.
            IAdoNetQuerier querier = _project.DataQuerier;
            if (querier.ConnectionString.IsVistaDB())
            {
                if (querier.ContainsIndex("[ReleaseAcceptanceInvitations]", "[IX_ReleaseInvitationSnapshot]"))
                    querier.DropIndex("[ReleaseAcceptanceInvitations]", "[IX_ReleaseInvitationSnapshot]");
                querier.ExecuteNonQuery("ALTER TABLE [dbo].[ReleaseAcceptanceInvitations] "
                    + "ALTER COLUMN [SnapshotID] NVARCHAR(36) NULL");
                querier.ExecuteNonQuery("CREATE INDEX [IX_ReleaseInvitationSnapshot] ON "
                    + "[ReleaseAcceptanceInvitations] ([SnapshotID])");
            }
            else
            {
                // The statements are idempotent on an already migrated database.
                querier.ExecuteNonQuery("ALTER TABLE [dbo].[ReleaseAcceptanceInvitations] "
                    + "ALTER COLUMN [SnapshotID] NVARCHAR(36) NULL");
                querier.ExecuteNonQuery("IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = "
                    + "OBJECT_ID(N'dbo.ReleaseAcceptanceInvitations') AND name = "
                    + "N'IX_ReleaseInvitationSnapshot') CREATE INDEX [IX_ReleaseInvitationSnapshot] ON "
                    + "[dbo].[ReleaseAcceptanceInvitations] ([SnapshotID])");
            }
            // Adds Purpose and TargetKind as nullable NVARCHAR(20) and TargetID as nullable
            // NVARCHAR(36), each only when missing.
            foreach (var column in new[] { Tuple.Create("Purpose", 20), Tuple.Create("TargetKind", 20), Tuple.Create("TargetID", 36) })
            {
                if (!querier.ContainsTableColumn(
                        "[ReleaseAcceptanceInvitations]", "[" + column.Item1 + "]"))
                    querier.ExecuteNonQuery("ALTER TABLE [dbo].[ReleaseAcceptanceInvitations] ADD [" + column.Item1 + "] NVARCHAR(" + column.Item2 + ") NULL");
            }
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion179()
        {
            // Creates any missing version tables, finding each name by the same bracket parsing as
            // the reusable steps schema. CreateMigrationBaselines runs only after every listed
            // table exists.
            foreach (string tableScript in TestCaseVersionsSchema.Tables)
            {
                string tableName = tableScript.Split('[')[1].Split(']')[0];
                if (!_project.DataQuerier.ContainsTable(tableName))
                    _project.DataQuerier.ExecuteNonQuery(tableScript);
            }
            TestCaseVersionService.CreateMigrationBaselines(_project);
            return false;
        }
        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion185()
        {
            // The count argument of 2 stops each Split after the first separator. The name found
            // is the same as with the plain split, but the rest of the script is not broken into
            // further pieces.
            foreach (string tableScript in TestDataSchema.Tables)
            {
                string tableName = tableScript.Split('[', 2)[1].Split(']', 2)[0];
                if (!_project.DataQuerier.ContainsTable(tableName))
                    _project.DataQuerier.ExecuteNonQuery(tableScript);
            }
            foreach (string tableName in new[] { "TestCaseVariants", "RunnableTestCaseVariants" })
            {
                // SELECT TOP 0 returns no rows but still carries the table's column set. The
                // DontNullEmptyResults option is passed because the result is used directly for
                // its Columns.
                DataColumnCollection columns = _project.DataQuerier.ExecuteTable(_project.DataQuerier.ConnectionString,
                    "SELECT TOP 0 * FROM [" + tableName + "]", 0, 0, Ralvenor.VoyagerLibrary.Core.Data.Common.AdoNetExecuteOption.DontNullEmptyResults, null).Columns;
                // Every (name, type) pair in TestDataSchema.Columns that the table lacks is added
                // as a nullable column of that type, on both variant tables.
                foreach ((string columnName, string sqlType) in TestDataSchema.Columns)
                {
                    if (!columns.Contains(columnName))
                        _project.DataQuerier.ExecuteNonQuery(
                            "ALTER TABLE [" + tableName + "] ADD [" + columnName + "] " + sqlType + " NULL");
                }
            }
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion196()
        {
            // Only VistaDB databases get these indexes in this step; other databases return false
            // without any change.
            IAdoNetQuerier querier = _project.DataQuerier;
            if (querier.ConnectionString.IsVistaDB())
                EnsureVistaVendorImportIndexes(querier);
            return false;
        }

        /// <summary>
        /// Takes a querier rather than a project, so it can also be called outside an upgrade. Each
        /// of the two indexes is created only when missing: one on TestCases by suite and title,
        /// one on Settings by scope, scope element and name.
        /// </summary>
        internal static void EnsureVistaVendorImportIndexes(IAdoNetQuerier db)
        {
            if (!db.ContainsIndex("[TestCases]", "[IX_VendorImportTargetTitle]"))
                db.ExecuteNonQuery("CREATE INDEX [IX_VendorImportTargetTitle] ON "
                    + "[TestCases] ([TestSuitID],[Title])");
            if (!db.ContainsIndex("[Settings]", "[IX_VendorImportOrigin]"))
                db.ExecuteNonQuery("CREATE INDEX [IX_VendorImportOrigin] ON "
                    + "[Settings] ([Scope],[ScopeElementID],[Name])");
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion195()
        {
            // Adds VendorImportSource to TestRuns and VendorImportEvidence to result items, each
            // nullable and each only when missing. RepairInvalidQuickReferences reads
            // VendorImportSource when it preserves imported runs.
            IAdoNetQuerier querier = _project.DataQuerier;
            if (!querier.ContainsTableColumn("[TestRuns]", "[VendorImportSource]"))
                querier.ExecuteNonQuery("ALTER TABLE [dbo].[TestRuns] "
                    + "ADD [VendorImportSource] NVARCHAR(200) NULL");
            if (!querier.ContainsTableColumn(
                    "[RunnableTestCaseResultItems]", "[VendorImportEvidence]"))
                querier.ExecuteNonQuery("ALTER TABLE [dbo].[RunnableTestCaseResultItems] "
                    + "ADD [VendorImportEvidence] NVARCHAR(64) NULL");
            return false;
        }

        // NOTE: Do not remove obfuscate annotation - used to prevent obfuscation of performUpdateToVersion method.
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion189()
        {
            // ID is an IDENTITY column, so the database numbers notifications starting at 1 with
            // step 1.
            IAdoNetQuerier querier = _project.DataQuerier;
            if (!querier.ContainsTable("[ProjectNotifications]"))
                querier.ExecuteNonQuery("CREATE TABLE [ProjectNotifications] (" +
                    "[ID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY," +
                    "[RecipientId] INT NOT NULL," +
                    "[Kind] INT NOT NULL," +
                    "[ActorId] INT NOT NULL," +
                    "[TargetKind] INT NOT NULL," +
                    "[TargetId] INT NOT NULL," +
                    "[TargetUniqueId] NVARCHAR(36) NULL," +
                    "[CreatedUtc] BIGINT NOT NULL," +
                    "[WasRead] BIT NOT NULL," +
                    "[DetailId] NVARCHAR(36) NULL)");
            // The composite primary key allows one channel setting per recipient and notification
            // kind.
            if (!querier.ContainsTable("[ProjectNotificationPreferences]"))
                querier.ExecuteNonQuery("CREATE TABLE [ProjectNotificationPreferences] (" +
                    "[RecipientId] INT NOT NULL," +
                    "[Kind] INT NOT NULL," +
                    "[Channels] INT NOT NULL, PRIMARY KEY ([RecipientId],[Kind]))");
            // The three indexes serve listing by recipient in ID order, filtering a recipient's
            // read state, and ordering by creation time. Each is checked on its own.
            if (!querier.ContainsIndex("[ProjectNotifications]", "[IX_ProjectNotifications_Recipient]"))
                querier.ExecuteNonQuery("CREATE INDEX [IX_ProjectNotifications_Recipient] " +
                    "ON [ProjectNotifications] ([RecipientId],[ID])");
            if (!querier.ContainsIndex("[ProjectNotifications]", "[IX_ProjectNotifications_Unread]"))
                querier.ExecuteNonQuery("CREATE INDEX [IX_ProjectNotifications_Unread] " +
                    "ON [ProjectNotifications] ([RecipientId],[WasRead],[ID])");
            if (!querier.ContainsIndex("[ProjectNotifications]", "[IX_ProjectNotifications_Created]"))
                querier.ExecuteNonQuery("CREATE INDEX [IX_ProjectNotifications_Created] " +
                    "ON [ProjectNotifications] ([CreatedUtc])");
            return false;
        }
    }
}
