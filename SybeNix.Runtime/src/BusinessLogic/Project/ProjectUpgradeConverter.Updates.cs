/*
 * Defines the per-version steps that bring an older project database and its inline-image folders
 * up to schema version 126. Most steps first ask the project's DataQuerier whether a table,
 * column, index or constraint exists, and only then run CREATE or ALTER statements, so a step
 * whose change is already present does nothing. Steps 096 through 101 each call the previous step
 * before their own work, so running 101 also runs 095 through 100. Several later steps instead
 * rerun an earlier one, such as 079, 057, 095 or 112. Data is copied in 107, from Settings into
 * BugTrackerItems, and in 109, which fills a plain-text copy of result descriptions; every step
 * returns a boxed bool, false in all but version 110.
 */
using System;

using System.Data;
using System.IO;
using System.Reflection;

using Aspose.Cells;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common.Settings;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using SybeNix.Runtime.Code.BusinessLogic.ActiveDirectory;
using SybeNix.Runtime.Code.BusinessObjects.Settings;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    /// <summary>
    /// This class contains code used to upgrade a SYBENIX project from one version to the next.
    /// </summary>
    public sealed partial class ProjectUpgradeConverter : IDisposable
    {
        #region performUpdateToVersion096

        /// <summary>
        /// Adds the EMailTexts table after running step 095; the primary key and the unique
        /// constraint on Name are added by separate ALTER statements once the table exists.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion096()
        {
            // Step 095 runs on every call, whether or not EMailTexts already exists.
            performUpdateToVersion095();

            // The whole block is skipped when the table exists, so a rerun leaves the key and the
            // unique constraint untouched as well.
            if (!_project.DataQuerier.ContainsTable("[EMailTexts]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[EMailTexts]
					(
						[ID] INTEGER IDENTITY(1,1) NOT NULL,
						[UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
						[Name] NVARCHAR (500) NOT NULL,
						[Subject] NVARCHAR (500),
						[Content] NText 
						
					)");

                // The key comes in a second statement after CREATE TABLE; if this statement fails,
                // the table already exists and the next run skips the whole block.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[EMailTexts]
					ADD
					CONSTRAINT [Primary Key 423892398] PRIMARY KEY ([ID])");
                // With this constraint two e-mail texts cannot share a Name; an insert with a
                // duplicate name fails at the database.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[EMailTexts]
					ADD
					CONSTRAINT [Unique 991239923] UNIQUE([Name])");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion097

        /// <summary>
        /// Chains to 096, which chains to 095, then adds a Tags table.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion097()
        {
            performUpdateToVersion096();

            // OwningID and OwningType carry no foreign key, so the database does not check them
            // against any other table.
            if (!_project.DataQuerier.ContainsTable("[Tags]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[Tags]
					(
						[ID] INTEGER IDENTITY(1,1) NOT NULL,
						[Tag] NVARCHAR (500) NOT NULL,
						[OwningID] INTEGER,
						[OwningType] NVARCHAR(50)
						
					)");

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[Tags]
					ADD
					CONSTRAINT [Primary Key 4396724389] PRIMARY KEY ([ID])");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion098

        /// <summary>
        /// Replaces the single-valued DependsUponTestCaseID column of TestCases with a
        /// DependsUponTestCaseIDs text column, after running 097.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion098()
        {
            performUpdateToVersion097();

            // The new column is added first so the UPDATE below has a target; its NVARCHAR(200)
            // width caps the length of the stored text.
            if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[DependsUponTestCaseIDs]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCases]
					ADD [DependsUponTestCaseIDs] NVARCHAR(200) NULL");
            }

            // This branch runs only while the old column still exists, so after a successful run
            // the copy and the drops are not repeated.
            if (_project.DataQuerier.ContainsTableColumn("[TestCases]", "[DependsUponTestCaseID]"))
            {
                // Each row's old integer value is copied as is, so a test case that depended on 42
                // now holds the text '42'.
                _project.DataQuerier.ExecuteNonQuery("UPDATE [TestCases] SET [DependsUponTestCaseIDs] = [DependsUponTestCaseID]");
                // The foreign key is dropped before the column, so the column drop is not blocked
                // by it.
                _project.DataQuerier.DropConstraint("TestCases", "FK_TestCases_TestCases");
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCases]
					DROP COLUMN [DependsUponTestCaseID]");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion099

        /// <summary>
        /// Adds a nullable Group column to PersistentCache after running 098; existing cache rows
        /// get NULL there.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion099()
        {
            performUpdateToVersion098();

            // Ergänzung neue Spalte in der PersistentCache Tabelle
            if (!_project.DataQuerier.ContainsTableColumn("[PersistentCache]", "[Group]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[PersistentCache]
					ADD [Group] NVARCHAR(255) NULL");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion100

        /// <summary>
        /// Konvertiert die Projekt-Datenbank nach VistaDB 4.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion100()
        {
            // Steps 095 through 099 run before checkConvertToVistaDB4 is called.
            performUpdateToVersion099();

            checkConvertToVistaDB4();

            return false;
        }
        #endregion
        #region performUpdateToVersion101

        /// <summary>
        /// Hier werden die Indizes erstellt.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion101()
        {
            // Steps 095 through 100 run first, so createIndexes works on the schema those steps
            // leave behind.
            performUpdateToVersion100();

            createIndexes();
            return false;
        }

        #endregion
        #region performUpdateToVersion102

        /// <summary>
        /// Migration integration of new new table BugTrackerItems
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion102()
        {
            // Unlike 096–101, this step does not call step 101 first; the table, its key and its
            // foreign key are created only when BugTrackerItems is missing.
            if (!_project.DataQuerier.ContainsTable("[BugTrackerItems]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[BugTrackerItems]
					(
						[ID] INTEGER IDENTITY(1,1) NOT NULL,
						[PlannedTestCaseResultItemID] INTEGER NOT NULL,
						[IssueID] INTEGER NOT NULL,
						[AlternativeIssueID] NVARCHAR (100) NULL,
						[DateCreated] DATETIME NULL,
						[DateModified] DATETIME NULL,
						[UserSamNameCreated] NVARCHAR(100) NULL,
						[UserSamNameModified] NVARCHAR(100) NULL
					)");

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[BugTrackerItems]
					ADD
					CONSTRAINT [PK_BugTrackerItems_ID] PRIMARY KEY ([ID])");

                // Deleting a RunnableTestCaseResultItems row also deletes the BugTrackerItems rows
                // whose PlannedTestCaseResultItemID matches it; this statement needs
                // RunnableTestCaseResultItems to exist.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[BugTrackerItems]
					ADD
					CONSTRAINT [FK_BugTrackerItems_RunnableTestCaseResultItems] 
					FOREIGN KEY ([PlannedTestCaseResultItemID]) 
					REFERENCES [RunnableTestCaseResultItems] ([ID]) 
					ON DELETE CASCADE");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion103

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion103()
        {
            // Only ReviewEditState is checked; when it exists, ReviewUserGroupID,
            // ReviewMostRecentComment and the foreign key are not checked separately and nothing
            // is added.
            if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[ReviewEditState]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].TestCases ADD
						ReviewEditState int NULL,
						ReviewUserGroupID int NULL,
						ReviewMostRecentComment ntext NULL");

                // SET NULL on both update and delete keeps a test case when its review group goes
                // away and leaves ReviewUserGroupID empty.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].TestCases 
					ADD CONSTRAINT FK_TestCases_UserGroups 
					FOREIGN KEY ( ReviewUserGroupID ) 
					REFERENCES UserGroups ( ID ) 
					ON UPDATE SET NULL 
					ON DELETE SET NULL");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion104

        /// <summary>
        /// Migration integration of new new table TestCaseReviewHistory
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion104()
        {
            // Creates the review history table with its key and two cascading foreign keys, only
            // when the table is missing; TestCases and Users must exist for the keys to be added.
            if (!_project.DataQuerier.ContainsTable("[TestCaseReviewHistory]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[TestCaseReviewHistory]
					(
						[ID] INTEGER IDENTITY(1,1) NOT NULL,
						[UniqueID] [uniqueidentifier] NOT NULL,
						[TestCaseID] [int] NOT NULL,
						[ReviewDate] [datetime] NOT NULL,
						[ReviewUserID] [int] NOT NULL,
						[ReviewComment] [ntext] NULL
					)");

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCaseReviewHistory]
					ADD
					CONSTRAINT [PK_TestCaseReviewHistory] PRIMARY KEY ([ID])");

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCaseReviewHistory]
					ADD CONSTRAINT [FK_TestCaseReviewHistory_TestCases] FOREIGN KEY([TestCaseID])
					REFERENCES [TestCases] ([ID])
					ON UPDATE CASCADE
					ON DELETE CASCADE");

                // Deleting a user deletes every history row with that ReviewUserID, just as
                // deleting a test case removes its history through the previous key.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCaseReviewHistory]
					ADD CONSTRAINT [FK_TestCaseReviewHistory_Users] FOREIGN KEY([ReviewUserID])
					REFERENCES [Users] ([ID])
					ON UPDATE CASCADE
					ON DELETE CASCADE");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion105

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion105()
        {
            // Reruns step 079 and nothing else.
            performUpdateToVersion079();

            return false;
        }

        #endregion
        #region performUpdateToVersion106

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion106()
        {
            // Reruns step 057 and nothing else.
            performUpdateToVersion057();

            return false;
        }

        #endregion
        #region performUpdateToVersion107

        /// <summary>
        /// Migration of data in settings table to BugTrackerItems table
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion107()
        {
            // Reads every setting stored under scope PlannedTestCaseResultItem with name
            // BugTracker-BugID; each becomes a BugTrackerItems row when its ScopeElementID still
            // matches a result item.
            IAdoNetQuerier querier = _project.DataQuerier;
            DataTable issueTable = querier.ExecuteTable(@"SELECT * FROM [Settings] WHERE [Scope] = 'PlannedTestCaseResultItem' AND [Name] = 'BugTracker-BugID'");

            // A null or empty result skips the whole migration.
            if (issueTable != null && issueTable.Rows.Count > 0)
            {
                // Nothing checks BugTrackerItems before inserting, so each run adds one item per
                // matching setting.
                foreach (DataRow r in issueTable.AsEnumerable())
                {
                    // The existence check skips settings whose result item is gone, which the
                    // foreign key to RunnableTestCaseResultItems would otherwise reject.
                    object count = querier.ExecuteValue(@"SELECT COUNT(*) FROM [RunnableTestCaseResultItems] WHERE [ID] = @ID", querier.CreateParameterCollection(querier.CreateParameter("@ID", r["ScopeElementID"])));

                    // The cast expects COUNT(*) to come back as an int.
                    if ((int)count > 0)
                    {
                        using (IAdoNetUpdater u = querier.CreateUpdater())
                        {
                            // ID 0 lies below the IDENTITY(1,1) seed of BugTrackerItems, so the
                            // query finds no identity-generated row and the updater works on a new
                            // one.
                            u.Open("SELECT * FROM [BugTrackerItems] WHERE [ID]=@ID", querier.CreateParameterCollection(querier.CreateParameter("@ID", 0)));

                            DataRow itemRow = u.CheckGetOrAddNewRow();
                            // Value becomes IssueID and the creator is copied; ID is left to the
                            // identity, and DateCreated and the other nullable columns stay unset.
                            itemRow["PlannedTestCaseResultItemID"] = r["ScopeElementID"];
                            itemRow["IssueID"] = r["Value"];
                            itemRow["UserSamNameCreated"] = r["UserSamNameCreated"];

                            u.Update();
                        }
                    }
                }
            }

            return false;
        }
        #endregion
        #region performUpdateToVersion108

        /// <summary>
        /// Adding of UniqueGUIDs for Users and UserGroups and completing Active Directory import settings
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion108()
        {
            // Counts how many of the two ImportSourceUniqueIdentifier columns this run adds.
            int updateCount = 0;

            if (!_project.DataQuerier.ContainsTableColumn("Users", "[ImportSourceUniqueIdentifier]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[Users]
						ADD [ImportSourceUniqueIdentifier] NVARCHAR(400)");
                updateCount++;
            }

            if (!_project.DataQuerier.ContainsTableColumn("UserGroups", "[ImportSourceUniqueIdentifier]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[UserGroups]
						ADD [ImportSourceUniqueIdentifier] NVARCHAR(400)");
                updateCount++;
            }

            // The import settings are converted only when both columns were added now; if either
            // column was already there, the conversion is skipped.
            if (updateCount == 2)
            {
                convertActiveDirectoryImportSettings();
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion109

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion109()
        {
            IAdoNetQuerier querier = _project.DataQuerier;
            // Adding the column and filling it share one branch, so the text conversion happens
            // only on the run that creates PlainTextDescription.
            if (!_project.DataQuerier.ContainsTableColumn("RunnableTestCaseResultItems", "[PlainTextDescription]"))
            {
                querier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCaseResultItems] ADD [PlainTextDescription] NTEXT");
                // The ID and Description snapshot is read before the transaction starts; rows with
                // a NULL Description are left out and keep a NULL plain-text value.
                DataTable table = querier.ExecuteTable("SELECT [ID],[Description] FROM [RunnableTestCaseResultItems] WHERE [Description] IS NOT NULL");
                // All row updates share one transaction that is committed once, after the loop.
                using (IAdoNetTransactionScope scope = querier.CreateTransactionScope())
                {
                    scope.BeginTransaction();
                    foreach (DataRow row in table.AsEnumerable())
                    {
                        using (IAdoNetUpdater updater = querier.CreateUpdater())
                        {
                            // Each row is reopened by its own ID through a fresh updater, so the
                            // query matches the existing row.
                            updater.Open("SELECT * FROM [RunnableTestCaseResultItems] WHERE [ID]=@ID",
                                querier.CreateParameterCollection(querier.CreateParameter("@ID", row["ID"])));
                            DataRow rr = updater.CheckGetOrAddNewRow();

                            string description = DBHelper.ReadFieldString(row["Description"]);
                            // An empty Description leaves PlainTextDescription NULL, but the row
                            // is still passed to Update.
                            if (!String.IsNullOrEmpty(description))
                            {
                                // Tags are stripped before entities are decoded. In the reverse
                                // order, escaped text such as "&lt;b&gt;" would first turn into
                                // "<b>" and then be removed as if it were a tag.
                                rr["PlainTextDescription"] = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(description));
                            }

                            updater.Update();
                        }
                    }
                    // The commit runs only after every row is written; an exception inside the
                    // loop leaves the scope without a commit.
                    scope.CommitTransaction();
                }
            }


            return false;
        }


        #endregion
        #region performUpdateToVersion110

        /// <summary>
        /// Die Version 110 hat ein alternatives Vorgehen zur Konvertierung der Testbeschreibungen von HTML nach Plaintext implementiert. 
        /// Da durch die neue Implementierung allerdings bereits alle HTML Strings in Plain Text umgewandelt worden sind, handelt es sich 
        /// im Wesentlichen um einen inhaltlich leeren Konvertierungslauf mit Versionsnummerhochzählung ohne eigentlichen Effekt.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion110()
        {
            // Returns true, the only step in this file to do so, and changes nothing in the
            // database.
            return true;
        }

        #endregion
        #region performUpdateToVersion111

        /// <summary>
        /// Version 111 definiert eine neue Renderausgabe
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion111()
        {
            // Reruns step 079, as steps 105 and 113 also do.
            performUpdateToVersion079();

            return false;
        }
        #endregion
        #region performUpdateToVersion112

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion112()
        {
            // Adds AlternativeIssueID where BugTrackerItems lacks it; a table made by step 102
            // already has the column and is left alone.
            if (!_project.DataQuerier.ContainsTableColumn("BugTrackerItems", "[AlternativeIssueID]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[BugTrackerItems] ADD [AlternativeIssueID] NVARCHAR(100)");
            }

            return false;
        }
        #endregion
        #region performUpdateToVersion113

        /// <summary>
        /// Version 113 definiert eine neue Renderausgabe
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion113()
        {
            // Another rerun of step 079.
            performUpdateToVersion079();

            return false;
        }
        #endregion
        #region performUpdateToVersion114

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion114()
        {
            // Reruns step 112, which adds AlternativeIssueID only if it is still missing, so this
            // does nothing once 112 has succeeded.
            performUpdateToVersion112();
            return false;
        }

        #endregion
        #region performUpdateToVersion115

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion115()
        {
            // Each modification column is added under its own check; a table created by step 102
            // already has both, and there UserSamNameModified is 100 wide rather than the 350 used
            // here.
            if (!_project.DataQuerier.ContainsTableColumn("BugTrackerItems", "[DateModified]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[BugTrackerItems] ADD [DateModified] DATETIME");
            }
            if (!_project.DataQuerier.ContainsTableColumn("BugTrackerItems", "[UserSamNameModified]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[BugTrackerItems] ADD [UserSamNameModified] NVARCHAR (350)");
            }

            return false;
        }
        #endregion
        #region performUpdateToVersion116

        /// <summary>
        /// Hands the project to ProjectInlineImagesUrlAdjuster and runs AdjustImageUrls with no
        /// schema check, so it runs on every call of this step.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion116()
        {
            new ProjectInlineImagesUrlAdjuster(_project).AdjustImageUrls();

            return false;
        }

        #endregion
        #region performUpdateToVersion117

        /// <summary>
        /// Bestehende Active Directory Import Settings des Benutzers kopieren auf den Projektstamm/"Oberster Knoten"
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion117()
        {
            // Calls the conversion unconditionally, unlike step 108, which calls it only when it
            // added both columns.
            convertActiveDirectoryImportSettings();

            return false;
        }


        #endregion
        #region performUpdateToVersion118

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion118()
        {
            // Moves inline images from the PlannedTestCaseVariant and TestCaseVariant folders into
            // PlannedTestCase and TestCase under the project's HTML editor inline image base
            // folder.
            DirectoryInfo plainTestCaseInlineImageFolder = new DirectoryInfo(
                PathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName, "PlannedTestCaseVariant"));

            // A missing source folder skips its move, so a project without such images is
            // unaffected.
            if (plainTestCaseInlineImageFolder.Exists)
            {
                DirectoryInfo newPlainTestCaseInlineImageFolder = new DirectoryInfo(PathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName,
                                                                                                       "PlannedTestCase"));
                // Create does nothing when the target folder already exists, so files moved there
                // earlier stay in place.
                newPlainTestCaseInlineImageFolder.Create();

                // GetFiles with no search option lists only the folder's top level; subfolders
                // stay where they are, and the emptied source folder is not deleted.
                FileInfo[] imageFiles = plainTestCaseInlineImageFolder.GetFiles();
                for (int i = 0; i < imageFiles.Length; i++)
                {
                    FileInfo file = imageFiles[i];
                    // Each file keeps its name, so an image a.png ends up as a.png inside the
                    // PlannedTestCase folder.
                    String newFilename = PathHelper.Combine(newPlainTestCaseInlineImageFolder.FullName, file.Name);
                    SafeFileOperations.SafeMoveFile(file.FullName, newFilename);
                }
            }

            // The same move for the test case images, independent of whether the first folder
            // existed.
            DirectoryInfo testCaseInlineImageFolder = new DirectoryInfo(
                PathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName, "TestCaseVariant"));

            if (testCaseInlineImageFolder.Exists)
            {
                DirectoryInfo newTestCaseInlineImageFolder = new DirectoryInfo(PathHelper.Combine(_project.HtmlEditorInlineImagesBaseFolderPath.FullName,
                                                                                                  "TestCase"));
                newTestCaseInlineImageFolder.Create();

                FileInfo[] imageFiles = testCaseInlineImageFolder.GetFiles();
                for (int i = 0; i < imageFiles.Length; i++)
                {
                    FileInfo file = imageFiles[i];
                    String newFilename = PathHelper.Combine(newTestCaseInlineImageFolder.FullName, file.Name);
                    SafeFileOperations.SafeMoveFile(file.FullName, newFilename);
                }
            }

            return false;
        }
        #endregion
        #region performUpdateToVersion119

        /// <summary>
        /// Migration einer neuen Version der Tabelle "PrecalculatedValues"
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion119()
        {
            // The table, its key and the Name index are created only when PrecalculatedValues is
            // missing.
            if (!_project.DataQuerier.ContainsTable("[PrecalculatedValues]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[PrecalculatedValues]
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

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[PrecalculatedValues]
					ADD
					CONSTRAINT [PK_PrecalculatedValues] PRIMARY KEY ([ID])");

                // The index on Name is not unique, so several rows may share a name.
                _project.DataQuerier.ExecuteNonQuery("CREATE INDEX [IX_PrecalculatedValues_Name] ON [PrecalculatedValues] ([Name])");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion120

        /// <summary>
        /// Migration des PersistentCacheTable-Index
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion120()
        {
            // The index is rebuilt on ObjectID, ObjectType and Name only if it exists; a database
            // without IX_PersistentCache_03 gets no index here.
            if (_project.DataQuerier.ContainsIndex("[PersistentCache]", "[IX_PersistentCache_03]"))
            {

                _project.DataQuerier.DropIndex("[PersistentCache]", "[IX_PersistentCache_03]");

                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE INDEX [IX_PersistentCache_03] 
					ON [PersistentCache] 
					([ObjectID], [ObjectType], [Name])");
            }

            return false;
        }

        #endregion
        #region performUpdateToVersion121

        /// <summary>
        /// HtmlEditorTextModules
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion121()
        {
            // Runs step 095 first, as step 096 does, then adds HtmlEditorTextModules with a
            // primary key and a unique Name.
            performUpdateToVersion095();

            if (!_project.DataQuerier.ContainsTable("[HtmlEditorTextModules]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"CREATE TABLE dbo.[HtmlEditorTextModules]
					(
						[ID] INTEGER IDENTITY(1,1) NOT NULL,
						[UniqueID] UNIQUEIDENTIFIER NOT NULL DEFAULT 'newid()',
						[Category] INTEGER NOT NULL,
						[Name] NVARCHAR (500) NOT NULL,
						[Html] NTEXT 
					)");

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[HtmlEditorTextModules]
					ADD
					CONSTRAINT [Primary Key 23982394] PRIMARY KEY ([ID])");

                // As with EMailTexts, two text modules may not share a Name.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[HtmlEditorTextModules]
					ADD
					CONSTRAINT [Unique 235287463834] UNIQUE([Name])");
            }

            return false;
        }
        #endregion
        #region performUpdateToVersion122

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion122()
        {
            // The table is created without a primary key; step 124 adds PK_ConfiguredFilters when
            // it is missing.
            if (!_project.DataQuerier.ContainsTable("[ConfiguredFilters]"))
            {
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

            // This ALTER sits outside the check and runs on every call, widening Attributes.Value
            // to NVARCHAR(MAX) whether or not ConfiguredFilters already existed.
            _project.DataQuerier.ExecuteNonQuery(
                @"ALTER TABLE [dbo].[Attributes] ALTER COLUMN [Value] NVARCHAR(MAX)");
            return false;
        }
        #endregion
        #region performUpdateToVersion123

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion123()
        {
            // The table from step 119 already declares Value as NVARCHAR(MAX); this ALTER applies
            // that type to any existing PrecalculatedValues table and is skipped when the table is
            // absent.
            if (_project.DataQuerier.ContainsTable("[PrecalculatedValues]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[PrecalculatedValues] ALTER COLUMN [Value] NVARCHAR(MAX)");
            }


            return false;
        }

        #endregion
        #region performUpdateToVersion124

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion124()
        {
            // Both checks must pass, so a missing table or an existing key leaves the database
            // unchanged.
            if (_project.DataQuerier.ContainsTable("[ConfiguredFilters]") && !_project.DataQuerier.ContainsConstraint("[ConfiguredFilters]", "[PK_ConfiguredFilters]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[ConfiguredFilters] ADD CONSTRAINT PK_ConfiguredFilters PRIMARY KEY ( ID )");
            }

            return false;
        }
        #endregion
        #region performUpdateToVersion125

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion125()
        {
            // QuickStyles is created before QuickStyleFields because the fields' foreign key
            // references it.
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

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[QuickStyles] ADD CONSTRAINT PK_QuickStyles PRIMARY KEY ( ID )");
            }

            // Checked separately, so a database with QuickStyles but no fields table still gets
            // the fields table.
            if (!_project.DataQuerier.ContainsTable("[QuickStyleFields]"))
            {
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

                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[QuickStyleFields] ADD CONSTRAINT PK_QuickStyleFields PRIMARY KEY ( ID )");

                // Deleting a quick style, or changing its ID, cascades to its fields.
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[QuickStyleFields] ADD CONSTRAINT [ForeignKey0572439857439] FOREIGN KEY([QuickStyleID])
                    REFERENCES [QuickStyles] ([ID])
                    ON UPDATE CASCADE
                    ON DELETE CASCADE");
            }

            return false;
        }
        #endregion
        #region performUpdateToVersion126

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion126()
        {
            // Adds a nullable IsQuick flag to TestCases and RunnableTestCases, each under its own
            // check; existing rows get NULL rather than false.
            if (!_project.DataQuerier.ContainsTableColumn("[TestCases]", "[IsQuick]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[TestCases]
					ADD [IsQuick] BIT NULL");
            }

            if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[IsQuick]"))
            {
                _project.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [dbo].[RunnableTestCases]
					ADD [IsQuick] BIT NULL");
            }

            return false;
        }
        #endregion
    }
}
