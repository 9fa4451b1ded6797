using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Sql;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.Data.VistaDB;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.Moving
{
	/// <summary>
	/// Moves a project to another database
	/// </summary>
	public class ProjectMover : IDisposable
	{
		/// <summary>
		/// Maximal total error count allowed, before an exception is thrown
		/// </summary>
		private const int Maxtotalerrorcount = 20;

		/// <summary>
		/// Called to report the current action to
		/// </summary>
		private readonly MoveProgressAction _action;

		/// <summary>
		/// Destination's configuration
		/// </summary>
		private readonly IMoveConfiguration _destinationConfiguration;

		/// <summary>
		/// Error count per conext
		/// </summary>
		private readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();

		/// <summary>
		/// Source's configuration
		/// </summary>
		private readonly IMoveConfiguration _sourceConfiguration;

		/// <summary>
		/// Total error count
		/// </summary>
		private int _totalErrorCount;

		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="sourceConfiguration"></param>
		/// <param name="destinationConfiguration"></param>
		/// <param name="action"></param>
		public ProjectMover(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration, MoveProgressAction action)
		{
			_sourceConfiguration = sourceConfiguration;
			_destinationConfiguration = destinationConfiguration;
			_action = action;
		}

		#region IDisposable implementation

		/// <summary>
		/// Raised, if the object is disposed
		/// </summary>
		public void Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~ProjectMover()
		{
			doDispose();
		}

		#endregion

		/// <summary>
		/// Moves the project from source to destination
		/// </summary>
		public void Move()
		{
			// Order matters: tables are dropped and recreated before any rows arrive, and foreign
			// keys come only after all data is copied, so rows can be inserted in any table order
			// without violating references.
			deleteAllTables(_destinationConfiguration);

			createAllTables(_destinationConfiguration);

			copyAllTablesData(_sourceConfiguration, _destinationConfiguration);

			createAllForeignKeys(_destinationConfiguration);

			// Indexes are built last so the bulk inserts do not maintain them row by row; VistaDB
			// skips this step because the shown code has no index script for it.
			createIndexes(_destinationConfiguration);
		}

		/// <summary>
		/// Creates all indexes
		/// </summary>
		/// <param name="configuration"></param>
		private static void createIndexes(IMoveConfiguration configuration)
		{
			// VistaDB destinations get no separate index batch; only SQL Server runs the index
			// script.
			if (configuration.DataQuerier is AdoNetVistaDBQuerier)
			{
				return;
			}
			configuration.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(Resources.Str_ProjectMoverIndexesSqlServer));
		}

		/// <summary>
		/// Copies all tables from source to destination
		/// </summary>
		/// <param name="sourceConfiguration"></param>
		/// <param name="destinationConfiguration"></param>
		private void copyAllTablesData(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration)
		{
			notifyProgress(Resources.SR_ProjectMover_copyAllTablesData_CopyingAllTablesData);

			string[] tableNames = sourceConfiguration.DataQuerier.GetTableNames();
			if (tableNames != null)
			{
				foreach (string tableName in tableNames)
				{
					// A null message is sent per table, so a listener can count ticks without a
					// text change.
					notifyProgress();

					copyTableData(sourceConfiguration, destinationConfiguration, tableName);
				}
			}

			notifyProgress(Resources.SR_ProjectMover_copyAllTablesData_CopyingAllTablesDataFinished);
		}

		/// <summary>
		/// Copies a table from source to destination. The table must exist on the destionation, else it will be ignored
		/// </summary>
		/// <param name="sourceConfiguration"></param>
		/// <param name="destinationConfiguration"></param>
		/// <param name="tableName"></param>
		private void copyTableData(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration, string tableName)
		{
			// Tables present in the source but absent from the recreated destination schema are
			// silently skipped.
			if (!destinationConfiguration.DataQuerier.ContainsTable(tableName))
			{
				return;
			}

			notifyProgress(string.Format(Resources.SR_ProjectMover_copyTableData_CopyingTablesDataFromTable, tableName));

			DataTable dataTable = sourceConfiguration.DataQuerier.ExecuteTable(string.Format("SELECT * FROM [{0}]", escapeIdentifier(tableName)));
			using (IAdoNetTransactionScope scope = destinationConfiguration.DataQuerier.CreateTransactionScope())
			{
				if (dataTable != null)
				{
					// SQL Server rejects explicit values in identity columns unless
					// IDENTITY_INSERT is on, and only one table per session may have it on, hence
					// the matching OFF in the finally block.
					if (destinationConfiguration.DataQuerier is AdoNetSqlQuerier)
					{
						destinationConfiguration.DataQuerier.ExecuteNonQuery(scope, string.Format("SET IDENTITY_INSERT [{0}] ON", escapeIdentifier(tableName)));
					}

					try
					{
						// Compare table structures
						DataTable destDataTable = destinationConfiguration.DataQuerier.ExecuteTable(string.Format("SELECT * FROM [{0}]", escapeIdentifier(tableName)));

						// Construct insert statement:
						StringBuilder insertBuilder = new StringBuilder();

						// construct insertion statement
						insertBuilder.AppendFormat("INSERT INTO [{0}] (", escapeIdentifier(tableName));

						// List all fields
						int i = 0;
						int j = 0;
						// Only columns present in both tables are listed, so extra source columns
						// are dropped and extra destination columns take their defaults.
						foreach (DataColumn column in dataTable.Columns)
						{
							if (destDataTable.Columns.Contains(column.ColumnName))
							{
								if (j > 0)
								{
									insertBuilder.Append(", ");
								}
								insertBuilder.AppendFormat("[{0}]", escapeIdentifier(column.ColumnName));
								j++;
							}

							i++;
						}

						insertBuilder.Append(") VALUES (");

						j = 0;
						for (i = 0; i < dataTable.Columns.Count; i++)
						{
							DataColumn column = dataTable.Columns[i];
							if (destDataTable.Columns.Contains(column.ColumnName))
							{
								if (j > 0)
								{
									insertBuilder.Append(", ");
								}
								// Parameter names use the source column index, not the running
								// count, so they can have gaps: with three source columns where
								// the second is missing on the destination, the names are @Field0
								// and @Field2.
								insertBuilder.AppendFormat("@Field{0}", i);
								j++;
							}
						}

						insertBuilder.Append(")");

						// Execute inserts:
						foreach (DataRow row in dataTable.Rows)
						{
							notifyProgress();

							IAdoNetParameterCollection parameters =
								destinationConfiguration.DataQuerier.CreateParameterCollection();

							i = 0;
							j = 0;
							// This walk must mirror the column filter and index numbering used to
							// build the statement, or parameter names will not match the
							// placeholders.
							foreach (DataColumn column in dataTable.Columns)
							{
								if (destDataTable.Columns.Contains(column.ColumnName))
								{
									parameters.Add(((IAdoNetParameterCreator)destinationConfiguration.DataQuerier).CreateParameter(string.Format("@Field{0}", i), row[column.ColumnName]));
									j++;
								}
								i++;
							}

							destinationConfiguration.DataQuerier.ExecuteNonQuery(scope, insertBuilder.ToString(), parameters);
						}
					}
					finally
					{
						// Runs even when an insert throws, so the IDENTITY_INSERT setting is not
						// left on for the session.
						if (destinationConfiguration.DataQuerier is AdoNetSqlQuerier)
						{
							destinationConfiguration.DataQuerier.ExecuteNonQuery(scope, string.Format("SET IDENTITY_INSERT [{0}] OFF", escapeIdentifier(tableName)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Escapes a name for use inside square brackets
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private static string escapeIdentifier(string name)
		{
			// Doubling a closing bracket is the escape inside bracket-quoted names: "a]b" becomes
			// "a]]b".
			return name == null ? null : name.Replace("]", "]]");
		}

		/// <summary>
		/// Creates all tables
		/// </summary>
		/// <param name="configuration"></param>
		private void createAllTables(IMoveConfiguration configuration)
		{
			notifyProgress(Resources.SR_ProjectMover_createAllTables_CreatingDestinationTables);

			string newTables;
			if (configuration.DataQuerier is AdoNetVistaDBQuerier)
			{
				newTables = Resources.Str_ProjectMoverNewTablesVistaDB;
			}
			else
			{
				newTables = Resources.Str_ProjectMoverNewTablesSqlServer;
			}
			configuration.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(newTables));

			notifyProgress(Resources.SR_ProjectMover_createAllTables_CreationOfDestinationTablesFinished);
		}

		/// <summary>
		/// Creates all foreign keys
		/// </summary>
		/// <param name="configuration"></param>
		private void createAllForeignKeys(IMoveConfiguration configuration)
		{
			notifyProgress(Resources.SR_ProjectMover_createAllForeignKeys_CreatingDestinationForeignKeys);

			string newIndexes;
			if (configuration.DataQuerier is AdoNetVistaDBQuerier)
			{
				newIndexes = Resources.Str_ProjectMoverNewForeignKeysVistaDB;
				// The VistaDB foreign key script carries {Table.RowCount} placeholders, which must
				// be filled after the copy, since they depend on the copied data.
				newIndexes = replaceRowCounts(newIndexes, configuration);
			}
			else
			{
				// SQL Server runs a preparatory script before its foreign key script.
				configuration.DataQuerier.ExecuteNonQueryBatch(
					AdoNetSqlQuerier.SplitSqlStatementsOnGO(Resources.Str_ProjectMoverNewBeforeForeignKeysSqlServer));

				newIndexes = Resources.Str_ProjectMoverNewForeignKeysSqlServer;
			}
			configuration.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(newIndexes));

			notifyProgress(Resources.SR_ProjectMover_createAllForeignKeys_CreationOfDestinationForeignKeysFinished);
		}

		/// <summary>
		/// Replaces row counts
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="configuration"></param>
		private static string replaceRowCounts(string sql, IMoveConfiguration configuration)
		{
			string newSql = sql;
			string[] strArray = configuration.DataQuerier.GetTableNames();
			if (strArray != null)
			{
				foreach (string tableName in strArray)
				{
					// The doubled braces produce literal braces: for table "Task" the placeholder
					// is "{Task.RowCount}".
					string subst = string.Format("{{{0}.RowCount}}", tableName);

					// The value is the highest ID plus one, e.g. MAX(ID) 41 gives 42; this assumes
					// every table has an ID column.
					string replace = string.Format("{0}", ConvertHelper.ToInt32(configuration.DataQuerier.ExecuteValue(string.Format("SELECT MAX([ID]) FROM [{0}]", escapeIdentifier(tableName)))) + 1);

					newSql = newSql.Replace(subst, replace);
				}
			}

			return newSql;
		}

		/// <summary>
		/// Contains information about a foreign key
		/// </summary>
		private class ForeignKeyInfos
		{
			/// <summary>
			/// Name of table
			/// </summary>
			public string TableName { get; set; }

			/// <summary>
			/// THe foreign key name
			/// </summary>
			public string ConstraintName { get; set; }
		}

		/// <summary>
		/// Gets all foreign keys
		/// </summary>
		/// <param name="configuration"></param>
		/// <returns></returns>
		private static ForeignKeyInfos[] getAllForeignKeys(IMoveConfiguration configuration)
		{
			// SQL Server's system catalog is read; VistaDB's schema table is queried in the other
			// branch.
			if (configuration.DataQuerier is AdoNetSqlQuerier)
			{
				DataTable dataTable =
					configuration.DataQuerier.ExecuteTable(
						@"SELECT 
						o1.name AS Referencing_Object_name, 
						c1.name AS referencing_column_Name, 
						o2.name AS Referenced_Object_name, 
						c2.name AS Referenced_Column_Name,
						s.name AS Constraint_name
					FROM sys.sysforeignkeys AS fk INNER JOIN
						sys.sysobjects AS o1 ON fk.fkeyid = o1.id INNER JOIN
						sys.sysobjects AS o2 ON fk.rkeyid = o2.id INNER JOIN
						sys.syscolumns AS c1 ON c1.id = o1.id AND c1.colid = fk.fkey INNER JOIN
						sys.syscolumns AS c2 ON c2.id = o2.id AND c2.colid = fk.rkey INNER JOIN
						sys.sysobjects AS s ON fk.constid = s.id
					ORDER BY Constraint_name");

				List<ForeignKeyInfos> sqlForeignKeys = new List<ForeignKeyInfos>();
				if (dataTable != null)
				{
					sqlForeignKeys.AddRange(dataTable.AsEnumerable().Select(row => new ForeignKeyInfos
																					{
																						TableName = DBHelper.ReadFieldString(row["Referencing_Object_name"]),
																						ConstraintName = DBHelper.ReadFieldString(row["Constraint_name"])
																					}));
				}
				return sqlForeignKeys.ToArray();
			}

			// In VistaDB's schema table, typeid 7 selects foreign key entries; each one's owning
			// table name is then looked up by object id.
			DataTable schemaTable = configuration.DataQuerier.ExecuteTable(@"SELECT a.name AS Constraint_name, 
					a.foreignReference AS Referencing_Object_ID
					FROM [database schema] a 
					WHERE (a.typeid = 7) order by a.name");

			List<ForeignKeyInfos> foreignKeys = new List<ForeignKeyInfos>();
			if (schemaTable != null)
			{
				foreignKeys.AddRange(schemaTable.AsEnumerable().Select(row => new ForeignKeyInfos
																				{
																					ConstraintName = DBHelper.ReadFieldString(row["Constraint_name"]).Trim(),
																					TableName =
																						DBHelper.ReadFieldString(
																							configuration.DataQuerier.ExecuteValue(
																							string.Format(@"SELECT b.name AS Referencing_Object_name
														FROM [database schema] b 
														WHERE (b.objectid = '{0}')", Convert.ToString(row["Referencing_Object_ID"]).Replace("'", "''"))))
																						.Trim()
																				}));
			}
			return foreignKeys.ToArray();
		}

		/// <summary>
		/// Deletes all tables
		/// </summary>
		/// <param name="configuration"></param>
		private void deleteAllTables(IMoveConfiguration configuration)
		{
			notifyProgress(Resources.SR_ProjectMover_deleteAllTables_DeletingDestinationTables);

			// Get tables:
			string[] tables = configuration.DataQuerier.GetTableNames();

			// Constraints are collected before any drop, because dropping tables first would fail
			// while foreign keys still reference them.
			ForeignKeyInfos[] foreignKeys = getAllForeignKeys(configuration);

			// Calculate worst case error count multiplier for both, table and foreign key error multiplier:
			int maxErrorCount = (tables == null ? 0 : tables.Length * tables.Length) + (foreignKeys == null ? 0 : foreignKeys.Length * foreignKeys.Length);

			// Erase foreign keys:
			if (foreignKeys != null)
			{
				foreach (ForeignKeyInfos foreignKey in foreignKeys)
				{
					notifyProgress();
					try
					{
						configuration.DataQuerier.DropConstraint(foreignKey.TableName, foreignKey.ConstraintName);
					}
					catch (DbException ex)
					{
						// Failed drops are logged and skipped until a limit is hit; the exception
						// then propagates.
						if (handleLocalDBException(maxErrorCount, ex, 0))
						{
							throw; // Too often -> pass the exception through
						}
					}
				}
			}

			// Drop tables:
			if (tables != null)
			{
				foreach (string tableName in tables)
				{
					notifyProgress();
					string table = tableName;
					try
					{
						// The table is re-checked because an earlier failure or cascade may
						// already have removed it.
						if (configuration.DataQuerier.ContainsTable(table))
						{
							configuration.DataQuerier.ExecuteNonQuery(
								string.Format("DROP TABLE [{0}]",
											  escapeIdentifier(table)));
						}
					}
					catch (DbException ex)
					{
                        if (handleLocalDBException(maxErrorCount, ex, 0))
                        {
                            throw; // Too often -> pass the exception through
                        } 
					}
				}
			}

			notifyProgress(Resources.SR_ProjectMover_deleteAllTables_DeletionOfDestinationTablesFinished);
		}

		/// <summary>
		/// Notifies caller for the current action
		/// </summary>
		/// <param name="msg"></param>
		private void notifyProgress(string msg = null)
		{
			if (_action != null)
			{
				_action(msg);
			}
		}

		/// <summary>
		/// Called to dispose the object
		/// </summary>
		private void doDispose()
		{
			// Both configurations are disposed here, so the mover owns them and callers must not
			// reuse them afterwards.
			if (_sourceConfiguration != null)
			{
				_sourceConfiguration.Dispose();
			}
			if (_destinationConfiguration != null)
			{
				_destinationConfiguration.Dispose();
			}
		}

		/// <summary>
		/// Called to handle a DB exception and decide whether it should be passed through.
		/// </summary>
		/// <param name="maxErrorCount"></param>
		/// <param name="dbx"></param>
		/// <param name="context">Context</param>
		/// <returns>true, if the exception should be passed through, else false</returns>
		bool handleLocalDBException(int maxErrorCount, Exception dbx, int context)
		{
			LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);

			int errocount;
			// A missing context starts at zero, since TryGetValue leaves the out value at its
			// default.
			_errorCounts.TryGetValue(context, out errocount);
			errocount++;
			_errorCounts[context] = errocount;

			// The per-context limit is checked first, then the shared limit of Maxtotalerrorcount,
			// so either one can end the move.
			if (errocount > maxErrorCount)
			{
				LogCentral.Current.LogError(string.Format("Too ({0} of {1} allowed) often caught DbException for moving project. Letting exception pass through now.", errocount, maxErrorCount), dbx);
				return true;
			}

			if (handleGlobalDBException(dbx))
			{
				return true;
			}

			LogCentral.Current.LogError(string.Format("Ignoring  DbException ({0} of {1} allowed times) for moving project.", errocount, maxErrorCount), dbx);
			return false;
		}

		/// <summary>
		/// Counts a DB exception against the total error count.
		/// </summary>
		/// <returns>true if the exception should be passed through, else false</returns>
		bool handleGlobalDBException(Exception dbx)
		{
			LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);

			// Increase total error count and exit, when it's too high:
			++_totalErrorCount;
			// This counts across every context and caps the total at 20, however large the
			// per-context limit is.
			if (_totalErrorCount > Maxtotalerrorcount)
			{
				LogCentral.Current.LogError(string.Format("Maximum total error count reached ({0} of {1} allowed) often caught while moving project. Letting exception pass through now.", _totalErrorCount, Maxtotalerrorcount), dbx);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adjusts project configuration to new database
		/// </summary>
		/// <param name="project"></param>
		public void AdjustProjectConfiguration(Project project)
		{
			if (!DBObjectBase.IsNullOrEmpty(project))
			{
				notifyProgress(Resources.SR_ProjectMover_AdjustProjectConfiguration_AdjustingProjectConfiguration);

				// Only a SQL Server destination stores an alternative connection; for VistaDB both
				// values are cleared, so the project falls back to its default connection.
				if (_destinationConfiguration.DataQuerier is AdoNetSqlQuerier)
				{
					ProjectSettings.ConfigurationFileSettings configurationSettings = project.Settings.ConfigurationSettings;
					configurationSettings.AlternativeConnectionStringProviderName = "System.Data.SqlClient";
					configurationSettings.RawAlternativeConnectionString = _destinationConfiguration.DataQuerier.ConnectionString.ConnectionString;
					configurationSettings.Store();
				}
				else
				{
					ProjectSettings.ConfigurationFileSettings configurationSettings = project.Settings.ConfigurationSettings;
					configurationSettings.AlternativeConnectionStringProviderName = null;
					configurationSettings.RawAlternativeConnectionString = null;
					configurationSettings.Store();
				}

				notifyProgress(Resources.SR_ProjectMover_AdjustProjectConfiguration_ProjectConfigurationSuccessfullyAdjusted);
			}
		}
	}
}
