/*
 * Reads a query's result into a DataSet and writes the caller's row changes back through a command
 * builder. Open rewrites the SQL through the querier and chooses a connection: the querier's
 * external one when the connection strings match, otherwise a new one it owns. It also enlists the
 * command in that provider's transaction and fills the DataSet. Update writes the first table, may
 * read back the new identity, reports database errors and then invalidates the querier's cache.
 * Open must run before the row methods or Update, and Close releases whatever Open made.
 */
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;

namespace Ralvenor.VoyagerLibrary.Core.Data.Base
{
    /// <summary>
    /// Reads rows with a SELECT into a DataSet, lets the caller change or add rows and writes them
    /// back with commands from a command builder. Writing invalidates the querier's cache for the
    /// updater's cache information (or the hint table).
    /// </summary>
    public abstract class AdoNetBaseUpdater<TCommand, TConnection, TDataAdapter, TParameter> : IAdoNetUpdater
        where TCommand : DbCommand, new()
        where TConnection : DbConnection, new()
        where TDataAdapter : DbDataAdapter, new()
        where TParameter : DbParameter, new()
    {
        private readonly IAdoNetQuerier _querier;
        /// <summary>
        /// Set by Initialize or the cache-information Open overloads and kept across later Opens;
        /// Update prefers it over any hint table.
        /// </summary>
        private DataCacheInformation _cacheInformation;
        /// <summary>
        /// True only when Open created the connection itself, so Close leaves an external
        /// connection, such as a transaction scope's, open for its owner.
        /// </summary>
        private bool _ownsConnection;

        protected AdoNetBaseUpdater(IAdoNetQuerier querier)
        {
            _querier = querier;
            ConnectionString = querier?.ConnectionString;
        }

        /// <summary>
        /// Copied into the adapter at Open, so changing it afterwards does not affect the adapter
        /// already built.
        /// </summary>
        public int UpdateBatchSize { get; set; } = 1;
        public DataRow this[int index] => Table?.Rows[index];
        /// <summary>
        /// Null before Open, after Close, or when the query gave no result set.
        /// </summary>
        public DataTable Table => DataSet?.Tables.Count > 0 ? DataSet.Tables[0] : null;
        public DataRow Row => HasRow ? Table.Rows[0] : null;
        public bool HasRow => Table?.Rows.Count > 0;
        public DataRowCollection Rows => Table?.Rows;
        public SmartConnectionString ConnectionString { get; set; }
        public DbConnection Connection { get; set; }
        public DbDataAdapter DataAdapter { get; set; }
        public DataSet DataSet { get; set; }
        public DbCommandBuilder CommandBuilder { get; set; }
        /// <summary>
        /// Falls back to square brackets when there is no querier.
        /// </summary>
        public string QuotePrefix => _querier?.QuotePrefix ?? "[";
        public string QuoteSuffix => _querier?.QuoteSuffix ?? "]";

        public event QueryErrorOccurredEvent QueryErrorOccurred;

        public void Initialize(DataCacheManager cacheManager, DataCacheInformation cacheInformation)
        {
            _cacheInformation = cacheInformation;
        }

        public void Open(string query) => Open(ConnectionString, query, null);
        public void Open(SmartConnectionString connectionString, string query) => Open(connectionString, query, null);
        public void Open(string spName, IAdoNetParameterCollection spParameters) => Open(ConnectionString, spName, spParameters);

        public void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters)
        {
            _cacheInformation = cacheInformation;
            Open(ConnectionString, spName, spParameters);
        }

        public void Open(DataCacheInformation cacheInformation, string sql)
        {
            _cacheInformation = cacheInformation;
            Open(ConnectionString, sql, null);
        }

        public void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
        {
            // Releases the previous adapter, data and owned connection before building new ones.
            Close();
            // A null argument keeps the current connection string.
            ConnectionString = connectionString ?? ConnectionString;
            // Placeholders are replaced first; the querier's notification may then change e.Sql,
            // which is the text the command runs.
            var e = new ReplaceSpecificSqlEventArgs(_querier != null ? _querier.ReplaceQueryPlaceholders(spName) : spName);
            _querier?.NotifyReplaceSpecificSql(e);

            // Example: inside a transaction scope on the querier's own connection string, this
            // yields the scope's open connection; with a different string, or no provider, it is
            // null and a new connection is made.
            var external = Equals(ConnectionString, _querier?.ConnectionString) ? _querier?.ExternalConnectionProvider?.GetConnection() as TConnection : null;
            _ownsConnection = external == null;
            Connection = external ?? new TConnection { ConnectionString = ConnectionString?.ConnectionString };
            // An external connection may already be open, so only a closed one is opened.
            if (Connection.State != ConnectionState.Open) Connection.Open();

            // The transaction is taken only when the provider holds one for this very connection;
            // otherwise it is null.
            var command = new TCommand
            {
                Connection = Connection,
                CommandText = e.Sql,
                Transaction = (_querier?.ExternalConnectionProvider as IAdoNetTransactionHolder)?.GetTransaction(Connection)
            };
            _querier?.CheckSetCommandTimeout(command);
            if (spParameters != null)
            {
                foreach (DbParameter p in spParameters)
                {
                    // Cloneable parameters are copied, so the caller's objects are not added to
                    // this command's collection.
                    command.Parameters.Add(p is ICloneable c ? (DbParameter)c.Clone() : p);
                }
            }
            var adapter = new TDataAdapter { SelectCommand = command, UpdateBatchSize = UpdateBatchSize };
            DataAdapter = adapter;
            CommandBuilder = CreateCommandBuilder(adapter);
            CommandBuilder.QuotePrefix = QuotePrefix;
            CommandBuilder.QuoteSuffix = QuoteSuffix;
            DataSet = new DataSet();
            adapter.Fill(DataSet);
        }

