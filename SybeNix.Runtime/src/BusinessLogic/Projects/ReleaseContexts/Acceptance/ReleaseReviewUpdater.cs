/*
 * Adapts the shared ReleaseReviewTransaction to IAdoNetUpdater, so updater-style code reads and
 * saves rows on the transaction's connection. Open turns the query into a command bound to the
 * transaction. It then picks a VistaDB or SQL Server adapter and command builder by the command's
 * runtime type, and fills a new DataSet whose first table backs the row accessors. Update builds
 * only the insert, update and delete commands that the row states need, runs them, and queues the
 * querier for invalidation at transaction completion. Close releases the adapter, its commands and
 * the DataSet, and each Open calls it first.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;

internal sealed class ReleaseReviewUpdater : IAdoNetUpdater
{
  private IAdoNetQuerier querier;
  private ReleaseReviewTransaction transaction;

  public ReleaseReviewUpdater(IAdoNetQuerier querier, ReleaseReviewTransaction transaction)
  {
    this.querier = querier;
    this.transaction = transaction;
  }

  public int UpdateBatchSize
  {
    // Reports 1 while no adapter is open; setting it while closed is ignored.
    get => DataAdapter?.UpdateBatchSize ?? 1;
    set { if (DataAdapter != null) DataAdapter.UpdateBatchSize = value; }
  }

  public DataRow this[int index] => Table?.Rows[index];

  public DataTable Table => DataSet?.Tables.Count > 0 ? DataSet.Tables[0] : null;
  public DataRow Row => HasRow ? Table.Rows[0] : null;
  public bool HasRow => Table?.Rows.Count > 0;
  public DataRowCollection Rows => Table?.Rows;

  public SmartConnectionString ConnectionString { get; set; }
  public DbConnection Connection { get; set; }
  public DbDataAdapter DataAdapter { get; set; }
  public DataSet DataSet { get; set; }
  public DbCommandBuilder CommandBuilder { get; set; }
  public string QuotePrefix => "[";
  public string QuoteSuffix => "]";
  public event QueryErrorOccurredEvent QueryErrorOccurred;

  public void Initialize(DataCacheManager cacheManager, DataCacheInformation cacheInformation) { }

  public void Open(string query) => Open((DataCacheInformation)null, query, null);

  public void Open(string query, IAdoNetParameterCollection parameters) =>
    Open((DataCacheInformation)null, query, parameters);

  public void Open(DataCacheInformation information, string query) =>
    Open(information, query, null);

  public void Open(SmartConnectionString connectionString, string query) =>
    Open(connectionString, query, null);

  public void Open(SmartConnectionString connectionString, string query,
    IAdoNetParameterCollection parameters)
  {
    // The connection string must equal the querier's, since all work runs on the transaction's one
    // connection.
    if (connectionString.ConnectionString != querier.ConnectionString?.ConnectionString)
      throw new InvalidOperationException("An aggregate transaction cannot switch databases.");
    Open((DataCacheInformation)null, query, parameters);
  }

  public void Open(DataCacheInformation information, string query,
    IAdoNetParameterCollection parameters)
  {
    ArgumentException.ThrowIfNullOrWhiteSpace(query);
    // Reopening releases the previous adapter, builder and DataSet before building new ones.
    Close();
    DbCommand operation = transaction.Command(
      ReleaseReviewQuerier.PrepareSql(querier, query));
    if (parameters != null)
      foreach (DbParameter parameter in parameters)
        operation.Parameters.Add(ReleaseReviewQuerier.CloneParameter(operation, parameter));
    Connection = operation.Connection;
    // The provider is chosen by the command's runtime type, which follows the transaction's
    // connection.
    switch (operation)
    {
    case VistaDBCommand:
      DataAdapter = new VistaDBDataAdapter((VistaDBCommand)operation);
      CommandBuilder = new VistaDBCommandBuilder((VistaDBDataAdapter)DataAdapter);
      break;
    case SqlCommand:
      DataAdapter = new SqlDataAdapter((SqlCommand)operation);
      CommandBuilder = new SqlCommandBuilder((SqlDataAdapter)DataAdapter);
      break;
    default:
      throw new NotSupportedException("Unsupported aggregate transaction provider.");
    }
    // Bracket quoting is applied to both builders so generated commands quote names the same way.
    CommandBuilder.QuotePrefix = QuotePrefix;
    CommandBuilder.QuoteSuffix = QuoteSuffix;
    DataSet = new DataSet();
    DataAdapter.Fill(DataSet);
  }

  public DataRow NewRow() => Table?.NewRow();

  public void AddRow(DataRow row)
  {
    if (row != null)
      Table.Rows.Add(row);
  }

  public DataRow AddNewRow()
  {
    DataRow row = NewRow();
    AddRow(row);
    return row;
  }

  public DataRow CheckGetOrAddNewRow() => Row ?? AddNewRow();

  public int Update() => Update(IdentityControl.None, null);

  public int Update(IdentityControl identityControl) => Update(identityControl, null);

  public int Update(string hintTableName) => Update(IdentityControl.None, hintTableName);

  /// <summary>
  /// When id &lt;= 0, the generated identity is written back: an insert that yields 42 sets id to
  /// 42. When id is positive, OutputOnly is used, no identity parameter is added, and id keeps its
  /// value.
  /// </summary>
  public void Update(ref int id, string hintTableName)
  {
    int result = Update(
      id <= 0 ? IdentityControl.None : IdentityControl.OutputOnly,
      hintTableName);
    if (id <= 0)
      id = result;
  }

  public int Update(IdentityControl identityControl, string hintTableName)
  {
    if (DataAdapter == null || DataSet == null || CommandBuilder == null)
      throw new InvalidOperationException("Open the updater before saving.");
    DbParameter ownedIdentity = null;
    // Each command is generated only when some row has the matching state, so a batch of only
    // modified rows never asks the builder for an insert.
    if (Table.Rows.Cast<DataRow>().Any(row => row.RowState == DataRowState.Added))
    {
      DataAdapter.InsertCommand = CloneCommand(CommandBuilder.GetInsertCommand());
      if (identityControl == IdentityControl.None)
      {
        DbCommand insert_command = DataAdapter.InsertCommand;
        // Appends an assignment of the new row's identity to an output parameter. With
        // OutputParameters, the adapter copies the value back into the inserted row.
        insert_command.CommandText += insert_command is VistaDBCommand
          ? " SET @RevisionIdentity = @@identity"
          : " SET @RevisionIdentity = SCOPE_IDENTITY()";
        ownedIdentity = insert_command.CreateParameter();
        ownedIdentity.ParameterName = "@RevisionIdentity";
        ownedIdentity.DbType = DbType.Int32;
        ownedIdentity.Direction = ParameterDirection.Output;
        insert_command.Parameters.Add(ownedIdentity);
        insert_command.UpdatedRowSource = UpdateRowSource.OutputParameters;
      }
    }
    if (Table.Rows.Cast<DataRow>().Any(row => row.RowState == DataRowState.Modified))
      DataAdapter.UpdateCommand = CloneCommand(CommandBuilder.GetUpdateCommand());
    if (Table.Rows.Cast<DataRow>().Any(row => row.RowState == DataRowState.Deleted))
      DataAdapter.DeleteCommand = CloneCommand(CommandBuilder.GetDeleteCommand());
    DbCommand insert = DataAdapter.InsertCommand;
    DbCommand update = DataAdapter.UpdateCommand;
    DbCommand delete = DataAdapter.DeleteCommand;
    // The cloned commands are saved first and put back after the builder is disposed, so the
    // adapter runs exactly these commands. The builder is then null until the next Open.
    CommandBuilder.Dispose();
    CommandBuilder = null;
    DataAdapter.InsertCommand = insert;
    DataAdapter.UpdateCommand = update;
    DataAdapter.DeleteCommand = delete;
    try
    {
      // A failure raises QueryErrorOccurred and rethrows, so the transaction owner still decides
      // about rollback.
      DataAdapter.Update(DataSet);
    }
    catch (Exception error)
    {
      QueryErrorOccurred?.Invoke(this, new QueryErrorOccurredEventArgs(error, 1));
      throw;
    }
    // Caches are invalidated only when the transaction finishes, not right after this update.
    transaction.InvalidateAfterCompletion(querier);
    // Only the identity parameter added above is read; with none, or a null or DBNull value, the
    // result is 0.
    return ownedIdentity?.Value is not null and not DBNull
      ? Convert.ToInt32(ownedIdentity.Value)
      : 0;
  }

  private static DbCommand CloneCommand(DbCommand command)
  {
    // The clone takes each parameter's SourceColumnNullMapping by name from the builder's command.
    DbCommand clone = (DbCommand)((ICloneable)command).Clone();
    // CommandBuilder cannot distinguish NULL parameters used for non-null filters from NULL
    // parameters used for nullable updates. Preserve the builder's non-null contract while
    // explicitly allowing the requested nullable column values.
    foreach (DbParameter parameter in command.Parameters)
      clone.Parameters[parameter.ParameterName].SourceColumnNullMapping =
        parameter.SourceColumnNullMapping;
    return clone;
  }

  /// <summary>
  /// Disposes every adapter command, the adapter and the DataSet; calling it again when already
  /// closed does nothing.
  /// </summary>
  public void Close()
  {
    CommandBuilder?.Dispose();
    CommandBuilder = null;
    DataAdapter?.SelectCommand?.Dispose();
    DataAdapter?.InsertCommand?.Dispose();
    DataAdapter?.UpdateCommand?.Dispose();
    DataAdapter?.DeleteCommand?.Dispose();
    DataAdapter?.Dispose();
    DataAdapter = null;
    DataSet?.Dispose();
    DataSet = null;
    Connection = null;
  }

  public void Dispose() => Close();
}
