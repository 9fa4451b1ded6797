// NOTE: Do not remove obfuscate annotations - used to prevent obfuscation of performUpdateToVersion.

using System;
using System.Reflection;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    public sealed partial class ProjectUpgradeConverter : IDisposable
    {
        #region performUpdateToVersion122

        /// <summary>
        /// Version 122 step. The CREATE runs only when ContainsTable reports the bracketed name as
        /// absent, so a repeated pass skips it. The returned value is a boxed false, and no branch
        /// returns anything else.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion122()
        {
            // The table name goes to ContainsTable in square brackets, the same form the SQL uses.
            // The existence check is the only guard around the CREATE, so the column list is
            // applied only to a project that has no ConfiguredFilters table at all.
            if (!_project.DataQuerier.ContainsTable("[ConfiguredFilters]"))
            {
                // The table is created without a primary key. Version 124 adds that key
                // afterwards.
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[ConfiguredFilters]
					(
						[ID] INTEGER IDENTITY(1,1) NOT NULL,
						[UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
						[Name] NVARCHAR(500) NOT NULL,
                        [TreeNodeKeyValue] NVARCHAR (500) NOT NULL,
                        [TreePath] NVARCHAR (500) NOT NULL,
                        [Type] NVARCHAR (50) NOT NULL,
                        [Parameters] NVARCHAR(MAX) NULL,
                        [UserSamNameCreated] NVARCHAR (350) NOT NULL,
                        [DateCreated] DATETIME NULL
					)");

            }

            // This ALTER is outside the table check and runs on every pass of this step. It widens
            // Attributes.Value to NVARCHAR(MAX) whether or not ConfiguredFilters was just created.
            _project.DataQuerier.ExecuteNonQuery(
                @"ALTER TABLE [dbo].[Attributes] ALTER COLUMN [Value] NVARCHAR(MAX)");
            // The method is declared to return object, so false is boxed here; every step in this
            // class ends the same way.
            return false;
        }
        #endregion
        #region performUpdateToVersion123

        /// <summary>
        /// Version 123 step: widens PrecalculatedValues.Value to NVARCHAR(MAX), and only when the
        /// table is present.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion123()
        {
            // The column is widened only if the table exists. Version 119 creates the table with
            // this column already defined as NVARCHAR(MAX).
            if (_project.DataQuerier.ContainsTable("[PrecalculatedValues]"))
            {
                // The statement names no NULL or NOT NULL, so the column's nullability after it
                // follows SQL Server's rules for ALTER COLUMN rather than anything written here.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[PrecalculatedValues] ALTER COLUMN [Value] NVARCHAR(MAX)");
            }


            // No result besides the boxed false; a project without PrecalculatedValues passes
            // through this step unchanged.
            return false;
        }

        #endregion
        #region performUpdateToVersion124

        /// <summary>
        /// Version 124 step: the primary key on ID for ConfiguredFilters. It is guarded by two
        /// checks, one for the table and one for the constraint.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion124()
        {
            // The key is added only when the table exists and does not yet have
            // PK_ConfiguredFilters, so running this step again does nothing.
            if (_project.DataQuerier.ContainsTable("[ConfiguredFilters]") && !_project.DataQuerier.ContainsConstraint("[ConfiguredFilters]", "[PK_ConfiguredFilters]"))
            {
                // The name PK_ConfiguredFilters in this SQL must match the name passed to
                // ContainsConstraint above. If they differed, a second pass would try to add
                // another primary key, and a table can hold only one.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[ConfiguredFilters] ADD CONSTRAINT PK_ConfiguredFilters PRIMARY KEY ( ID )");
            }

            // If the table is missing, this step does nothing and still returns false.
            return false;
        }
        #endregion
        #region performUpdateToVersion125

        /// <summary>
        /// Version 125 step: creates QuickStyles and QuickStyleFields, each keyed on ID, and ties
        /// each field row to its style through QuickStyleID.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion125()
        {
            // The primary key for QuickStyles is added only in the branch that creates the table.
            // A project that already has the table is left exactly as it is, with or without a
            // key.
            if (!_project.DataQuerier.ContainsTable("[QuickStyles]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[QuickStyles]
                    (
	                    [ID] [int] IDENTITY(1,1) NOT NULL,
	                    [UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
	                    [Name] [nvarchar](300) NOT NULL,
	                    [UICategoryName] [nvarchar](300) NULL,
	                    [Description] [ntext] NULL
					)");

                // The key has to be in place before the foreign key below, because SQL Server lets
                // a foreign key reference only a primary key or unique constraint. Here that is
                // QuickStyles.ID.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[QuickStyles] ADD CONSTRAINT PK_QuickStyles PRIMARY KEY ( ID )");
            }

            // QuickStyleFields has its own check, independent of QuickStyles. Because of its
            // foreign key, it has to be created after QuickStyles.
            if (!_project.DataQuerier.ContainsTable("[QuickStyleFields]"))
            {
                // Table, primary key and foreign key are all inside this one branch. An existing
                // QuickStyleFields table therefore gets none of the later statements.
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[QuickStyleFields]
                    (
	                    [ID] [int] IDENTITY(1,1) NOT NULL,
	                    [UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
	                    [QuickStyleID] [int] NOT NULL,
	                    [Name] [nvarchar](300) NOT NULL,
	                    [OrderPosition] [int] NOT NULL,
                        [IsForInput] BIT NULL,
	                    [FieldType] [nvarchar](50) NOT NULL,
                    	[FieldMainType] [nvarchar](50) NOT NULL
					)");

                // Adding the primary key as a separate statement leaves the table briefly without
                // a key. It follows straight after the CREATE, before the foreign key.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[QuickStyleFields] ADD CONSTRAINT PK_QuickStyleFields PRIMARY KEY ( ID )");

                // Deleting or changing the key of a QuickStyles row cascades to its fields.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[QuickStyleFields] ADD CONSTRAINT [ForeignKey0572439857439] FOREIGN KEY([QuickStyleID])
                    REFERENCES [QuickStyles] ([ID])
                    ON UPDATE CASCADE
                    ON DELETE CASCADE");
            }

            // Returns false whether both tables, one or neither were created.
            return false;
        }
        #endregion
        #region performUpdateToVersion126

        /// <summary>
        /// Version 126 step: a nullable BIT IsQuick on TestCases and RunnableTestCases. The column
        /// is added with NULL and no default, so rows that exist before the step hold NULL there,
        /// not 0.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion126()
        {
            // TestCases and RunnableTestCases are each checked on their own, so a project that
            // already has only one of the two columns still gets the other.
            if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[IsQuick]"))
            {
                // Only TestCases is changed here. RunnableTestCases has its own check below.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCases]
					ADD [IsQuick] BIT NULL");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[IsQuick]"))
            {
                // The same definition as above, on the planned table.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCases]
					ADD [IsQuick] BIT NULL");
            }

            // Returns false regardless of how many of the two columns were added.
            return false;
        }
        #endregion

        /// <summary>
        /// Runs before the bulk index script; nothing of its own is left to change.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion127()
        {
            // Empty body: the schema is not touched and only false is returned.
            return false;
        }

        /// <summary>
        /// The quick tables: rows and cells of quick test cases and of their planned copies.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion128()
        {
            // The same INTEGER NULL QuickStyleID column goes onto both tables, with a separate
            // check for each. The bare name is wrapped in brackets: "TestCases" becomes
            // "[TestCases]" for the check and "[dbo].[TestCases]" in the ALTER.
            foreach (var table in new[] { "TestCases", "RunnableTestCases" })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[" + table + "]", "[QuickStyleID]"))
                    _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[" + table + "] ADD [QuickStyleID] INTEGER NULL");
            }
            // Each of the four quick tables has its own existence check and declares its primary
            // key inline, unlike the separate ADD CONSTRAINT used by steps 124 and 125. Link
            // columns such as TestCaseVariantID are plain INTEGERs, and these scripts declare no
            // foreign keys between them.
            if (!_project.DataQuerier.ContainsTable("[TestCaseQuickRows]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[TestCaseQuickRows] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [TestCaseVariantID] INTEGER NOT NULL, [OrderPosition] INTEGER, [ParentHierarchyIDs] NVARCHAR(300),
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // TestCaseQuickRowID is NOT NULL, so every cell row must carry a row ID.
            // QuickStyleFieldID is nullable, and Value and ValueRaw are both NTEXT.
            if (!_project.DataQuerier.ContainsTable("[TestCaseQuickCells]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[TestCaseQuickCells] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [TestCaseQuickRowID] INTEGER NOT NULL, [QuickStyleFieldID] INTEGER, [OrderPosition] INTEGER, [ParentHierarchyIDs] NVARCHAR(300),
                    [Value] NTEXT, [ValueRaw] NTEXT,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // Besides the required RunnableTestCaseVariantID, the planned row keeps a nullable
            // TestCaseQuickRowID. A planned row can therefore be stored with that column left
            // NULL.
            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseQuickRows]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[RunnableTestCaseQuickRows] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [RunnableTestCaseVariantID] INTEGER NOT NULL, [TestCaseQuickRowID] INTEGER, [OrderPosition] INTEGER, [ParentHierarchyIDs] NVARCHAR(300),
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // The planned cell likewise pairs its required RunnableTestCaseQuickRowID with
            // nullable TestCaseQuickCellID and QuickStyleFieldID.
            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseQuickCells]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[RunnableTestCaseQuickCells] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [RunnableTestCaseQuickRowID] INTEGER NOT NULL, [TestCaseQuickCellID] INTEGER, [QuickStyleFieldID] INTEGER, [OrderPosition] INTEGER,
                    [ParentHierarchyIDs] NVARCHAR(300), [Value] NTEXT, [ValueRaw] NTEXT,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // Returns false however many of the four tables already existed.
            return false;
        }

        /// <summary>
        /// The requirements: folders, documents and their chapters.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion129()
        {
            // The three requirement tables are checked and created one at a time. ParentFolderID
            // is nullable, so a folder row can be stored with it left NULL.
            if (!_project.DataQuerier.ContainsTable("[ReqFolders]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[ReqFolders] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [ParentFolderID] INTEGER, [Title] NVARCHAR(500), [Description] NTEXT, [OrderPosition] INTEGER, [ParentHierarchyIDs] NVARCHAR(300),
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // ParentHierarchyOrderPositions and HeadingNumbers are NVARCHAR(MAX), while
            // ParentHierarchyIDs stays at NVARCHAR(300) as in the quick tables.
            if (!_project.DataQuerier.ContainsTable("[ReqDocuments]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[ReqDocuments] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [FolderID] INTEGER, [Title] NVARCHAR(500), [ImportedFromFilePath] NVARCHAR(1000), [Description] NTEXT, [OrderPosition] INTEGER,
                    [ParentHierarchyIDs] NVARCHAR(300), [ParentHierarchyOrderPositions] NVARCHAR(MAX), [HeadingNumbers] NVARCHAR(MAX),
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // ReqChapters holds DocumentID and ParentChapterID, both nullable. Its review columns
            // use the same names that step 138 adds to TestCases: ReviewUserGroupID, ReviewUserID,
            // ReviewStarterUserID and ReviewMostRecentComment.
            if (!_project.DataQuerier.ContainsTable("[ReqChapters]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[ReqChapters] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [DocumentID] INTEGER, [ParentChapterID] INTEGER, [Title] NVARCHAR(500), [Description] NTEXT, [OrderPosition] INTEGER,
                    [OriginUnique] NVARCHAR(100), [ParentHierarchyIDs] NVARCHAR(300), [ParentHierarchyOrderPositions] NVARCHAR(MAX), [HeadingNumbers] NVARCHAR(MAX),
                    [ReviewEditState] INTEGER, [ReviewUserGroupID] INTEGER, [ReviewUserID] INTEGER, [ReviewStarterUserID] INTEGER, [ReviewMostRecentComment] NTEXT,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // Returns false after the three independent checks.
            return false;
        }

        /// <summary>
        /// Chains: objects that share a chain ID are kept alike.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion130()
        {
            // ChainUniqueID is NVARCHAR(36), the length of a GUID written as text with hyphens
            // (8-4-4-4-12), while the row's own UniqueID is a UNIQUEIDENTIFIER. ObjectID with
            // ObjectType names the member object, and the script declares no foreign key for it.
            if (!_project.DataQuerier.ContainsTable("[ChainElements]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[ChainElements] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER, [ChainUniqueID] NVARCHAR(36) NOT NULL,
                    [ObjectID] INTEGER NOT NULL, [ObjectType] NVARCHAR(100) NOT NULL)");
            return false;
        }

        /// <summary>
        /// Project strings in English and German.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion131()
        {
            // Name is NOT NULL but carries no unique constraint in this script, so the database
            // itself does not reject two rows with the same Name.
            if (!_project.DataQuerier.ContainsTable("[Strings]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[Strings] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [Name] NVARCHAR(300) NOT NULL, [ValueEN] NTEXT, [ValueDE] NTEXT,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // Returns false whether or not Strings was created.
            return false;
        }

        /// <summary>
        /// Durations to the second.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion132()
        {
            // Each tuple gives the table in Item1 and the column in Item2. For
            // ("RunnableTestCases", "TestCaseEstimatedDurationSeconds") the check is on
            // "[RunnableTestCases]" and "[TestCaseEstimatedDurationSeconds]", and if it fails the
            // SQL run is "ALTER TABLE [dbo].[RunnableTestCases] ADD
            // [TestCaseEstimatedDurationSeconds] INTEGER NULL".
            foreach (var definition in new[]
                     {
                         Tuple.Create("TestCases", "EstimatedDurationSeconds"),
                         Tuple.Create("RunnableTestCases", "TestCaseEstimatedDurationSeconds"),
                         Tuple.Create("RunnableTestCaseResultItems", "DurationSeconds"),
                     })
            {
                // Each pair is checked on its own, so a project that already has some of the three
                // columns gets only the rest.
                if (!_project.DataQuerier.ContainsTableColumn("[" + definition.Item1 + "]", "[" + definition.Item2 + "]"))
                    _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[" + definition.Item1 + "] ADD [" + definition.Item2 + "] INTEGER NULL");
            }
            return false;
        }

        /// <summary>
        /// Dependencies between test cases and between planned test cases.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion133()
        {
            // Both test-case columns are NOT NULL. The script declares no unique or check
            // constraint over the pair, so the database accepts the same pair more than once.
            if (!_project.DataQuerier.ContainsTable("[TestCaseDependencies]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[TestCaseDependencies] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [TestCaseID] INTEGER NOT NULL, [DependsOnTestCaseID] INTEGER NOT NULL, [OrderPosition] INTEGER,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // The planned-side table mirrors the one above, using RunnableTestCaseID and
            // DependsOnRunnableTestCaseID.
            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseDependencies]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[RunnableTestCaseDependencies] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [RunnableTestCaseID] INTEGER NOT NULL, [DependsOnRunnableTestCaseID] INTEGER NOT NULL, [OrderPosition] INTEGER,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            return false;
        }

        /// <summary>
        /// Predefined test environments, offered when a test environment is added.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion134()
        {
            // A single table with no link columns, created only if absent.
            if (!_project.DataQuerier.ContainsTable("[PredefinedTestEnvironments]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[PredefinedTestEnvironments] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [Name] NVARCHAR(500), [Description] NTEXT, [OrderPosition] INTEGER,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            return false;
        }

        /// <summary>
        /// External tool calls: canned scripts and the calls of test cases.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion135()
        {
            // Both tables carry StartupCode, FinishedCode, ScriptIsCancellable and
            // KillExternalProgramOnCancel. The call table adds TestCaseID,
            // CannedExternalToolCallID and the Edited flag, all nullable.
            if (!_project.DataQuerier.ContainsTable("[CannedExternalToolCalls]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[CannedExternalToolCalls] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [Name] NVARCHAR(500), [StartupCode] NTEXT, [FinishedCode] NTEXT, [ScriptIsCancellable] BIT, [KillExternalProgramOnCancel] BIT,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // Created independently of CannedExternalToolCalls. Either table can exist without the
            // other.
            if (!_project.DataQuerier.ContainsTable("[ExternalToolCalls]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[ExternalToolCalls] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [TestCaseID] INTEGER, [CannedExternalToolCallID] INTEGER, [Edited] BIT, [StartupCode] NTEXT, [FinishedCode] NTEXT,
                    [ScriptIsCancellable] BIT, [KillExternalProgramOnCancel] BIT,
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            return false;
        }

        /// <summary>
        /// Result details: one result per quick row of a planned test case, with its cells.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion136()
        {
            // Every link column here (result item, planned test case, variant, quick row, test
            // result) is a nullable INTEGER.
            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseResultItemDetails]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[RunnableTestCaseResultItemDetails] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [RunnableTestCaseResultItemID] INTEGER, [RunnableTestCaseID] INTEGER, [RunnableTestCaseVariantID] INTEGER, [RunnableTestCaseQuickRowID] INTEGER,
                    [TestResultID] INTEGER, [TestingUserSamName] NVARCHAR(255), [DateStarted] DATETIME, [DateFinished] DATETIME, [Value] NTEXT,
                    [OrderPosition] INTEGER, [ParentHierarchyIDs] NVARCHAR(300),
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // RunnableTestCaseResultItemDetailID is the only NOT NULL link, so each detail cell
            // must name its detail row.
            if (!_project.DataQuerier.ContainsTable("[RunnableTestCaseResultItemDetailCells]"))
                _project.DataQuerier.ExecuteNonQuery(@"CREATE TABLE [dbo].[RunnableTestCaseResultItemDetailCells] (
                    [ID] INTEGER IDENTITY(1,1) NOT NULL PRIMARY KEY, [UniqueID] UNIQUEIDENTIFIER,
                    [RunnableTestCaseResultItemDetailID] INTEGER NOT NULL, [RunnableTestCaseQuickCellID] INTEGER, [QuickStyleFieldID] INTEGER,
                    [Value] NTEXT, [ValueRaw] NTEXT, [OrderPosition] INTEGER, [ParentHierarchyIDs] NVARCHAR(300),
                    [DateCreated] DATETIME, [DateModified] DATETIME, [UserSamNameCreated] NVARCHAR(255), [UserSamNameModified] NVARCHAR(255))");
            // Returns false after the two independent checks.
            return false;
        }

        /// <summary>
        /// Results obtained and result notes beside the result description.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion137()
        {
            // Unlike step 152, these calls have no ContainsTable guard, so checkAddMemoColumn is
            // reached whether or not RunnableTestCaseResultItems exists. Step 132 already alters
            // that same table.
            checkAddMemoColumn("RunnableTestCaseResultItems", "ResultsObtainedDescription");
            checkAddMemoColumn("RunnableTestCaseResultItems", "ResultNotesDescription");
            return false;
        }

        /// <summary>
        /// Review of test cases: who reviews and the last comment.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion138()
        {
            // The three review IDs are each added as INTEGER NULL after their own check. The
            // comment column then goes through checkAddMemoColumn instead of a fixed type.
            foreach (var column in new[] { "ReviewUserGroupID", "ReviewUserID", "ReviewStarterUserID" })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[" + column + "]"))
                    _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[TestCases] ADD [" + column + "] INTEGER NULL");
            }
            // Runs after the loop, with no table guard, on TestCases.
            checkAddMemoColumn("TestCases", "ReviewMostRecentComment");
            return false;
        }

        /// <summary>
        /// API access of users.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion139()
        {
            // HasApiAccess is added NULL with no default, so users that exist before the step read
            // NULL here, not 0.
            if (!_project.DataQuerier.ContainsTableColumn("[Users]", "[HasApiAccess]"))
                _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[Users] ADD [HasApiAccess] BIT NULL");
            // ApiKey and ApiSecret share one definition, NVARCHAR(500) NULL, and each is checked
            // separately.
            foreach (var column in new[] { "ApiKey", "ApiSecret" })
            {
                if (!_project.DataQuerier.ContainsTableColumn("[Users]", "[" + column + "]"))
                    _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[Users] ADD [" + column + "] NVARCHAR(500) NULL");
            }
            return false;
        }

        /// <summary>
        /// Attachments kept in the database or linked to a file.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion140()
        {
            // Item1 is the column name and Item2 the SQL type appended as it stands. ("Content",
            // "VARBINARY(MAX)") yields "ALTER TABLE [dbo].[Attachments] ADD [Content]
            // VARBINARY(MAX) NULL".
            foreach (var definition in new[]
                     {
                         Tuple.Create("ImportedFromFilePath", "NVARCHAR(1000)"),
                         Tuple.Create("IsDynamicallyLinked", "BIT"),
                         Tuple.Create("LinkedToFilePath", "NVARCHAR(1000)"),
                         Tuple.Create("Content", "VARBINARY(MAX)"),
                         Tuple.Create("Type", "INTEGER"),
                     })
            {
                // Every one of the five columns is added as NULL. No default is set, so existing
                // attachments get NULL in all of them.
                if (!_project.DataQuerier.ContainsTableColumn("[Attachments]", "[" + definition.Item1 + "]"))
                    _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[Attachments] ADD [" + definition.Item1 + "] " + definition.Item2 + " NULL");
            }
            return false;
        }

        /// <summary>
        /// The review state an item had before each review.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion141()
        {
            // One nullable INTEGER column on ReviewHistory, added only if absent.
            if (!_project.DataQuerier.ContainsTableColumn("[ReviewHistory]", "[PreviousReviewState]"))
                _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[ReviewHistory] ADD [PreviousReviewState] INTEGER NULL");
            return false;
        }

        /// <summary>
        /// Steps 142 to 151 have empty bodies. Each only returns false and leaves the schema
        /// untouched.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion142()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion143()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion144()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion145()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion146()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion147()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion148()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion149()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion150()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion151()
        {
            return false;
        }

        /// <summary>
        /// The raw (editor source) text beside every HTML description. Called by earlier steps too,
        /// before tables that come later exist, so each table is checked first.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion152()
        {
            // Each listed table reaches checkAddDescriptionRawColumn only after ContainsTable
            // finds it, and the helper gets the bare name without brackets. The list includes
            // tables created earlier in this file: QuickStyles (125), the three Req tables (129)
            // and PredefinedTestEnvironments (134).
            foreach (var table in new[] { "TestSuits", "TestCases", "TestRuns", "Users", "UserGroups", "TestContainers", "TestPlans", "TestEnvironments", "TestResults", "TestVariants", "AttributeStyles", "QuickStyles", "RunnableTestCaseResultItems", "ReqFolders", "ReqDocuments", "ReqChapters", "PredefinedTestEnvironments" })
            {
                if (_project.DataQuerier.ContainsTable("[" + table + "]"))
                    checkAddDescriptionRawColumn(table);
            }
            // These tables have description columns with prefixed names, so each pair goes through
            // checkAddMemoColumn with an explicit column name. TestCaseVariants and
            // RunnableTestCaseVariants each appear three times, once per column.
            foreach (var definition in new[]
                     {
                         Tuple.Create("RunnableTestSuits", "TestSuitDescriptionRaw"),
                         Tuple.Create("RunnableTestCases", "TestCaseDescriptionRaw"),
                         Tuple.Create("TestCaseVariants", "PrerequisitesDescriptionRaw"),
                         Tuple.Create("TestCaseVariants", "TestStepsDescriptionRaw"),
                         Tuple.Create("TestCaseVariants", "ExpectedResultsDescriptionRaw"),
                         Tuple.Create("RunnableTestCaseVariants", "TestCasePrerequisitesDescriptionRaw"),
                         Tuple.Create("RunnableTestCaseVariants", "TestCaseTestStepsDescriptionRaw"),
                         Tuple.Create("RunnableTestCaseVariants", "TestCaseExpectedResultsDescriptionRaw"),
                     })
            {
                // The table is checked once per pair. A missing table skips only that pair and
                // does not stop the loop.
                if (_project.DataQuerier.ContainsTable("[" + definition.Item1 + "]"))
                    checkAddMemoColumn(definition.Item1, definition.Item2);
            }
            // Returns false once both loops have run over all their entries.
            return false;
        }

        /// <summary>
        /// Steps 153 to 169 have empty bodies and only return false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion153()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion154()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion155()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion156()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion157()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion158()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion159()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion160()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion161()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion162()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion163()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion164()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion165()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion166()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion167()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion168()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion169()
        {
            return false;
        }

        /// <summary>
        /// Steps 171 and 172 also have empty bodies and only return false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion171()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion172()
        {
            return false;
        }

        /// <summary>
        /// Exploratory testing: sessions of a test plan, their entries and evidence.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion182()
        {
            // The keys between the tables are added only together with the tables.
            bool created = false;
            // Scripts run in the order ExploratoryTestingSchema.Tables gives them, each only if
            // its table is missing. Any that depend on another table need to come after it in that
            // sequence.
            foreach (string tableScript in ExploratoryTestingSchema.Tables)
            {
                // The name is the text between the first '[' and the next ']'. For a script
                // starting "CREATE TABLE [Name] (", Split('[') gives ["CREATE TABLE ", "Name] (",
                // ...], and [1].Split(']')[0] is "Name". A script with no '[' throws
                // IndexOutOfRangeException here.
                string tableName = tableScript.Split('[')[1].Split(']')[0];
                if (!_project.DataQuerier.ContainsTable(tableName))
                {
                    _project.DataQuerier.ExecuteNonQuery(tableScript);
                    // One created table is enough to set the flag, and nothing resets it later in
                    // this pass.
                    created = true;
                }
            }
            if (created)
            {
                // The whole ForeignKeys list runs as a block, not only the keys of the tables just
                // created. When created is false, none of them run.
                foreach (string foreignKey in ExploratoryTestingSchema.ForeignKeys)
                    _project.DataQuerier.ExecuteNonQuery(foreignKey);
            }
            // Indexes are not tied to the created flag. Each is checked on every pass, so a
            // missing index is added even when all tables already existed.
            foreach (string indexScript in ExploratoryTestingSchema.Indexes)
            {
                // The second bracketed token is read as the table and the first as the index. For
                // "CREATE INDEX [IX] ON [T] ([C])", Split('[') gives ["CREATE INDEX ", "IX] ON ",
                // "T] (", "C])"], so ContainsIndex receives "[T]" and "[IX]", in that order.
                if (!_project.DataQuerier.ContainsIndex("[" + indexScript.Split('[')[2].Split(']')[0] + "]", "[" + indexScript.Split('[')[1].Split(']')[0] + "]"))
                    _project.DataQuerier.ExecuteNonQuery(indexScript);
            }
            // Returns false after the tables, keys and indexes have been applied.
            return false;
        }

        /// <summary>
        /// Guest testers of a release acceptance: who recorded a result, through which invitation.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion183()
        {
            // GuestTesterInvitationId is a nullable UNIQUEIDENTIFIER. GuestTesterName is
            // NVARCHAR(350), the same width as UserSamNameCreated in ConfiguredFilters, and each
            // column is checked separately.
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[GuestTesterInvitationId]"))
                _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[RunnableTestCaseResultItems] ADD [GuestTesterInvitationId] UNIQUEIDENTIFIER NULL");
            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCaseResultItems]", "[GuestTesterName]"))
                _project.DataQuerier.ExecuteNonQuery("ALTER TABLE [dbo].[RunnableTestCaseResultItems] ADD [GuestTesterName] NVARCHAR(350) NULL");
            return false;
        }

        /// <summary>
        /// Library baselines: captured states of the test library with their assets.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion191()
        {
            // The name is parsed from each script exactly as in step 182, so the same bracket rule
            // applies. This step runs only table scripts: no foreign keys and no indexes.
            foreach (string tableScript in LibraryBaselinesSchema.Tables)
            {
                string tableName = tableScript.Split('[')[1].Split(']')[0];
                if (!_project.DataQuerier.ContainsTable(tableName))
                    _project.DataQuerier.ExecuteNonQuery(tableScript);
            }
            return false;
        }

        /// <summary>
        /// Steps 193 and 197 have empty bodies and only return false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion193()
        {
            return false;
        }

        /// <summary>
        /// Empty step, as above.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion197()
        {
            return false;
        }
    }
}