        /// <summary>
        /// The provider's command builder for the adapter.
        /// </summary>
        protected virtual DbCommandBuilder CreateCommandBuilder(TDataAdapter adapter)
        {
            var builder = DbProviderFactories.GetFactory(Connection).CreateCommandBuilder();
            builder.DataAdapter = adapter;
            return builder;
        }

        public DataRow NewRow() => Table?.NewRow();

        public void AddRow(DataRow row)
        {
            // A null row, as NewRow gives before Open, is ignored.
            if (row != null) Table.Rows.Add(row);
        }

        public DataRow AddNewRow()
        {
            var row = NewRow();
            AddRow(row);
            return row;
        }

        public DataRow CheckGetOrAddNewRow() => Row ?? AddNewRow();

        public int Update() => Update(IdentityControl.Get, null);
        public int Update(IdentityControl identityControl) => Update(identityControl, null);
        public int Update(string hintTableName) => Update(IdentityControl.Get, hintTableName);

        /// <summary>
        /// For a new row (id not positive) the identity the database gave it is passed back in id.
        /// </summary>
        public void Update(ref int id, string hintTableName)
        {
            // Example: id 0 asks for the identity and may overwrite id; id 15 uses DontGet and
            // stays 15.
            var isNew = id <= 0;
            Update(isNew ? IdentityControl.Get : IdentityControl.DontGet, hintTableName);
            if (isNew && _lastIdentity.HasValue) id = _lastIdentity.Value;
        }

        private int? _lastIdentity;

        /// <summary>
        /// Writes the changed rows and gives the number of rows written.
        /// </summary>
        public int Update(IdentityControl identityControl, string hintTableName)
        {
            if (DataAdapter == null || DataSet == null || CommandBuilder == null)
                throw new InvalidOperationException("Open the updater before updating.");
            // Cleared so an identity from an earlier Update is never reported again.
            _lastIdentity = null;
            // Checked before writing, because the adapter accepts changes during Update by default
            // and added rows then become Unchanged.
            var hasAdded = Table.Rows.Cast<DataRow>().Any(r => r.RowState == DataRowState.Added);
            int count;
            try
            {
                count = DataAdapter.Update(DataSet.Tables[0]);
                if (hasAdded && identityControl == IdentityControl.Get)
                {
                    // Runs on the same connection and transaction as the write, so it sees the
                    // identity from that session.
                    using var command = new TCommand
                    {
                        Connection = Connection,
                        CommandText = "SELECT @@IDENTITY",
                        Transaction = DataAdapter.SelectCommand?.Transaction
                    };
                    var identity = command.ExecuteScalar();
                    // A DBNull result means no identity was produced, and _lastIdentity then stays
                    // null.
                    if (identity != null && identity is not DBNull) _lastIdentity = Convert.ToInt32(identity);
                }
            }
            catch (DbException x)
            {
                var args = new QueryErrorOccurredEventArgs(x, 0);
                QueryErrorOccurred?.Invoke(this, args);
                _querier?.NotifyQueryErrorOccured(args);
                // The error is rethrown unless a handler chose IgnoreError; an ignored error
                // counts as zero rows and still reaches the cache invalidation.
                if (args.ContinueMode != ErrorContinueMode.IgnoreError) throw;
                count = 0;
            }
            // The hint table is used only when no cache information was set; with neither, null is
            // passed.
            _querier?.InvalidateData(_cacheInformation ??
                                     (string.IsNullOrEmpty(hintTableName) ? null : new DataCacheInformation(hintTableName)));
            return count;
        }

        public void Close()
        {
            CommandBuilder?.Dispose();
            CommandBuilder = null;
            DataAdapter?.SelectCommand?.Dispose();
            DataAdapter?.Dispose();
            DataAdapter = null;
            DataSet?.Dispose();
            DataSet = null;
            // A borrowed connection is only dropped from this updater, never disposed.
            if (_ownsConnection) Connection?.Dispose();
            Connection = null;
        }

        public void Dispose() => Close();
    }
}
