/*
 * Upgrades a project's SQL Server database schema one numbered step at a time. Each
 * performUpdateToVersionNNN method asks _project.DataQuerier whether a table, column, index or
 * constraint already exists before issuing DDL, so running a step again skips the parts it checks.
 * Some steps also backfill or clean up rows, either with plain SQL or by loading a table into an
 * IAdoNetUpdater, editing rows in memory and writing them back. Several steps call other steps
 * before or during their own work: 002 and 014 call 108, 003 calls 152 and 017 calls 015.
 * performOneTimeUpdateBefore runs step 011 and passes database errors to handleGlobalDBException,
 * and performOneTimeUpdateAfter recalculates the project's calculated values synchronously through
 * _bugTrackerModule.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

public sealed partial class ProjectUpgradeConverter : IDisposable
{

    #region Private Methods

    /// <summary>
    ///     Schema update for for 1.8.1
    ///     - Release acceptance invitations
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion181()
    {
        // The existence check means a repeated run of this step does not try to create the table a
        // second time.
        if (!_project.DataQuerier.ContainsTable("[ReleaseAcceptanceInvitations]"))
        {
            // All key columns are 36-character strings rather than integer identities, so callers
            // must supply the IDs when they insert rows.
            _project.DataQuerier.ExecuteNonQuery(
                "CREATE TABLE [dbo].[ReleaseAcceptanceInvitations] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY, [SnapshotID] NVARCHAR(36) NOT NULL, [CreateRequestID] NVARCHAR(36) NOT NULL, [Invitation] NTEXT NOT NULL)");
        }
        // The unique index allows at most one invitation row per CreateRequestID, so a second
        // insert with the same request ID fails in the database.
        if (!_project.DataQuerier.ContainsIndex("[ReleaseAcceptanceInvitations]", "[UX_ReleaseInvitationCreateRequest]"))
        {
            _project.DataQuerier.ExecuteNonQuery("CREATE UNIQUE INDEX [UX_ReleaseInvitationCreateRequest] ON [ReleaseAcceptanceInvitations] ([CreateRequestID])");
        }
        // This is a plain, non-unique index, so many invitations may share one SnapshotID and
        // lookups by snapshot can use it.
        if (!_project.DataQuerier.ContainsIndex("[ReleaseAcceptanceInvitations]", "[IX_ReleaseInvitationSnapshot]"))
        {
            _project.DataQuerier.ExecuteNonQuery("CREATE INDEX [IX_ReleaseInvitationSnapshot] ON [ReleaseAcceptanceInvitations] ([SnapshotID])");
        }

        // The step reports false, unlike most of the older steps below, which report true.
        return false;
    }

    /// <summary>
    ///     Schema update for for 1.7.7
    ///     - Automation Import Tables
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion177()
    {
        // Each of the three parts is checked on its own, so a run that stopped after creating the
        // table still adds the index and the column next time.
        if (!_project.DataQuerier.ContainsTable("[AutomationImports]"))
        {
            // TestRunID and ImporterUserID are integers with no foreign key declared here, so the
            // database does not check that they point at existing rows.
            _project.DataQuerier.ExecuteNonQuery("CREATE TABLE [dbo].[AutomationImports] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY, [TestRunID] INTEGER NOT NULL, [RequestHash] NVARCHAR(64) NOT NULL, [ImportedUtc] DATETIME NOT NULL, [ImporterUserID] INTEGER NOT NULL, [Manifest] NTEXT NOT NULL, [State] NVARCHAR(32) NOT NULL, [Outcome] NTEXT NOT NULL)");
        }

        // The composite index puts TestRunID first and ImportedUtc second, so it can serve queries
        // that filter by run and then order or range over the import time.
        if (!_project.DataQuerier.ContainsIndex("[AutomationImports]", "[IX_AutomationImportRun]"))
        {
            _project.DataQuerier.ExecuteNonQuery("CREATE INDEX [IX_AutomationImportRun] ON [AutomationImports] ([TestRunID],[ImportedUtc])");
        }

        // The column is nullable, so every existing result item simply gets NULL and needs no
        // backfill.
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[AutomationEvidence]"))
        {
            _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[RunnableTestCaseResultItems] ADD [AutomationEvidence] NTEXT NULL");
        }

        return false;
    }

    /// <summary>
    ///     The Perform one TimeUpdate Before
    /// </summary>
    private void performOneTimeUpdateBefore()
    {
        // Only step 011 runs here. It is wrapped so that database errors can be judged by
        // handleGlobalDBException instead of always stopping the caller.
        try
        {
            performUpdateToVersion011();
        }
        catch (DbException dataBaseException)
        {
            // The error is rethrown only when handleGlobalDBException returns true. Otherwise it
            // is swallowed and the method returns normally.
            if (handleGlobalDBException(dataBaseException))
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }
    }

    /// <summary>
    ///     The Perform one TimeUpdate After
    /// </summary>
    private void performOneTimeUpdateAfter()
    {
        // Runs synchronously, so the method returns only after RecalculateCalculatedValues has
        // finished. The lambda passed as the last argument ignores every string it is given.
        new ProjectRecalculator(_project, _bugTrackerModule, null, null, AsynchronousMode.Synchronous, null, new Action<string>(_ =>
        {
        })).RecalculateCalculatedValues();
    }

    /// <summary>
    ///     Update TSD to 0.0 (no changes needed)
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion001()
    {
        // Makes no schema change and only reports false.
        return false;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.1
    ///     - Implicit Windows user login
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion002()
    {
        // The result is fixed at true whether or not the column had to be added.
        const bool ret = true;
        if (!_project.DataQuerier.ContainsTableColumn("[Users]", "[AllowImplicitWindowsUserLogin]"))
        {
            // The column is added as nullable BIT with no default, so existing users get NULL.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Users]
                    ADD [AllowImplicitWindowsUserLogin] BIT");
        }
        // Step 108 runs after the column check in every call, and its return value is discarded.
        performUpdateToVersion108();
        return ret;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.2
    ///     - TestSuite / TestCase Rewrite with all-in-one tables
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion003()
    {
        // Tracks whether any of the four RunnableTestSuits columns was added during this call. The
        // backfill below runs only in that case, so a call that finds all four columns present
        // copies no data.
        bool dataModified = false;
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[ParentID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [ParentID] INTEGER");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitTitle]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [TestSuitTitle] NVARCHAR(500)");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitDescription]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [TestSuitDescription] NTEXT");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitOrderPosition]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [TestSuitOrderPosition] INTEGER");
            dataModified = true;
        }

        if (dataModified)
        {
            // The updater loads the whole RunnableTestSuits table so that every row's new columns
            // can be filled in memory and saved with one Update call.
            using (IAdoNetUpdater sqlUpdater = _project.DataQuerier.CreateUpdater())
            {
                DataCacheInformation dataCacheInfo = new(
                    new string[] { "RunnableTestSuits" });
                string sqlSelect = "SELECT * FROM [RunnableTestSuits] ";
                sqlUpdater.Open(dataCacheInfo, sqlSelect, _project.DataQuerier.CreateParameterCollection());
                // The updater's connection is closed while the loop runs its own queries through
                // DataQuerier, and it is reopened just before Update writes the edited rows back.
                sqlUpdater.Connection.Close();
                foreach (DataRow dataRow in sqlUpdater.Rows)
                {
                    int testSuitID;
                    // TestSuitID links the runnable suite to the TestSuits row it was created
                    // from.
                    DBHelper.ReadField(out testSuitID, dataRow["TestSuitID"]);
                    DataRow testSuitRow = _project.DataQuerier.ExecuteRow($"SELECT * FROM [TestSuits] WHERE [ID]={testSuitID}");
                    // A runnable suite whose TestSuitID has no matching TestSuits row is skipped,
                    // so its new columns stay NULL.
                    if (testSuitRow != null)
                    {
                        dataRow["TestSuitTitle"] = testSuitRow["Title"];
                        dataRow["TestSuitDescription"] = testSuitRow["Description"];
                        dataRow["TestSuitOrderPosition"] = testSuitRow["OrderPosition"];
                        // Maps the template suite's parent onto the runnable suite created from
                        // that parent, so the runnable tree mirrors the template tree. For
                        // example, if template suite 12 has ParentID 5 and runnable suite 40 has
                        // TestSuitID 5, the runnable copy of suite 12 gets ParentID 40. The result
                        // goes through NullBehaviour.ZeroOrEmptyIsNull before it is stored.
                        dataRow["ParentID"] = DBHelper.WriteField(
                            ConvertHelper.ToInt32(_project.DataQuerier.ExecuteValue($@"SELECT [RunnableTestSuits].[ID]
                                                FROM [RunnableTestSuits]
                                                WHERE [RunnableTestSuits].[TestSuitID] =
                                                (
                                                    SELECT [TestSuits].[ParentID]
                                                    FROM [TestSuits]
                                                    WHERE [TestSuits].[ID]={testSuitRow["ID"]}
                                                )
                                                ")),
                            NullBehaviour.ZeroOrEmptyIsNull);
                    }
                }
                sqlUpdater.Connection.Open();
                sqlUpdater.Update();
            }
        }

        // The flag is reused for the RunnableTestCases columns, so the second backfill depends
        // only on columns added to that table in this call.
        dataModified = false;
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[RunnableTestSuitID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [RunnableTestSuitID] INTEGER");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseTitle]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCaseTitle] NVARCHAR(500)");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseDescription]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCaseDescription] NTEXT");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseTestStepsDescription]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCaseTestStepsDescription] NTEXT");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCasePrerequisitesDescription]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCasePrerequisitesDescription] NTEXT");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseExpectedResultsDescription]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCaseExpectedResultsDescription] NTEXT");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseEstimatedDurationMinutes]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCaseEstimatedDurationMinutes] INTEGER");
            dataModified = true;
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseOrderPosition]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCaseOrderPosition] INTEGER");
            dataModified = true;
        }

        // Step 152 runs after the test case columns are added and before their backfill, whether
        // or not any column was added.
        performUpdateToVersion152();

        if (dataModified)
        {
            // Same load, edit and save pattern as the suite backfill above, applied to
            // RunnableTestCases.
            using (IAdoNetUpdater sqlUpdater = _project.DataQuerier.CreateUpdater())
            {
                DataCacheInformation dataCacheInfo = new(
                    new string[] { "RunnableTestCases" });
                string sqlSelect = "SELECT * FROM [RunnableTestCases] ";
                sqlUpdater.Open(dataCacheInfo, sqlSelect, _project.DataQuerier.CreateParameterCollection());
                sqlUpdater.Connection.Close();
                foreach (DataRow dataRow in sqlUpdater.Rows)
                {
                    int testCaseID;
                    DBHelper.ReadField(out testCaseID, dataRow["TestCaseID"]);
                    // Copies the descriptive fields from the template TestCases row, so a runnable
                    // case keeps its own copy of title, steps and durations.
                    DataRow testCaseRow = _project.DataQuerier.ExecuteRow($"SELECT * FROM [TestCases] WHERE [ID]={testCaseID}");
                    // A runnable case whose TestCaseID has no TestCases row is left unchanged.
                    if (testCaseRow != null)
                    {
                        dataRow["TestCaseTitle"] = testCaseRow["Title"];
                        dataRow["TestCaseDescription"] = testCaseRow["Description"];
                        dataRow["TestCaseTestStepsDescription"] = testCaseRow["TestStepsDescription"];
                        dataRow["TestCasePrerequisitesDescription"] = testCaseRow["PrerequisitesDescription"];
                        dataRow["TestCaseExpectedResultsDescription"] = testCaseRow["ExpectedResultsDescription"];
                        dataRow["TestCaseEstimatedDurationMinutes"] = testCaseRow["EstimatedDurationMinutes"];
                        dataRow["TestCaseEstimatedDurationSeconds"] = testCaseRow["EstimatedDurationSeconds"];
                        dataRow["TestCaseOrderPosition"] = testCaseRow["OrderPosition"];
                        // The runnable case is moved under the runnable suite created from its
                        // template case's suite. This relies on RunnableTestSuits rows carrying
                        // TestSuitID. For example, if test case 7 belongs to template suite 3 and
                        // runnable suite 21 has TestSuitID 3, the case gets RunnableTestSuitID 21.
                        dataRow["RunnableTestSuitID"] = DBHelper.WriteField(
                            ConvertHelper.ToInt32(_project.DataQuerier.ExecuteValue($@"SELECT [RunnableTestSuits].[ID]
                                                FROM [RunnableTestSuits]
                                                WHERE [RunnableTestSuits].[TestSuitID]=
                                                (
                                                    SELECT [TestCases].[TestSuitID]
                                                    FROM [TestCases]
                                                    WHERE [TestCases].[ID]={dataRow["TestCaseID"]}
                                                )")),
                            NullBehaviour.ZeroOrEmptyIsNull);
                    }
                }
                sqlUpdater.Connection.Open();
                sqlUpdater.Update();
            }
        }

        // Reports true whatever was changed.
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.3
    ///     - Test plans
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion004()
    {
        // Becomes true only when TestPlanID is added during this call. That alone decides whether
        // a default test plan is created and existing runs are attached to it.
        bool ret = false;
        if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[TestPlanID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD [TestPlanID] INTEGER");
            ret = true;
        }
        if (!_project.DataQuerier.ContainsTable("[TestPlans]"))
        {
            // The table is built in stages: plain columns first, then the primary key, then
            // IDENTITY on ID, then the foreign key from TestRuns.
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[TestPlans]
                    (
                        [ID] INTEGER NOT NULL,
                        [UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
                        [Name] NVARCHAR (500) NOT NULL,
                        [Description] NTEXT
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestPlans]
                    ADD
                    CONSTRAINT [Primary Key 57439574389] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestPlans]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
            // ON DELETE CASCADE means deleting a test plan also deletes every test run that
            // references it.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD
                    CONSTRAINT [ForeignKey2354]
                    FOREIGN KEY ([TestPlanID])
                    REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");
        }
        // This runs only on the call that added TestPlanID, so a plan is not added a second time
        // on later runs.
        if (ret)
        {
            // Receives the identity value of the inserted plan from Update, and is then used to
            // link every existing run to it.
            int newID = 0;
            using (IAdoNetUpdater sqlUpdater = _project.DataQuerier.CreateUpdater())
            {
                DataCacheInformation dataCacheInfo = new(
                    new string[] { "TestPlans" });
                // TOP 1 limits the load to at most one existing row. The only change made through
                // the updater is the single added row.
                const string sqlSelect = "SELECT TOP 1 * FROM [TestPlans] ";
                sqlUpdater.Open(dataCacheInfo, sqlSelect, _project.DataQuerier.CreateParameterCollection());
                DataRow dataRow = sqlUpdater.AddNewRow();
                // The plan name is a resource format string filled with the current local date and
                // time in the general short "g" pattern, formatted in the current culture.
                dataRow["Name"] = DBHelper.WriteField(string.Format(CultureInfo.CurrentCulture, Properties.Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion04_TestPlan, DateTime.Now.ToString("g")));
                dataRow["Description"] = DBHelper.WriteField(Properties.Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion04_UpgradingPleaseAdjust);
                sqlUpdater.Update(ref newID, "TestPlans");
            }
            // Without a WHERE clause, every existing test run, including all historical ones, is
            // assigned to the newly created plan.
            _project.DataQuerier.ExecuteNonQuery($@"UPDATE [TestRuns]
                        SET [TestPlanID]={newID}");

            // The column becomes NOT NULL only after every row has a value. SQL Server rejects
            // this ALTER while any row still holds NULL, so the order of these statements matters.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ALTER COLUMN [TestPlanID] INTEGER NOT NULL");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.4
    ///     - Removes the processing behaviour columns
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion005()
    {
        // Each column is dropped only if it still exists, so a repeated run does nothing.
        if (_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[ProcessingBehaviour]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    DROP COLUMN [ProcessingBehaviour]");
        }
        if (_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[ProcessingBehaviour]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    DROP COLUMN [ProcessingBehaviour]");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.5
    ///     - Order positions
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion006()
    {
        // Both order columns are added as nullable INTEGER with no values filled in, so existing
        // rows get NULL positions.
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[OrderPosition]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [OrderPosition] INTEGER");
        }
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[OrderPosition]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [OrderPosition] INTEGER");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.6
    ///     - Foreign key from runnable test cases to runnable test suites
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion007()
    {
        // ON DELETE CASCADE means deleting a runnable test suite removes its runnable test cases.
        // The ALTER fails if any row already points at a missing suite.
        if (!_project.DataQuerier.ContainsConstraint("[RunnableTestCases]", "[ForeignKey0038]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD
                    CONSTRAINT [ForeignKey0038]
                    FOREIGN KEY ([RunnableTestSuitID])
                    REFERENCES [RunnableTestSuits] ([ID]) ON DELETE CASCADE");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.7
    ///     - performs cleanups
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion008()
    {
        // Each pass deletes suites whose parent no longer exists. Removing one level can orphan
        // the next, so the ten passes clear chains up to ten levels deep. For example, with C
        // under B under a deleted A, pass one removes B and pass two removes C.
        for (int outerAttempts = 0; outerAttempts < 10; outerAttempts++)
        {
            DataTable dataTable = _project.DataQuerier.ExecuteTable("SELECT [TestSuits].[ID] FROM [TestSuits]");
            // The list starts with -1 so the IN clause is never empty. With no suites at all, the
            // condition becomes NOT IN (-1).
            string filter = "-1";
            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.AsEnumerable())
                {
                    filter += ",";
                    filter += DBHelper.ReadFieldString(dataRow[0]);
                }
            }
            // Suites with a NULL ParentID are roots and are never deleted by this statement.
            string sqlStmt = $@"DELETE
                        FROM [TestSuits]
                        WHERE ([TestSuits].[ParentID] IS NOT NULL)
                        AND ([TestSuits].[ParentID] NOT IN ({filter}))";
            _project.DataQuerier.ExecuteNonQuery(sqlStmt);
            // The ID list is rebuilt after the TestSuits delete, and the same orphan removal is
            // then applied to RunnableTestSuits.
            dataTable = _project.DataQuerier.ExecuteTable("SELECT [RunnableTestSuits].[ID] FROM [RunnableTestSuits]");
            filter = "-1";
            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.AsEnumerable())
                {
                    filter += ",";
                    filter += DBHelper.ReadFieldString(dataRow[0]);
                }
            }
            sqlStmt = $@"DELETE
                        FROM [RunnableTestSuits]
                        WHERE ([RunnableTestSuits].[ParentID] IS NOT NULL)
                        AND ([RunnableTestSuits].[ParentID] NOT IN ({filter}))";
            _project.DataQuerier.ExecuteNonQuery(sqlStmt);
        }
        // After the loop, the surviving suite IDs are read again, so cases belonging to suites
        // deleted in the loop are removed too.
        DataTable dataTable2 = _project.DataQuerier.ExecuteTable("SELECT [TestSuits].[ID] FROM [TestSuits]");
        string filter2 = "-1";
        if (dataTable2 != null)
        {
            foreach (DataRow dataRow in dataTable2.AsEnumerable())
            {
                filter2 += ",";
                filter2 += DBHelper.ReadFieldString(dataRow[0]);
            }
        }
        // Under SQL three-valued logic, a row with a NULL TestSuitID makes the NOT IN test unknown
        // rather than true, so such rows are kept.
        string sqlStmt2 = $@"DELETE
                    FROM [TestCases]
                    WHERE NOT ([TestSuitID] IN ({filter2}))";
        _project.DataQuerier.ExecuteNonQuery(sqlStmt2);

        dataTable2 = _project.DataQuerier.ExecuteTable("SELECT [RunnableTestSuits].[ID] FROM [RunnableTestSuits]");
        filter2 = "-1";
        if (dataTable2 != null)
        {
            foreach (DataRow dataRow in dataTable2.AsEnumerable())
            {
                filter2 += ",";
                filter2 += DBHelper.ReadFieldString(dataRow[0]);
            }
        }
        // The same orphan removal is applied to runnable test cases, keyed on RunnableTestSuitID.
        sqlStmt2 = $@"DELETE
                    FROM [RunnableTestCases]
                    WHERE NOT ([RunnableTestSuitID] IN ({filter2}))";
        _project.DataQuerier.ExecuteNonQuery(sqlStmt2);

        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.8
    ///     - Locking mechanism
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion009()
    {
        // Built in the same staged way as the other tables, but the identity here starts at 7 and
        // steps by 1.
        if (!_project.DataQuerier.ContainsTable("[Locks]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[Locks]
                    (
                        [ID] INTEGER NOT NULL,
                        [Type] NVARCHAR (100) NOT NULL,
                        [ElementID] INTEGER,
                        [LockDate] DATETIME,
                        [User] NVARCHAR(200),
                        [Computer] NVARCHAR(200),
                        [MainWindowHandle] INTEGER
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Locks]
                    ADD
                    CONSTRAINT [Primary Key 4359743573489] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Locks]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (7, 1)");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.9
    ///     - KeepAliveMechanism
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion010()
    {
        // Follows the same pattern as Locks, including the identity seed of 7.
        if (!_project.DataQuerier.ContainsTable("[KeepAlives]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[KeepAlives]
                    (
                        [ID] INTEGER NOT NULL,
                        [LastDate] DATETIME,
                        [User] NVARCHAR(200),
                        [Computer] NVARCHAR(200),
                        [MainWindowHandle] INTEGER
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[KeepAlives]
                    ADD
                    CONSTRAINT [Primary Key 54305439574389] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[KeepAlives]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (7, 1)");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.10
    ///     - Settings Overwrites per object
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion011()
    {
        // The backfill to 'Project' runs only in the call that adds the column. Rows inserted
        // afterwards must supply their own Scope.
        if (!_project.DataQuerier.ContainsTableColumn("[Settings]", "[Scope]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Settings]
                    ADD [Scope] NVARCHAR(50) NULL");
            _project.DataQuerier.ExecuteNonQuery(@"UPDATE [Settings]
                        SET [Scope] = 'Project'");
        }
        // Left NULL for all existing rows, which have just been given the 'Project' scope.
        if (!_project.DataQuerier.ContainsTableColumn("[Settings]", "[ScopeElementID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Settings]
                    ADD [ScopeElementID] INTEGER NULL");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.11
    ///     - Object Permissions
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion012()
    {
        // The index, foreign key, primary key and identity are applied only when this call creates
        // the table, so a table that already exists is not changed.
        if (!_project.DataQuerier.ContainsTable("[ObjectPermissions]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[ObjectPermissions]
                    (
                        [ID] INTEGER NOT NULL,
                        [ObjectID] INTEGER,
                        [ObjectType] NVARCHAR(250),
                        [GroupID] INTEGER,
                        [AllowedPermissions] INTEGER NOT NULL,
                        [DeniedPermissions] INTEGER NOT NULL
                    )");
            // The unique index allows one permission row per combination of object ID, object type
            // and group.
            _project.DataQuerier.ExecuteNonQuery(@"CREATE UNIQUE INDEX [IX_ObjectPermissions_ObjectIDObjectTypeGroupID]
                    ON [ObjectPermissions]
                    ([ObjectID] ,[ObjectType] ,[GroupID])");
            // Deleting a user group removes its permission rows, and changing a group's ID carries
            // over to them.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ObjectPermissions]
                    ADD CONSTRAINT [ForeignKey342762]
                    FOREIGN KEY ([GroupID]) REFERENCES [UserGroups] ([ID])
                    ON UPDATE CASCADE
                    ON DELETE CASCADE");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ObjectPermissions]
                    ADD
                    CONSTRAINT [Primary Key 498573984578] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ObjectPermissions]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.12
    ///     - Attachments
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion013()
    {
        // Attachments point at their owner through ObjectID and ObjectType with no foreign key, so
        // the owner can be of any table.
        if (!_project.DataQuerier.ContainsTable("[Attachments]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[Attachments]
                    (
                        [ID] INTEGER NOT NULL,
                        [ObjectID] INTEGER,
                        [ObjectType] NVARCHAR(250),
                        [FileName] NVARCHAR(300),
                        [Remarks] NTEXT,
                        [UserReadableName] NVARCHAR(300)
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Attachments]
                    ADD
                    CONSTRAINT [Primary Key 54897398574389] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Attachments]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.13
    ///     - Active Directory Extensions
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion014()
    {
        // Step 108 runs first, before the domain merge below.
        performUpdateToVersion108();
        if (_project.DataQuerier.ContainsTableColumn("[Users]", "[DomainName]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"UPDATE [Users]
                    SET [SamName] = [DomainName] + '\' + [SamName]
                    WHERE [DomainName] IS NOT NULL
                    AND [DomainName]<>''");
            // Clearing every DomainName afterwards means a repeated run finds no non-empty
            // domains, so no name gets the prefix twice.
            _project.DataQuerier.ExecuteNonQuery(@"UPDATE [Users]
                    SET [DomainName] = NULL");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.14
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion015()
    {
        // ObjectID here is an NVARCHAR(100), unlike the integer ObjectID columns in the other
        // tables.
        if (!_project.DataQuerier.ContainsTable("[TestResults]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[TestResults]
                    (
                        [ID] INTEGER NOT NULL,
                        [ObjectID] NVARCHAR(100),
                        [TestResultMode] INTEGER,
                        [Name] NVARCHAR(300),
                        [ImageBase64] NTEXT,
                        [OrderPosition] INTEGER,
                        [NumericValue] INTEGER,
                        [CummulationMinValue] INTEGER,
                        [CummulationMaxValue] INTEGER,
                        [ImageKey] NVARCHAR(200),
                        [ColorCode] NVARCHAR(30),
                        [ChartColorCode] NVARCHAR(30)
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD
                    CONSTRAINT [Primary Key 540958430584309] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.15
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion016()
    {
        // The foreign key to TestResults has no cascade rule, so a TestResults row that is still
        // referenced cannot be deleted.
        if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCasesHistory]", "[TestResultID]"))
        {
            // This step requires the TestResults table from step 015, because the foreign key
            // references it.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCasesHistory]
                    ADD [TestResultID] INTEGER");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCasesHistory]
                    ADD
                    CONSTRAINT [ForeignKey212372]
                    FOREIGN KEY ([TestResultID])
                    REFERENCES [TestResults] ([ID])");
        }
        // The old TestResult column is dropped after the new TestResultID column is in place, and
        // this step copies no values between them.
        if (_project.DataQuerier.ContainsTableColumn("[RunnableTestCasesHistory]", "[TestResult]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCasesHistory]
                    DROP COLUMN [TestResult]");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.16
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion017()
    {
        // Runs step 015 first so TestResults exists before its columns are checked. If 015 creates
        // the table, its CREATE already includes ImageKey and the check below finds nothing to
        // add.
        performUpdateToVersion015();
        if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[ImageKey]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD [ImageKey] NVARCHAR(200)");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.17
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion018()
    {
        // Adds a nullable column, so existing runs have no environment value.
        if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[Environment]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD [Environment] NVARCHAR(400)");
        }
        return true;
    }

    /// <summary>
    ///     Update MSSQL DB to 0.18
    /// </summary>
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion019()
    {
        // Each of the three columns is checked on its own, so a partly upgraded table only
        // receives the columns it lacks.
        if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[UserFinishedSamName]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD [UserFinishedSamName] NVARCHAR(300)");
        }
        if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[UserLastEditedSamName]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD [UserLastEditedSamName] NVARCHAR(300)");
        }
        if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[UserStartedSamName]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD [UserStartedSamName] NVARCHAR(300)");
        }
        return true;
    }

    #endregion

    #region Fields

    private const int latestDatabaseVersion = 199;
    private const int MaxLoopRetryCount = 1;
    private const int MaxErrorCountPerVersion = 0;
    private const int MaxTotalErrorCount = 0;

    private readonly bool _force;
    /// <summary>
    /// The project whose DataQuerier every upgrade step uses for its checks, DDL and data changes.
    /// </summary>
    private readonly Project _project;
    /// <summary>
    /// Passed to the ProjectRecalculator created by performOneTimeUpdateAfter.
    /// </summary>
    private readonly BugTrackerModuleBase _bugTrackerModule;

    private bool _disposed;
    private int _totalErrorCount;
    private bool _wantPerformOneTimeUpdateAfter;
    private bool _writeProtocolFailed;

    #endregion

}
