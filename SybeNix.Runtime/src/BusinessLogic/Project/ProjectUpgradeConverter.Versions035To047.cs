/*
 * Upgrades a project's database schema and data one version at a time, from 035 through 047, with
 * each performUpdateToVersionNNN method holding one version's changes. Nearly every step first
 * asks the project's DataQuerier whether a table, column or index already exists and only then
 * runs its DDL, so a step can run again on a partly upgraded database. Versions 035, 036, 039 and
 * 043 also move or clean data: they turn free-text test-run environments into TestEnvironments
 * rows, fill missing environment links, rebuild parent hierarchy ids and prune history rows. Every
 * method returns true.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;

	using Ralvenor.VoyagerLibrary.Common;
	using Ralvenor.VoyagerLibrary.Data;
	using Ralvenor.VoyagerLibrary.Data.Base;
	using Ralvenor.VoyagerLibrary.Data.Caching;

	using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
	using SybeNix.Runtime.Code.BusinessObjects.Projects;
	using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
	using SybeNix.Runtime.Properties;

	/// <summary>
	/// This class updates structures with a new version
	/// </summary>
	public sealed partial class ProjectUpgradeConverter : IDisposable
	{
		/// <summary>
		/// Perform the update to version 035
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion035()
		{
			// Version 035 works in two guarded halves: first it builds TestEnvironments and seeds
			// one row per distinct environment text per test plan found in TestRuns, then it links
			// each run to its row and drops the old text column.
			if (!_project.DataQuerier.ContainsTable("[TestEnvironments]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE dbo.[TestEnvironments]
					(
						[ID] INTEGER NOT NULL,
						[TestPlanID] INTEGER,
						[Name] NVARCHAR(300),
						[Description] NTEXT,
						[OrderPosition] INTEGER
					)");

				// The primary key is added before IDENTITY is set on [ID]; the table is created
				// with a plain NOT NULL [ID] first and altered afterwards.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestEnvironments]
					ADD
					CONSTRAINT [Primary Key 50943957348957] PRIMARY KEY ([ID])");

				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestEnvironments]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");

				// Deleting a test plan removes its environments with it, through ON DELETE
				// CASCADE.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestEnvironments]
					ADD
					CONSTRAINT [ForeignKey194817] 
					FOREIGN KEY ([TestPlanID]) 
					REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");


				// Sorting by plan and then by environment groups each plan's runs together, but
				// duplicates are caught by the dictionary below, so the seeding does not depend on
				// this order.
				DataTable table = _project.DataQuerier.ExecuteTable(
					@"SELECT *
					FROM [TestRuns]
					ORDER BY [TestPlanID], [Environment]");
				if (table != null)
				{
					// Maps a test plan ID to the environment texts already turned into rows for
					// that plan, so each text gets only one TestEnvironments row per plan.
					Dictionary<int, List<string>> environments = new Dictionary<int, List<string>>();
					// One counter runs across all plans and is never reset, so for plans A and B
					// with two environments each, A gets positions 0 and 1 and B gets 2 and 3.
					int orderPosition = 0;
					foreach (DataRow row in table.AsEnumerable())
					{
						int testPlanID;
						string environment;
						DBHelper.ReadField(out testPlanID, row["TestPlanID"]);
						DBHelper.ReadField(out environment, row["Environment"]);

						// A new row is made only when the plan has not been seen yet or its list
						// holds no text equal to this one, ignoring case; "Lab" and "LAB" in the
						// same plan give one environment, named after whichever comes first.
						if (
							(!environments.ContainsKey(testPlanID))
							|| (
									environments[testPlanID].Find(
										delegate (string str)
										{
											return string.Compare(str, environment, StringComparison.OrdinalIgnoreCase) == 0;
										}) == null
								)
							)
						{
							if (!environments.ContainsKey(testPlanID))
							{
								environments.Add(testPlanID, new List<string>());
							}
							environments[testPlanID].Add(environment);

							// Create test environment in db
							using (IAdoNetUpdater updater = _project.DataQuerier.CreateUpdater())
							{
								// The updater only needs the table's columns to add a row, so a
								// single row is selected rather than the whole table.
								updater.Open(
									new DataCacheInformation("TestEnvironments"),
									@"SELECT TOP 1 * 
									FROM [TestEnvironments] ",
									_project.DataQuerier.CreateParameterCollection());

								DataRow newUpdaterRow = updater.AddNewRow();
								newUpdaterRow["TestPlanID"] = DBHelper.WriteField(testPlanID);
								// A run with a null or empty environment text gets an environment
								// named TestEnvironment.StandardName, which the linking step below
								// maps back to those runs.
								newUpdaterRow["Name"] = DBHelper.WriteField(string.IsNullOrEmpty(environment) ? TestEnvironment.StandardName : environment);
								newUpdaterRow["Description"] = DBHelper.WriteField(
									Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion35_AutomaticallyGeneratesDuringUpgradingPleaseAdjust);

								// The counter is written straight to the row, and the
								// post-increment means the first environment created gets position
								// 0.
								newUpdaterRow["OrderPosition"] = orderPosition++;

								updater.Update();
							}
						}
					}
				}
			}

			// Clear Plan Cache
			_project.DataQuerier.CacheManager.InvalidateData();


			// Check additional changetracking-rows
			checkAddChangeProtocolFields("[TestEnvironments]");


			// The second half is keyed on the missing [TestEnvironmentID] column, so it runs once
			// even if the first half had already run.
			if (!_project.DataQuerier.ContainsTableColumn(
				"[TestRuns]",
				"[TestEnvironmentID]"))
			{
				// Add new column
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ADD [TestEnvironmentID] INTEGER");
				// Runs are removed together with their environment through ON DELETE CASCADE, and
				// through the environment's own cascade also when its test plan is deleted.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns]
					ADD
					CONSTRAINT [ForeignKey194818] 
					FOREIGN KEY ([TestEnvironmentID]) 
					REFERENCES [TestEnvironments] ([ID]) ON DELETE CASCADE");

				// Set global environment name
				DataTable table = _project.DataQuerier.ExecuteTable("SELECT * FROM [TestEnvironments]");
				if (table != null)
				{
					// Each environment row sets its ID on the runs of the same plan whose text
					// matches its name; only runs still at 0 or NULL are touched, so a run keeps
					// the first environment that matched it.
					foreach (DataRow row in table.AsEnumerable())
					{
						int id;
						int testPlanID;
						string globalEnvironmentName;

						DBHelper.ReadField(out id, row["ID"]);
						DBHelper.ReadField(out testPlanID, row["TestPlanID"]);
						DBHelper.ReadField(out globalEnvironmentName, row["Name"]);
						// The standard name stands for runs that had no environment text. Turning
						// it back into an empty string lets the UPDATE below take its "@Name = ''"
						// branch and match the runs of the plan that have no environment text.
						if (globalEnvironmentName == TestEnvironment.StandardName)
						{
							globalEnvironmentName = string.Empty;
						}

						// Update TestRun table
						_project.DataQuerier.ExecuteNonQuery(
							@"UPDATE [TestRuns] 
							SET [TestEnvironmentID] = @ID
							WHERE ([Environment] = @Name OR ((@Name IS NULL OR @Name = '') AND ([Environment] IS NULL OR [Environment] = '')))
							AND ([TestEnvironmentID] = 0 OR [TestEnvironmentID] IS NULL)
							AND [TestPlanID] = @TestPlanID",
							_project.DataQuerier.CreateParameterCollection(
								_project.DataQuerier.CreateParameter("@ID", id),
								_project.DataQuerier.CreateParameter("@Name", globalEnvironmentName),
								_project.DataQuerier.CreateParameter("@TestPlanID", testPlanID)));
					}
				}

				// Finally drop old element
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					DROP COLUMN [Environment]");
				// This runs after the [Environment] column is dropped, so the text can no longer
				// be used to link runs; the SQL Server ALTER to NOT NULL fails if any run was left
				// without a link.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ALTER COLUMN [TestEnvironmentID] INTEGER NOT NULL");
			}

			return true;
		}


		/// <summary>
		/// Perform the update to version 036
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion036()
		{
			// Version 036 handles runs whose [TestEnvironmentID] is still NULL and gives each
			// affected test plan one newly created environment; when the count is zero nothing is
			// done.
			int rows = ConvertHelper.ToInt32(_project.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*) FROM [TestRuns] WHERE [TestEnvironmentID] IS NULL"));
			if (rows > 0)
			{
				// We have a problem on test-run-tables, which do not assign to an test-environment
				using (IAdoNetUpdater updater = _project.DataQuerier.CreateUpdater())
				{
					updater.Open(
						new DataCacheInformation("TestRuns"),
						@"SELECT * FROM [TestRuns] WHERE [TestEnvironmentID] IS NULL",
						_project.DataQuerier.CreateParameterCollection());
					// The connection is closed while the loaded rows are edited in memory and the
					// nested updaters open their own, and it is reopened just before the batched
					// Update.
					updater.Connection.Close();
					// Maps a test plan ID to the ID of the environment created for it in this
					// pass, so a plan with five unlinked runs gets one new environment, not five.
					Dictionary<int, int> addedTestEnvironmentIDs = new Dictionary<int, int>();
					foreach (DataRow row in updater.Rows)
					{
						int testPlanID;
						DBHelper.ReadField(out testPlanID, row["TestPlanID"]);
						if (!addedTestEnvironmentIDs.ContainsKey(testPlanID))
						{
							using (IAdoNetUpdater testEnvironmentsUpdater = _project.DataQuerier.CreateUpdater())
							{
								testEnvironmentsUpdater.Open(
									new DataCacheInformation("TestEnvironments"),
									@"SELECT TOP 1 * FROM [TestEnvironments]",
									_project.DataQuerier.CreateParameterCollection());

								DataRow newRow = testEnvironmentsUpdater.AddNewRow();
								newRow["TestPlanID"] = DBHelper.WriteField(testPlanID);
								newRow["Name"] = DBHelper.WriteField(TestEnvironment.StandardName);
								newRow["Description"] = DBHelper.WriteField(Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion35_AutomaticallyGeneratesDuringUpgradingPleaseAdjust);
								newRow["OrderPosition"] = DBHelper.WriteField(testPlanID);

								int id = 0;
								// Update fills id with the key of the inserted environment row,
								// and that key is stored for the plan so later runs of the same
								// plan reuse it.
								testEnvironmentsUpdater.Update(ref id, "TestEnvironments");
								addedTestEnvironmentIDs.Add(testPlanID, id);
							}
						}
						// Each run in the loaded set gets its plan's new environment ID, whether
						// the entry was just created or already existed.
						row["TestEnvironmentID"] = DBHelper.WriteField(addedTestEnvironmentIDs[testPlanID]);
					}
					// All changed TestRuns rows are written back in one Update after the loop.
					updater.Connection.Open();
					updater.Update();
				}
			}
			return true;
		}


		/// <summary>
		/// Perform the update to version 037
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion037()
		{
			// Version 037 drops [BugTrackerNumber] from the history table, and only if the column
			// is still there.
			if (_project.DataQuerier.ContainsTableColumn(
				"[RunnableTestCasesHistory]",
				"[BugTrackerNumber]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCasesHistory] 
					DROP COLUMN [BugTrackerNumber]");
			}
			return true;
		}


		/// <summary>
		/// Perform the update to version 038
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion038()
		{
			// Version 038 creates PersistentCache with audit columns for the creating and
			// modifying user and date; the indexes for it follow in version 040.
			if (!_project.DataQuerier.ContainsTable("[PersistentCache]"))
			{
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

				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[PersistentCache]
					ADD
					CONSTRAINT [Primary Key 48957349574389] PRIMARY KEY ([ID]);");

				// As in TestEnvironments, IDENTITY is applied to [ID] only after the primary key
				// exists.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[PersistentCache]
					ALTER COLUMN [ID] INT NOT NULL IDENTITY (1, 1);");
			}
			return true;
		}


		/// <summary>
		/// Perform the update to version 039
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion039()
		{
			// Set when at least one of the six tables gets the new column, so the costly rebuild
			// below runs only on a real upgrade and not when the step is repeated.
			bool isUpgrade = false;

			// Add new ParentHierarchyIDs-column 
			if (!_project.DataQuerier.ContainsTableColumn(
				"[TestPlans]",
				"[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestPlans] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				isUpgrade = true;
			}
			if (!_project.DataQuerier.ContainsTableColumn(
				"[TestContainers]",
				"[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestContainers] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				isUpgrade = true;
			}
			if (!_project.DataQuerier.ContainsTableColumn(
				"[TestEnvironments]",
				"[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestEnvironments] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				isUpgrade = true;
			}
			if (!_project.DataQuerier.ContainsTableColumn(
				"[RunnableTestCases]",
				"[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				isUpgrade = true;
			}
			if (!_project.DataQuerier.ContainsTableColumn(
				"[RunnableTestSuits]",
				"[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				isUpgrade = true;
			}
			if (!_project.DataQuerier.ContainsTableColumn(
				"[TestRuns]",
				"[ParentHierarchyIDs]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ADD [ParentHierarchyIDs] NVARCHAR(300)");
				isUpgrade = true;
			}

			// Rebuild parent-hierarchy-ids
			if (isUpgrade)
			{
				// Each plan, container, environment, planned test case, planned test unit and test
				// run is loaded through its manager and asked to recompute its ParentHierarchyIDs,
				// which fills the columns just added.
				foreach (IHierarchy testPlan in _project.TestPlanManager.GetAllTestPlansDeepFlat())
				{
					testPlan.RecalculateParentHierarchyIDs();
				}
				foreach (IHierarchy container in _project.TestContainerManager.GetAllTestContainersDeepFlat())
				{
					container.RecalculateParentHierarchyIDs();
				}
				foreach (IHierarchy environment in _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat())
				{
					environment.RecalculateParentHierarchyIDs();
				}
				foreach (IHierarchy tc in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
				{
					tc.RecalculateParentHierarchyIDs();
				}
				foreach (IHierarchy ts in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
				{
					ts.RecalculateParentHierarchyIDs();
				}
				foreach (IHierarchy tr in _project.TestRunManager.GetAllTestRunsDeepFlat())
				{
					tr.RecalculateParentHierarchyIDs();
				}
			}

			return true;
		}


		/// <summary>
		/// Perform the update to version 040
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion040()
		{
			// New indexers
			if (!_project.DataQuerier.ContainsIndex(
				"[PersistentCache]",
				"[IX_PersistentCache_01]"))
			{
				// Version 040 adds three indexes on PersistentCache and two on Attachments, each
				// created only if its name is not found on that table.
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [IX_PersistentCache_01] 
					ON [PersistentCache] 
					([ObjectID], [ObjectType])");
			}

			if (!_project.DataQuerier.ContainsIndex(
				"[PersistentCache]",
				"[IX_PersistentCache_02]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [IX_PersistentCache_02] 
					ON [PersistentCache] 
					([ObjectID])");
			}

			if (!_project.DataQuerier.ContainsIndex(
				"[PersistentCache]",
				"[IX_PersistentCache_03]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [IX_PersistentCache_03] 
					ON [PersistentCache] 
					([ObjectID], [ObjectType], [Name])");
			}

			// New indexers

			if (!_project.DataQuerier.ContainsIndex(
				"[Attachments]",
				"[IX_Attachments_01]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [IX_Attachments_01] 
					ON [Attachments] 
					([ObjectID], [ObjectType])");
			}

			if (!_project.DataQuerier.ContainsIndex(
				"[Attachments]",
				"[IX_Attachments_02]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [IX_Attachments_02] 
					ON [Attachments] 
					([UserReadableName])");
			}
			return true;
		}


		/// <summary>
		/// Perform the update to version 041
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion041()
		{
			// Version 041 creates the Attributes table, two indexes and the change-tracking
			// fields, each step guarded so it can be repeated.
			if (!_project.DataQuerier.ContainsTable("[Attributes]"))
			{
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

				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Attributes]
					ADD
					CONSTRAINT [Primary Key 457348957] PRIMARY KEY ([ID])");

				// IDENTITY is set after the primary key, in the same order as the earlier tables.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Attributes]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
			}

			// New indexers
			if (!_project.DataQuerier.ContainsIndex(
				"[Attributes]",
				"[IX_Attributes_01]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [IX_Attributes_01] 
					ON [Attributes] 
					([ObjectID], [ObjectType])");
			}

			if (!_project.DataQuerier.ContainsIndex(
				"[Attributes]",
				"[IX_Attributes_02]"))
			{
				_project.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [IX_Attributes_02] 
					ON [Attributes] 
					([Name])");
			}

			// Check additional changetracking-rows
			checkAddChangeProtocolFields("[Attributes]");

			return true;
		}


		/// <summary>
		/// Perform the update to version 042
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion042()
		{
			// Version 042 creates AttributeStyles, then AttributeStyleFields, then links
			// Attributes to a field; this order is needed because each foreign key refers to the
			// table created before it.
			if (!_project.DataQuerier.ContainsTable("[AttributeStyles]"))
			{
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

				// Deleting a style deletes its fields through ON DELETE CASCADE, and a changed
				// style ID is carried to its fields through ON UPDATE CASCADE.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[AttributeStyleFields]
					ADD
					CONSTRAINT [ForeignKey208932748723] FOREIGN KEY ([AttributeStyleID]) 
					REFERENCES [AttributeStyles] ([ID]) ON UPDATE CASCADE ON DELETE CASCADE");
			}

			if (!_project.DataQuerier.ContainsTableColumn(
				"[Attributes]",
				"[AttributeStyleFieldID]"))
			{
				// Add new column
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Attributes] 
					ADD [AttributeStyleFieldID] INTEGER");
				// ON DELETE SET NULL keeps an attribute when its style field is deleted and only
				// clears the link.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Attributes]
					ADD
					CONSTRAINT [ForeignKey93849347523] FOREIGN KEY ([AttributeStyleFieldID]) 
					REFERENCES [AttributeStyleFields] ([ID]) ON UPDATE CASCADE ON DELETE SET NULL");
			}

			return true;
		}


		/// <summary>
		/// Perform the update to version 043
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion043()
		{
			// Version 043 keeps only the newest history row for each runnable test case: rows are
			// sorted by case ascending and by ID descending, so the first row of each case group
			// has the highest ID.
			DataTable table = _project.DataQuerier.ExecuteTable(
				@"SELECT *
					FROM [RunnableTestCasesHistory]
					ORDER BY [RunnableTestCaseID] ASC, [ID] DESC");
			if (table != null)
			{
				List<string> keepRecords = new List<string>();
				// The starting value of -1 makes the first row read begin a new group and be kept.
				int lastRunnableTestCaseID = -1;
				foreach (DataRow row in table.AsEnumerable())
				{
					int runnableTestCaseID;
					DBHelper.ReadField(out runnableTestCaseID, row["RunnableTestCaseID"]);
					
					// We add the first occurence, which shall be the newest one
					if (runnableTestCaseID != lastRunnableTestCaseID)
					{
						int id;
						DBHelper.ReadField(out id, row["ID"]);
						// Invariant culture keeps the ID digits free of culture-specific
						// formatting, since they are joined straight into the SQL text below.
						keepRecords.Add(id.ToString(CultureInfo.InvariantCulture));
					}
					lastRunnableTestCaseID = runnableTestCaseID;
				}

				// Remove unneeded entries
				if (keepRecords.Count > 0)
				{
					// With rows (case 5, ID 12), (case 5, ID 9), (case 7, ID 4) the kept list is
					// "12,4" and only ID 9 is deleted; the count check skips the empty case, where
					// "IN ()" would be invalid SQL.
					_project.DataQuerier.ExecuteNonQuery(
						string.Format(@"DELETE FROM [RunnableTestCasesHistory] 
							WHERE NOT ([ID] IN ({0}))", string.Join(",", keepRecords.ToArray())));
				}
			}

			return true;
		}


		/// <summary>
		/// Perform the update to version 044
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion044()
		{
			// Was fixed in 0.4.2, but there will be maybe latest patch at 0.4.3...
			performUpdateToVersion042();
			// Version 044 runs the version 042 steps again; every step there checks for its table
			// or column first, so any that already exist are skipped.
			return true;
		}


		/// <summary>
		/// Perform the update to version 045
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion045()
		{
			// Version 045 creates TestVariants and then TestVariantValues, whose foreign key needs
			// the first table to exist.
			if (!_project.DataQuerier.ContainsTable("[TestVariants]"))
			{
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

				// Deleting a variant deletes its values through ON DELETE CASCADE.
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
		/// Perform the update to version 046
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion046()
		{
			// Version 046 creates TestVariantPresets and TestVariantPresetValues, which pairs a
			// preset with a variant value and a group number.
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

				// A preset's value rows are deleted together with the preset.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestVariantPresetValues]
					ADD
					CONSTRAINT [ForeignKey23264524] 
					FOREIGN KEY ([TestVariantPresetID]) 
					REFERENCES [TestVariantPresets] ([ID]) ON DELETE CASCADE");

				// Deleting a variant value, or the variant that owns it and so cascades to it,
				// also deletes the preset rows that point to it.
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
		/// Perform the update to version 047
		/// </summary>
		/// <returns>True = Ok</returns>
		[System.Reflection.Obfuscation(Exclude = true)]
		private object performUpdateToVersion047()
		{
			// Version 047 creates TestCaseVariants with its description fields, and
			// TestCaseVariantValues to link a test case variant to variant values.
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

				// A test case variant's value links are deleted with it.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestCaseVariantValues]
					ADD
					CONSTRAINT [ForeignKey232112244] 
					FOREIGN KEY ([TestCaseVariantID]) 
					REFERENCES [TestCaseVariants] ([ID]) ON DELETE CASCADE");

				// Deleting a variant value removes every test case variant link that uses it, as
				// the preset links above do.
				_project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestCaseVariantValues]
					ADD
					CONSTRAINT [ForeignKey23200925] 
					FOREIGN KEY ([TestVariantValueID]) 
					REFERENCES [TestVariantValues] ([ID]) ON DELETE CASCADE");
			}

			return true;
		}
	}
}
