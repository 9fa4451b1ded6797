/*
 * Brings an older project database schema forward one version step at a time, from 020 to 038.
 * Each method runs DDL and, for some steps, data migration through the shared _project.DataQuerier
 * and returns true. Most statements sit behind an existence check (ContainsTable,
 * ContainsTableColumn, ContainsConstraint), so running a step again on a database that already has
 * the change leaves it alone. Later steps build on earlier ones: 021 keys the TestPlanID columns
 * added in 020, and 036 fills the TestEnvironmentID column that 035 adds. After creating a table,
 * a step calls CacheManager.InvalidateData before running more schema checks against it.
 */
#pragma warning disable 1591

#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Properties;
using Resources = SybeNix.Runtime.Properties.Resources;

#endregion

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    public sealed partial class ProjectUpgradeConverter : IDisposable
    {
        #region INTERNAL VERSIONING

        /// <summary>
        /// Step 020 adds a TestPlanID column to the runnable case and suite tables and makes their
        /// TestRunID nullable, so a row can be stored with no run value.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion020()
        {
            // Both ALTERs sit under one column check, so if TestPlanID already exists the
            // TestRunID nullability change is skipped as well.
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestPlanID]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestPlanID] INTEGER");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ALTER COLUMN [TestRunID] INTEGER NULL");
                }

            // Same two changes as above, applied to RunnableTestSuits with its own independent
            // check.
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestPlanID]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [TestPlanID] INTEGER");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ALTER COLUMN [TestRunID] INTEGER NULL");
                }

            return true;
        }

        /// <summary>
        /// Step 021 ties the TestPlanID columns from step 020 to TestPlans; it needs those columns
        /// to exist, or the ALTER fails.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion021()
        {
            // The check is by constraint name only, so any constraint already carrying this name
            // counts as present, whatever it references.
            if (!_project.DataQuerier.ContainsConstraint("[RunnableTestCases]", "[ForeignKey218736218]"))
                {
                    // ON DELETE CASCADE means deleting a TestPlans row also deletes every
                    // RunnableTestCases row whose TestPlanID points to it.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD
                    CONSTRAINT [ForeignKey218736218]
                    FOREIGN KEY ([TestPlanID])
                    REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");
                }

            // This existence check looks on [RunnableTestSuits], the same table the constraint is
            // added to.
            if (!_project.DataQuerier.ContainsConstraint("[RunnableTestSuits]", "[ForeignKey291894711]"))
                {
                    // Same cascade for suites: a deleted test plan takes its RunnableTestSuits
                    // rows with it.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD
                    CONSTRAINT [ForeignKey291894711]
                    FOREIGN KEY ([TestPlanID])
                    REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");
                }

            return true;
        }

        /// <summary>
        /// Step 022 records on each test run which runnable test case was performed last.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion022()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[LastPerformedRunnableTestCaseID]"))
                {
                    // Column and foreign key are added together under one check, so a database
                    // with the column but no key is not given the key here.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD [LastPerformedRunnableTestCaseID] INTEGER");
                    // No ON DELETE clause is given, so the default action applies: deleting a
                    // RunnableTestCases row that some TestRuns row still points to is refused by
                    // the database.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD
                    CONSTRAINT [ForeignKey91274291444]
                    FOREIGN KEY ([LastPerformedRunnableTestCaseID])
                    REFERENCES [RunnableTestCases] ([ID])");
                }

            return true;
        }

        /// <summary>
        /// Step 023 creates the report configuration tables, then runs three later-numbered steps
        /// and the change-protocol column check for a fixed list of tables.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion023()
        {
            //Add changes for ConfiguredReports
            //Create new table if it does not exist
            if (!_project.DataQuerier.ContainsTable("[ConfiguredReports]"))
                {
                    // The table is built in three statements: create it, add the primary key on
                    // ID, then turn ID into an identity column.
                    _project.DataQuerier.ExecuteNonQuery(
                        @"CREATE TABLE dbo.[ConfiguredReports]
                    (
                    [ID] INTEGER NOT NULL,
                    [Title] NVARCHAR (300) NOT NULL,
                    [ReportUniqueID] UNIQUEIDENTIFIER NOT NULL,
                    [Description] NTEXT,
                    [DateCreated] DATETIME,
                    [DateModified] DATETIME,
                    [UserSamNameCreated] NVARCHAR (350),
                    [UserSamNameModified] NVARCHAR (350)
                    );");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ConfiguredReports]
                    ADD
                    CONSTRAINT [Primary Key 548759834574389] PRIMARY KEY ([ID]);");
                    // With IDENTITY (8, 1) the first generated ID is 8, then 9, 10 and so on.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ConfiguredReports]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (8, 1);");
                }

            // ConfiguredReportParameters is created after ConfiguredReports because its foreign
            // key below references that table's ID.
            if (!_project.DataQuerier.ContainsTable("[ConfiguredReportParameters]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(
                        @"CREATE TABLE dbo.[ConfiguredReportParameters]
                    (
                    [ID] INTEGER NOT NULL,
                    [ConfiguredReportID] INTEGER NOT NULL,
                    [Name] NVARCHAR (150) NOT NULL,
                    [Value] NVARCHAR (1024),
                    [DateCreated] DATETIME,
                    [DateModified] DATETIME,
                    [UserSamNameCreated] NVARCHAR (350),
                    [UserSamNameModified] NVARCHAR (350)
                    );");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ConfiguredReportParameters]
                    ADD
                    CONSTRAINT [Primary Key 40389242389742389] PRIMARY KEY ([ID])");
                    // With IDENTITY (5, 1) the first generated parameter ID is 5.
                    _project.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [dbo].[ConfiguredReportParameters]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (5, 1);");
                    // Cascade delete: removing a ConfiguredReports row removes all its parameter
                    // rows.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ConfiguredReportParameters]
                    ADD
                    CONSTRAINT [ForeignKey9] FOREIGN KEY ([ConfiguredReportID])
                    REFERENCES [ConfiguredReports] ([ID]) ON DELETE CASCADE");
                }

            //otherwise the next ALTER TABLE will not find the ConfiguredReports table!
            _project.DataQuerier.CacheManager.InvalidateData();

            //Add changes for default columns
            performUpdateToVersion041();

            // Steps 041, 108 and 152 run here inline, after the cache reset, so their changes are
            // applied at this point as well as at their own version numbers.
            performUpdateToVersion108();
            
            // These calls take no arguments and their return values are ignored; any exception
            // they throw ends this step.
            performUpdateToVersion152();

            //Bugfixing VersionUpgrade 41
            //Add ChangedByName, ChangedDate columns of 41 if the user is still in version 40 and did not upgrade to version 41 before:
            checkAddChangeProtocolFields("[Attachments]");
            // Each call gets the bracketed table name; the list includes the two tables created
            // above, which is why the cache invalidation must come first.
            checkAddChangeProtocolFields("[Attributes]");
            checkAddChangeProtocolFields("[ConfiguredReportParameters]");
            checkAddChangeProtocolFields("[ConfiguredReports]");
            checkAddChangeProtocolFields("[ObjectPermissions]");
            checkAddChangeProtocolFields("[RunnableTestCases]");
            checkAddChangeProtocolFields("[RunnableTestCasesHistory]");
            checkAddChangeProtocolFields("[RunnableTestSuits]");
            checkAddChangeProtocolFields("[Settings]");
            checkAddChangeProtocolFields("[TestCases]");
            checkAddChangeProtocolFields("[TestPlans]");
            checkAddChangeProtocolFields("[TestResults]");
            checkAddChangeProtocolFields("[TestRuns]");
            checkAddChangeProtocolFields("[TestSuits]");
            checkAddChangeProtocolFields("[UserGroups]");
            checkAddChangeProtocolFields("[UserMemberships]");
            checkAddChangeProtocolFields("[Users]");

            return true;
        }

        /// <summary>
        /// Step 024 adds two nullable integer columns to TestResults; existing rows get NULL in
        /// both.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion024()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[CummulationMinValue]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD [CummulationMinValue] INTEGER");
                }

            // The two columns have independent checks, so a database holding only one of them
            // gains just the other.
            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[CummulationMaxValue]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD [CummulationMaxValue] INTEGER");
                }

            return true;
        }

        /// <summary>
        /// Step 025 creates the UserNotifications table with its keys, then adds the
        /// change-protocol columns to it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion025()
        {
            //Add changes for UserNotifications
            //Create new table if it does not exist
            if (!_project.DataQuerier.ContainsTable("[UserNotifications]"))
                {
                    // The three reference columns are nullable; ON DELETE SET NULL below needs
                    // that to work.
                    _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[UserNotifications]
                    (
                        [ID] INTEGER NOT NULL,
                        [ReceivingUserID] INTEGER,
                        [ReceivingUserGroupID] INTEGER,
                        [SendingDate] DATETIME,
                        [SendingUserID] INTEGER,
                        [Message] NTEXT,
                        [WasRead] BIT
                    )");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD
                    CONSTRAINT [Primary Key 7439587438957] PRIMARY KEY ([ID])");
                    // IDENTITY (1, 1): generated notification IDs start at 1.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
                    // ON DELETE SET NULL keeps the notification when its receiving user is deleted
                    // and only clears ReceivingUserID.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD
                    CONSTRAINT [ForeignKey194812]
                    FOREIGN KEY ([ReceivingUserID])
                    REFERENCES [Users] ([ID]) ON DELETE SET NULL");
                    // Deleting a user group clears ReceivingUserGroupID in its notifications
                    // instead of deleting them.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD
                    CONSTRAINT [ForeignKey194813]
                    FOREIGN KEY ([ReceivingUserGroupID])
                    REFERENCES [UserGroups] ([ID]) ON DELETE SET NULL");
                    // Deleting the sending user clears SendingUserID; the message and other fields
                    // stay.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD
                    CONSTRAINT [ForeignKey194814]
                    FOREIGN KEY ([SendingUserID])
                    REFERENCES [Users] ([ID]) ON DELETE SET NULL");
                }

            //otherwise the next ALTER TABLE will not find the UserNotifications table!
            _project.DataQuerier.CacheManager.InvalidateData();

            //Add changes for default columns
            checkAddChangeProtocolFields("[UserNotifications]");

            return true;
        }

        /// <summary>
        /// Step 026 adds five notification columns, each under its own check; none gets a default,
        /// so existing rows hold NULL in all of them.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion026()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[UserNotifications]", "[UniqueID]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD [UniqueID] UNIQUEIDENTIFIER");
                }

            // Checks are per column, so a table holding some of these columns gains only the
            // missing ones.
            if (!_project.DataQuerier.ContainsTableColumn("[UserNotifications]",
                                                          "[GroupUniqueID]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD [GroupUniqueID] UNIQUEIDENTIFIER");
                }

            if (!_project.DataQuerier.ContainsTableColumn("[UserNotifications]",
                                                          "[RelatedUniqueIDs]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD [RelatedUniqueIDs] NTEXT");
                }

            if (!_project.DataQuerier.ContainsTableColumn("[UserNotifications]",
                                                          "[AssociatedElementID]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[UserNotifications]
                    ADD [AssociatedElementID] INTEGER");
                }

            if (!_project.DataQuerier.ContainsTableColumn("[UserNotifications]",
                                                          "[AssociatedElementTableName]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [dbo].[UserNotifications]
                    ADD [AssociatedElementTableName] NVARCHAR(200)");
                }

            return true;
        }

        /// <summary>
        /// Step 027 creates the TestContainers hierarchy table and links test plans to it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion027()
        {
            //Add changes for TestContainers
            //Create new table if it does not exist
            if (!_project.DataQuerier.ContainsTable("[TestContainers]"))
                {
                    // ParentID references the same table, so containers form a tree; a root
                    // container has NULL ParentID.
                    _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[TestContainers]
                    (
                        [ID] INTEGER NOT NULL,
                        [ParentID] INTEGER,
                        [Name] NVARCHAR(300),
                        [Description] NTEXT,
                        [OrderPosition] INTEGER,
                        [ParentHierarchyIDs] NVARCHAR(300),
                        [IsActive] BIT,
                        [IsArchive] BIT,
                        [IsPackage] BIT,
                        [EnableBatchFinishTestCases] BIT,
                        [EnableInlineFinishTestCases] BIT,
                        [DisplayOptionalWebViewColumns] BIT,
                        [WebViewColumnsToDisplay] NVARCHAR(500),
                        [ImageBase64] $(memo),
                        [ImageKey] NVARCHAR(200),
                        [ImageHashCode] NVARCHAR(100),
                        [Bold] BIT,
                        [DoNotParticipateInResultCumulation] BIT,
                        [UniqueID] UNIQUEIDENTIFIER,
                        [DescriptionRaw] $(memo) NULL
                    )");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
                    ADD
                    CONSTRAINT [Primary Key 237429574389] PRIMARY KEY ([ID])");
                    // The primary key is added before the self-referencing key below, which needs
                    // ID to be a key it can point at.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
                    // Cascade on the self-reference: deleting a container deletes its children,
                    // their children and so on down the tree.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestContainers]
                    ADD
                    CONSTRAINT [ForeignKey194815]
                    FOREIGN KEY ([ParentID])
                    REFERENCES [TestContainers] ([ID]) ON DELETE CASCADE");
                }

            //otherwise the next ALTER TABLE will not find the TestContainers table!
            _project.DataQuerier.CacheManager.InvalidateData();

            //Add changes for default columns
            checkAddChangeProtocolFields("[TestContainers]");

            //Add TestContainerID column
            if (!_project.DataQuerier.ContainsTableColumn("[TestPlans]", "[TestContainerID]"))
                {
                    // Column and key are added together. Cascade chain example: deleting container
                    // 4 deletes the TestPlans rows with TestContainerID 4, and through the keys
                    // from step 021 their RunnableTestCases and RunnableTestSuits rows.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestPlans]
                    ADD [TestContainerID] INTEGER");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestPlans]
                    ADD
                    CONSTRAINT [ForeignKey194816]
                    FOREIGN KEY ([TestContainerID])
                    REFERENCES [TestContainers] ([ID]) ON DELETE CASCADE");
                }

            return true;
        }

        /// <summary>
        /// Step 028 drops AppVersion from TestRuns when present; the values stored in it are lost.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion028()
        {
            //Converting TestRun.AppVersion to read-only property, as it pertains historic information of the run
            //Remove AppVersion column in TestRuns should the user convert from an older version
            if (_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[AppVersion]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    DROP COLUMN [AppVersion]");
                }

            return true;
        }

        /// <summary>
        /// Step 029 adds a nullable OrderPosition to TestPlans; existing plans get NULL there.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion029()
        {
            //Add OrderPosition column
            if (!_project.DataQuerier.ContainsTableColumn("[TestPlans]", "[OrderPosition]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestPlans]
                    ADD [OrderPosition] INTEGER");
                }

            return true;
        }

        /// <summary>
        /// Step 030 adds a nullable Entail flag to ObjectPermissions; existing rows get NULL, not
        /// 0.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion030()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[ObjectPermissions]", "[Entail]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ObjectPermissions]
                    ADD [Entail] BIT");
                }

            return true;
        }

        /// <summary>
        /// Step 031 makes sure TestResults has both Name and Description and, when either had to be
        /// added, moves Description text into Name and empties Description.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion031()
        {
            // Despite its name, the flag becomes true when at least one of the two columns was
            // missing and got added.
            bool containsDescriptionAndNameBeforeStart = false;
            //Add the Name and Description columns to TestResults if they do not exist yet
            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[Name]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD [Name] NVARCHAR(300)");
                    containsDescriptionAndNameBeforeStart = true;
                }

            // Example: Name missing, Description present: Name is added, the flag is set,
            // Description text is copied to Name, then Description is dropped and re-added empty.
            // If both already exist, nothing runs.
            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[Description]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD [Description] NTEXT");
                    containsDescriptionAndNameBeforeStart = true;
                }

            //transfers all data from Description to Name if a column had to be added to the table
            if (containsDescriptionAndNameBeforeStart)
                {
                    // Rows whose Description is NULL are left out, so their Name stays NULL.
                    _project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestResults]
                    SET [Name]=[Description]
                    WHERE [Description] IS NOT NULL");
                    // Dropping and re-adding the column is what empties it: afterwards every row
                    // has NULL Description.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    DROP COLUMN [Description]");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD [Description] NTEXT");
                }

            return true;
        }

        /// <summary>
        /// Step 032 adds the Mode column and removes three flag columns from TestResults; the
        /// dropped values are lost.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion032()
        {
            if (!_project.DataQuerier.ContainsTableColumn("[TestResults]", "[Mode]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    ADD [Mode] INTEGER");
                }

            //Remove unused columns for TestResults
            if (_project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsPartially]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    DROP COLUMN [IsPartially]");
                }

            if (_project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsSelectableByUser]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    DROP COLUMN [IsSelectableByUser]");
                }

            if (_project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsClosable]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestResults]
                    DROP COLUMN [IsClosable]");
                }

            return true;
        }

        /// <summary>
        /// Step 033 adds two nullable ordering columns; existing rows get NULL, so any ordering
        /// must cope with NULL positions.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion033()
        {
            //Add column for ordering TestSuits within a TestPlan
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitOrderPosition]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits]
                    ADD [TestSuitOrderPosition] INTEGER");
                }

            //Add column for ordering TestCases within a TestPlan
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseOrderPosition]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
                    ADD [TestCaseOrderPosition] INTEGER");
                }

            return true;
        }

        /// <summary>
        /// Step 034 adds DeniedPermissions as a required integer with 0 in every existing row.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion034()
        {
            //Add column for denied permissions
            if (!_project.DataQuerier.ContainsTableColumn("[ObjectPermissions]", "[DeniedPermissions]"))
                {
                    // The order matters: the column is added nullable, every row is set to 0, and
                    // only then is it made NOT NULL. Making it NOT NULL while NULLs remain would
                    // fail.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ObjectPermissions]
                    ADD [DeniedPermissions] INTEGER");
                    _project.DataQuerier.ExecuteNonQuery(@"UPDATE [ObjectPermissions]
                    SET [DeniedPermissions] = 0");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[ObjectPermissions]
                    ALTER COLUMN [DeniedPermissions] INTEGER NOT NULL");
                }

            return true;
        }

        /// <summary>
        /// Step 035 replaces the free-text Environment column of TestRuns with a TestEnvironments
        /// table keyed per test plan. It creates the table, turns the distinct environment names
        /// into rows, then links each run through a new TestEnvironmentID column.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion035()
        {
            //Introducing test environments
            if (!_project.DataQuerier.ContainsTable("[TestEnvironments]"))
                {
                    // Environments belong to a test plan; the cascade key below deletes them along
                    // with their plan.
                    _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE dbo.[TestEnvironments]
                    (
                        [ID] INTEGER NOT NULL,
                        [TestPlanID] INTEGER,
                        [Name] NVARCHAR(300),
                        [Description] NTEXT,
                        [OrderPosition] INTEGER
                    )");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestEnvironments]
                    ADD
                    CONSTRAINT [Primary Key 50943957348957] PRIMARY KEY ([ID])");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestEnvironments]
                    ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestEnvironments]
                    ADD
                    CONSTRAINT [ForeignKey194817]
                    FOREIGN KEY ([TestPlanID])
                    REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");

                    //Migrate existing Environments to TestPlans.Environments
                    DataTable ri =
                        _project.DataQuerier.ExecuteTable(
                            @"SELECT *
                    FROM [TestRuns]
                    ORDER BY [TestPlanID], [Environment]");
                    if (ri != null)
                        {
                            // Maps TestPlanID to the environment strings already inserted for that
                            // plan, stored as read from TestRuns rather than as the name written.
                            Dictionary<int, List<string>> createdTestPlanEnvs = new Dictionary<int, List<string>>();
                            // The counter is shared across all plans and never reset, so
                            // OrderPosition keeps rising from plan to plan.
                            int orderCounter = 0;
                            foreach (var dr in ri.AsEnumerable())
                                {
                                    int id;
                                    DBHelper.ReadField(out id, dr["TestPlanID"]);
                                    string env;
                                    DBHelper.ReadField(out env, dr["Environment"]);
                                    // A new row is made when the plan has not been seen yet or
                                    // none of its stored names matches env ignoring case. Example:
                                    // plan 3 runs with "Win", "WIN", "Linux" and plan 5 runs with
                                    // "Win" give three rows: plan 3 "Win" (OrderPosition 0), plan
                                    // 3 "Linux" (1), plan 5 "Win" (2), in whatever order the query
                                    // returns them.
                                    if (!createdTestPlanEnvs.ContainsKey(id) ||
                                        !createdTestPlanEnvs[id].Exists(
                                            delegate(string node) { return string.Compare(node, env, StringComparison.OrdinalIgnoreCase) == 0; }))
                                        {
                                            //Environment for TestPLan does not yet exist -> create
                                            if (!createdTestPlanEnvs.ContainsKey(id))
                                                {
                                                    createdTestPlanEnvs.Add(id, new List<string>());
                                                }
                                            // The string is recorded before the insert, so later
                                            // runs with the same name in any casing are skipped.
                                            createdTestPlanEnvs[id].Add(env);
                                            using (
                                                IAdoNetUpdater u = _project.DataQuerier.CreateUpdater()
                                                )
                                                {
                                                    // The query only has to supply the table's columns
                                                    // for the new row; TOP 1 keeps the rows loaded to at
                                                    // most one.
                                                    u.Open(
                                                        new DataCacheInformation(
                                                            new[]
                                                                {
                                                                    "TestEnvironments"
                                                                }),
                                                        @"SELECT TOP 1 *
                                    FROM [TestEnvironments] ",
                                                        _project.DataQuerier.CreateParameterCollection());
                                                    var row = u.AddNewRow();
                                                    row["TestPlanID"] =
                                                        DBHelper.WriteField(id);
                                                    // A null or empty environment becomes the standard
                                                    // environment name, so runs without an environment
                                                    // still get a row.
                                                    row["Name"] =
                                                        DBHelper.WriteField(
                                                            string.IsNullOrEmpty(env) ? TestEnvironment.StandardName : env);
                                                    row["Description"] =
                                                        DBHelper.WriteField(
                                                            Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion35_AutomaticallyGeneratesDuringUpgradingPleaseAdjust);
                                                    // Post-increment: this row gets the current counter
                                                    // value, and the next inserted environment gets one
                                                    // more.
                                                    row["OrderPosition"] =
                                                        orderCounter++;
                                                    // Each inserted environment uses its own updater,
                                                    // disposed by the using block after this write.
                                                    u.Update();
                                                }
                                        }
                                }
                        }
                }

            //otherwise the next ALTER TABLE will not find the TestEnvironments table!
            _project.DataQuerier.CacheManager.InvalidateData();

            //Add changes for default columns
            checkAddChangeProtocolFields("[TestEnvironments]");

            //Add TestEnvironmentID column
            if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[TestEnvironmentID]"))
                {
                    // The new column starts nullable so it can be added to tables that already
                    // have rows; it is made NOT NULL only at the end.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD [TestEnvironmentID] INTEGER");
                    // Cascade: deleting an environment deletes the test runs that use it.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ADD
                    CONSTRAINT [ForeignKey194818]
                    FOREIGN KEY ([TestEnvironmentID])
                    REFERENCES [TestEnvironments] ([ID]) ON DELETE CASCADE");

                    //For each TestRun, assign proper Id from TestEnvironments
                    DataTable dt = _project.DataQuerier.ExecuteTable("SELECT * FROM [TestEnvironments]");
                    if (dt != null)
                        {
                            foreach (var dr in dt.AsEnumerable())
                                {
                                    int id;
                                    DBHelper.ReadField(out id, dr["ID"]);
                                    int testPlanID;
                                    DBHelper.ReadField(out testPlanID, dr["TestPlanID"]);
                                    string name;
                                    DBHelper.ReadField(out name, dr["Name"]);
                                    // The standard name is turned back into an empty string, and
                                    // the WHERE clause treats an empty @Name as matching the runs
                                    // of the plan that have no environment value.
                                    if (name == TestEnvironment.StandardName)
                                        {
                                            name = string.Empty;
                                        }

                                    // Example: environment ID 12 for plan 3, named "Win", updates
                                    // plan 3 runs with Environment "Win" that have no ID yet. Runs
                                    // already given an ID by an earlier environment row are not
                                    // overwritten.
                                    _project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestRuns]
                            SET [TestEnvironmentID] = @ID
                            WHERE ([Environment] = @Name OR ((@Name IS NULL OR @Name = '') AND ([Environment] IS NULL OR [Environment] = '')))
                            AND ([TestEnvironmentID] = 0 OR [TestEnvironmentID] IS NULL)
                            AND [TestPlanID] = @TestPlanID",
                                                                         _project.DataQuerier.CreateParameterCollection
                                                                             (
                                                                             _project.DataQuerier.CreateParameter("@ID",
                                                                                                                  id),
                                                                             _project.DataQuerier.CreateParameter(
                                                                                 "@Name", name),
                                                                             _project.DataQuerier.CreateParameter(
                                                                                 "@TestPlanID", testPlanID)));
                                }
                        }

                    //Throw away old column Environment  from TestRuns
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    DROP COLUMN [Environment]");

                    // The column is made NOT NULL last, so every run must have an ID by this point
                    // for the statement to work.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
                    ALTER COLUMN [TestEnvironmentID] INTEGER NOT NULL");
                }
            return true;
        }

        /// <summary>
        /// Step 036 gives every test run that still has NULL TestEnvironmentID an environment,
        /// creating one standard-named environment per affected test plan.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion036()
        {
            //Make sure TestRuns exist having all TestEnvironmentIDs set
            if (
                ConvertHelper.ToInt32(
                    _project.DataQuerier.ExecuteValue(
                        @"SELECT COUNT(*) FROM [TestRuns] WHERE [TestEnvironmentID] IS NULL")) >
                0)
                {
                    using (
                        IAdoNetUpdater u = _project.DataQuerier.CreateUpdater()
                        )
                        {
                            // Loads only the runs lacking an environment; these rows are changed
                            // in memory and written back by the final Update.
                            u.Open(
                                new DataCacheInformation(
                                    new[]
                                        {
                                            "TestRuns"
                                        }),
                                @"SELECT * FROM [TestRuns] WHERE [TestEnvironmentID] IS NULL",
                                _project.DataQuerier.CreateParameterCollection());
                            // This connection stays closed while the nested updaters below insert
                            // environments, and is opened again just before the changed runs are
                            // written.
                            u.Connection.Close();
                            // Caches the new environment ID per plan. Example: runs r1 and r2 of
                            // plan 7 and r3 of plan 9 create two environments, and r1 and r2 share
                            // plan 7's ID.
                            Dictionary<int, int> testPlanIdToTestEnvironmentIdList = new Dictionary<int, int>();
                            foreach (DataRow row in u.Rows)
                                {
                                    int testPlanId;
                                    DBHelper.ReadField(out testPlanId, row["TestPlanID"]);
                                    //the value for the TestEnvironmentId column for the given TestPlan
                                    if (!testPlanIdToTestEnvironmentIdList.ContainsKey(testPlanId))
                                        {
                                            //create a new test environment for the given test plan
                                            using (
                                                IAdoNetUpdater u2 = _project.DataQuerier.CreateUpdater()
                                                )
                                                {
                                                    u2.Open(
                                                        new DataCacheInformation(
                                                            new[]
                                                                {
                                                                    "TestEnvironments"
                                                                }),
                                                        @"SELECT TOP 1 * FROM [TestEnvironments]",
                                                        _project.DataQuerier.CreateParameterCollection());
                                                    var rownew = u2.AddNewRow();
                                                    rownew["TestPlanID"] =
                                                        DBHelper.WriteField(testPlanId);
                                                    rownew["Name"] =
                                                        DBHelper.WriteField(TestEnvironment.StandardName);
                                                    rownew["Description"] =
                                                        DBHelper.WriteField(
                                                            Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion35_AutomaticallyGeneratesDuringUpgradingPleaseAdjust);
                                                    // OrderPosition is given the test plan's ID value,
                                                    // not a counter.
                                                    rownew["OrderPosition"] =
                                                        DBHelper.WriteField(testPlanId);
                                                    int id1 = 0;
                                                    // This Update overload takes id1 by reference and,
                                                    // going by its use on the next line, returns the new
                                                    // row's generated ID, which is then cached for the
                                                    // plan.
                                                    u2.Update(ref id1, "TestEnvironments");
                                                    testPlanIdToTestEnvironmentIdList.Add(testPlanId, id1);
                                                }
                                        }
                                    //set the value in TestRuns
                                    row["TestEnvironmentID"] =
                                        DBHelper.WriteField(testPlanIdToTestEnvironmentIdList[testPlanId]);
                                }
                            //store all changed test runs
                            u.Connection.Open();
                            // Writes all changed TestRuns rows in one call after the connection is
                            // reopened.
                            u.Update();
                        }
                }
            return true;
        }

        /// <summary>
        /// Step 037 drops BugTrackerNumber from the test case history table when present; its
        /// stored values are lost.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion037()
        {
            //Remove column BugTrackerNumber from table RunnableTestCasesHistory
            if (_project.DataQuerier.ContainsTableColumn("[RunnableTestCasesHistory]", "[BugTrackerNumber]"))
                {
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCasesHistory]
                    DROP COLUMN [BugTrackerNumber]");
                }

            return true;
        }

        /// <summary>
        /// Step 038 creates the PersistentCache table when missing, with the same change-protocol
        /// columns the other tables get, declared right in the CREATE.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion038()
        {
            //Add changes for PersistentCache
            //Create new table if it does not exist
            if (!_project.DataQuerier.ContainsTable("[PersistentCache]"))
                {
                    // ObjectID and ObjectType are plain columns with no foreign key, so a cache
                    // row is not deleted or checked when the object it names changes.
                    _project.DataQuerier.ExecuteNonQuery(
                        @"CREATE TABLE dbo.[PersistentCache]
                    (
                        [ID] INT NOT NULL,
                        [ObjectID] INT,
                        [ObjectType] NVARCHAR (250),
                        [Name] NVARCHAR (255),
                        [Group] NVARCHAR (255),
                        [Value] NTEXT,
                        [DateCreated] DATETIME,
                        [DateModified] DATETIME,
                        [UserSamNameCreated] NVARCHAR (350),
                        [UserSamNameModified] NVARCHAR (350)
                    );");
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
                    ADD
                    CONSTRAINT [Primary Key 48957349574389] PRIMARY KEY ([ID]);");
                    // As with the other new tables, the primary key comes first and ID is then
                    // made an identity column starting at 1.
                    _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[PersistentCache]
                    ALTER COLUMN [ID] INT NOT NULL IDENTITY (1, 1);");
                }

            return true;
        }

        #endregion
    }
}
