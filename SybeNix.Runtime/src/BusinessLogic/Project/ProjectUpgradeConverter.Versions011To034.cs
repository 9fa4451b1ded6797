/*
 * Moves a project database's schema forward through versions 0.11 to 0.34, with one private method
 * per version that returns a boxed true. Each method first reads the current schema through the
 * project's DataQuerier, checking for tables, columns or constraints. It then issues CREATE, ALTER
 * or UPDATE statements only inside those checks, so a guarded change is skipped when the check
 * shows it is already in place. Several steps rely on tables or columns made by earlier steps, and
 * some call other version methods or checkAddChangeProtocolFields directly, so those callees must
 * keep compatible effects. After creating tables, some steps clear the DataQuerier cache before
 * calling those helpers.
 */
using System;
using System.Reflection;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{


	#region ProjectUpgradeConverter class definition

	/// <summary>
	/// Revision Container for upgrade topics
	/// </summary>
	public sealed partial class ProjectUpgradeConverter : IDisposable
	{

		#region UpdateTo_0_11

		/// <summary>
		/// Update To Version 0.11
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion011()
		{

			// Scope is added as a nullable column so the ALTER succeeds on a table that already
			// holds rows. The backfill below runs only in the same branch, so it touches only rows
			// that existed before the column was added.
			if (!_project.DataQuerier.ContainsTableColumn("[Settings]", "[Scope]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Settings] 
					ADD [Scope] NVARCHAR(50) NULL");

				// typeof(...).Name yields the simple class name, so every existing row gets Scope
				// = 'Project'. The UPDATE has no WHERE clause and stamps the whole table.
				this._project.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [Settings] 
						SET [Scope] = '{0}'", typeof(SybeNix.Runtime.Code.BusinessObjects.Projects.Project).Name));
			}


			// ScopeElementID is checked on its own, so a database that already has Scope still
			// gets this column. No backfill runs here, and existing rows keep NULL.
			if (!_project.DataQuerier.ContainsTableColumn("[Settings]", "[ScopeElementID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Settings] 
					ADD [ScopeElementID] INTEGER NULL");

			}
			return true;
		}

		#endregion

		#region UpdateTo_0_12

		/// <summary>
		/// Update To Version 0.12
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion012()
		{

			// All five statements run only when the table is absent, so the index, keys and
			// identity are created together with the table and never added to an existing one.
			if (!this._project.DataQuerier.ContainsTable("[ObjectPermissions]"))
			{
				// ID is declared NOT NULL here because the primary key added below can only be
				// placed on a non-nullable column.
				this._project.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE dbo.[ObjectPermissions]
					(
						[ID] INTEGER NOT NULL,
						[ObjectID] INTEGER,
						[ObjectType] NVARCHAR(250),
						[GroupNumber] INTEGER,
						[AllowedPermissions] INTEGER NOT NULL,
						[DeniedPermissions] INTEGER NOT NULL
					)");

				// The unique index allows at most one permission row per object, object type and
				// group combination.
				this._project.DataQuerier.ExecuteNonQuery(
					@"CREATE UNIQUE INDEX [IX_ObjectPermissions_ObjectIDObjectTypeGroupID] 
					ON [ObjectPermissions] 
					([ObjectID] ,[ObjectType] ,[GroupNumber])");

				// UserGroups must already exist for this constraint. Deleting or renumbering a
				// group removes or updates its permission rows through the cascade.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ObjectPermissions]
					ADD CONSTRAINT [ForeignKey342762] 
					FOREIGN KEY ([GroupNumber]) REFERENCES [UserGroups] ([ID]) 
					ON UPDATE CASCADE 
					ON DELETE CASCADE");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ObjectPermissions]
					ADD
					CONSTRAINT [Primary Key 498573984578] PRIMARY KEY ([ID])");

				// The identity is attached after the primary key, starting at 1 and counting up by
				// 1.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ObjectPermissions]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_13

		/// <summary>
		/// Update To Version 0.13
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion013()
		{
			// Same pattern as the permissions table: create the table with a NOT NULL ID, add the
			// primary key, then make ID an identity starting at 1.
			if (!this._project.DataQuerier.ContainsTable("[Attachments]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE dbo.[Attachments]
					(
						[ID] INTEGER NOT NULL,
						[ObjectID] INTEGER,
						[ObjectType] NVARCHAR(250),
						[FileName] NVARCHAR(300),
						[Remarks] NTEXT,
						[UserReadableName] NVARCHAR(300)
					)");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Attachments]
					ADD
					CONSTRAINT [Primary Key 54897398574389] PRIMARY KEY ([ID])");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[Attachments]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_14

		/// <summary>
		/// Update To Version 0.14
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion014()
		{
			// Calls another version step before touching Users. That method is not guarded here,
			// so any guard lives inside it.
			this.performUpdateToVersion108();

			// This branch runs only while DomainName still exists as a column.
			if (this._project.DataQuerier.ContainsTableColumn("[Users]", "[DomainName]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"UPDATE [Users]
					SET [SamName] = [DomainName] + '\' + [SamName]
					WHERE [DomainName] IS NOT NULL
					AND [DomainName]<>''");

				// Clears DomainName on every row once the values have been merged. On a second run
				// the WHERE above then matches no rows, so no SamName is prefixed twice.
				this._project.DataQuerier.ExecuteNonQuery(
					@"UPDATE [Users]
					SET [DomainName] = NULL");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_15

		/// <summary>
		/// Update To Version 0.15
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion015()
		{
			// Creates the test result table with its primary key and an identity ID starting at 1.
			// The created table already includes ImageKey and both Cummulation columns, which
			// later steps check for.
			if (!this._project.DataQuerier.ContainsTable("[TestResults]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE dbo.[TestResults]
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

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults]
					ADD
					CONSTRAINT [Primary Key 540958430584309] PRIMARY KEY ([ID])");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_16

		/// <summary>
		/// Update To Version 0.16
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion016()
		{
			// TestResultID and its foreign key are added only together. The key requires
			// TestResults, which the 0.15 step creates.
			if (!this._project.DataQuerier.ContainsTableColumn(
				"[RunnableTestCasesHistory]",
				"[TestResultID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCasesHistory] 
					ADD [TestResultID] INTEGER");

				// This key has no cascade clause, so the SQL default applies: a TestResults row
				// cannot be deleted while a history row still points to it.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCasesHistory]
					ADD
					CONSTRAINT [ForeignKey212372] 
					FOREIGN KEY ([TestResultID]) 
					REFERENCES [TestResults] ([ID])");
			}

			// The old TestResult column is dropped independently of the branch above, and its data
			// is discarded.
			if (this._project.DataQuerier.ContainsTableColumn(
				"[RunnableTestCasesHistory]",
				"[TestResult]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCasesHistory] 
					DROP COLUMN [TestResult]");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_17

		/// <summary>
		/// Update To Version 0.17
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion017()
		{
			// Runs the 0.15 step first so TestResults exists before its columns are inspected.
			// That step does nothing when the table is already present.
			this.performUpdateToVersion015();

			// Only tables created before ImageKey existed reach this branch, because the 0.15
			// table definition already includes the column.
			if (!this._project.DataQuerier.ContainsTableColumn("[TestResults]", "[ImageKey]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					ADD [ImageKey] NVARCHAR(200)");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_18

		/// <summary>
		/// Update To Version 0.18
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion018()
		{
			// Adds a nullable free-text column, so existing runs keep NULL.
			if (!this._project.DataQuerier.ContainsTableColumn("[TestRuns]", "[Environment]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ADD [Environment] NVARCHAR(400)");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_19

		/// <summary>
		/// Update To Version 0.19
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion019()
		{
			// Each of the three columns is checked and added separately, so a partly upgraded
			// table receives only the missing ones.
			if (!this._project.DataQuerier.ContainsTableColumn("[TestRuns]", "[UserFinishedSamName]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ADD [UserFinishedSamName] NVARCHAR(300)");
			}

			if (!this._project.DataQuerier.ContainsTableColumn("[TestRuns]", "[UserLastEditedSamName]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ADD [UserLastEditedSamName] NVARCHAR(300)");
			}

			if (!this._project.DataQuerier.ContainsTableColumn("[TestRuns]", "[UserStartedSamName]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ADD [UserStartedSamName] NVARCHAR(300)");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_20

		/// <summary>
		/// Update To Version 0.20
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion020()
		{
			// Adding TestPlanID and relaxing TestRunID to NULL happen together. Afterwards a
			// runnable test case may carry a plan ID with no run ID.
			if (!this._project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestPlanID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestPlanID] INTEGER");

				// This ALTER runs only when TestPlanID was missing. If that column already exists,
				// TestRunID keeps whatever nullability it has.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCases]
					ALTER COLUMN [TestRunID] INTEGER NULL");
			}


			// Same change for runnable test suites, guarded by its own column check.
			if (!this._project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestPlanID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [TestPlanID] INTEGER");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestSuits]
					ALTER COLUMN [TestRunID] INTEGER NULL");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_21

		/// <summary>
		/// Update To Version 0.21
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion021()
		{

			// These constraints are checked by name rather than by column. They require the
			// TestPlanID columns added in the 0.20 step and an existing TestPlans table.
			if (!this._project.DataQuerier.ContainsConstraint(
				"[RunnableTestCases]",
				"[ForeignKey218736218]"))
			{
				// ON DELETE CASCADE means that deleting a test plan also deletes its runnable test
				// cases.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCases]
					ADD
					CONSTRAINT [ForeignKey218736218] 
					FOREIGN KEY ([TestPlanID]) 
					REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");
			}


			if (!this._project.DataQuerier.ContainsConstraint(
				"[RunnableTestSuits]",
				"[ForeignKey291894711]"))
			{
				// Deleting a test plan likewise removes its runnable test suites.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestSuits]
					ADD
					CONSTRAINT [ForeignKey291894711] 
					FOREIGN KEY ([TestPlanID]) 
					REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_22

		/// <summary>
		/// Update To Version 0.22
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion022()
		{
			// The column and its foreign key are added together, so a table that has the column
			// but lacks the key is left as is.
			if (!this._project.DataQuerier.ContainsTableColumn(
				"[TestRuns]",
				"[LastPerformedRunnableTestCaseID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					ADD [LastPerformedRunnableTestCaseID] INTEGER");

				// No cascade is set, so under the SQL default a runnable test case cannot be
				// deleted while a run records it as the last performed case.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns]
					ADD
					CONSTRAINT [ForeignKey91274291444] 
					FOREIGN KEY ([LastPerformedRunnableTestCaseID]) 
					REFERENCES [RunnableTestCases] ([ID])");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_23

		/// <summary>
		/// Update To Version 0.23
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion023()
		{
			if (!this._project.DataQuerier.ContainsTable("[ConfiguredReports]"))
			{
				// Title and ReportUniqueID are NOT NULL from the start, so inserts must supply
				// both.
				this._project.DataQuerier.ExecuteNonQuery(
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

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ConfiguredReports]
					ADD
					CONSTRAINT [Primary Key 548759834574389] PRIMARY KEY ([ID]);");

				// The identity seed is 8, so the first row inserted after the upgrade gets ID 8,
				// the next 9, and so on.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ConfiguredReports]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (8, 1);");
			}

			// Child table of ConfiguredReports. It is checked separately, so it is created even if
			// the report table already existed.
			if (!this._project.DataQuerier.ContainsTable("[ConfiguredReportParameters]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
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

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ConfiguredReportParameters]
					ADD
					CONSTRAINT [Primary Key 40389242389742389] PRIMARY KEY ([ID])");

				// The identity seed is 5, so new parameter rows start at ID 5.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ConfiguredReportParameters]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (5, 1);");

				// Deleting a configured report also deletes its parameters through the cascade.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ConfiguredReportParameters]
					ADD
					CONSTRAINT [ForeignKey9] FOREIGN KEY ([ConfiguredReportID]) 
					REFERENCES [ConfiguredReports] ([ID]) ON DELETE CASCADE");
			}
			// The cache is cleared after the schema changes and before the helper calls below,
			// which run whether or not any table was created here.
			this._project.DataQuerier.CacheManager.InvalidateData();

			// Calls two later version steps from inside this one. They run again when their own
			// version comes up, so both must tolerate repeated runs.
			this.performUpdateToVersion041();

			this.performUpdateToVersion108();

			// Passes each listed table name to checkAddChangeProtocolFields once, in alphabetical
			// order. The list includes tables created in earlier steps of this range, so those
			// must exist by now.
			this.checkAddChangeProtocolFields("[Attachments]");
			this.checkAddChangeProtocolFields("[Attributes]");
			this.checkAddChangeProtocolFields("[ConfiguredReportParameters]");
			this.checkAddChangeProtocolFields("[ConfiguredReports]");
			this.checkAddChangeProtocolFields("[ObjectPermissions]");
			this.checkAddChangeProtocolFields("[RunnableTestCases]");
			this.checkAddChangeProtocolFields("[RunnableTestCasesHistory]");
			this.checkAddChangeProtocolFields("[RunnableTestSuits]");
			this.checkAddChangeProtocolFields("[Settings]");
			this.checkAddChangeProtocolFields("[TestCases]");
			this.checkAddChangeProtocolFields("[TestPlans]");
			this.checkAddChangeProtocolFields("[TestResults]");
			this.checkAddChangeProtocolFields("[TestRuns]");
			this.checkAddChangeProtocolFields("[TestSuits]");
			this.checkAddChangeProtocolFields("[UserGroups]");
			this.checkAddChangeProtocolFields("[UserMemberships]");
			this.checkAddChangeProtocolFields("[Users]");
			return true;
		}

		#endregion

		#region UpdateTo_0_24

		/// <summary>
		/// Update To Version 0.24
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion024()
		{
			// Each Cummulation column is added separately. A TestResults table created by the 0.15
			// step already has both and skips these branches.
			if (!this._project.DataQuerier.ContainsTableColumn(
				"[TestResults]",
				"[CummulationMinValue]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					ADD [CummulationMinValue] INTEGER");
			}

			if (!this._project.DataQuerier.ContainsTableColumn(
				"[TestResults]",
				"[CummulationMaxValue]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					ADD [CummulationMaxValue] INTEGER");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_25

		/// <summary>
		/// Update To Version 0.25
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion025()
		{
			// UserNotifications gets a primary key, an identity ID starting at 1, and three
			// foreign keys, all created only when the table is new.
			if (!this._project.DataQuerier.ContainsTable("[UserNotifications]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE dbo.[UserNotifications]
					(
						[ID] INTEGER NOT NULL,
						[ReceivingUserID] INTEGER,
						[ReceivingUserGroupID] INTEGER,
						[SendingDate] DATETIME,
						[SendingUserID] INTEGER,
						[Message] NTEXT,
						[WasRead] BIT
					)");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications]
					ADD
					CONSTRAINT [Primary Key 7439587438957] PRIMARY KEY ([ID])");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");

				// ON DELETE SET NULL keeps the notification when the receiving user is deleted and
				// only clears ReceivingUserID.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications]
					ADD
					CONSTRAINT [ForeignKey194812] 
					FOREIGN KEY ([ReceivingUserID]) 
					REFERENCES [Users] ([ID]) ON DELETE SET NULL");

				// Deleting the receiving group clears ReceivingUserGroupID in the same way.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications]
					ADD
					CONSTRAINT [ForeignKey194813] 
					FOREIGN KEY ([ReceivingUserGroupID]) 
					REFERENCES [UserGroups] ([ID]) ON DELETE SET NULL");

				// SendingUserID also references Users, so deleting a user can null both user
				// columns on a notification they sent to themselves.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications]
					ADD
					CONSTRAINT [ForeignKey194814] 
					FOREIGN KEY ([SendingUserID]) 
					REFERENCES [Users] ([ID]) ON DELETE SET NULL");
			}

			// The cache is cleared before the helper runs on the table that may have just been
			// created.
			this._project.DataQuerier.CacheManager.InvalidateData();
			this.checkAddChangeProtocolFields("[UserNotifications]");
			return true;
		}

		#endregion

		#region UpdateTo_0_26

		/// <summary>
		/// Update To Version 0.26
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion026()
		{

			// Five independent column checks, so a partly upgraded table only gains what it lacks.
			// All new columns are nullable, and existing rows get NULL.
			if (!this._project.DataQuerier.ContainsTableColumn(
				"[UserNotifications]",
				"[UniqueID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications] 
					ADD [UniqueID] UNIQUEIDENTIFIER");
			}


			if (!this._project.DataQuerier.ContainsTableColumn(
				"[UserNotifications]",
				"[GroupUniqueID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications] 
					ADD [GroupUniqueID] UNIQUEIDENTIFIER");
			}


			if (!this._project.DataQuerier.ContainsTableColumn(
				"[UserNotifications]",
				"[RelatedUniqueIDs]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications] 
					ADD [RelatedUniqueIDs] NTEXT");
			}


			if (!this._project.DataQuerier.ContainsTableColumn(
				"[UserNotifications]",
				"[AssociatedElementID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications] 
					ADD [AssociatedElementID] INTEGER");
			}


			if (!this._project.DataQuerier.ContainsTableColumn(
				"[UserNotifications]",
				"[AssociatedElementTableName]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[UserNotifications] 
					ADD [AssociatedElementTableName] NVARCHAR(200)");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_27

		/// <summary>
		/// Update To Version 0.27
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion027()
		{
			// ParentID lets containers nest. The self-referencing key below can only be added
			// after the primary key exists.
			if (!this._project.DataQuerier.ContainsTable("[TestContainers]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE dbo.[TestContainers]
					(
						[ID] INTEGER NOT NULL,
						[ParentID] INTEGER,
						[Name] NVARCHAR(300),
						[Description] NTEXT,
						[OrderPosition] INTEGER
					)");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestContainers]
					ADD
					CONSTRAINT [Primary Key 237429574389] PRIMARY KEY ([ID])");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestContainers]
					ALTER COLUMN [ID] INTEGER NOT NULL IDENTITY (1, 1)");

				// With cascade on the self-reference, deleting a container deletes its children
				// and, in turn, their descendants.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestContainers]
					ADD
					CONSTRAINT [ForeignKey194815] 
					FOREIGN KEY ([ParentID]) 
					REFERENCES [TestContainers] ([ID]) ON DELETE CASCADE");
			}
			// The cache is cleared before the helper is called and before TestPlans is inspected
			// again.
			this._project.DataQuerier.CacheManager.InvalidateData();

			this.checkAddChangeProtocolFields("[TestContainers]");

			if (!this._project.DataQuerier.ContainsTableColumn("[TestPlans]", "[TestContainerID]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestPlans] 
					ADD [TestContainerID] INTEGER");

				// Deleting a container also deletes the test plans assigned to it through this
				// key.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestPlans]
					ADD
					CONSTRAINT [ForeignKey194816] 
					FOREIGN KEY ([TestContainerID]) 
					REFERENCES [TestContainers] ([ID]) ON DELETE CASCADE");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_28

		/// <summary>
		/// Update To Version 0.28
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion028()
		{
			// Removes AppVersion whenever it is still present, and its values are lost.
			if (this._project.DataQuerier.ContainsTableColumn("[TestRuns]", "[AppVersion]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestRuns] 
					DROP COLUMN [AppVersion]");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_29

		/// <summary>
		/// Update To Version 0.29
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion029()
		{
			// Added as nullable, so existing plans have no order position until one is written.
			if (!this._project.DataQuerier.ContainsTableColumn("[TestPlans]", "[OrderPosition]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestPlans] 
					ADD [OrderPosition] INTEGER");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_30

		/// <summary>
		/// Update To Version 0.30
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion030()
		{
			if (!this._project.DataQuerier.ContainsTableColumn("[ObjectPermissions]", "[Entail]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ObjectPermissions] 
					ADD [Entail] BIT");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_31

		/// <summary>
		/// Update To Version 0.31
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion031()
		{
			// The flag records whether either column was added in this run, and only then is the
			// data migration below performed.
			bool isAllowingForDataMigration = false;

			if (!this._project.DataQuerier.ContainsTableColumn("[TestResults]", "[Name]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					ADD [Name] NVARCHAR(300)");
				isAllowingForDataMigration = true;
			}

			if (!this._project.DataQuerier.ContainsTableColumn("[TestResults]", "[Description]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					ADD [Description] NTEXT");
				isAllowingForDataMigration = true;
			}

			if (isAllowingForDataMigration)
			{
				// Copies each non-NULL Description into Name. For example, a row with Description
				// 'Passed' ends up with Name 'Passed'.
				this._project.DataQuerier.ExecuteNonQuery(
					@"UPDATE [TestResults] 
					SET [Name]=[Description] 
					WHERE [Description] IS NOT NULL");

				// Dropping and re-adding Description leaves the column present but NULL on every
				// row, after its text has been moved to Name.
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					DROP COLUMN [Description]");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					ADD [Description] NTEXT");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_32

		/// <summary>
		/// Update To Version 0.32
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion032()
		{
			// Mode is added if missing. The three flag columns below are each dropped only if
			// still present, and their data is discarded.
			if (!this._project.DataQuerier.ContainsTableColumn("[TestResults]", "[Mode]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					ADD [Mode] INTEGER");
			}

			if (this._project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsPartially]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					DROP COLUMN [IsPartially]");
			}

			if (this._project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsSelectableByUser]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					DROP COLUMN [IsSelectableByUser]");
			}

			if (this._project.DataQuerier.ContainsTableColumn("[TestResults]", "[IsClosable]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[TestResults] 
					DROP COLUMN [IsClosable]");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_33

		/// <summary>
		/// Update To Version 0.33
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion033()
		{
			// The two order columns live on different tables and are checked independently.
			if (!this._project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitOrderPosition]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [TestSuitOrderPosition] INTEGER");
			}

			if (!this._project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseOrderPosition]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCaseOrderPosition] INTEGER");
			}
			return true;
		}

		#endregion

		#region UpdateTo_0_34

		/// <summary>
		/// Update To Version 0.34
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion034()
		{
			// Order matters here. The column is added as nullable, every row is set to 0, and only
			// then is it made NOT NULL. Changing it to NOT NULL while rows still held NULL would
			// fail.
			if (!this._project.DataQuerier.ContainsTableColumn("[ObjectPermissions]", "[DeniedPermissions]"))
			{
				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ObjectPermissions] 
					ADD [DeniedPermissions] INTEGER");

				// Setting 0 for all rows means existing permissions start with nothing denied.
				this._project.DataQuerier.ExecuteNonQuery(
					@"UPDATE [ObjectPermissions] 
					SET [DeniedPermissions] = 0");

				this._project.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [dbo].[ObjectPermissions]
					ALTER COLUMN [DeniedPermissions] INTEGER NOT NULL");
			}
			return true;
		}

		#endregion

	}
	#endregion
}
