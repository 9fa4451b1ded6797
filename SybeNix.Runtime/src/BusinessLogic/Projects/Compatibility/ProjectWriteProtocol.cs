/*
 * Enforces a write contract on project databases: a one-row manifest table holds a protocol
 * number, a random token, a phase and a migration owner, and every table carries a guard that
 * refuses writes the manifest does not admit. On SQL Server the guard is a trigger comparing
 * APP_NAME() with the manifest, so clients must connect through MarkConnectionString; on VistaDB
 * it is a constraint calling a registered CLR function with the token, which reaches this class
 * through AppDomain callbacks. Read access validates the manifest and every guard before granting
 * the token into a process-wide ready set. Migrations push an ambient
 * ProjectWriteProtocolMigration whose allowed tokens and owner name let writes through while the
 * manifest is Pending. Installation runs in one serializable transaction on SQL Server, or on a
 * staged copy that replaces the VistaDB file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.SqlClient;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.DatabaseWriteGuard;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility {
    using Path = System.IO.Path;
	public static class ProjectWriteProtocol {
		/// <summary>
		/// Base protocol. IsSupported accepts the closed range 185 to 187; PrepareManifest also
		/// tolerates 180 and 184 on an existing manifest so that such databases can be lifted.
		/// </summary>
		public const int Version = 185;
		/// <summary>Earlier password migration protocol that has already protected old projects.</summary>
		internal const int LegacyPasswordVerifierVersion = 186;
		/// <summary>Protocol of projects with independently protected password verifiers.</summary>
		public const int PasswordVerifierVersion = 187;
		/// <summary>
		/// SQL guard triggers compare APP_NAME() with these names, and StripConnectionString
		/// removes any name sharing their common prefix.
		/// </summary>
		public const string LegacyPasswordVerifierApplicationName = "SybeNix.WriteProtocol186";
		public const string PasswordVerifierApplicationName = "SybeNix.WriteProtocol187";
		internal const string Table = "ProjectWriteProtocol";
		internal const string ApplicationName = "SybeNix.WriteProtocol185";
		/// <summary>Version of the VistaDB data-dependent compatibility contract, not the database version.</summary>
		public const int VistaGuardRevision = 2;
		/// <summary>
		/// Names under which the guard assembly and its CLR function are registered inside a
		/// VistaDB file; ValidateVista requires both to match exactly.
		/// </summary>
		private const string GuardAssembly = "SybeNixWriteProtocol185";
		private const string GuardFunction = "GarravioWriteProtocol185Allowed";
		/// <summary>
		/// Serializes Grant, Revoke and the ready-set lookup in Allows, which can run on different
		/// threads.
		/// </summary>
		static readonly object CapabilitySync = new object();
		/// <summary>
		/// Tokens of databases that passed ConfigureReadAccessAndGetProtocol; a token is removed
		/// again whenever validation or installation for it fails.
		/// </summary>
		static readonly HashSet<string> ReadyCapabilities = new HashSet<string>(StringComparer.Ordinal);
		/// <summary>
		/// Innermost active migration, linked to enclosing ones through Previous; being AsyncLocal,
		/// only the execution flow that started a migration sees its extra tokens.
		/// </summary>
		internal static readonly AsyncLocal<ProjectWriteProtocolMigration> Ambient = new AsyncLocal<ProjectWriteProtocolMigration>();

		/// <summary>Marks a normal application connection as a strict project-protocol client.</summary>
		public static SmartConnectionString MarkConnectionString(SmartConnectionString value) {
			return MarkConnectionString(value, false);
		}

		/// <summary>Marks a normal application connection with the write protocol needed by this build.</summary>
		public static SmartConnectionString MarkConnectionString(SmartConnectionString value, bool usesPasswordVerifiers) {
			// Password-verifier projects use protocol 187 and its application name; all others use
			// 185.
			return MarkConnectionString(value, usesPasswordVerifiers ? PasswordVerifierVersion : Version);
		}

		/// <summary>
		/// VistaDB guards check tokens rather than application names, so VistaDB strings only get
		/// pooling turned off. SQL Server strings get an Application Name: the ambient migration's
		/// owner name when that migration matches this connection, which satisfies the trigger's
		/// MigrationOwner branch, otherwise the protocol's fixed name.
		/// </summary>
		internal static SmartConnectionString MarkConnectionString(SmartConnectionString value, int protocol) {
			SmartConnectionString result = new SmartConnectionString(value);
			if (result.IsVistaDB()) result.ConnectionString = new VistaDBConnectionStringBuilder(result.ConnectionString) { Pooling = false }.ConnectionString;
			else result.ConnectionString = new SqlConnectionStringBuilder(result.ConnectionString) { ApplicationName = Ambient.Value?.Matches(result) == true ? Ambient.Value.SqlApplicationName : ApplicationNameFor(protocol) }.ConnectionString;
			return result;
		}

		/// <summary>Removes the write protocol application name from a user-supplied SQL Server connection string.</summary>
		public static string StripConnectionString(string value) {
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(value);
			// Only names of this protocol family are removed; any other application name the user
			// set is kept.
			if (builder.ApplicationName.StartsWith("SybeNix.WriteProtocol", StringComparison.Ordinal)) builder.Remove("Application Name");
			return builder.ConnectionString;
		}

		/// <summary>
		/// 186 and 187 have their own names; 185 and every other value fall back to the 185 name,
		/// so an unsupported number never yields an unknown name.
		/// </summary>
		internal static string ApplicationNameFor(int protocol) {
			switch (protocol) {
				case LegacyPasswordVerifierVersion: return LegacyPasswordVerifierApplicationName;
				case PasswordVerifierVersion: return PasswordVerifierApplicationName;
				default: return ApplicationName;
			}
		}

		internal static bool IsSupported(int protocol) {
			return protocol >= Version && protocol <= PasswordVerifierVersion;
		}

		/// <summary>Read access verifies the exact database contract without changing its data.</summary>
		public static void ConfigureReadAccess(IAdoNetQuerier querier) {
			ConfigureReadAccessAndGetProtocol(querier);
		}

		/// <summary>
		/// Returns the protocol the connection was marked with. VistaDB strings are marked first so
		/// pooling is off before any query runs. Without a manifest, a DatabaseVersion of 185 or
		/// more means the table is missing from a schema that needs it, so that throws; older
		/// schemas are marked with 185. With a manifest, row 1 must exist once, hold a supported
		/// protocol in phase Ready, and on VistaDB carry guard revision 2, before the guards
		/// themselves are checked.
		/// </summary>
		internal static int ConfigureReadAccessAndGetProtocol(IAdoNetQuerier querier) {
			SmartConnectionString original = querier.ConnectionString;
			if (original.IsVistaDB()) querier.ConnectionString = MarkConnectionString(original);
			if (!querier.ContainsTable(Table)) {
				if (querier.ContainsTable("Settings") && Convert.ToInt32(querier.ExecuteValue("SELECT [Value] FROM [Settings] WHERE [Name]='DatabaseVersion'"), CultureInfo.InvariantCulture) >= Version) throw Error("Incomplete");
				// Projects whose schema predates the protocol have no write guards yet.
				querier.ConnectionString = MarkConnectionString(original);
				return Version;
			}
			DataRowCollection rows = querier.ExecuteTable("SELECT * FROM [" + Table + "] WHERE [ID]=1").Rows;
			if (rows.Count != 1) throw Error("Incomplete");
			string token = Convert.ToString(rows[0]["Token"]);
			// Any failure from here on removes the token from the ready set, so a database granted
			// earlier loses write capability once it stops validating.
			try {
				int protocol = Convert.ToInt32(rows[0]["Protocol"]);
				if (!IsSupported(protocol) || Convert.ToString(rows[0]["Phase"]) != "Ready") throw Error("Pending");
				// A missing GuardRevision column or a DBNull value counts as revision 0, so such a
				// VistaDB manifest reads as Pending.
				if (querier.ConnectionString.IsVistaDB() && (!rows[0].Table.Columns.Contains("GuardRevision") || Convert.ToInt32(rows[0]["GuardRevision"] is DBNull ? 0 : rows[0]["GuardRevision"]) != VistaGuardRevision)) throw Error("Pending");
				ValidateReady(querier, token, protocol);
				// The application name comes from the project's own manifest, never from user input.
				querier.ConnectionString = MarkConnectionString(querier.ConnectionString, protocol);
				// Granting only after every check lets the 185 AppDomain callback accept this
				// token for writes outside migrations.
				Grant(token);
				return protocol;
			} catch { Revoke(token); throw; }
		}

		internal static void InitializeLoaded(Project project) {
			// Projects still needing completion are skipped here and left to migration code
			// instead of failing validation on load.
			if (project.DataQuerier.ContainsTable(Table) && !NeedsCompletion(project)) CheckLoaded(project);
		}

		internal static bool NeedsCompletion(Project project) { return NeedsCompletion(project.DataQuerier); }

		/// <summary>
		/// True while a migration still has to finish. Without a manifest this holds exactly when
		/// DatabaseVersion is 185 or more. With one, a missing row, a phase other than Ready or an
		/// unsupported protocol needs completion, as does protocol 186 whose Users table still has
		/// a PasswordSyncHistory column, and on VistaDB any guard revision other than 2.
		/// </summary>
		internal static bool NeedsCompletion(IAdoNetQuerier q) {
			if (!q.ContainsTable(Table)) return Convert.ToInt32(q.ExecuteValue("SELECT [Value] FROM [Settings] WHERE [Name]='DatabaseVersion'"), CultureInfo.InvariantCulture) >= Version;
			DataRowCollection rows = q.ExecuteTable("SELECT * FROM [" + Table + "] WHERE [ID]=1").Rows;
			if (rows.Count != 1 || Convert.ToString(rows[0]["Phase"]) != "Ready") return true;
			int protocol = Convert.ToInt32(rows[0]["Protocol"]);
			if (!IsSupported(protocol)) return true;
			if (protocol == LegacyPasswordVerifierVersion && q.ContainsTableColumn("[Users]", "[PasswordSyncHistory]")) return true;
			if (q.ConnectionString.IsVistaDB()) return !rows[0].Table.Columns.Contains("GuardRevision") || Convert.ToInt32(rows[0]["GuardRevision"] is DBNull ? 0 : rows[0]["GuardRevision"]) != VistaGuardRevision;
			return false;
		}

		/// <summary>Validates a ready project's write protocol and records its version on the project.</summary>
		public static void CheckLoaded(Project project) {
			// Throws when validation fails, leaving WriteProtocolVersion unchanged.
			project.WriteProtocolVersion = ConfigureReadAccessAndGetProtocol(project.DataQuerier);
		}

		/// <summary>Explicitly migrates a ready project to independently protected password verifiers.</summary>
		public static void EnablePasswordVerifiers(Project project) {
			// Validating first makes a broken manifest fail before any prerequisite is read.
			CheckLoaded(project);
			if (project.UsesPasswordVerifiers) return;
			ProjectUpgradeStatus status = ProjectUpgradeConverter.ReadStatus(project);
			// Requires a current schema, user management enabled and at least one active, non-LDAP
			// administrator with a local password.
			if (status.RequiresUpgrade || status.IsNewer || project.Settings.IsUserManagementDisabled || !project.UserManager.GetAllUsers().Any(user => user.IsActive && !user.IsLdapUser && user.HasLocalPassword && user.HasRole(UserRole.Administrator))) throw Error("PasswordVerifierPrerequisites");
			if (project.ReusesProjectCredentials()) throw Error("PasswordVerifierTrackerCredentials");
			// Migrates to protocol 187; the second CheckLoaded re-validates the new guards and
			// records the new protocol on the project.
			using (ProjectWriteProtocolMigration migration = new ProjectWriteProtocolMigration(project.DataQuerier, project, PasswordVerifierVersion)) migration.Complete();
			CheckLoaded(project);
		}

		/// <summary>Creates a session lease around project upgrade, index rebuild, and password migration writes.</summary>
		public static ProjectWriteProtocolMigration PrepareMigration(Project project) {
			return new ProjectWriteProtocolMigration(project.DataQuerier, project);
		}

		internal static ProjectWriteProtocolMigration PrepareSchemaMigration(Project project) {
			// Requests 185 explicitly; the Math.Max in PrepareManifest still keeps any higher
			// protocol already in the manifest.
			return new ProjectWriteProtocolMigration(project.DataQuerier, project, Version, null, true);
		}

		/// <summary>Authorizes a database after an approved rename.  Call only from the exact destination owner.</summary>
		public static void ConfigureMovedDatabase(IAdoNetQuerier querier) {
			ConfigureMovedDatabase(querier, Version);
		}

		internal static void ConfigureMovedDatabase(IAdoNetQuerier querier, int protocol) {
			// No project is passed because a moved database need not be loaded;
			// ConfigureReadAccess afterwards validates the result and grants its token.
			using (ProjectWriteProtocolMigration migration = new ProjectWriteProtocolMigration(querier, null, protocol)) migration.Complete();
			ConfigureReadAccess(querier);
		}

		internal static void InitializeCapabilities() {
			// The 185 key passes requireMigration through. The 184, 180.V2 and 180 keys force it
			// to true, so tokens checked through them pass only inside an ambient migration.
			// SetData overwrites, so repeated calls are harmless.
			AppDomain.CurrentDomain.SetData("SybeNix.DatabaseWriteProtocol.185", (Func<string, bool, bool>)Allows);
			AppDomain.CurrentDomain.SetData("SybeNix.DatabaseWriteProtocol.184", (Func<string, bool, bool>)((token, _) => Allows(token, true)));
			AppDomain.CurrentDomain.SetData("SybeNix.DatabaseWriteProtocol.180.V2", (Func<string, bool, bool>)((token, _) => Allows(token, true)));
			AppDomain.CurrentDomain.SetData("SybeNix.DatabaseWriteProtocol.180", (Func<string, bool, bool>)((token, _) => Allows(token, true)));
		}

		static bool Allows(string token, bool requireMigration) {
			// Ambient migrations are consulted first, innermost outward; the ready set only counts
			// when the caller does not require a migration.
			for (ProjectWriteProtocolMigration migration = Ambient.Value; migration != null; migration = migration.Previous) if (migration.Allows(token)) return true;
			if (requireMigration) return false;
			lock (CapabilitySync) return ReadyCapabilities.Contains(token);
		}

		internal static void AllowMigration(string token) {
			InitializeCapabilities();
			(Ambient.Value ?? throw Error("Incomplete")).Allow(token);
		}

		internal static void Grant(string token) {
			InitializeCapabilities();
			lock (CapabilitySync) ReadyCapabilities.Add(token);
		}

		internal static void Revoke(string token) {
			lock (CapabilitySync) ReadyCapabilities.Remove(token);
		}

		/// <summary>
		/// Returns the querier of the innermost active migration for this same project instance,
		/// compared by reference, or null when there is none.
		/// </summary>
		internal static IAdoNetQuerier MigrationQuerier(Project project) {
			for (ProjectWriteProtocolMigration migration = Ambient.Value; migration != null; migration = migration.Previous)
				if (migration.IsActive && ReferenceEquals(migration.Project, project)) return migration.Querier;
			return null;
		}

		internal static InvalidOperationException Error(string name, Exception inner = null) {
			// Looks up a resource such as ProjectWriteProtocol_Incomplete, Pending or Busy and
			// falls back to a generic English message when it is missing.
			return new InvalidOperationException(Resources.ResourceManager.GetString("ProjectWriteProtocol_" + name, Resources.Culture) ?? "Project database write compatibility check failed.", inner);
		}

		internal static void Execute(DbConnection connection, string sql, DbTransaction transaction = null) {
			using (DbCommand command = connection.CreateCommand()) {
				command.Transaction = transaction;
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}

		internal static DataTable Query(DbConnection connection, string sql, DbTransaction transaction = null) {
			using (DbCommand command = connection.CreateCommand()) {
				command.Transaction = transaction;
				command.CommandText = sql;
				using (DbDataReader reader = command.ExecuteReader()) {
					DataTable table = new DataTable();
					table.Load(reader);
					return table;
				}
			}
		}

		/// <summary>
		/// Doubles single quotes for SQL string literals: O'Brien becomes 'O''Brien'.
		/// </summary>
		internal static string Literal(string value) { return "'" + value.Replace("'", "''") + "'"; }
		/// <summary>
		/// Doubles closing brackets: a]b becomes [a]]b].
		/// </summary>
		internal static string Identifier(string value) { return "[" + value.Replace("]", "]]") + "]"; }

		/// <summary>Classifies whether the current database can use independently protected domain-separated password verifiers.</summary>
		public static ProjectPasswordMigrationStatus ReadPasswordMigrationStatus(Project project) {
			if (project.UsesPasswordVerifiers) return ProjectPasswordMigrationStatus.Protected;
			return ReadPasswordMigrationPrerequisites(project);
		}

		/// <summary>
		/// The order of checks decides which status is reported: user management disabled first,
		/// then tracker credentials, then any active local account without a password, then a
		/// missing local administrator. Unlike EnablePasswordVerifiers, every active non-LDAP user
		/// needs a local password here.
		/// </summary>
		static ProjectPasswordMigrationStatus ReadPasswordMigrationPrerequisites(Project project) {
			if (project.Settings.IsUserManagementDisabled) return ProjectPasswordMigrationStatus.UserManagementDisabled;
			if (project.ReusesProjectCredentials()) return ProjectPasswordMigrationStatus.TrackerCredentials;
			User[] users = project.UserManager.GetAllUsers(DataCacheUsage.IgnoreData).Where(user => user.IsActive && !user.IsLdapUser).ToArray();
			if (users.Any(user => !user.HasLocalPassword)) return ProjectPasswordMigrationStatus.PasswordlessLocalAccount;
			if (!users.Any(user => user.HasRole(UserRole.Administrator))) return ProjectPasswordMigrationStatus.MissingLocalAdministrator;
			return ProjectPasswordMigrationStatus.Eligible;
		}

		/// <summary>Tests whether a project meets the local password migration prerequisites.</summary>
		internal static bool CanMigrateLocalPasswordsOnUpgrade(Project project) {
			return ReadPasswordMigrationPrerequisites(project) == ProjectPasswordMigrationStatus.Eligible;
		}

        /// <summary>Migrates the local passwords of a loaded project when all prerequisites are met.</summary>
		public static ProjectPasswordMigrationStatus MigrateLocalPasswords(Project project) {
			// Invalid manifests and outdated or newer schemas throw; an ineligible status is
			// returned without writing anything.
			CheckLoaded(project);
			ProjectUpgradeStatus upgrade = ProjectUpgradeConverter.ReadStatus(project);
			if (upgrade.RequiresUpgrade || upgrade.IsNewer) throw Error("PasswordVerifierPrerequisites");
			ProjectPasswordMigrationStatus status = ReadPasswordMigrationStatus(project);
			if (status != ProjectPasswordMigrationStatus.Eligible) return status;
			// Runs the schema migration variant and completes it with password migration
			// requested, then re-validates and re-reads the status.
			using (ProjectWriteProtocolMigration migration = PrepareSchemaMigration(project)) migration.Complete(true);
			CheckLoaded(project);
			return ReadPasswordMigrationStatus(project);
		}


        /// <summary>Localizes the password migration status.</summary>
		public static string DescribePasswordMigrationStatus(ProjectPasswordMigrationStatus status) {
			// A status without a matching resource throws rather than returning an empty
			// description.
			return Resources.ResourceManager.GetString("ProjectPasswordMigration_" + status, Resources.Culture) ?? throw new ArgumentOutOfRangeException("status");
		}

		static string InstallSql(IAdoNetQuerier querier, bool pending, int requestedProtocol) {
			// The connection is marked, so the trigger admits its writes either through the
			// ambient migration owner or the ready 185 name.
			using (SqlConnection connection = new SqlConnection(MarkConnectionString(querier.ConnectionString).ConnectionString)) {
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction(IsolationLevel.Serializable)) {
					// The manifest table's own guard is dropped first so the manifest can be
					// written; InstallSqlTableGuards recreates it together with the others.
					Execute(connection, "DROP TRIGGER IF EXISTS " + Identifier(GuardName(Table)), transaction);
					(string token, int protocol) = PrepareManifest(connection, pending, requestedProtocol, transaction);
					// Disposing the transaction without Commit rolls back every step, and the
					// catch also removes the token from the ready set.
					try {
						InstallSqlTableGuards(connection, transaction, protocol);
						FinishManifest(connection, pending, transaction);
						transaction.Commit(); return token;
					} catch { Revoke(token); throw; }
				}
			}
		}

		/// <summary>
		/// Writes the manifest straight as Ready. The expected table set, including the manifest,
		/// must match the database exactly, and the triggers use plain CREATE, so an existing
		/// trigger of the same name makes the step fail.
		/// </summary>
		internal static void ConfigureNewSqlDatabase(SqlConnection connection, HashSet<string> expectedTables, int protocol = Version) {
			string token = Guid.NewGuid().ToString("D");
			CreateManifestTable(connection, null);
			Execute(connection, "INSERT INTO " + Identifier(Table) + " ([ID],[Protocol],[Token],[Phase]) VALUES (1," + protocol + "," + Literal(token) + ",'Ready')");
			expectedTables.Add(Table);
			InstallSqlTableGuards(connection, null, protocol, expectedTables);
		}

		static void InstallSqlTableGuards(SqlConnection connection, DbTransaction transaction, int protocol, HashSet<string> expectedTables = null) {
			// Lists every user table; each gets a guard, the manifest table included.
			string[] tables = Query(connection, "SELECT [name] FROM sys.tables WHERE [is_ms_shipped]=0", transaction).AsEnumerable().Select(r => Convert.ToString(r["name"]).Trim()).ToArray();
			// Any extra or missing table compared with the expected set aborts with Incomplete.
			if (expectedTables != null && (expectedTables.Count != tables.Length || !expectedTables.SetEquals(tables))) throw Error("Incomplete");
			foreach (string table in tables) {
				GuardName(table);
				Execute(connection, SqlTriggerDefinition(table, protocol, expectedTables != null), transaction);
			}
			// Confirms that every table now has exactly one enabled trigger under its guard name.
			foreach (string table in tables) if (Query(connection, "SELECT [name] FROM sys.triggers WHERE [name]=" + Literal(GuardName(table)) + " AND [is_disabled]=0", transaction).Rows.Count != 1) throw Error("Incomplete");
		}

		static string SqlTriggerDefinition(string table, int protocol, bool createOnly = false) {
			// The generated trigger admits a write when manifest row 1 holds this protocol and
			// either the phase is Ready and APP_NAME() equals the protocol's name, or APP_NAME()
			// equals MigrationOwner in any phase. Otherwise it rolls back and raises error 51080.
			// For example, on a 187 project a client named WriteProtocol185 is rejected.
			return (createOnly ? "CREATE" : "CREATE OR ALTER") + " TRIGGER " + Identifier(GuardName(table)) + " ON " + Identifier(table) + " AFTER INSERT,UPDATE,DELETE AS BEGIN SET NOCOUNT ON; IF NOT EXISTS (SELECT 1 FROM " + Identifier(Table) + " WHERE [ID]=1 AND [Protocol]=" + protocol + " AND (([Phase]='Ready' AND APP_NAME()=" + Literal(ApplicationNameFor(protocol)) + ") OR APP_NAME()=[MigrationOwner])) BEGIN ROLLBACK TRANSACTION; THROW 51080, 'GARRAVIO_WRITE_PROTOCOL_REQUIRED', 1; END; END";
		}

		/// <summary>
		/// VistaDB files are opened exclusively read-only through DDA to check assembly, function
		/// and constraints. On SQL Server each table's guard trigger must exist, be enabled, belong
		/// to that table, fire on exactly the three write events, and match the generated
		/// definition after normalization.
		/// </summary>
		static void ValidateReady(IAdoNetQuerier querier, string token, int protocol) {
			string[] tables = querier.GetTableNames();
			if (querier.ConnectionString.IsVistaDB()) {
				VistaDBConnectionStringBuilder settings = new VistaDBConnectionStringBuilder(querier.ConnectionString.ConnectionString);
				using (IVistaDBDDA ddaConnection = VistaDBEngine.Connections.OpenDDA())
				using (IVistaDBDatabase database = ddaConnection.OpenDatabase(settings.DataSource, VistaDBDatabaseOpenMode.ExclusiveReadOnly, string.IsNullOrEmpty(settings.Password) ? null : settings.Password)) ValidateVista(database, tables, token);
			} else {
				DataRow[] rows = querier.ExecuteTable(@"SELECT t.[name],t.[is_disabled],m.[definition],OBJECT_NAME(t.[parent_id]) AS ParentTable,(SELECT COUNT(*) FROM sys.trigger_events e WHERE e.[object_id]=t.[object_id] AND e.[type_desc] IN ('INSERT','UPDATE','DELETE')) AS EventCount FROM sys.triggers t INNER JOIN sys.sql_modules m ON m.[object_id]=t.[object_id]").AsEnumerable().ToArray();
				foreach (string table in tables) {
					DataRow row = rows.SingleOrDefault(r => Convert.ToString(r["name"]) == GuardName(table));
					if (row == null || Convert.ToBoolean(row["is_disabled"])
						|| Convert.ToString(row["ParentTable"]) != table
						|| Convert.ToInt32(row["EventCount"]) != 3
						|| NormalizeSql(Convert.ToString(row["definition"])) != NormalizeSql(SqlTriggerDefinition(table, protocol)))
						throw Error("Incomplete");
				}
			}
		}

		static string NormalizeSql(string sql) {
			// Treats CREATE OR ALTER and CREATE as the same, collapses whitespace and uppercases,
			// so the stored trigger text and the generated text compare equal.
			return Regex.Replace(sql.Replace("CREATE OR ALTER TRIGGER", "CREATE TRIGGER", StringComparison.OrdinalIgnoreCase), "\\s+", " ").Trim().ToUpperInvariant();
		}

		static string PendingCapability(string token, string owner) {
			// Token T and owner O give "T|O"; guards carry this form while a VistaDB manifest is
			// Pending.
			return token + "|" + owner;
		}

		static string InstallVista(IAdoNetQuerier querier, bool pending, bool exclusive, Action<bool, string, IVistaDBDatabase> checkpoint, int requestedProtocol) {
			// VistaDB installation always works on a staged copy that then replaces the original
			// file.
			return ReplaceVistaGuardFile(new VistaDBConnectionStringBuilder(querier.ConnectionString.ConnectionString), pending, checkpoint, requestedProtocol);
		}

		static string InstallVistaCopy(VistaDBConnectionStringBuilder settings, bool pending, Action<bool, string, IVistaDBDatabase> checkpoint, int requestedProtocol) {
			using (IVistaDBDDA ddaConnection = VistaDBEngine.Connections.OpenDDA())
			using (IVistaDBDatabase database = ddaConnection.OpenDatabase(settings.DataSource, VistaDBDatabaseOpenMode.NonexclusiveReadWrite, string.IsNullOrEmpty(settings.Password) ? null : settings.Password))
			using (VistaDBConnection connection = new VistaDBConnection(database)) {
				connection.Open();
				// Registers the guard assembly and then the CLR function only when no schema entry
				// of that name is found.
				if (Query(connection, "SELECT [name] FROM [database schema] WHERE [typeid]=12 AND [name]=" + Literal(GuardAssembly)).Rows.Count == 0) database.AddAssembly(GuardAssembly, typeof(ProtocolGuard).Assembly.Location, "SybeNix Management write compatibility contract revision " + VistaGuardRevision);
				if (Query(connection, "SELECT [name] FROM [database schema] WHERE [typeid]=11 AND [name]=" + Literal(GuardFunction)).Rows.Count == 0) database.RegisterClrProcedure(GuardFunction, "SybeNix.DatabaseWriteGuard.ProtocolGuard.Allows", GuardAssembly, null);
				string token = null;
				try {
					string ownershipToken;
					int protocol;
					(ownershipToken, protocol) = PrepareManifest(connection, pending, requestedProtocol);
					token = ownershipToken;
					DataTable manifest = Query(connection, "SELECT * FROM " + Identifier(Table) + " WHERE [ID]=1");
					// Adds GuardRevision when missing and stamps revision 2, which read access and
					// NeedsCompletion require on VistaDB.
					if (!manifest.Columns.Contains("GuardRevision")) Execute(connection, "ALTER TABLE " + Identifier(Table) + " ADD [GuardRevision] INT NULL");
					Execute(connection, "UPDATE " + Identifier(Table) + " SET [GuardRevision]=" + VistaGuardRevision + " WHERE [ID]=1");
					FinishManifest(connection, pending);
					// Pending guards embed "token|owner" and ready guards the bare token;
					// ValidateReady compares against the bare token, so read access still rejects
					// a file left with pending guards.
					string guardToken = pending ? PendingCapability(token, Convert.ToString(manifest.Rows[0]["MigrationOwner"])) : token;
					AllowMigration(guardToken);
					string[] tables = Query(connection, "SELECT [name] FROM [database schema] WHERE [typeid]=1").AsEnumerable().Select(row => Convert.ToString(row["name"]).Trim()).ToArray();
					foreach (string table in tables) {
						string guard = GuardName(table);
						using (IVistaDBTable dbTable = database.OpenTable(table, false, false)) {
							// A guard that a renamed table brought along under its old name holds a revoked token: it goes.
							foreach (IVistaDBConstraintInformation stale in database.TableSchema(table).Constraints.Where(item => item.Name.StartsWith("GarravioP180_") && item.Name != guard).ToArray()) dbTable.DropConstraint(stale.Name);
							IVistaDBConstraintInformation existing = database.TableSchema(table).Constraints.FirstOrDefault(item => item.Name == guard);
							string expression = GuardFunction + "(" + Literal(guardToken) + ")";
							// The checkpoint can have already installed this exact guard before a crash interrupted the ledger update.
							if (existing != null && existing.AffectsInsertion && existing.AffectsUpdate && existing.AffectsDelete && existing.Expression == expression) continue;
							if (existing != null) dbTable.DropConstraint(guard);
							// The three true flags make the constraint cover insert, update and
							// delete, as ValidateVista checks.
							dbTable.CreateConstraint(guard, expression, null, true, true, true);
							// Called once per table whose guard was created.
							if (checkpoint != null) checkpoint(pending, table, database);
						}
					}
					// The whole file is validated against the token the guards carry before the
					// copy is published.
					ValidateVista(database, tables, guardToken);
					return token;
				} catch { if (token != null) Revoke(token); throw; }
			}
		}

		static void ValidateVista(IVistaDBDatabase database, string[] tables, string token) {
			IVistaDBAssemblyInformation assembly = database.GetAssemblies().FirstOrDefault(item => item.Name == GuardAssembly);
			IVistaDBClrProcedureInformation function = database.GetClrProcedures().FirstOrDefault(item => item.Name == GuardFunction);
			// The registered assembly's full name must equal that of the loaded ProtocolGuard
			// assembly, so a file registered with a different build of it fails.
			if (assembly == null || function == null || function.AssemblyName != GuardAssembly || function.FullHostedName != "SybeNix.DatabaseWriteGuard.ProtocolGuard.Allows" || assembly.FullName != typeof(ProtocolGuard).Assembly.FullName) throw Error("Incomplete");
			foreach (string table in tables) {
				IVistaDBConstraintInformation constraint = database.TableSchema(table).Constraints.FirstOrDefault(item => item.Name == GuardName(table));
				if (constraint == null || !constraint.AffectsInsertion || !constraint.AffectsUpdate || !constraint.AffectsDelete || constraint.Expression != GuardFunction + "(" + Literal(token) + ")") {
					LogCentral.Current.Error($"Write protocol constraint mismatch on table '{table}': constraint '{constraint?.Name}', expression '{constraint?.Expression}'.");
					throw Error("Incomplete");
				}
			}
		}

		/// <summary>
		/// Deterministic, so validation can recompute it: SHA-256 of the UTF-8 table name as
		/// uppercase hex, cut to 24 characters (12 bytes) and prefixed, giving a 37-character name.
		/// </summary>
		static string GuardName(string table) { return "GarravioP180_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(table))).Substring(0, 24); }

		static string ReplaceVistaGuardFile(VistaDBConnectionStringBuilder settings, bool pending, Action<bool, string, IVistaDBDatabase> checkpoint, int requestedProtocol) {
			// The random suffix keeps concurrent staging files apart.
			string path = Path.GetFullPath(settings.DataSource), staged = path + ".garravio-transition-" + Guid.NewGuid().ToString("N") + ".tmp";
			// Pooled VistaDB connections can keep an ADO.NET connection open after migration queriers are disposed.
			VistaDBConnection.ClearAllPools();
			// Granting only delete sharing keeps other processes from opening the original while
			// the copy is built, yet still leaves the file replaceable.
			using (FileStream permissions = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete)) {
				try {
					// The staging file copies only the original's access rules. It is created new,
					// so an existing file of that name makes the step fail instead of being
					// overwritten.
					// Where the file system has no Windows access rules, the copy is made without them.
					using (FileStream checkpointFile = Environment.OSVersion.Platform != PlatformID.Win32NT ? new FileStream(staged, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 81920, FileOptions.SequentialScan) : new FileInfo(staged).Create(FileMode.CreateNew, FileSystemRights.ListDirectory | FileSystemRights.CreateFiles | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, FileShare.None, 81920, FileOptions.SequentialScan, VistaStagingPermissions(permissions.GetAccessControl()))) {
						// Copies the original's bytes from the start into the staging file, and
						// Flush(true) forces them to disk before VistaDB opens it.
						permissions.CopyTo(checkpointFile);
						checkpointFile.Flush(true);
					}
					string token = InstallVistaCopy(new VistaDBConnectionStringBuilder(settings.ConnectionString) { DataSource = staged }, pending, checkpoint, requestedProtocol);
					// Flushes the modified copy to disk after VistaDB closed it, before it
					// replaces the original.
					using (FileStream checkpointFile = new FileStream(staged, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) checkpointFile.Flush(true);
					File.Replace(staged, path, null);
					// A checkpoint with the table name "__Published" and no database reports that
					// the replacement took effect.
					if (checkpoint != null) checkpoint(pending, "__Published", null);
					return token;
				} finally {
					// After a successful File.Replace the staging file is gone; otherwise it is
					// removed, and a failure to remove it is only logged.
					try { if (File.Exists(staged)) File.Delete(staged); } catch (Exception cleanupException) { LogCentral.Current.Warn(cleanupException, "Could not remove the unpublished VistaDB write protocol staging file."); }
				}
			}
		}

		static FileSecurity VistaStagingPermissions(FileSecurity original) {
			FileSecurity permissions = new FileSecurity();
			// Only the access rules are copied; owner and audit sections are not carried over.
			permissions.SetSecurityDescriptorSddlForm(original.GetSecurityDescriptorSddlForm(AccessControlSections.Access), AccessControlSections.Access);
			return permissions;
		}

		/// <summary>Holds a lock file beside the VistaDB file or an exclusive SQL Server session around the whole migration sequence.</summary>
		internal static IDisposable AcquireLease(IAdoNetQuerier querier) {
			// The caller owns the returned handle; disposing it releases the lease.
			if (querier.ConnectionString.IsVistaDB()) {
				string dataSource = new VistaDBConnectionStringBuilder(querier.ConnectionString.ConnectionString).DataSource;
				// FileShare.None makes a second holder's open fail with IOException, reported as
				// Busy.
				try { return new FileStream(Path.GetFullPath(dataSource) + ".garravio-migration.lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
				catch (IOException ex) { throw Error("Busy", ex); }
			}
			// Pooling is off so that disposing the lease really closes the session and releases
			// its session-owned application lock.
			SqlConnection lease = new SqlConnection(new SqlConnectionStringBuilder(MarkConnectionString(querier.ConnectionString).ConnectionString) { Pooling = false }.ConnectionString);
			try {
				lease.Open();
				using (SqlCommand command = lease.CreateCommand()) {
					command.CommandText = "DECLARE @result INT; EXEC @result=sys.sp_getapplock @Resource=N'SybeNix.SchemaMigration',@LockMode='Exclusive',@LockOwner='Session',@LockTimeout=0; SELECT @result;";
					// With a zero timeout sp_getapplock does not wait; a negative result means
					// another session holds the lock.
					if (Convert.ToInt32(command.ExecuteScalar()) < 0) throw Error("Busy");
					return lease;
				}
			} catch { lease.Dispose(); throw; }
		}

		internal static string Install(IAdoNetQuerier querier, bool pending, bool exclusive, Action<bool, string, IVistaDBDatabase> checkpoint = null, int requestedProtocol = Version) {
			// Any failure is wrapped as Incomplete with the original as inner exception.
			try { return querier.ConnectionString.IsVistaDB() ? InstallVista(querier, pending, exclusive, checkpoint, requestedProtocol) : InstallSql(querier, pending, requestedProtocol); }
			catch (Exception ex) { throw Error("Incomplete", ex); }
			finally { querier.CacheManager?.InvalidateData(); }
		}

		/// <summary>
		/// Ensures the manifest table, its MigrationOwner column and row 1 exist and returns the
		/// token and protocol the guards must use.
		/// </summary>
		internal static (string Token, int Protocol) PrepareManifest(DbConnection connection, bool pending, int requestedProtocol, DbTransaction transaction = null) {
			bool vista = connection is VistaDBConnection;
			bool exists = Query(connection, vista ? "SELECT [name] FROM [database schema] WHERE [typeid]=1 AND [name]=" + Literal(Table) : "SELECT [name] FROM sys.tables WHERE [name]=" + Literal(Table), transaction).Rows.Count > 0;
			if (!exists) CreateManifestTable(connection, transaction);
			DataTable rows = Query(connection, "SELECT * FROM " + Identifier(Table) + " WHERE [ID]=1", transaction);
			// The earlier row snapshot does not show the added column, so the pending capability
			// in the VistaDB branch below is only admitted for manifests that already had it.
			if (!rows.Columns.Contains("MigrationOwner")) Execute(connection, "ALTER TABLE " + Identifier(Table) + " ADD [MigrationOwner] NVARCHAR(128) NULL", transaction);
			var manifestRows = rows.Rows;
			int existingProtocol = manifestRows.Count == 0 ? Version : Convert.ToInt32(manifestRows[0]["Protocol"]);
			// Existing manifests may hold 180, 184 or 185 to 187; the requested protocol must be
			// 185 to 187.
			if ((existingProtocol != 180 && existingProtocol != 184 && !IsSupported(existingProtocol)) || !IsSupported(requestedProtocol)) throw Error("Incomplete");
			// Never downgrade a password-protected project.
			int protocol = Math.Max(Math.Max(Version, existingProtocol), requestedProtocol);
			string committedToken = manifestRows.Count == 0 ? null : Convert.ToString(manifestRows[0]["Token"]), token = committedToken;
			// The committed token is kept unless there is none or the protocol rises above 185 to
			// a new value; moving from 185 or 186 to 187 therefore gets a fresh token.
			if (token == null || (protocol > Version && protocol != existingProtocol)) token = Guid.NewGuid().ToString("D");
			// Throws when no migration is ambient, which also guarantees Ambient.Value is set for
			// the writes below.
			AllowMigration(token);
			// Existing VistaDB constraints still carry the committed token, bare or with its
			// owner, so both forms are admitted during the migration.
			if (vista && committedToken != null) { AllowMigration(committedToken); if (rows.Columns.Contains("MigrationOwner")) AllowMigration(PendingCapability(committedToken, Convert.ToString(manifestRows[0]["MigrationOwner"]))); }
			try {
				if (manifestRows.Count == 0) Execute(connection, "INSERT INTO " + Identifier(Table) + " ([ID],[Protocol],[Token],[Phase],[MigrationOwner]) VALUES (1," + protocol + "," + Literal(token) + ",'Pending'," + Literal(Ambient.Value.SqlApplicationName) + ")", transaction);
				else if (pending) Execute(connection, "UPDATE " + Identifier(Table) + " SET [Protocol]=" + protocol + ",[Token]=" + Literal(token) + ",[Phase]='Pending',[MigrationOwner]=" + Literal(Ambient.Value.SqlApplicationName) + " WHERE [ID]=1", transaction);
				return (token, protocol);
			} catch { Revoke(token); throw; }
		}

		static void CreateManifestTable(DbConnection connection, DbTransaction transaction) {
			// Token holds 36 characters, the length of a GUID in "D" format.
			Execute(connection, "CREATE TABLE " + Identifier(Table) + " ([ID] INT NOT NULL PRIMARY KEY,[Protocol] INT NOT NULL,[Token] NVARCHAR(36) NOT NULL,[Phase] NVARCHAR(32) NOT NULL,[MigrationOwner] NVARCHAR(128) NULL)", transaction);
		}

		internal static void FinishManifest(DbConnection connection, bool pending, DbTransaction transaction = null) {
			// With pending true the phase stays Pending until a later call finishes the migration.
			if (!pending) Execute(connection, "UPDATE " + Identifier(Table) + " SET [Phase]='Ready' WHERE [ID]=1", transaction);
		}
	}
}
