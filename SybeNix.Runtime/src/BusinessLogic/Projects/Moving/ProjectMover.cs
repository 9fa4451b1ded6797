/*
 * Copies a project's whole database from a source store to a destination store, where each side is
 * either VistaDB or SQL Server; the querier type picks the backend-specific scripts. Move holds a
 * write lease on the source, runs the cleanup script there, records each table's next identity
 * value, and drops the destination's foreign keys and tables. CopyToDestination then recreates the
 * schema with those identity seeds, copies rows table by table, and adds foreign keys, indexes and
 * SQL Server optimizations in that order. MoveToEmptySqlDatabase takes the same copy path into a
 * caller's open transactional SqlConnection; while it runs, creationConnection is set, which
 * switches table and identity lookups to metadata queries on that connection. Errors while
 * dropping destination objects are logged and swallowed until per-context or instance-wide
 * counters pass their limits, and the static CorrectPossibleErrors separately reattaches
 * requirement chapters whose document no longer exists.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using VistaDB;
using VistaDB.DDA;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Base;
using Ralvenor.VoyagerLibrary.Core.Data.Sql;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.Data.VistaDB;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Files;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;

public class ProjectMover : IDisposable
{
  #region Fields

  /// <summary>
  /// Both configurations are owned by the mover: doDispose disposes them, so callers must not reuse
  /// them after disposal.
  /// </summary>
  private IMoveConfiguration _sourceConfiguration;
  private IMoveConfiguration _destinationConfiguration;
  /// <summary>
  /// May be null; notifyProgress then does nothing.
  /// </summary>
  private MoveProgressAction _progressAction;
  /// <summary>
  /// Instance-wide cap on swallowed DbExceptions; the 21st one counted by handleGlobalDBException
  /// is rethrown.
  /// </summary>
  private const int Maxtotalerrorcount = 20;
  /// <summary>
  /// Swallowed-error counts per context value, kept for the life of the instance and never reset,
  /// so repeated moves on one mover share the budget.
  /// </summary>
  private readonly Dictionary<int, int> _errorCounts;
  /// <summary>
  /// Running total of DbExceptions seen by handleGlobalDBException across all contexts, also never
  /// reset.
  /// </summary>
  private int _totalErrorCount;
  /// <summary>
  /// Non-null only while MoveToEmptySqlDatabase runs; while set, table and identity checks query
  /// this connection, and the EnsureCreated helpers receive true.
  /// </summary>
  private SqlConnection creationConnection;

  /// <summary>
  /// This regex marks identity declarations in our old generated SQL that also contain parameters that
  /// need to be replaced.
  /// </summary>
  private static readonly Regex
    ProjectIdentityDeclaration = new("(^[ \\t]*CREATE\\s+TABLE\\s+(?:(?:dbo|\\[dbo\\])\\.)?\\[(?<table>[^\\]\\r\\n]+)\\]\\s*\\(\\s*" +
                                     "\\[ID\\]\\s+(?:\\[int\\]|int|integer)\\s+(?:NOT\\s+NULL\\s+)?IDENTITY\\s*\\(\\s*)1(?=\\s*,\\s*1\\s*\\))",
      RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
  /// <summary>
  /// Captures the bracketed table name of each CREATE TABLE line, with or without a dbo prefix;
  /// MoveToEmptySqlDatabase uses it to list the tables the SQL Server schema script creates.
  /// </summary>
  private static readonly Regex DeclaredSqlTables = new(
    @"^\s*CREATE\s+TABLE\s+(?:(?:dbo|\[dbo\])\.)?\[([^\]]+)\]",
    RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);

  #endregion




  /// <summary>
  /// Writes the destination's connection details into the project's configuration file settings and
  /// persists them with Store; a null or empty project is left untouched and reports no progress.
  /// </summary>
  public void AdjustProjectConfiguration(Project project)
  {
    if (!DBObjectBase.IsNullOrEmpty(project))
    {
      notifyProgress(Resources.SR_ProjectMover_AdjustProjectConfiguration_AdjustingProjectConfiguration);

      // Only a SQL Server destination gets an alternative connection; for any other querier, both
      // alternative settings are cleared.
      if (_destinationConfiguration.DataQuerier is AdoNetSqlQuerier)
      {
        ProjectSettings.ConfigurationFileSettings configurationSettings = project.Settings.ConfigurationSettings;
        configurationSettings.AlternativeConnectionStringProviderName = "System.Data.SqlClient";
        var alternativeConnectionStringForConfigFile = _destinationConfiguration.AlternativeConnectionStringForConfigFile;
        // An explicitly configured config-file connection string wins; otherwise the destination
        // querier's own connection string is used, and either one passes through
        // StripConnectionString before it is stored.
        configurationSettings.RawAlternativeConnectionString = string.IsNullOrEmpty(alternativeConnectionStringForConfigFile)
          ? ProjectWriteProtocol.StripConnectionString(_destinationConfiguration.DataQuerier.ConnectionString?.ConnectionString)
          : ProjectWriteProtocol.StripConnectionString(alternativeConnectionStringForConfigFile);
        configurationSettings.Store();
      }
      else
      {
        // remove all alternative connection setting as default connection is used for checking
        ProjectSettings.ConfigurationFileSettings configurationSettings = project.Settings.ConfigurationSettings;
        configurationSettings.AlternativeConnectionStringProviderName = null;
        configurationSettings.RawAlternativeConnectionString = null;
        configurationSettings.Store();
      }

      notifyProgress(Resources.SR_ProjectMover_AdjustProjectConfiguration_ProjectConfigurationSuccessfullyAdjusted);
    }
  }





  /// <summary>
  /// Copies every source table except ProjectWriteProtocol, compared case-insensitively; the
  /// destination tables must already exist, because copyTableData throws on a missing one. A null
  /// table list copies nothing but still reports start and finish.
  /// </summary>
  private void copyAllTablesData(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration)
  {
    notifyProgress(Resources.SR_ProjectMover_copyAllTablesData_CopyingAllTablesData);

    var tables = sourceConfiguration.DataQuerier.GetTableNames();
    if (tables != null)
    {
      foreach (string tableName in tables)
        if (!string.Equals(tableName, "ProjectWriteProtocol", StringComparison.OrdinalIgnoreCase))
        {
          // A null message serves as a bare progress tick between the textual messages.
          notifyProgress();
          copyTableData(sourceConfiguration, destinationConfiguration, tableName);
        }
    }

    notifyProgress(Resources.SR_ProjectMover_copyAllTablesData_CopyingAllTablesDataFinished);
  }

  /// <summary>
  /// Copies all rows of one table through a single destination connection, reusing one
  /// parameterized INSERT per row; ExploratoryEvidence is diverted to a streaming copy.
  /// </summary>
  private void copyTableData(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration,
    string tableName)
  {
    if (string.Equals(tableName, "ExploratoryEvidence", StringComparison.OrdinalIgnoreCase))
    {
      CopyExploratoryEvidence(sourceConfiguration, destinationConfiguration);
      return;
    }

    // A table present in the source but absent in the destination aborts the move with the
    // MigrationSchemaIncomplete text, formatted with the table name.
    if (!ContainsDestinationTable(destinationConfiguration, tableName))
    {
      throw new InvalidOperationException(string.Format(
        CultureInfo.CurrentCulture,
        RetestAnalysisService.Text("MigrationSchemaIncomplete"),
        tableName));
    }

    if (ContainsDestinationTable(destinationConfiguration, tableName))
    {
      // hasToBeDisposed reports whether the querier handed out a connection this method must
      // close; the outer finally honours it.
      var destinationConnection = destinationConfiguration.DataQuerier.GetConnection(out var hasToBeDisposed);
      try
      {
        notifyProgress(string.Format(Resources.SR_ProjectMover_copyTableData_CopyingTablesDataFromTable, tableName));
        // The whole source table is loaded into memory at once.
        var allData = sourceConfiguration.DataQuerier.ExecuteTable($"SELECT * FROM [{tableName}]");
        if (allData != null)
        {
          var totalCount = allData.Rows.Count;

          // When the destination ID is an identity column, IDENTITY_INSERT is switched on so the
          // source IDs are kept verbatim; the inner finally switches it off again even if an
          // insert fails.
          var hasIdentity = HasIdentityColumn(destinationConfiguration, tableName);
          if (hasIdentity)
          {
            destinationConfiguration.DataQuerier.ExecuteNonQuery(destinationConnection,
              $"SET IDENTITY_INSERT [{tableName}] ON");
          }

          try
          {
            var targetTableData = destinationConfiguration.DataQuerier.ExecuteTable(destinationConnection, $"SELECT * FROM [{tableName}]");
            // Every source column must exist in the destination; otherwise the move stops with the
            // same schema message naming table.column.
            foreach (DataColumn sourceColumn in allData.Columns)
            {
              if (targetTableData?.Columns.Contains(sourceColumn.ColumnName) != true)
              {
                throw new InvalidOperationException(string.Format(
                  CultureInfo.CurrentCulture,
                  RetestAnalysisService.Text("MigrationSchemaIncomplete"),
                  tableName + "." + sourceColumn.ColumnName));
              }
            }

            // Builds, once, a statement such as INSERT INTO [T] ([A], [B]) VALUES (@Field0,
            // @Field1); placeholders are numbered by source column position (index), so the value
            // loop below must number them identically.
            var insertCommand = new StringBuilder();
            insertCommand.Append($"INSERT INTO [{tableName}] (");
            int index = 0;
            int addIndex = 0;
            foreach (DataColumn column in allData.Columns)
            {
              if (targetTableData?.Columns.Contains(column.ColumnName) == true)
              {
                if (addIndex > 0)
                  insertCommand.Append(", ");

                insertCommand.Append($"[{column.ColumnName}]");
                addIndex++;
              }
              index++;
            }
            insertCommand.Append($") VALUES (");

            addIndex = 0;
            index = 0;
            // Same walk as the column list, so the n-th column name and the n-th placeholder
            // always line up.
            foreach (DataColumn column in allData.Columns)
            {
              if (targetTableData?.Columns.Contains(column.ColumnName) == true)
              {
                if (addIndex > 0)
                  insertCommand.Append(", ");

                insertCommand.Append($"@Field{index}");
                addIndex++;
              }
              index++;
            }
            insertCommand.Append(")");

            int rowIndex = 0;
            foreach (DataRow row in allData.Rows)
            {
              notifyProgress();

              // Reports every tenth row; the row number is rowIndex + 1, but the percentage uses
              // rowIndex, e.g. the 10th of 40 rows shows (int)(9 / 40.0 * 100) = 22.
              if (((rowIndex + 1) % 10) == 0)
                notifyProgress(string.Format(
                  Resources.SR_ProjectMover_copyTableData_CopyingTablesDataFromTable2, tableName,
                  rowIndex + 1, totalCount, (int)(rowIndex / ((double)totalCount) * 100.0)));

              // A fresh parameter collection per row; each parameter is named @Field{index} so it
              // matches the placeholder built above.
              var parameterCollection = destinationConfiguration.DataQuerier.CreateParameterCollection();
              index = 0;
              addIndex = 0;
              foreach (DataColumn column in allData.Columns)
              {
                if (targetTableData.Columns.Contains(column.ColumnName))
                {
                  var dBParameter = destinationConfiguration.DataQuerier.CreateParameter($"@Field{index}", row[column.ColumnName]);
                  // Byte array columns are bound explicitly as binary, with the size taken from
                  // the source column's MaxLength.
                  if (column.DataType == typeof(byte[]))
                  {
                    dBParameter.DbType = DbType.Binary;
                    dBParameter.Size = column.MaxLength;
                  }
                  parameterCollection.Add(dBParameter);
                  addIndex++;
                }
                index++;
              }
              destinationConfiguration.DataQuerier.ExecuteNonQuery(destinationConnection, insertCommand.ToString(), parameterCollection);

              rowIndex++;
            }
          }
          finally
          {
            if (hasIdentity)
            {
              destinationConfiguration.DataQuerier.ExecuteNonQuery(destinationConnection,
                $"SET IDENTITY_INSERT [{tableName}] OFF");
            }
          }
        }
      }
      finally
      {
        // Only a connection the querier marked as caller-owned is closed; a shared or borrowed
        // connection stays open.
        if (hasToBeDisposed)
        {
          destinationConnection.Close();
          destinationConnection.Dispose();
        }
      }
    }
  }

  #region Ctor() / init() / Dispose()

  /// <summary>
  /// The configurations are kept, not copied; the mover takes over their disposal.
  /// </summary>
  public ProjectMover(IMoveConfiguration mySourceConfiguration, IMoveConfiguration myDestinationConfiguration,
    MoveProgressAction action)
  {
    _sourceConfiguration = mySourceConfiguration;
    _destinationConfiguration = myDestinationConfiguration;
    _progressAction = action;
    _errorCounts = new Dictionary<int, int>();
  }

  /// <summary>
  /// Releases all resources used by this instance.
  /// </summary>
  public void Dispose()
  {
    // SuppressFinalize stops the finalizer from disposing the configurations a second time.
    doDispose();
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Destructs this instance.
  /// </summary>
  ~ProjectMover()
  {
    // Runs only if Dispose was never called.
    doDispose();
  }

  #endregion


  #region Public Methods

  /// <summary>
  /// Full move into a destination that may already hold tables: everything there is dropped first.
  /// </summary>
  public void Move()
  {
    // The lease lives until Move returns, covering cleanup, identity reading and the whole copy.
    using var writeFence = ProjectWriteProtocol.AcquireLease(_sourceConfiguration.DataQuerier);
    // The protocol is read from the source before the copy and handed to ConfigureMovedDatabase at
    // the end.
    var protocol = ProjectWriteProtocol.ConfigureReadAccessAndGetProtocol(_sourceConfiguration.DataQuerier);

    // Cleanup runs on the source before its identity values are read, so the seeds reflect the
    // cleaned data.
    cleanupFragments(_sourceConfiguration);
    var nextIdentityValues = ReadNextIdentityValues(_sourceConfiguration);

    // Dropping comes before CopyToDestination because createAllTables creates every table afresh.
    deleteAllTables(_destinationConfiguration);
    CopyToDestination(nextIdentityValues);
    ProjectWriteProtocol.ConfigureMovedDatabase(_destinationConfiguration.DataQuerier, protocol);
  }

  /// <summary>
  /// Order matters: tables must exist before rows are copied, and foreign keys and indexes are
  /// created only after all rows are in.
  /// </summary>
  private void CopyToDestination(Dictionary<string, long> nextIdentityValues)
  {
    createAllTables(_destinationConfiguration, nextIdentityValues);
    copyAllTablesData(_sourceConfiguration, _destinationConfiguration);
    createAllForeignKeys(_destinationConfiguration, nextIdentityValues);
    createIndexes(_destinationConfiguration);
    applyOptimizations(_destinationConfiguration);
  }

  /// <summary>
  /// VistaDB destinations get no optimization step.
  /// </summary>
  private void applyOptimizations(IMoveConfiguration configuration)
  {
    if (configuration.DataQuerier is not AdoNetVistaDBQuerier)
    {
      SqlServerOptimizationApplier.ApplyOptimizations(configuration.DataQuerier);
    }
  }

  /// <summary>
  /// Runs the backend's cleanup script on the given store; the GO splitter from the SQL Server
  /// querier base is used for the VistaDB script too.
  /// </summary>
  private void cleanupFragments(IMoveConfiguration configuration)
  {
    if (configuration.DataQuerier is AdoNetVistaDBQuerier)
    {
      configuration.DataQuerier.ExecuteNonQueryBatch(
        AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
          Resources.Str_ProjectMoverCleanupVistaDB));
    }
    else
    {
      configuration.DataQuerier.ExecuteNonQueryBatch(
        AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
          Resources.Str_ProjectMoverCleanupSqlServer));
    }
  }

  /// <summary>
  /// Drops the destination's foreign keys first, then its tables, tolerating DbExceptions up to the
  /// limits in handleLocalDBException.
  /// </summary>
  private void deleteAllTables(IMoveConfiguration configuration)
  {
    notifyProgress(Resources.SR_ProjectMover_deleteAllTables_DeletingDestinationTables);

    var tableNames = configuration.DataQuerier.GetTableNames();

    var allForeignKeys = getAllForeignKeys(configuration);
    // Per-context error allowance: tables² + keys², e.g. 3 tables and 2 keys give 9 + 4 = 13, so
    // the 14th error is rethrown; with larger schemas the instance-wide cap of 20 binds first.
    var maximumCount = (tableNames?.Length ?? 0) * (tableNames?.Length ?? 0) +
      (allForeignKeys?.Length ?? 0) * (allForeignKeys?.Length ?? 0);

    // Constraints are removed before any table is dropped, so no table is left referenced by
    // another when it is dropped.
    if (allForeignKeys != null)
    {
      foreach (var item in allForeignKeys)
      {
        notifyProgress();
        try
        {
          configuration.DataQuerier.DropConstraint(item.TableName, item.ConstraintName);
        }
        catch (DbException dbx)
        {
          if (handleLocalDBException(maximumCount, dbx, default))
            throw;
        }
      }
    }

    if (tableNames != null)
    {
      foreach (string tableName in tableNames)
      {
        notifyProgress();
        var name = tableName;
        try
        {
          // ContainsTable is checked again for each name right before the DROP.
          if (configuration.DataQuerier.ContainsTable(name))
            configuration.DataQuerier.ExecuteNonQuery("DROP TABLE [" + name + ']');
        }
        catch (DbException dbx)
        {
          if (handleLocalDBException(maximumCount, dbx, default))
            throw;
        }
      }
    }

    notifyProgress(Resources.SR_ProjectMover_deleteAllTables_DeletionOfDestinationTablesFinished);
  }

  #endregion

  /// <summary>
  /// Forwards to the caller's progress action; null means a bare tick.
  /// </summary>
  private void notifyProgress(string msg = null)
  {
    _progressAction?.Invoke(msg);
  }

  private void doDispose()
  {
    _sourceConfiguration?.Dispose();
    _destinationConfiguration?.Dispose();
  }

  /// <summary>
  /// Internal DbException handler for moving project. At a certain point in time it becomes just to much
  /// for constantly chasing code related defects.
  /// </summary>
  /// <param name="maxErrorCount">Max allowed error count before exception pass through</param>
  /// <param name="dbx">DbXEception to handle</param>
  /// <param name="context">Context that is being used as input for error count ledger</param>
  /// <returns>true if the exception has to be passed through and be rethrown to the caller, false otherwise</returns>
  private bool handleLocalDBException(int maxErrorCount, Exception dbx, int context)
  {
    // Counts the error against its context and rethrows once that count exceeds maxErrorCount;
    // otherwise it also counts toward the instance-wide total, which can force a rethrow on its
    // own. Every shown call passes context 0.
    LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);
    _errorCounts.TryGetValue(context, out var errorCount);
    // increment error count
    errorCount += 1;
    _errorCounts[context] = errorCount;
    if (errorCount > maxErrorCount)
    {
      LogCentral.Current.LogError($"Too ({errorCount} of {maxErrorCount} allowed) often caught " +
                                  $"DbException for moving project. Letting exception pass through now.",
        dbx);
      return true;
    }

    // Reached only while the local count is within bounds, so an error rejected by the local limit
    // is not added to _totalErrorCount.
    if (handleGlobalDBException(dbx))
      return true;
    LogCentral.Current.LogError($"Ignoring  DbException ({errorCount} of {maxErrorCount} allowed " +
                                $"times) for moving project.", dbx);
    return false;
  }

  /// <summary>
  /// Returns true when the instance-wide count passes Maxtotalerrorcount, e.g. the 21st error over
  /// the mover's lifetime.
  /// </summary>
  private bool handleGlobalDBException(Exception dbx)
  {
    LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);
    _totalErrorCount++;
    if (_totalErrorCount > Maxtotalerrorcount)
    {
      LogCentral.Current.LogError($"Maximum total error count reached ({_totalErrorCount} of {Maxtotalerrorcount} allowed) often caught while moving project. " +
                                  $"Letting exception pass through now.",
        dbx);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Opens the project in the given folder and moves requirement chapters whose DocumentID points
  /// to no existing document into one new document titled with Resources.ConversionErrors.
  /// </summary>
  public static void CorrectPossibleErrors(RuntimeAppBaseHost host, DirectoryInfo projectBaseFolder)
  {
    // A temporary project built just for this repair; the finally block closes it.
    var errProj = new Project(new ProjectCreationInformation()
    {
      Context = ProjectContext.Create(host)
    });
    errProj.Initialize();
    try
    {
    // The CheckOpen handler reports success unconditionally, so the open check cannot block the
    // load.
    errProj.CheckOpen.Add((_, args) => args.Success = true);
    errProj.Load(projectBaseFolder, ProjectLoadMode.Normal);

    // Chapters with a null DocumentID are excluded; only dangling references count as orphaned.
    const string sql = @"SELECT [ID]
                    FROM [ReqChapters]
                    WHERE [DocumentID] IS NOT NULL AND
                          [DocumentID] NOT IN (SELECT [ID] FROM [ReqDocuments])";

    bool hasOrphanedChapters;
    var orphanedChaptersTable = errProj.DataQuerier.ExecuteTable(sql);
    if (orphanedChaptersTable != null)
    {
      var orphanedChapters = orphanedChaptersTable.Rows;
      if (orphanedChapters != null)
        hasOrphanedChapters = orphanedChapters.Count > 0;
      else
        hasOrphanedChapters = false;
    }
    else
    {
      hasOrphanedChapters = false;
    }

    ReqDocument errDocument;

    // The error document is created only when at least one orphan exists, so a clean project gains
    // no empty document.
    if (hasOrphanedChapters && orphanedChaptersTable != null)
    {
      errDocument = errProj.RequirementsManager.CreateNewReqDocument();

      FileLockCopyProtector.Protect(() =>
      {
        ((ITitle)errDocument).Title = Resources.ConversionErrors;
        errDocument.Store();
      }, true);

      // Each chapter is reassigned and stored in its own protected call.
      foreach (var row in orphanedChaptersTable.AsEnumerable())
        FileLockCopyProtector.Protect(() =>
        {
          var orphanedChapID = row.Field<int>("ID");
          var orphanedChap = errProj.RequirementsManager.GetChapterByID(orphanedChapID);
          orphanedChap.DocumentID = errDocument.ID;
          orphanedChap.Store();
        }, true);
    }

    }
    finally
    {
      // Runs even if loading or the repair throws; afterwards the VistaDB file is closed for the
      // first *.vdbx file found in the folder, or null when there is none.
      errProj.Close(null, false);

      var firstOrDefault = projectBaseFolder.GetFiles("*.vdbx").FirstOrDefault();
      VistaDBHelper.CloseVistaDB(firstOrDefault?.FullName);
    }
  }

  /// <summary>
  /// Streams ExploratoryEvidence rows one at a time instead of loading the whole table, copying
  /// EntryID and the Bytes blob into the destination.
  /// </summary>
  private void CopyExploratoryEvidence(IMoveConfiguration source, IMoveConfiguration destination)
  {
    if (!ContainsDestinationTable(destination, "ExploratoryEvidence"))
      throw new InvalidOperationException("Exploratory evidence destination schema is missing.");

    // Both connections follow the same ownership flag rule as copyTableData: each is closed in its
    // own finally only when flagged.
    var sourceConnection = source.DataQuerier.GetConnection(out bool sourceDispose);
    try
    {
      var destinationConnection = destination.DataQuerier.GetConnection(out bool destinationDispose);
      try
      {
        using var select = ((DbConnection)sourceConnection).CreateCommand();
        select.CommandText = "SELECT [EntryID],[Bytes] FROM [ExploratoryEvidence]";
        // SequentialAccess requires columns to be read in ordinal order, which is why EntryID (0)
        // is read before Bytes (1).
        using var reader = select.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
        while (reader.Read())
        {
          notifyProgress();
          string id = reader.GetString(0);
          // GetBytes with a null buffer returns the field's total length without reading data.
          long length = reader.GetBytes(1, 0, null, 0, 0);
          // Accepted sizes run from 1 byte to 8,388,608 bytes (8 × 1024 × 1024); an empty or
          // larger blob aborts the move.
          if (length < 1 || length > 8_388_608)
            throw new InvalidOperationException("Exploratory evidence has an invalid binary size.");
          var bytes = new byte[(int)length];
          long offset = 0;
          // Reads in chunks until the buffer is full; a read returning 0 or less before then means
          // the data ended early.
          while (offset < length)
          {
            long read = reader.GetBytes(1, offset, bytes, (int)offset, (int)(length - offset));
            if (read <= 0)
              throw new InvalidOperationException("Exploratory evidence binary was truncated.");
            offset += read;
          }

          // One insert command per row, bound with a parameter for the id and a binary parameter
          // sized to the exact blob length.
          using var insert = ((DbConnection)destinationConnection).CreateCommand();
          insert.CommandText =
            "INSERT INTO [ExploratoryEvidence] ([EntryID],[Bytes]) VALUES (@ID,@Bytes)";
          var idParameter = insert.CreateParameter();
          idParameter.ParameterName = "@ID";
          idParameter.Value = id;
          insert.Parameters.Add(idParameter);
          var bytesParameter = insert.CreateParameter();
          bytesParameter.ParameterName = "@Bytes";
          bytesParameter.Value = bytes;
          bytesParameter.DbType = System.Data.DbType.Binary;
          bytesParameter.Size = bytes.Length;
          insert.Parameters.Add(bytesParameter);
          insert.ExecuteNonQuery();
        }
      }
      finally
      {
        if (destinationDispose)
        {
          destinationConnection.Close();
          destinationConnection.Dispose();
        }
      }
    }
    finally
    {
      if (sourceDispose)
      {
        sourceConnection.Close();
        sourceConnection.Dispose();
      }
    }
  }

  /// <summary>
  /// Chooses the reader by the source's querier type; the result maps table names,
  /// case-insensitively, to the next ID value each table would issue.
  /// </summary>
  private static Dictionary<string, long> ReadNextIdentityValues(IMoveConfiguration configuration)
  {
    return configuration.DataQuerier is AdoNetVistaDBQuerier
      ? ReadVistaNextIdentityValues(configuration)
      : ReadSqlNextIdentityValues(configuration);
  }

  private static Dictionary<string, long> ReadVistaNextIdentityValues(IMoveConfiguration configuration)
  {
    var querier = configuration.DataQuerier;
    // The VistaDB file path and password come from the querier's connection string; an empty
    // password is passed as null.
    var builder = new VistaDB.Provider.VistaDBConnectionStringBuilder(querier.ConnectionString.ConnectionString);
    var tables = querier.GetTableNames() ?? [];
    using var connection = VistaDBEngine.Connections.OpenDDA();
    using var database = connection.OpenDatabase(builder.DataSource,
      VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
      string.IsNullOrEmpty(builder.Password) ? null : builder.Password);
    var result = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
    foreach (var table in tables)
    {
      // Only an identity defined on a column named ID counts; its seed value is stored as the
      // table's next value, and Add throws if two table names differ only in case.
      var identity = database.TableSchema(table).Identities
        .FirstOrDefault(item => string.Equals(item.ColumnName, "ID", StringComparison.OrdinalIgnoreCase));
      if (identity != null)
        result.Add(table, long.Parse(identity.SeedValue, CultureInfo.InvariantCulture));
    }

    return result;
  }

  private static Dictionary<string, long> ReadSqlNextIdentityValues(IMoveConfiguration configuration)
  {
    // For dbo tables with an ID identity of the filtered type, the next value is last_value + 1,
    // or seed_value if no row was ever inserted; e.g. last_value 41 gives 42.
    const string sql = @"SELECT t.[name], COALESCE(CONVERT(bigint, i.[last_value]) + 1,
    CONVERT(bigint, i.[seed_value])) AS [NextValue]
FROM sys.identity_columns i
JOIN sys.tables t ON t.[object_id] = i.[object_id]
JOIN sys.schemas s ON s.[schema_id] = t.[schema_id]
WHERE s.[name] = N'dbo' AND i.[name] = N'ID' AND i.[system_type_id] = 56";
    // ToDictionary throws if two rows yield table names that differ only in case.
    return configuration.DataQuerier.ExecuteTable(sql).AsEnumerable()
      .ToDictionary(row => row.Field<string>("name"), row => row.Field<long>("NextValue"),
        StringComparer.OrdinalIgnoreCase);
  }

  /// <summary>
  /// Rewrites the seed of each matched IDENTITY(1,1) declaration to the table's recorded next
  /// value, with at least 1; e.g. Steps → 57 turns IDENTITY(1,1) into IDENTITY(57,1), and an
  /// unknown table keeps 1. A match requires [ID] to be the first column and the increment to be 1.
  /// </summary>
  private static string PreserveDeclaredIdentityValues(string schema, Dictionary<string, long> nextValues)
  {
    return ProjectIdentityDeclaration.Replace(schema,
      match => match.Groups[1].Value +
               Math.Max(1, nextValues.GetValueOrDefault(match.Groups["table"].Value))
                 .ToString(CultureInfo.InvariantCulture));
  }

  /// <summary>
  /// Decides whether copyTableData must switch IDENTITY_INSERT on for tableName.
  /// </summary>
  private bool HasIdentityColumn(IMoveConfiguration configuration, string tableName)
  {
    // During creation, the metadata query runs on the borrowed transactional connection rather
    // than through the querier.
    if (creationConnection != null)
      return HasCreationSqlMetadata(
        "SELECT 1 WHERE COLUMNPROPERTY(OBJECT_ID(QUOTENAME(@table)), 'ID', 'IsIdentity') = 1",
        tableName);

    var querier = configuration.DataQuerier;
    if (querier is not AdoNetVistaDBQuerier)
      return querier.IsIdentityColumn(querier.ConnectionString, tableName, "ID");
    // VistaDB: the typeId 1 row named after the table supplies its object id; the method returns
    // true when at least one typeId 6 row references that id. An unknown table returns false.
    var tableId = querier.ExecuteValue("SELECT [objectId] FROM [database schema] WHERE [typeId]=1 AND [name]=@Name",
      querier.CreateParameterCollection(querier.CreateParameter("@Name", tableName)));
    if (tableId == null || tableId is DBNull)
      return false;
    var count = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(
      querier.ExecuteValue("SELECT COUNT(*) FROM [database schema] WHERE [typeId]=6 AND [foreignReference]=@TableId",
      querier.CreateParameterCollection(querier.CreateParameter("@TableId", tableId))));
    return count > 0;
  }

  /// <summary>
  /// Creates a new SQL Server project database from a VistaDB template inside the caller's
  /// transaction; unlike Move, it drops nothing and expects an empty destination.
  /// </summary>
  public void MoveToEmptySqlDatabase(SqlConnection connection)
  {
    // All four preconditions are checked up front: the connection is open, an ambient transaction
    // exists, the source is VistaDB and the destination is SQL Server.
    if (connection.State != ConnectionState.Open || Transaction.Current == null ||
        _sourceConfiguration.DataQuerier is not AdoNetVistaDBQuerier ||
        _destinationConfiguration.DataQuerier is not AdoNetSqlQuerier destinationQuerier)
      throw new InvalidOperationException(
        "An open SQL creation transaction and a VistaDB template are required.");

    // @@TRANCOUNT of 0 means no transaction is active on this connection, so the work would not be
    // covered by the caller's transaction.
    using var freshness = new SqlCommand("SELECT @@TRANCOUNT", connection);
    if (Convert.ToInt32(freshness.ExecuteScalar()) == 0)
      throw new InvalidOperationException("Project creation requires an enlisted SQL connection.");
    using var writeFence = ProjectWriteProtocol.AcquireLease(_sourceConfiguration.DataQuerier);
    var protocol = ProjectWriteProtocol.ConfigureReadAccessAndGetProtocol(_sourceConfiguration.DataQuerier);
    cleanupFragments(_sourceConfiguration);
    // The previous provider is saved so the finally block can restore the querier exactly.
    var previousProvider = destinationQuerier.ExternalConnectionProvider;
    creationConnection = connection;
    // From here on, every destination querier call uses the caller's connection, and
    // creationConnection switches metadata checks to it.
    destinationQuerier.ExternalConnectionProvider = new BorrowedSqlConnection(connection);
    try
    {
      CopyToDestination(ReadNextIdentityValues(_sourceConfiguration));
      // Created tables are the CREATE TABLE names in the SQL Server schema script plus the four
      // tables added by the EnsureCreated helpers in createAllTables.
      var createdTables = DeclaredSqlTables.Matches(Resources.Str_ProjectMoverNewTablesSqlServer).Cast<Match>()
        .Select(match => match.Groups[1].Value)
        .Append("ProjectTrashEntries")
        .Append("DuplicateTestCaseDismissals")
        .Append("ProjectLocalFactors")
        .Append("ProjectLocalSignInPolicy")
        .ToHashSet(StringComparer.OrdinalIgnoreCase);
      ProjectWriteProtocol.ConfigureNewSqlDatabase(connection, createdTables, protocol);
    }
    finally
    {
      // Restored even on failure, so the querier and later calls on this mover no longer reach the
      // caller's connection.
      destinationQuerier.ExternalConnectionProvider = previousProvider;
      creationConnection = null;
    }
  }

  /// <summary>
  /// Outside creation, asks the querier; during creation, checks on the borrowed connection that a
  /// user table ('U') of that name exists.
  /// </summary>
  private bool ContainsDestinationTable(IMoveConfiguration configuration, string tableName)
  {
    return creationConnection == null
      ? configuration.DataQuerier.ContainsTable(tableName)
      : HasCreationSqlMetadata("SELECT 1 WHERE OBJECT_ID(QUOTENAME(@table), 'U') IS NOT NULL", tableName);
  }

  /// <summary>
  /// SELECT 1 WHERE … returns no row when the condition fails, so ExecuteScalar yields null and the
  /// result is false.
  /// </summary>
  private bool HasCreationSqlMetadata(string sql, string tableName)
  {
    using var command = creationConnection.CreateCommand();
    command.CommandText = sql;
    command.Parameters.AddWithValue("@table", tableName);
    return command.ExecuteScalar() != null;
  }

  /// <summary>
  /// Hands the same caller-owned connection out on every request and never closes it.
  /// </summary>
  private sealed class BorrowedSqlConnection(SqlConnection connection) : IExternalConnectionProvider
  {
    public IDbConnection GetConnection() => connection;
  }

  /// <summary>
  /// Runs the backend's index script on the destination; VistaDB also gets the vendor import
  /// indexes.
  /// </summary>
  private static void createIndexes(IMoveConfiguration configuration)
  {
    if (configuration.DataQuerier is AdoNetVistaDBQuerier)
    {
      configuration.DataQuerier.ExecuteNonQueryBatch(
        AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
          Resources.Str_ProjectMoverIndexesVistaDB));
      ProjectUpgradeConverter.EnsureVistaVendorImportIndexes(configuration.DataQuerier);
    }
    else
    {
      configuration.DataQuerier.ExecuteNonQueryBatch(
        AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
          Resources.Str_ProjectMoverIndexesSqlServer));
    }
  }


  /// <summary>
  /// Runs the backend's schema script with the source's identity seeds written in, then lets four
  /// stores add their own tables, telling them whether creation runs on a borrowed connection.
  /// </summary>
  private void createAllTables(IMoveConfiguration configuration,
    Dictionary<string, long> nextIdentityValues)
  {
    notifyProgress(Resources.SR_ProjectMover_createAllTables_CreatingDestinationTables);

    string schema = configuration.DataQuerier is AdoNetVistaDBQuerier
      ? Resources.Str_ProjectMoverNewTablesVistaDB :
      Resources.Str_ProjectMoverNewTablesSqlServer;
    configuration.DataQuerier.ExecuteNonQueryBatch(
      AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
        PreserveDeclaredIdentityValues(schema, nextIdentityValues)));
    // These tables are created before the data copy, so copyAllTablesData finds them in the
    // destination.
    ProjectTrashSchema.EnsureCreated(configuration.DataQuerier, creationConnection != null);
    DuplicateTestCaseDismissalStore.EnsureCreated(configuration.DataQuerier,
      creationConnection != null);
    ProjectLocalFactorStore.EnsureCreated(configuration.DataQuerier, creationConnection != null);
    ProjectLocalSignInPolicy.EnsureCreated(configuration.DataQuerier, creationConnection != null);

    notifyProgress(Resources.SR_ProjectMover_createAllTables_CreationOfDestinationTablesFinished);
  }

  /// <summary>
  /// Adds foreign keys after all data is copied; VistaDB's script gets row-count placeholders
  /// filled in, while SQL Server runs a preparatory script first.
  /// </summary>
  private void createAllForeignKeys(IMoveConfiguration configuration,
    Dictionary<string, long> nextIdentityValues)
  {
    notifyProgress(Resources.SR_ProjectMover_createAllForeignKeys_CreatingDestinationForeignKeys);

    string dataString;
    if (configuration.DataQuerier is AdoNetVistaDBQuerier)
    {
      dataString = Resources.Str_ProjectMoverNewForeignKeysVistaDB;
      dataString = replaceRowCounts(dataString, configuration, nextIdentityValues);
    }
    else
    {
      configuration.DataQuerier.ExecuteNonQueryBatch(
        AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
          Resources.Str_ProjectMoverNewBeforeForeignKeysSqlServer));
      dataString = Resources.Str_ProjectMoverNewForeignKeysSqlServer;
    }

    configuration.DataQuerier.ExecuteNonQueryBatch(
      AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(dataString));

    notifyProgress(Resources.SR_ProjectMover_createAllForeignKeys_CreationOfDestinationForeignKeysFinished);
  }

  /// <summary>
  /// Replaces each {Table.RowCount} placeholder with the larger of MAX(ID) + 1 and the recorded
  /// next identity value; e.g. MAX(ID) 120 and next 150 give 150, while MAX(ID) 200 gives 201.
  /// </summary>
  private static string replaceRowCounts(string sql, IMoveConfiguration configuration,
    Dictionary<string, long> nextIdentityValues)
  {
    var modified = sql;
    var tableNames = configuration.DataQuerier.GetTableNames();
    if (tableNames != null)
    {
      foreach (string thisTableName in tableNames)
      {
        // Matching is ordinal, so the table name's casing must match the script exactly.
        string str1 = @"{" + thisTableName + @".RowCount}";
        if (modified.Contains(str1, StringComparison.Ordinal))
        {
          string str2 = Math.Max(
            ConvertHelper.ToInt32(configuration.DataQuerier.ExecuteValue(
              "SELECT MAX([ID]) FROM [" + thisTableName + ']')) + 1L,
            nextIdentityValues.GetValueOrDefault(thisTableName))
            .ToString(CultureInfo.InvariantCulture);
          modified = modified.Replace(str1, str2);
        }
      }
    }

    return modified;
  }

  /// <summary>
  /// Collects referencing table and constraint name for each foreign key so deleteAllTables can
  /// drop them.
  /// </summary>
  private static ForeignKeyInfos[] getAllForeignKeys(IMoveConfiguration configuration)
  {
    if (configuration.DataQuerier is AdoNetSqlQuerier)
    {
      // SQL Server: joins the compatibility catalog views for each foreign key column pair,
      // ordered by constraint name; a key spanning several columns yields one entry per column.
      var table = configuration.DataQuerier.ExecuteTable(@"SELECT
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
      var allRows = new List<ForeignKeyInfos>();
      if (table != null)
        allRows.AddRange(table.AsEnumerable().Select(
          row => new ForeignKeyInfos
          {
            TableName = DBHelper.ReadFieldString(row["Referencing_Object_name"]),
            ConstraintName = DBHelper.ReadFieldString(row["Constraint_name"])
          }));
      return allRows.ToArray();
    }

    // VistaDB: typeid 7 rows give the constraint name and the referencing object id; each row then
    // costs one more query to resolve that id to a table name, and both names are trimmed.
    var allColumns = configuration.DataQuerier.ExecuteTable(@"SELECT a.name AS Constraint_name,
                    a.foreignReference AS Referencing_Object_ID
                    FROM [database schema] a
                    WHERE (a.typeid = 7) order by a.name");
    var list = new List<ForeignKeyInfos>();
    if (allColumns != null)
      list.AddRange(allColumns.AsEnumerable().Select(
        row => new ForeignKeyInfos
        {
          ConstraintName = DBHelper.ReadFieldString(row["Constraint_name"]).Trim(),
          TableName = DBHelper.ReadFieldString(
              configuration.DataQuerier.ExecuteValue(@"SELECT b.name AS Referencing_Object_name
                                                FROM [database schema] b
                                                WHERE (b.objectid = @ObjectId)",
                configuration.DataQuerier.CreateParameterCollection(
                  configuration.DataQuerier.CreateParameter("@ObjectId", row["Referencing_Object_ID"]))))
            .Trim()
        }));
    return list.ToArray();
  }

  #region Types

  /// <summary>
  /// Represents information about a foreign key.
  /// </summary>
  private class ForeignKeyInfos
  {
    public string TableName { get; set; }
    public string ConstraintName { get; set; }
  }

  #endregion Types
}
