/*
 * Upgrades a project's database schema step by step, from the version stored in its Settings table
 * up to latestDatabaseVersion. UpgradeDatabase keeps asking CheckNeedUpgradeDatabase whether the
 * stored version plus a skip offset is still behind. Each time it is, doUpgradeDatabase finds the
 * next performUpdateToVersionNNN method by name through reflection, runs it and writes the new
 * version back. DbExceptions are counted per stored version and in total by handleLocalDBException
 * and handleGlobalDBException, which decide whether a step is skipped or the exception is
 * rethrown. A static instance counter lets a converter run checks and upgrades only while it is
 * the sole live instance, and Dispose or the finalizer releases that slot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Properties;
using VelbeLio;

namespace SybeNix.Runtime.Code.BusinessLogic.Project {
	public sealed partial class ProjectUpgradeConverter : IDisposable {
		/// <summary>
		/// With 1, the retry loop in UpgradeDatabase runs a single pass.
		/// </summary>
		private const int MaxLoopRetryCount = 1;
		/// <summary>
		/// Per-version limit on caught DbExceptions; at 0, the first DbException for a version
		/// already exceeds it, so handleLocalDBException returns true and the exception is
		/// rethrown.
		/// </summary>
		private const int MaxErrorCountPerVersion = 0;
		/// <summary>
		/// Limit for _totalErrorCount; at 0, the first error counted by handleGlobalDBException
		/// makes it return true.
		/// </summary>
		private const int MaxTotalErrorCount = 0;
		/// <summary>
		/// Counts live converters across threads via Interlocked; the constructor checks and
		/// UpgradeDatabase only do work when it is at most 1.
		/// </summary>
		private static int _instanceCount;

		private readonly bool _force;
		/// <summary>
		/// Maps the stored database version at the time of a DbException to how many DbExceptions
		/// were caught while upgrading from it.
		/// </summary>
		private readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();
		private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.Project _project;
		private bool _disposed;
		/// <summary>
		/// True while this instance still owns one increment of _instanceCount, so Dispose, the
		/// finalizer and the constructor's failure path decrement it at most once between them.
		/// </summary>
		private bool _needDecInstanceCount;
		/// <summary>
		/// Reset to 0 at the start of each retry pass; UpgradeDatabase compares it before and after
		/// a step to decide whether to skip that step.
		/// </summary>
		private int _totalErrorCount;
		/// <summary>
		/// Set by doUpgradeDatabase when a step returns null or true; tells UpgradeDatabase to run
		/// the recalculation after all steps.
		/// </summary>
		private bool _wantPerformOneTimeUpdateAfter;

		#region C'tors and/or finalizers
		/// <summary>
		/// Registers the instance before anything else. If it is the only live converter, it runs
		/// checkConvertToVistaDB4 and rejects databases below the minimum version. On any failure
		/// the increment is undone and the flag cleared before rethrowing, so a later finalizer
		/// does not decrement a second time.
		/// </summary>
		public ProjectUpgradeConverter(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project, bool force) {
			Interlocked.Increment(ref _instanceCount);
			_needDecInstanceCount = true;
			_project = project;
			_force = force;

			// Instances created while another converter is alive skip these checks entirely.
			if (_instanceCount <= 1) {
				try {
					checkConvertToVistaDB4();

					// minimumAllowedDatabaseVersion is 0, so only a negative stored version fails
					// here.
					if (currentDatabaseVersion < minimumAllowedDatabaseVersion) {
						throw new ApplicationException(string.Format(Resources.SR_ProjectUpgradeConverter_ProjectUpgradeConverter_VersionOfSybeNix, currentDatabaseVersion, minimumAllowedDatabaseVersion));
					}
				}
				catch {
					_needDecInstanceCount = false;
					Interlocked.Decrement(ref _instanceCount);
					throw;
				}
			}
		}
		#endregion C'tors and/or finalizers

		#region Public properties
		/// <summary>
		/// Reading this has side effects: it throws when the database is newer than this code, and
		/// it runs performUpdateToVersion011 whenever the stored version is behind.
		/// </summary>
		public bool NeedUpgradeDatabase {
			get {
				return CheckNeedUpgradeDatabase(0);
			}
		}
		#endregion Public properties

		#region Private properties
		/// <summary>
		/// Highest version that has a performUpdateToVersionNNN step; raising it requires adding
		/// the matching three-digit method, because doUpgradeDatabase looks the step up by name.
		/// </summary>
		private static int latestDatabaseVersion {
			get {
				return 129;
			}
		}

		private static int minimumAllowedDatabaseVersion {
			get {
				return 0;
			}
		}

		/// <summary>
		/// Reads the DatabaseVersion row of Settings through the data cache for that table and
		/// converts it with ConvertHelper.ToInt32.
		/// </summary>
		private int currentDatabaseVersion {
			get {
				int databaseVersion = ConvertHelper.ToInt32(_project.DataQuerier.ExecuteValue(@"SELECT [Value]
						FROM [Settings] 
						WHERE [Name]='DatabaseVersion'", new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "Settings" })));
				return databaseVersion;
			}
			// Deletes and re-inserts the row rather than updating it, so it works whether or not a
			// DatabaseVersion row exists yet; the integer is formatted straight into the SQL.
			set {
				_project.DataQuerier.ExecuteNonQuery(@"DELETE
					FROM [Settings] 
					WHERE [Name]='DatabaseVersion'", new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "Settings" }));
				_project.DataQuerier.ExecuteNonQuery(string.Format(@"INSERT
						INTO [Settings] 
						([Name], [Value])
						VALUES
						('DatabaseVersion', '{0}')", value), new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "Settings" }));
			}
		}
		#endregion Private properties

		#region Public methods
		public void Dispose() {
			if (!_disposed) {
				_disposed = true;

				// Settings are stored only for a loaded, non-empty project.
				if ((!_project.IsEmpty) && (_project.IsLoaded)) {
					_project.Settings.Store();
				}

				if (_needDecInstanceCount) {
					_needDecInstanceCount = false;
					Interlocked.Decrement(ref _instanceCount);
				}

				// The instance slot has already been released above, so the finalizer has nothing
				// left to do.
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Releases the instance slot when Dispose was not called, so an undisposed converter does
		/// not keep later instances from upgrading.
		/// </summary>
		~ProjectUpgradeConverter() {
			if (_needDecInstanceCount) {
				_needDecInstanceCount = false;
				Interlocked.Decrement(ref _instanceCount);
			}
		}

		/// <summary>
		/// Compares the stored version plus versionOffset with latestDatabaseVersion. Above latest
		/// it throws; below latest it runs performUpdateToVersion011 and returns true; equal
		/// returns false. Example: stored 127 with offset 1 gives 128, below 129, so true; offset 2
		/// gives 129, so false and UpgradeDatabase's loop stops.
		/// </summary>
		public bool CheckNeedUpgradeDatabase(int versionOffset) {
			int databaseVersion = currentDatabaseVersion;
			databaseVersion += versionOffset;
			int latestVersion = latestDatabaseVersion; ;
			bool needUpgrade = databaseVersion > latestVersion;
			if (needUpgrade) {
				throw new Exception(string.Format(Resources.ProjectUpgradeConverter_CheckNeedUpgradeDatabase_TooOldClient, databaseVersion, latestVersion));
			}
			needUpgrade = databaseVersion < latestVersion;
			if (needUpgrade) {
				performUpdateToVersion011();
			}
			return needUpgrade;
		}

		/// <summary>
		/// Does nothing unless this is the only live converter. Each pass runs the one-time
		/// preparation when forced or behind. It then performs one step per iteration until
		/// CheckNeedUpgradeDatabase reports no gap, and finally recalculates when forced or when a
		/// step asked for it.
		/// </summary>
		public void UpgradeDatabase() {
			if (_instanceCount <= 1) {
				using (new InternalProjectRecalculationDisabler(_project)) {
					// Loop for deadlock-avoiding:
					for (int loopCount=0; loopCount < MaxLoopRetryCount; loopCount++) {
						_totalErrorCount = 0;

						bool needUpgrade = NeedUpgradeDatabase;
						var performOneTimeUpdateBeforeAndAfter = _force || needUpgrade;

						if (performOneTimeUpdateBeforeAndAfter) {
							performOneTimeUpdateBefore();
						}

						int versionOffset = 0;
						var oldTotalErrorCount = _totalErrorCount;
						// versionOffset lets the loop step past a version whose upgrade failed
						// with a tolerated DbException; example: stored 5 with offset 1 makes
						// doUpgradeDatabase start from 6 and run step 007, skipping 006.
						while (CheckNeedUpgradeDatabase(versionOffset)) {
							int newVersion;

							try {
								// doUpgradeDatabase already saves the new version itself; the
								// write below repeats it only when the value is higher.
								newVersion = doUpgradeDatabase(currentDatabaseVersion+versionOffset, latestDatabaseVersion);

								// No new counted errors means the step succeeded, so skipping is
								// reset; otherwise the offset grows to pass over the failed step.
								if (_totalErrorCount <= oldTotalErrorCount) {
									versionOffset = 0;
									if ((newVersion != 0) && (newVersion > currentDatabaseVersion)) {
										currentDatabaseVersion = newVersion;
									}
								}
								else {
									versionOffset++;
								}
							}
							catch (TargetInvocationException tex) {
								if (tex.InnerException is DbException) {
									// True means a limit was exceeded; the rethrow keeps the
									// TargetInvocationException wrapper.
									if (handleLocalDBException(tex.InnerException as DbException)) {
										throw;
									}

									versionOffset++;
								}
								else {
									throw;
								}
							}
							catch (DbException dbx) {
								if (handleLocalDBException(dbx)) {
									throw;
								}

								versionOffset++;
							}
						}

						if (_force || _wantPerformOneTimeUpdateAfter) {
							performOneTimeUpdateAfter();
						}

						// A pass with no counted errors ends the retry loop; otherwise the next
						// pass starts again from the stored version.
						if (_totalErrorCount <= 0) {
							break;
						}
					}
				}
			}
		}
		#endregion Public methods

		#region Private methods
		/// <summary>
		/// Counts the error against the stored version, then against the total via
		/// handleGlobalDBException. Returns true when either limit is exceeded, so the caller
		/// rethrows, and false when the step may be skipped. With MaxErrorCountPerVersion at 0, the
		/// first error gives 1 &gt; 0 and returns true before the total is touched.
		/// </summary>
		private bool handleLocalDBException(Exception dbx) {
			LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);

			// We were facing too many DbExceptions while upgrading for too long
			// Ignore / skip this upgrade function and continue with next upgrade, if possible:
			int errors;
			_errorCounts.TryGetValue(currentDatabaseVersion, out errors);
			errors++;
			_errorCounts[currentDatabaseVersion] = errors;

			if (errors > MaxErrorCountPerVersion) {
				LogCentral.Current.LogError(string.Format("Too ({0} of {1} allowed) often caught DbException for upgrading version {2} to {3}. Letting exception pass through now.",
					errors, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion+1), dbx);

				// The max count for how many skips we allow were reached:
				return true;
			}

			if (handleGlobalDBException(dbx)) {
				return true;
			}

			LogCentral.Current.LogError(string.Format("Ignoring DbException ({0} of {1} allowed times) for upgrading version {2} to {3}. ",
				errors, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion+1), dbx);

			return false;
		}
		
		/// <summary>
		/// Increments _totalErrorCount and returns true once it passes MaxTotalErrorCount; with the
		/// limit at 0, the first call already returns true. Called directly from
		/// performOneTimeUpdateBefore as well as from handleLocalDBException.
		/// </summary>
		private bool handleGlobalDBException(Exception dbx) {
			LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);

			_totalErrorCount++;

			if (_totalErrorCount > MaxTotalErrorCount) {
				LogCentral.Current.LogError(string.Format("Maximum total error count reached ({0} of {1} allowed) often caught while upgrading version {2} to {3}. Letting exception pass through now.",
					_totalErrorCount, MaxTotalErrorCount, currentDatabaseVersion, currentDatabaseVersion+1), dbx);

				// The max count for how many skips we allow were reached:
				return true;
			}

			return false;
		}

		/// <summary>
		/// Runs exactly one step: the lowest version above currentVersion, found by name and
		/// invoked with no arguments. Returns that version, or 0 when currentVersion is already at
		/// latest. Example: currentVersion 3 formats "performUpdateToVersion004" and returns 4.
		/// </summary>
		private int doUpgradeDatabase(int currentVersion, int latestVersion) {
			LogCentral.Current.LogInfo(string.Format("About to upgrade database/project '{0}'. Current version is {1}, latest version is {2}...", _project.BaseFolderPath.FullName, currentVersion, latestVersion));
			bool wasUpgraded = false;
			int newVersion = 0;

			// wasUpgraded stops further calls, but the loop still counts up to
			// latestDatabaseVersion without doing anything.
			for (int version = minimumAllowedDatabaseVersion+1; version <= latestDatabaseVersion; version++) {
				if ((!wasUpgraded) && (currentVersion < version)) {
					var functionName = string.Format("performUpdateToVersion{0:000}", version);

					LogCentral.Current.LogInfo(string.Format("Upgrade converter - About to call function '{0}'.", functionName));

					// All pooled SqlClient connections and the querier's data cache are dropped
					// before each step, so the step works against the schema left by the previous
					// one.
					SqlConnection.ClearAllPools();
					_project.DataQuerier.CacheManager.InvalidateData();

					try {
						var result = GetType().InvokeMember(functionName,
							BindingFlags.InvokeMethod |
							BindingFlags.Public | BindingFlags.NonPublic |
							BindingFlags.Instance,
							null, this, new object[] { });
						// A step returning null, or anything ConvertHelper reads as true, requests
						// the recalculation after all steps; false, as step 001 returns, does not.
						if (result == null) {
							_wantPerformOneTimeUpdateAfter = true;
						}
						// Return true if successful/needs one time update to be performed afterwards:
						else if (ConvertHelper.ToBoolean(result)) {
							_wantPerformOneTimeUpdateAfter = true;
						}
					}
					catch (Exception x) {
						LogCentral.Current.LogError(string.Format("Upgrade converter - Exception calling function '{0}'.", functionName), x);
						// Logged and rethrown unchanged, so UpgradeDatabase still receives the
						// TargetInvocationException.
						throw;
					}
					finally {
						LogCentral.Current.LogInfo(string.Format("Upgrade converter - Finished calling function '{0}'.", functionName));
					}

					wasUpgraded = true;
					newVersion = version;

					// Saving after every step means a later failure resumes from here instead of
					// repeating finished steps.
					if ((newVersion != 0) && (newVersion > currentDatabaseVersion)) {
						currentDatabaseVersion = newVersion;
					}
				}
			}
			LogCentral.Current.LogInfo(string.Format("Finished upgrading database/project '{0}' to version {1}.", _project.BaseFolderPath.FullName, newVersion));

			return newVersion;
		}

		/// <summary>
		/// Runs checkConvertToVistaDB4 and step 011 before the versioned steps. A DbException here
		/// is counted only against the total and swallowed unless the total limit is exceeded,
		/// which at 0 happens on the first one.
		/// </summary>
		private void performOneTimeUpdateBefore() {
			try {
				checkConvertToVistaDB4();
				performUpdateToVersion011();
			}
			catch (DbException dbx) {
				if (handleGlobalDBException(dbx)) {
					throw;
				}
			}
		}

		/// <summary>
		/// Recalculates calculated values synchronously, still inside UpgradeDatabase's
		/// InternalProjectRecalculationDisabler scope.
		/// </summary>
		private void performOneTimeUpdateAfter() {
			var recalculator = new ProjectRecalculator(_project, AsynchronousMode._Synchronously);
			recalculator.RecalculateCalculatedValues();
		}

		#pragma warning disable 168
		/// <summary>
		/// Returns false, so reaching version 1 alone does not request the recalculation.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion001() {
			// Upgrade from version 0 to 1 is custom work.
			// Cannot be automatically performed.
			return false;
		}

		/// <summary>
		/// Adds the column only if missing, so running on an already changed schema adds nothing;
		/// step 108 is also run here, out of order.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion002() {
			if (!_project.DataQuerier.ContainsTableColumn("[Users]", "[AllowImplicitWindowsUserLogin]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[Users] 
					ADD [AllowImplicitWindowsUserLogin] BIT");
			}

			this.performUpdateToVersion108();

			return true;
		}
		
		/// <summary>
		/// Adds copies of suit title, description, order position and a parent link to
		/// RunnableTestSuits, then the matching test case fields to RunnableTestCases. Each table
		/// is backfilled only when at least one of its columns was just added.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion003() {
			bool changed = false;

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[ParentID]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [ParentID] INTEGER");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitTitle]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [TestSuitTitle] NVARCHAR(500)");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitDescription]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [TestSuitDescription] NTEXT");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[TestSuitOrderPosition]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [TestSuitOrderPosition] INTEGER");
				changed = true;
			}

			if (changed) {
				using (IAdoNetUpdater updater = _project.DataQuerier.CreateUpdater()) {
					updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "RunnableTestSuits" }),
						"SELECT * FROM [RunnableTestSuits] ", _project.DataQuerier.CreateParameterCollection());
					// The updater's connection stays closed while the per-row lookups run through
					// DataQuerier, and is reopened just before Update writes the changed rows
					// back.
					updater.Connection.Close();

					foreach (DataRow row in updater.Rows) {
						int testSuitID;
						DBHelper.ReadField(out testSuitID, row["TestSuitID"]);
						DataRow testSuitRow = _project.DataQuerier.ExecuteRow(
							string.Format("SELECT * FROM [TestSuits] WHERE [ID]={0}", 
								testSuitID));

						// Runnable suits whose TestSuits row no longer exists keep their new
						// columns empty.
						if (testSuitRow != null) {
							row["TestSuitTitle"] = testSuitRow["Title"];
							row["TestSuitDescription"] = testSuitRow["Description"];
							row["TestSuitOrderPosition"] = testSuitRow["OrderPosition"];
							// ParentID becomes the runnable suit created from this suit's parent
							// TestSuits row, written with NullBehaviour.DbNull.
							row["ParentID"] = DBHelper.WriteField(ConvertHelper.ToInt32(_project.DataQuerier.ExecuteValue(
								string.Format(@"SELECT [RunnableTestSuits].[ID] 
											FROM [RunnableTestSuits]
											WHERE [RunnableTestSuits].[TestSuitID] =
												(
													SELECT [TestSuits].[ParentID]
													FROM [TestSuits]
													WHERE [TestSuits].[ID]={0}
												)
											", testSuitRow["ID"]))),
											NullBehaviour.DbNull);
						}
					}

					updater.Connection.Open();
					updater.Update();
				} // End of using (IAdoNetUpdater updater = ...
			}

			// changed is reset for the RunnableTestCases columns, so the suit backfill above does
			// not by itself trigger the case backfill.
			changed = false;
			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[RunnableTestSuitID]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [RunnableTestSuitID] INTEGER");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseTitle]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCaseTitle] NVARCHAR(500)");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseDescription]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCaseDescription] NTEXT");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseTestStepsDescription]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCaseTestStepsDescription] NTEXT");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCasePrerequisitesDescription]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCasePrerequisitesDescription] NTEXT");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseExpectedResultsDescription]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCaseExpectedResultsDescription] NTEXT");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseEstimatedDurationMinutes]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCaseEstimatedDurationMinutes] INTEGER");
				changed = true;
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[TestCaseOrderPosition]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [TestCaseOrderPosition] INTEGER");
				changed = true;
			}

			if (changed) {
				using (IAdoNetUpdater updater = _project.DataQuerier.CreateUpdater()) {
					updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "RunnableTestCases" }),
						"SELECT * FROM [RunnableTestCases] ", _project.DataQuerier.CreateParameterCollection());
					updater.Connection.Close();

					foreach (DataRow rtcRow in updater.Rows) {
						int testCaseID;
						DBHelper.ReadField(out testCaseID, rtcRow["TestCaseID"]);
						DataRow tcRow = _project.DataQuerier.ExecuteRow(
							string.Format("SELECT * FROM [TestCases] WHERE [ID]={0}",
								testCaseID));

						if (tcRow != null) {
							rtcRow["TestCaseTitle"] = tcRow["Title"];
							rtcRow["TestCaseDescription"] = tcRow["Description"];
							rtcRow["TestCaseTestStepsDescription"] = tcRow["TestStepsDescription"];
							rtcRow["TestCasePrerequisitesDescription"] = tcRow["PrerequisitesDescription"];
							rtcRow["TestCaseExpectedResultsDescription"] = tcRow["ExpectedResultsDescription"];
							rtcRow["TestCaseEstimatedDurationMinutes"] = tcRow["EstimatedDurationMinutes"];
							rtcRow["TestCaseOrderPosition"] = tcRow["OrderPosition"];
							// Links each runnable case to the runnable suit made from its test
							// case's TestSuitID.
							rtcRow["RunnableTestSuitID"] = DBHelper.WriteField(ConvertHelper.ToInt32(_project.DataQuerier.ExecuteValue(
								string.Format(@"SELECT [RunnableTestSuits].[ID] 
										FROM [RunnableTestSuits]
										WHERE [RunnableTestSuits].[TestSuitID]=
											(
												SELECT [TestCases].[TestSuitID]
												FROM [TestCases]
												WHERE [TestCases].[ID]={0}
											)", rtcRow["TestCaseID"]))),
							NullBehaviour.DbNull);
						}
					}

					updater.Connection.Open();
					updater.Update();
				} // End of using (IAdoNetUpdater updater = ...
			}

			return true;
		}
		
		/// <summary>
		/// Introduces TestPlans and a required TestRuns.TestPlanID; when the column is newly added,
		/// every existing test run is assigned to one newly created plan.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion004() {
			bool changed = false;
			
			if (!_project.DataQuerier.ContainsTableColumn("[TestRuns]", "[TestPlanID]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns] 
					ADD [TestPlanID] INTEGER");
				changed = true;
			}

      // The foreign key below refers to TestPlanID, added above; deleting a plan cascades to its
      // test runs.
      if (!_project.DataQuerier.ContainsTable("[TestPlans]")) {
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

        _project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
					ADD
					CONSTRAINT [ForeignKey2354] 
					FOREIGN KEY ([TestPlanID]) 
					REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE");
      }

      // Order matters: the plan must exist and every run must point at it before the column is
      // made NOT NULL, or the ALTER would meet NULL values.
      if (changed) {
				int testPlanID = 0;
				
				using (IAdoNetUpdater updater = _project.DataQuerier.CreateUpdater()) {
					// Only one row is read; the updater is used to insert the new plan, and
					// testPlanID is passed by ref to Update and then used as the plan for all test
					// runs.
					updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "TestPlans" }), 
          	"SELECT TOP 1 * FROM [TestPlans] ", _project.DataQuerier.CreateParameterCollection());

					DataRow row = updater.AddNewRow();

					// The plan name includes the current local date and time in the short "g"
					// format.
					row["Name"] = DBHelper.WriteField(string.Format(Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion04_TestPlan,DateTime.Now.ToString("g")));
					row["Description"] = DBHelper.WriteField(Resources.SR_ProjectUpgradeConverter_PerformUpdateToVersion04_UpgradingPleaseAdjust);

					updater.Update(ref testPlanID, "TestPlans");
				}

				_project.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [TestRuns] 
						SET [TestPlanID]={0}", testPlanID));

				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[TestRuns]
					ALTER COLUMN [TestPlanID] INTEGER NOT NULL");
			}

			return true;
		}

		/// <summary>
		/// Drops ProcessingBehaviour from both runnable tables when present.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion005() {
			if (_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[ProcessingBehaviour]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					DROP COLUMN [ProcessingBehaviour]");
			}

			if (_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[ProcessingBehaviour]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits] 
					DROP COLUMN [ProcessingBehaviour]");
			}

			return true;
		}
		
		/// <summary>
		/// Adds OrderPosition to both runnable tables when missing.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion006() {
			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestCases]", "[OrderPosition]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases] 
					ADD [OrderPosition] INTEGER");
			}

			if (!_project.DataQuerier.ContainsTableColumn("[RunnableTestSuits]", "[OrderPosition]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestSuits] 
					ADD [OrderPosition] INTEGER");
			}

			return true;
		}

		/// <summary>
		/// Needs RunnableTestCases.RunnableTestSuitID from step 003; once added, deleting a
		/// runnable suit also deletes its runnable cases.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion007() {

			if (!_project.DataQuerier.ContainsConstraint("[RunnableTestCases]", "[ForeignKey0038]")) {
				_project.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [dbo].[RunnableTestCases]
					ADD
					CONSTRAINT [ForeignKey0038] 
					FOREIGN KEY ([RunnableTestSuitID]) 
					REFERENCES [RunnableTestSuits] ([ID]) ON DELETE CASCADE");
			}

			return true;
		}
		
		/// <summary>
		/// Deletes orphaned rows: suits and runnable suits whose ParentID points to a missing row,
		/// then test cases and runnable test cases whose suit is missing.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion008() {
			// Each pass removes one level of orphans, since deleting a suit can orphan its
			// children; ten passes clear chains up to ten levels deep.
			for (int i = 0; i < 10; i++) {
				DataTable dtExistingTestSuits = _project.DataQuerier.ExecuteTable(
					"SELECT [TestSuits].[ID] FROM [TestSuits]");

				// Starting the list with -1 keeps the IN clause valid when the table is empty; in
				// that case every row with a non-null ParentID is deleted.
				string idList = "-1";
				if (dtExistingTestSuits != null) {
					foreach (DataRow row in dtExistingTestSuits.AsEnumerable()) {
						idList += ",";
						idList += DBHelper.ReadFieldString(row[0]);
					}
				}

				_project.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE
						FROM [TestSuits]
						WHERE ([TestSuits].[ParentID] IS NOT NULL)
						AND ([TestSuits].[ParentID] NOT IN ({0}))",
					idList));

				dtExistingTestSuits = _project.DataQuerier.ExecuteTable(
					"SELECT [RunnableTestSuits].[ID] FROM [RunnableTestSuits]");

				idList = "-1";
				if (dtExistingTestSuits != null) {
					foreach (DataRow row in dtExistingTestSuits.AsEnumerable()) {
						idList += ",";
						idList += DBHelper.ReadFieldString(row[0]);
					}
				}

				_project.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE
						FROM [RunnableTestSuits]
						WHERE ([RunnableTestSuits].[ParentID] IS NOT NULL)
						AND ([RunnableTestSuits].[ParentID] NOT IN ({0}))",
					idList));
			}


			{
				DataTable dtExistingTestSuits = _project.DataQuerier.ExecuteTable(
					"SELECT [TestSuits].[ID] FROM [TestSuits]");

				string idList = "-1";
				if (dtExistingTestSuits != null) {
					foreach (DataRow row in dtExistingTestSuits.AsEnumerable()) {
						idList += ",";
						idList += DBHelper.ReadFieldString(row[0]);
					}
				}

				// Cases with a NULL TestSuitID are kept, because NOT (NULL IN ...) is not true in
				// SQL.
				_project.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE
					FROM [TestCases]
					WHERE NOT ([TestSuitID] IN ({0}))",
					idList));

				dtExistingTestSuits = _project.DataQuerier.ExecuteTable(
					"SELECT [RunnableTestSuits].[ID] FROM [RunnableTestSuits]");

				idList = "-1";
				if (dtExistingTestSuits != null) {
					foreach (DataRow row in dtExistingTestSuits.AsEnumerable()) {
						idList += ",";
						idList += DBHelper.ReadFieldString(row[0]);
					}
				}

				_project.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE
					FROM [RunnableTestCases]
					WHERE NOT ([RunnableTestSuitID] IN ({0}))",
					idList));

				return true;
			}
		}
		
		/// <summary>
		/// Creates the Locks table when missing, adds its primary key, then turns ID into an
		/// identity column starting at 7 with step 1.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion009() {
			if (!_project.DataQuerier.ContainsTable("[Locks]")) {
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
		/// Same pattern as step 009, for the KeepAlives table.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion010() {
			if (!_project.DataQuerier.ContainsTable("[KeepAlives]")) {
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
		#pragma warning restore 168
		#endregion Private methods
	}
}
