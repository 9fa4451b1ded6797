/*
 * Upgrades a project database step by step: each method brings the schema or stored data to one
 * version number. Most steps first ask _project.DataQuerier whether a table, column, index or key
 * already exists, and only run DDL when it is missing. Many steps call other steps first,
 * sometimes with higher numbers, so that the objects they rely on exist. A few steps move data
 * rather than schema: bug-tracker issue IDs leave Settings for BugTrackerItems, HTML descriptions
 * get a plain-text copy, inline image files move between folders, and order positions are
 * recalculated across the planned and unplanned test hierarchies. Every step returns a boxed bool.
 */
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.Helper;
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Tools;
using VelbeLio;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

public sealed partial class ProjectUpgradeConverter : IDisposable
{
    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion082()
    {
        // Three other steps run before the order-position columns are added and the hierarchies
        // recalculated. Their own guards decide whether they change anything on this call.
        performUpdateToVersion057();
        performUpdateToVersion152();
        performUpdateToVersion161();

        // The same check-and-add helper is applied to the six hierarchy tables: suits, cases and
        // variants, plus their runnable counterparts.
        checkAddOrderPositionExtendedColumns(@"[dbo].[TestSuits]");
        checkAddOrderPositionExtendedColumns(@"[dbo].[TestCases]");
        checkAddOrderPositionExtendedColumns(@"[dbo].[TestCaseVariants]");
        checkAddOrderPositionExtendedColumns(@"[dbo].[RunnableTestSuits]");
        checkAddOrderPositionExtendedColumns(@"[dbo].[RunnableTestCases]");
        checkAddOrderPositionExtendedColumns(@"[dbo].[RunnableTestCaseVariants]");

        // The dependency manager is switched off for the whole recalculation. Its earlier state is
        // put back in the finally block, so an exception thrown partway through the loops still
        // leaves IsEnabled as it was before the step began.
        var oldIsDependencyManagerEnabled = _project.DependencyManager.IsEnabled;
        _project.DependencyManager.IsEnabled = false;
        try
        {
            // Each object recalculates its positions first from the parent side and then from the
            // child side, in synchronous mode, so one object finishes before the next starts. The
            // order is planned cases, planned units, planned variants, then units, cases and
            // variants.
            foreach (var plannedTestCase in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
            {
                plannedTestCase.RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                plannedTestCase.RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
            }
            foreach (var plannedTestUnit in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
            {
                plannedTestUnit.RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                plannedTestUnit.RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
            }
            // Planned test case variants are fetched from TestCaseManager, while the two planned
            // lists above come from TestRunManager.
            foreach (var plannedTestCaseVariant in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
            {
                plannedTestCaseVariant.RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                plannedTestCaseVariant.RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
            }

            // The unplanned units and variants use GetAllTestUnits and GetAllTestCaseVariants,
            // while the cases use the DeepFlat listing like the planned objects.
            foreach (var testUnit in _project.TestUnitManager.GetAllTestUnits())
            {
                testUnit.RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                testUnit.RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
            }
            foreach (var testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
            {
                testCase.RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                testCase.RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
            }
            foreach (var testCaseVariant in _project.TestCaseManager.GetAllTestCaseVariants())
            {
                testCaseVariant.RecalculateParentHierarchyOrderPositions(AsynchronousMode.Synchronous);
                testCaseVariant.RecalculateChildHierarchyOrderPositions(AsynchronousMode.Synchronous);
            }
        }
        finally
        {
            _project.DependencyManager.IsEnabled = oldIsDependencyManagerEnabled;
        }
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion083()
    {
        // Repeats the whole 082 step, which includes a second full pass of order-position
        // recalculation over every hierarchy.
        performUpdateToVersion082();
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion084()
    {
        // Attributes.ID becomes an identity column only when it isn't one yet, so a second run
        // changes nothing.
        if (!_project.DataQuerier.IsIdentityColumn(_project.ConnectionString, @"Attributes", "ID"))
        {
            _project.DataQuerier.MakeIdentityColumn(_project.ConnectionString, @"Attributes", "ID");
        }
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion085()
    {
        // The primary key on ID is added only when Attributes has no primary key at all. If the
        // table already has a key on some other column, that key stays and this one is not added.
        if (!containsPrimaryKey(@"[Attributes]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Attributes]
                    ADD
                    CONSTRAINT [Primary Key 24358974389574389] PRIMARY KEY ([ID])");
        }
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion086()
    {
        performUpdateToVersion108(); // ensure import source unique identifier was added
        // UniqueID is added as a nullable column with no default, so rows that already exist hold
        // NULL in it after this step.
        if (!_project.DataQuerier.ContainsTableColumn(@"[Users]", @"[UniqueID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Users]
                    ADD [UniqueID] UNIQUEIDENTIFIER");
        }
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion087()
    {
        performUpdateToVersion108(); // ensure import source unique identifier was added
        // Users and UserGroups are checked separately, so a database where only one of the two has
        // the column gets it added to the other.
        if (!_project.DataQuerier.ContainsTableColumn(@"[Users]", @"[ImportConfigurationID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Users]
                    ADD [ImportConfigurationID] UNIQUEIDENTIFIER");
        }
        if (!_project.DataQuerier.ContainsTableColumn(@"[UserGroups]", @"[ImportConfigurationID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserGroups]
                    ADD [ImportConfigurationID] UNIQUEIDENTIFIER");
        }
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion088()
    {
        // Ensure all beans have a UniqueID column.
        checkAddUniqueID(@"[Attachments]");
        checkAddUniqueID(@"[Attributes]");
        checkAddUniqueID(@"[AttributeStyleFields]");
        checkAddUniqueID(@"[AttributeStyles]");
        checkAddUniqueID(@"[ConfiguredReportParameters]");
        checkAddUniqueID(@"[ConfiguredReports]");
        checkAddUniqueID(@"[KeepAlives]");
        checkAddUniqueID(@"[Locks]");
        checkAddUniqueID(@"[ObjectPermissions]");
        checkAddUniqueID(@"[PersistentCache]");
        checkAddUniqueID(@"[RunnableTestCaseResultItems]");
        checkAddUniqueID(@"[RunnableTestCases]");
        checkAddUniqueID(@"[RunnableTestCaseVariants]");
        checkAddUniqueID(@"[RunnableTestCaseVariantValues]");
        checkAddUniqueID(@"[RunnableTestSuits]");
        checkAddUniqueID(@"[Settings]");
        checkAddUniqueID(@"[TestCases]");
        checkAddUniqueID(@"[TestCaseVariants]");
        checkAddUniqueID(@"[TestCaseVariantValues]");
        checkAddUniqueID(@"[TestContainers]");
        checkAddUniqueID(@"[TestEnvironments]");
        checkAddUniqueID(@"[TestPlans]");
        checkAddUniqueID(@"[TestResults]");
        checkAddUniqueID(@"[TestRuns]");
        checkAddUniqueID(@"[TestSuits]");
        checkAddUniqueID(@"[TestVariantPresets]");
        checkAddUniqueID(@"[TestVariantPresetValueGroups]");
        checkAddUniqueID(@"[TestVariantPresetValues]");
        checkAddUniqueID(@"[TestVariants]");
        checkAddUniqueID(@"[TestVariantValues]");
        checkAddUniqueID(@"[UserGroups]");
        checkAddUniqueID(@"[UserNotifications]");
        checkAddUniqueID(@"[UserMemberships]");
        checkAddUniqueID(@"[Users]");
        checkAddUniqueID(@"[ChangeLog]");
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion089()
    {
        // This step does nothing but run the 076 step.
        performUpdateToVersion076();
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion090()
    {
        // createIndexes is shared by steps 090, 094, 095 and 101. From here on most steps return
        // false; 082 to 089, 091 and 110 return true.
        createIndexes();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion091()
    {
        // Does no work and only returns true.
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion092()
    {
        // Each index is created only when ContainsIndex finds no index of that name on its table.
        // Each index stands alone, and a rerun leaves both as they are.
        if (!_project.DataQuerier.ContainsIndex(@"[RunnableTestCaseResultItems]", @"[IX_RTCRI_43782564378]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCRI_43782564378]
                    ON [RunnableTestCaseResultItems]
                    ([ParentHierarchyIDs])");
        }
        if (!_project.DataQuerier.ContainsIndex(@"[RunnableTestCaseVariants]", @"[IX_RTCV_489723489]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_489723489]
                    ON [RunnableTestCaseVariants]
                    ([ParentHierarchyIDs])");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion093()
    {
        // The 152 step runs before ParentHierarchyIDs is indexed on TestCases, TestSuits and
        // TestCaseVariants. Each of those indexes again has its own existence check.
        performUpdateToVersion152();
        if (!_project.DataQuerier.ContainsIndex(@"[TestCases]", @"[IX_RTCV_472367843]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_472367843]
                    ON [TestCases]
                    ([ParentHierarchyIDs])");
        }
        if (!_project.DataQuerier.ContainsIndex(@"[TestSuits]", @"[IX_RTCV_269438732]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_269438732]
                    ON [TestSuits]
                    ([ParentHierarchyIDs])");
        }
        if (!_project.DataQuerier.ContainsIndex(@"[TestCaseVariants]", @"[IX_RTCV_23876723]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE NONCLUSTERED INDEX [IX_RTCV_23876723]
                    ON [TestCaseVariants]
                    ([ParentHierarchyIDs])");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion094()
    {
        // Same body as 090 and 095.
        createIndexes();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion095()
    {
        // 096 and 121 reach createIndexes through this step.
        createIndexes();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion096()
    {
        // Step 095 runs first, so createIndexes runs before EMailTexts is created. Steps 097 to
        // 101 chain down into this one.
        performUpdateToVersion095();
        if (!_project.DataQuerier.ContainsTable(@"[EMailTexts]"))
        {
            // The table, its primary key and the unique constraint on Name are all created inside
            // one existence check. If the table already exists, the constraints are not checked
            // again. The unique constraint means two texts can never share a Name.
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[EMailTexts]
                    (
                        [ID] INTEGER IDENTITY(1,1) NOT NULL,
                        [UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
                        [Name] NVARCHAR (500) NOT NULL,
                        [Subject] NVARCHAR (500),
                        [Content] NText

                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[EMailTexts]
                    ADD
                    CONSTRAINT [Primary Key 423892398] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[EMailTexts]
                    ADD
                    CONSTRAINT [Unique 991239923] UNIQUE([Name])");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion097()
    {
        performUpdateToVersion096();
        if (!_project.DataQuerier.ContainsTable(@"[Tags]"))
        {
            // Tags links to its owner only through the OwningID and OwningType pair, with no
            // foreign key. A tag row can therefore name any row by ID and type name, and nothing
            // removes it when that row goes.
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[Tags]
                    (
                        [ID] INTEGER IDENTITY(1,1) NOT NULL,
                        [Tag] NVARCHAR (500) NOT NULL,
                        [OwningID] INTEGER,
                        [OwningType] NVARCHAR(50)

                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Tags]
                    ADD
                    CONSTRAINT [Primary Key 4396724389] PRIMARY KEY ([ID])");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion098()
    {
        performUpdateToVersion097(); // Ensure table Tags exists.
        // The plural column is added first so that the UPDATE below has a target. Old integer IDs
        // are stored as text, so 42 becomes '42'. The foreign key must be dropped before the old
        // column, because SQL Server refuses to drop a column a constraint still references. Once
        // the old column is gone, the second check fails and a rerun skips the copy.
        if (!_project.DataQuerier.ContainsTableColumn(@"[TestCases]", @"[DependsUponTestCaseIDs]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCases]
                    ADD [DependsUponTestCaseIDs] NVARCHAR(200) NULL");
        }
        if (_project.DataQuerier.ContainsTableColumn(@"[TestCases]", @"[DependsUponTestCaseID]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestCases] SET [DependsUponTestCaseIDs] = [DependsUponTestCaseID]");
            _project.DataQuerier.DropConstraint(@"TestCases", @"FK_TestCases_TestCases");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestCases]
                    DROP COLUMN [DependsUponTestCaseID]");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion099()
    {
        performUpdateToVersion098();
        // The new Group column is nullable, so cache rows that already exist keep NULL in it.
        if (!_project.DataQuerier.ContainsTableColumn(@"[PersistentCache]", @"[Group]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
                    ADD [Group] NVARCHAR(255) NULL");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion100()
    {
        // Only chains to 099, which reaches down through 098, 097 and 096 to 095.
        performUpdateToVersion099();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion101()
    {
        performUpdateToVersion100();
        // Running 101 calls createIndexes twice: once through the chain 100, 099, 098, 097, 096,
        // 095, and once here.
        createIndexes();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion102()
    {
        // The table is created already holding AlternativeIssueID, DateModified and
        // UserSamNameModified. On a table made here, the guarded adds in 112 and 115 therefore
        // find these columns and do nothing.
        if (!_project.DataQuerier.ContainsTable(@"[BugTrackerItems]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[BugTrackerItems]
                    (
                        [ID] INTEGER IDENTITY(1,1) NOT NULL,
                        [ObjectID] [int] NULL,
                        [ObjectType] [nvarchar](250) NULL,
                        [IssueID] INTEGER NOT NULL,
                        [State] NVARCHAR (300) NULL,
                        [AlternativeIssueID] NVARCHAR (100) NULL,
                        [DateCreated] DATETIME NULL,
                        [DateModified] DATETIME NULL,
                        [UserSamNameCreated] NVARCHAR(100) NULL,
                        [UserSamNameModified] NVARCHAR(100) NULL
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[BugTrackerItems]
                    ADD
                    CONSTRAINT [PK_BugTrackerItems_ID] PRIMARY KEY ([ID])");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion103()
    {
        // Only ReviewEditState is checked, yet three columns and a foreign key are added together.
        // A table that already has ReviewEditState gets none of them.
        if (!_project.DataQuerier.ContainsTableColumn(@"[TestCases]", @"[ReviewEditState]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].TestCases ADD
                        ReviewEditState int NULL,
                        ReviewUserGroupID int NULL,
                        ReviewMostRecentComment ntext NULL");

            // When a referenced user group is deleted or its ID changes, ReviewUserGroupID is set
            // to NULL, so the test case itself stays.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].TestCases
                    ADD CONSTRAINT FK_TestCases_UserGroups
                    FOREIGN KEY ( ReviewUserGroupID )
                    REFERENCES UserGroups ( ID )
                    ON UPDATE SET NULL
                    ON DELETE SET NULL");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion104()
    {
        if (!_project.DataQuerier.ContainsTable(@"[ReviewHistory]"))
        {
            // UniqueID is NOT NULL with no default here, so every insert into ReviewHistory must
            // supply it.
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[ReviewHistory]
                    (
                        [ID] INTEGER IDENTITY(1,1) NOT NULL,
                        [UniqueID] [uniqueidentifier] NOT NULL,
                        [ObjectID] [int] NOT NULL,
                        [ObjectType] NVARCHAR(250) NOT NULL,
                        [ReviewDate] [datetime] NOT NULL,
                        [ReviewUserID] [int] NOT NULL,
                        [ReviewState] [int] NOT NULL,
                        [ReviewComment] [ntext] NULL
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ReviewHistory]
                    ADD
                    CONSTRAINT [PK_ReviewHistory] PRIMARY KEY ([ID])");
            // The foreign key cascades, so deleting a user deletes that user's review history
            // rows, and an ID change carries through to ReviewUserID.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ReviewHistory]
                    ADD CONSTRAINT [FK_ReviewHistory_Users] FOREIGN KEY([ReviewUserID])
                    REFERENCES [Users] ([ID])
                    ON UPDATE CASCADE
                    ON DELETE CASCADE");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion105()
    {
        // Delegates to 079. Steps 111 and 113 make the same call.
        performUpdateToVersion079();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion106()
    {
        // Delegates to 057, which 082 also runs first.
        performUpdateToVersion057();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion107()
    {
        // Bugtracker issue IDs used to be stored in Settings table, but we now have the new table BugTrackerItems.
        // So we need to move the stuff from settings to the new table.
        var querier = _project.DataQuerier;
        // The loop below reads each row's ScopeElementID as the result item ID and its Value as
        // the issue number.
        var dt = querier.ExecuteTable(@"SELECT * FROM [Settings] WHERE [Scope] = 'PlannedTestCaseResultItem' AND [Name] = 'BugTracker-BugID'");

        if (dt != null)
        {
            var drc = dt.Rows;
            if (drc != null && drc.Count > 0)
            {
                // BugTrackeritem settings exist in current plan, so we have to move them.

                foreach (var dr in dt.AsEnumerable())
                {
                    // Only move settings whose result item still exists.
                    var countOfItems = (int)querier.ExecuteValue(
                        @"SELECT COUNT(*) FROM [RunnableTestCaseResultItems] WHERE [ID] = @ID",
                        querier.CreateParameterCollection(querier.CreateParameter(@"@ID", dr[@"ScopeElementID"])));
                    // The cast to int holds because COUNT(*) returns an int in SQL Server. A
                    // setting whose result item is gone gets no BugTrackerItems row.
                    if (countOfItems > 0)
                    {
                        // Is a RunnableTestCaseResultItem based setting. We need to move that one.
                        using (var updater = querier.CreateUpdater())
                        {
                            // With parameter 0 the query matches no row, since BugTrackerItems.ID
                            // is IDENTITY(1,1) and starts at 1. CheckGetOrAddNewRow then supplies
                            // the row that is filled and written by Update. The source Settings
                            // rows are not deleted.
                            updater.Open(
                                @"SELECT * FROM [BugTrackerItems] WHERE [ID]=@ID",
                                querier.CreateParameterCollection(querier.CreateParameter(@"@ID", 0)));
                            var dr2 = updater.CheckGetOrAddNewRow();
                            dr2[@"ObjectID"] = dr[@"ScopeElementID"];
                            // ObjectType is fixed to the table name, which pairs with ObjectID to
                            // say which result item the issue belongs to.
                            dr2[@"ObjectType"] = @"RunnableTestCaseResultItems";
                            dr2[@"IssueID"] = dr[@"Value"];
                            dr2[@"UserSamNameCreated"] = dr[@"UserSamNameCreated"];
                            updater.Update();
                        }
                    }
                }
            }
        }

        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion108()
    {
        // Counts the columns this call added: 0 when both already existed, 1 when only one was
        // missing, 2 when both were added just now.
        var numberOfUpdates = 0;
        if (!_project.DataQuerier.ContainsTableColumn(@"Users", @"[ImportSourceUniqueIdentifier]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Users]
                        ADD [ImportSourceUniqueIdentifier] NVARCHAR(400)");
            numberOfUpdates++;
        }
        if (!_project.DataQuerier.ContainsTableColumn(@"UserGroups", @"[ImportSourceUniqueIdentifier]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserGroups]
                        ADD [ImportSourceUniqueIdentifier] NVARCHAR(400)");
            numberOfUpdates++;
        }
        // Only when first time did something, convert import identifiers from settings to DB columns.
        if (numberOfUpdates == 2)
        {
            // Step 117 runs the same conversion without this guard.
            convertActiveDirectoryImportSettings();
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion109()
    {
        // Add PlainTextDescription to RunnableTestCaseResultItems.
        var querier = _project.DataQuerier;
        // The plain-text fill runs only in the call that adds the column. Once the column exists,
        // the whole block is skipped, and rows written later get no value from this step.
        if (!_project.DataQuerier.ContainsTableColumn(@"RunnableTestCaseResultItems", @"[PlainTextDescription]"))
        {
            querier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCaseResultItems] ADD [PlainTextDescription] NTEXT");
            // Only rows whose Description is not NULL are read, so the rest keep
            // PlainTextDescription NULL.
            var dtItems = querier.ExecuteTable(@"SELECT [ID],[Description] FROM [RunnableTestCaseResultItems] WHERE [Description] IS NOT NULL");
            // The querier gives null for no rows.
            foreach (var drItem in dtItems?.AsEnumerable() ?? Enumerable.Empty<DataRow>())
            {
                // A new updater is opened for each row by its ID, so each row is read and written
                // on its own.
                using (var updater = querier.CreateUpdater())
                {
                    updater.Open(
                        @"SELECT * FROM [RunnableTestCaseResultItems] WHERE [ID]=@ID",
                        querier.CreateParameterCollection(querier.CreateParameter(@"@ID", drItem["ID"])));
                    var dr2 = updater.CheckGetOrAddNewRow();
                    // An empty description is also left unset. Otherwise tags are stripped first
                    // and entities cleaned afterwards, so an encoded '&lt;' from the text is not
                    // turned into markup and then removed.
                    var description = DBHelper.ReadFieldString(drItem["Description"]);
                    if (!string.IsNullOrEmpty(description))
                    {
                        dr2["PlainTextDescription"] = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(description));
                    }
                    updater.Update();
                }
            }
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion110()
    {
        // Does no work and only returns true.
        return true;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion111()
    {
        // Third step that does nothing but call 079.
        performUpdateToVersion079();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion112()
    {
        // Adds AlternativeIssueID to BugTrackerItems.
        if (!_project.DataQuerier.ContainsTableColumn(@"BugTrackerItems", @"[AlternativeIssueID]"))
        {
            // Added with no NOT NULL, so existing bug-tracker rows hold NULL here.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[BugTrackerItems] ADD [AlternativeIssueID] NVARCHAR(100)");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion113()
    {
        // Delegates to 079, as 105 and 111 do.
        performUpdateToVersion079();
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion114()
    {
        performUpdateToVersion112(); // Add AlternativeIssueID to BugTrackerItems
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion115()
    {
        // Adds DateModified & UserSamNameModified to BugTrackerItems.
        if (!_project.DataQuerier.ContainsTableColumn(@"BugTrackerItems", @"[DateModified]"))
        {
            // Each column has its own check, so a table that has only one of the two gets just the
            // other.
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[BugTrackerItems] ADD [DateModified] DATETIME");
        }
        if (!_project.DataQuerier.ContainsTableColumn(@"BugTrackerItems", @"[UserSamNameModified]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[BugTrackerItems] ADD [UserSamNameModified] NVARCHAR (350)");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion116()
    {
        // Six later-numbered steps run before inline image URLs are adjusted, so the adjuster
        // works on the database those steps leave behind.
        performUpdateToVersion126();
        performUpdateToVersion132();
        performUpdateToVersion138();
        performUpdateToVersion146();
        performUpdateToVersion152();
        performUpdateToVersion161();

        // Update inline image URLs.
        var inlineImagesUrlAdjuster = new ProjectInlineImagesUrlAdjuster(_project);
        inlineImagesUrlAdjuster.AdjustImageUrls();

        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion117()
    {
        // Runs the import-settings conversion every time, unlike 108, which calls it only when
        // both import-identifier columns were just added.
        convertActiveDirectoryImportSettings();

        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion118()
    {
        // Move inline images from the variant folders into their test case folders.
        var oldFolder = new DirectoryInfo(ZspPathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName, @"PlannedTestCaseVariant"));
        // Only files directly in the old folder move, keeping their names, so
        // PlannedTestCaseVariant\x.png ends up as PlannedTestCase\x.png. Subfolders and the old
        // folder itself stay in place. Create does nothing when the target folder already exists.
        if (oldFolder.Exists)
        {
            var newFolder = new DirectoryInfo(ZspPathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName, @"PlannedTestCase"));
            newFolder.Create();
            foreach (var fi in oldFolder.GetFiles())
            {
                var newPath = ZspPathHelper.Combine(newFolder.FullName, fi.Name);
                ZspSafeFileOperations.SafeMoveFile(fi.FullName, newPath);
            }
        }
        // The same move for the unplanned pair: files in TestCaseVariant go into TestCase.
        oldFolder = new DirectoryInfo(ZspPathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName, @"TestCaseVariant"));
        if (oldFolder.Exists)
        {
            var newFolder = new DirectoryInfo(ZspPathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName, @"TestCase"));
            newFolder.Create();
            foreach (var fi in oldFolder.GetFiles())
            {
                var newPath = ZspPathHelper.Combine(newFolder.FullName, fi.Name);
                ZspSafeFileOperations.SafeMoveFile(fi.FullName, newPath);
            }
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion119()
    {
        // Add table PrecalculatedValues.
        if (!_project.DataQuerier.ContainsTable(@"[PrecalculatedValues]"))
        {
            // A value can be stored in text, int, date, memo or decimal form. decimal(18, 10)
            // keeps 10 of its 18 digits after the point, so the largest value is
            // 99999999.9999999999. Apart from the primary key, only Name is indexed.
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[PrecalculatedValues]
                    (
                        [ID] [int] IDENTITY(1,1) NOT NULL,
                        [Name] [nvarchar](100) NOT NULL,
                        [UserReadableName] [nvarchar](150) NULL,
                        [Key1] [nvarchar](50) NULL,
                        [Key2] [nvarchar](50) NULL,
                        [Key3] [nvarchar](50) NULL,
                        [Category] [nvarchar](100) NULL,
                        [Type] [nvarchar](50) NULL,
                        [Date] [datetime] NULL,
                        [Value] [nvarchar](MAX) NULL,
                        [ValueInt] [int] NULL,
                        [ValueDateTime] [datetime] NULL,
                        [ValueDecimal] [decimal](18, 10) NULL,
                        [ValueMemo] [ntext] NULL,
                        [RefersToObjectID] [int] NULL,
                        [RefersToObjectType] [nvarchar](50) NULL,
                        [ParentHierarchyIDs] [nvarchar](300) NULL,
                        [HierarchyIDs] [nvarchar](300) NULL
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PrecalculatedValues]
                    ADD
                    CONSTRAINT [PK_PrecalculatedValues] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"CREATE INDEX [IX_PrecalculatedValues_Name] ON [PrecalculatedValues] ([Name])");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion120()
    {
        // Recreate index.
        if (_project.DataQuerier.ContainsIndex(@"[PersistentCache]", @"[IX_PersistentCache_03]"))
        {
            // The index is dropped and rebuilt on ObjectID, ObjectType and Name only when it
            // already exists. A database without it gets none from this step.
            _project.DataQuerier.DropIndex(@"[PersistentCache]", @"[IX_PersistentCache_03]");
            _project.DataQuerier.ExecuteNonQuery(@"CREATE INDEX [IX_PersistentCache_03]
                    ON [PersistentCache]
                    ([ObjectID], [ObjectType], [Name])");
        }
        return false;
    }

    [Obfuscation(Exclude = true)]
    private object performUpdateToVersion121()
    {
        // Follows the same pattern as 096. It runs 095 first, then creates HtmlEditorTextModules,
        // its key and its unique Name inside one existence check, so two modules can never share a
        // Name.
        performUpdateToVersion095();
        if (!_project.DataQuerier.ContainsTable(@"[HtmlEditorTextModules]"))
        {
            _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[HtmlEditorTextModules]
                    (
                        [ID] INTEGER IDENTITY(1,1) NOT NULL,
                        [UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
                        [Category] INTEGER NOT NULL,
                        [Name] NVARCHAR (500) NOT NULL,
                        [Html] NTEXT
                    )");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[HtmlEditorTextModules]
                    ADD
                    CONSTRAINT [Primary Key 23982394] PRIMARY KEY ([ID])");
            _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[HtmlEditorTextModules]
                    ADD
                    CONSTRAINT [Unique 235287463834] UNIQUE([Name])");
        }
        return false;
    }
}
