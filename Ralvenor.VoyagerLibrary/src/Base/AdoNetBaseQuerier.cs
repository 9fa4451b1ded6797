/*
 * Runs SQL text or stored procedures through one generic ADO.NET path, with the provider's
 * command, connection, adapter and parameter types supplied as type arguments. Every public
 * overload funnels into table (cached or filled DataTable), ExecuteScalar or ExecuteNonQuery. Each
 * of these goes through withConnection, which picks an external or a freshly opened connection,
 * and then run, which builds the command, applies the SQL rewrites, attaches the provider's
 * transaction and parameter copies, and loops on errors as the error handler decides. The query
 * counters are shared across all these calls, and each non-query invalidates the cache only after
 * its command has run. Subclasses supply quoting, date formatting, placeholder replacement and
 * most schema operations.
 */
using System.Data;
using System.Data.Common;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Logging;

namespace Ralvenor.VoyagerLibrary.Core.Data.Base
{
    /// <summary>
    /// The provider-neutral part of a querier: every Execute overload comes down to one command
    /// run on a connection of ConnectionString (or of the ExternalConnectionProvider), with the
    /// placeholders and ReplaceSpecificSql applied, tables cached in CacheManager by their
    /// DataCacheInformation, and non-queries invalidating the cache and raising
    /// DatabaseDataModified. Errors go to QueryErrorOccurred, whose handler may retry or ignore.
    /// </summary>
    public abstract class AdoNetBaseQuerier<TCommand, TConnection, TDataAdapter, TParameter> : IAdoNetQuerier
        where TCommand : DbCommand, new()
        where TConnection : DbConnection, new()
        where TDataAdapter : DbDataAdapter, new()
        where TParameter : DbParameter, new()
    {
        public object Tag { get; set; }
        /// <summary>
        /// The three counters are raised in two places. table counts cache hits, and run counts
        /// each database attempt, including each retry. So Performed equals FromCache plus
        /// FromDatabase unless a caller sets them directly.
        /// </summary>
        public int NumberOfPerformedQueries { get; set; }
        public int NumberOfQueriesFromCache { get; set; }
        public int NumberOfQueriesFromDatabase { get; set; }
        public DataCacheManager CacheManager { get; set; }
        public abstract string QuotePrefix { get; }
        public abstract string QuoteSuffix { get; }
        public SmartConnectionString ConnectionString { get; set; }
        public int CommandTimeoutSeconds { get; set; }
        /// <summary>
        /// Abstract, so each provider subclass decides which object it hands out for locking.
        /// </summary>
        public abstract object LockObject { get; }
        /// <summary>
        /// When set, withConnection and GetConnection prefer its connection over ConnectionString.
        /// If it also implements IAdoNetTransactionHolder, run enlists every command in its
        /// transaction.
        /// </summary>
        public IExternalConnectionProvider ExternalConnectionProvider { get; set; }

        /// <summary>
        /// Called after the querier disposed a connection it opened itself.
        /// </summary>
        protected virtual Action<TConnection> AfterConnectionDispose => null;

        /// <summary>
        /// Raised from run's catch block. The handler's ContinueMode on the args decides between
        /// returning default, running the command again, or rethrowing.
        /// </summary>
        public event QueryErrorOccurredEvent QueryErrorOccurred;
        /// <summary>
        /// Raised once per run call, before the retry loop. A handler may replace e.Sql, and the
        /// command is built from that replaced text, so retries reuse the same rewritten SQL.
        /// </summary>
        public event EventHandler<ReplaceSpecificSqlEventArgs> ReplaceSpecificSql;
        /// <summary>
        /// Event args with null names mean every cached object was affected. Otherwise they carry
        /// the related object names that were invalidated.
        /// </summary>
        public event EventHandler<DatabaseDataModifiedEventArgs> DatabaseDataModified;

        /// <summary>
        /// Copies the counters at call time, so later queries do not change the returned object.
        /// </summary>
        public IAdoNetStatisticInformation GetStatisticInformation() =>
            new StatisticInformation(NumberOfPerformedQueries, NumberOfQueriesFromCache, NumberOfQueriesFromDatabase);

        public void Initialize(DataCacheManager cacheManager) => CacheManager = cacheManager;

        public abstract IAdoNetUpdater CreateUpdater();

        public virtual IAdoNetTransactionScope CreateTransactionScope() => new TransactionScope(this);

        private sealed class TransactionScope(IAdoNetQuerier querier) : AdoNetBaseTransactionScope<TConnection>(querier);
        public abstract IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters);

        /// <summary>
        /// A null value becomes DBNull.Value, the marker ADO.NET uses to send SQL NULL.
        /// </summary>
        public virtual DbParameter CreateParameter(string name, object value) =>
            new TParameter { ParameterName = name, Value = value ?? DBNull.Value };

        /// <summary>
        /// mustClose tells the caller whether it owns the connection. An external connection is
        /// left to its provider (false). A connection opened from ConnectionString must be closed
        /// by the caller (true).
        /// </summary>
        public IDbConnection GetConnection(out bool mustClose)
        {
            var external = ExternalConnectionProvider?.GetConnection();
            if (external != null)
            {
                mustClose = false;
                // An external connection may be handed over closed, so it is opened before use.
                if (external.State != ConnectionState.Open) external.Open();
                return external;
            }
            mustClose = true;
            return openConnection(ConnectionString);
        }

        public void InvalidateData()
        {
            // Without a cache manager only the event fires. The manager's invalidation result is
            // passed on to CheckCallNotifications.
            CacheManager?.InvalidateData().CheckCallNotifications();
            DatabaseDataModified?.Invoke(this, new DatabaseDataModifiedEventArgs(null));
        }

        public void InvalidateData(DataCacheInformation dataCacheInformation)
        {
            // A null info, or one without related names, cannot narrow the invalidation, so it
            // falls back to clearing everything.
            var names = dataCacheInformation?.RelatedObjectNames;
            if (names == null || names.Count <= 0)
            {
                InvalidateData();
                return;
            }
            CacheManager?.InvalidateData(names).CheckCallNotifications();
            DatabaseDataModified?.Invoke(this, new DatabaseDataModifiedEventArgs(names));
        }

        #region ExecuteTable
        // The overloads without options pass Default, which is DontNullEmptyResults: no rows give an
        // empty table, as the callers' Rows.Count checks expect.
        public DataTable ExecuteTable(string sql, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(null, sql, null, 0, 0, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(string sql, AdoNetExecuteOption executeOptions) => table(null, sql, null, 0, 0, executeOptions, null);
        public DataTable ExecuteTable(string sql, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(null, sql, null, startIndex, maxCount, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(string sql, int startIndex, int maxCount, AdoNetExecuteOption executeOptions) => table(null, sql, null, startIndex, maxCount, executeOptions, null);
        public DataTable ExecuteTable(string sql, int startIndex, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(null, sql, null, startIndex, 0, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(string sql, int startIndex, AdoNetExecuteOption executeOptions) => table(null, sql, null, startIndex, 0, executeOptions, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(connectionString, sql, null, 0, 0, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, AdoNetExecuteOption executeOptions) => table(connectionString, sql, null, 0, 0, executeOptions, null);
        public DataTable ExecuteTable(string sql, DataCacheInformation dataCacheInformation) => table(null, sql, null, 0, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(string sql) => table(null, sql, null, 0, 0, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(string sql, int startIndex, int maxCount, DataCacheInformation dataCacheInformation) => table(null, sql, null, startIndex, maxCount, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(string sql, int startIndex, int maxCount) => table(null, sql, null, startIndex, maxCount, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(string sql, int startIndex, DataCacheInformation dataCacheInformation) => table(null, sql, null, startIndex, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(string sql, int startIndex) => table(null, sql, null, startIndex, 0, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation) => table(connectionString, sql, null, 0, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql) => table(connectionString, sql, null, 0, 0, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, int maxCount, DataCacheInformation dataCacheInformation) => table(connectionString, sql, null, startIndex, maxCount, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(connectionString, sql, null, startIndex, maxCount, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, int maxCount) => table(connectionString, sql, null, startIndex, maxCount, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, DataCacheInformation dataCacheInformation) => table(connectionString, sql, null, startIndex, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        /// <summary>
        /// The stored-procedure overloads take the same route as the SQL ones. run decides the
        /// command type from the text itself, so spName may also hold SQL text.
        /// </summary>
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation) => table(null, spName, spParameters, 0, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters) => table(null, spName, spParameters, 0, 0, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, DataCacheInformation dataCacheInformation) => table(null, spName, spParameters, startIndex, maxCount, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount) => table(null, spName, spParameters, startIndex, maxCount, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, DataCacheInformation dataCacheInformation) => table(null, spName, spParameters, startIndex, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex) => table(null, spName, spParameters, startIndex, 0, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation) => table(connectionString, spName, spParameters, 0, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters) => table(connectionString, spName, spParameters, 0, 0, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(null, spName, spParameters, 0, 0, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions) => table(null, spName, spParameters, 0, 0, executeOptions, null);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(null, spName, spParameters, startIndex, maxCount, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, AdoNetExecuteOption executeOptions) => table(null, spName, spParameters, startIndex, maxCount, executeOptions, null);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(null, spName, spParameters, startIndex, 0, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, AdoNetExecuteOption executeOptions) => table(null, spName, spParameters, startIndex, 0, executeOptions, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(connectionString, spName, spParameters, 0, 0, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions) => table(connectionString, spName, spParameters, 0, 0, executeOptions, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, DataCacheInformation dataCacheInformation) => table(connectionString, spName, spParameters, startIndex, maxCount, AdoNetExecuteOption.Default, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation) => table(connectionString, spName, spParameters, startIndex, maxCount, executeOptions, dataCacheInformation);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount) => table(connectionString, spName, spParameters, startIndex, maxCount, AdoNetExecuteOption.Default, null);
        public DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, DataCacheInformation dataCacheInformation) => table(connectionString, spName, spParameters, startIndex, 0, AdoNetExecuteOption.Default, dataCacheInformation);
        /// <summary>
        /// Runs straight on the caller's connection, which is neither opened here from a string nor
        /// disposed. No cache lookup happens, and the table is not passed through emptyToNull, so
        /// no rows give an empty table.
        /// </summary>
        public DataTable ExecuteTable(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation) => run(connection, spName, spParameters, c => fill(c, 0, 0, AdoNetExecuteOption.Default));
        public DataTable ExecuteTable(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters) => ExecuteTable(connection, spName, spParameters, null);
        public DataTable ExecuteTable(IDbConnection connection, string spName, DataCacheInformation dataCacheInformation) => ExecuteTable(connection, spName, null, dataCacheInformation);
        public DataTable ExecuteTable(IDbConnection connection, string spName) => ExecuteTable(connection, spName, null, null);
        #endregion

        #region ExecuteRow, ExecuteValue
        /// <summary>
        /// All ExecuteRow overloads end in the four-argument version below.
        /// </summary>
        public DataRow ExecuteRow(string sql, DataCacheInformation dataCacheInformation) => ExecuteRow(null, sql, null, dataCacheInformation);
        public DataRow ExecuteRow(string sql) => ExecuteRow(null, sql, null, null);
        public DataRow ExecuteRow(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation) => ExecuteRow(connectionString, sql, null, dataCacheInformation);
        public DataRow ExecuteRow(SmartConnectionString connectionString, string sql) => ExecuteRow(connectionString, sql, null, null);
        public DataRow ExecuteRow(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation) => ExecuteRow(null, spName, spParameters, dataCacheInformation);
        public DataRow ExecuteRow(string spName, IAdoNetParameterCollection spParameters) => ExecuteRow(null, spName, spParameters, null);
        public DataRow ExecuteRow(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters) => ExecuteRow(connectionString, spName, spParameters, null);

        /// <summary>
        /// The first row of the result, or null when there is none.
        /// </summary>
        public DataRow ExecuteRow(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation)
        {
            // Asks for at most one row (startIndex 0, maxCount 1). None lets an empty result come
            // back as null, which the null-conditional check below turns into a null row.
            var t = table(connectionString, spName, spParameters, 0, 1, AdoNetExecuteOption.None, dataCacheInformation);
            return t?.Rows.Count > 0 ? t.Rows[0] : null;
        }

        public object ExecuteValue(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation) => ExecuteValue(connectionString, sql, null, dataCacheInformation);
        public object ExecuteValue(string sql, DataCacheInformation dataCacheInformation) => ExecuteValue(null, sql, null, dataCacheInformation);
        public object ExecuteValue(string sql) => ExecuteValue(null, sql, null, null);
        public object ExecuteValue(SmartConnectionString connectionString, string sql) => ExecuteValue(connectionString, sql, null, null);
        public object ExecuteValue(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation) => ExecuteValue(null, spName, spParameters, dataCacheInformation);
        public object ExecuteValue(string spName, IAdoNetParameterCollection spParameters) => ExecuteValue(null, spName, spParameters, null);
        public object ExecuteValue(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters) => ExecuteValue(connectionString, spName, spParameters, null);

        // The scope has made itself this querier's connection provider, so the command runs on its
        // connection and in its transaction.
        public object ExecuteValue(IAdoNetTransactionScope scope, string sql, DataCacheInformation dataCacheInformation) => ExecuteValue(sql, dataCacheInformation);

        /// <summary>
        /// The first column of the first row (DBNull for a NULL value), or null when there is no
        /// row.
        /// </summary>
        public object ExecuteValue(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation)
        {
            // With caching, the value is fetched as a one-row table so that it can be stored and
            // found again under the same cache key.
            if (wantsCache(dataCacheInformation))
            {
                var t = table(connectionString, spName, spParameters, 0, 1, AdoNetExecuteOption.None, dataCacheInformation);
                // An empty table has already become null through the None option, and a table with
                // no columns also yields null.
                return t?.Rows.Count > 0 && t.Columns.Count > 0 ? t.Rows[0][0] : null;
            }
            // Without caching, ExecuteScalar is used, which gives null when there is no row.
            return run(connectionString, spName, spParameters, c => c.ExecuteScalar());
        }
        #endregion

        #region ExecuteNonQuery
        /// <summary>
        /// The cast picks the SmartConnectionString overload; a bare null would also fit the
        /// IDbConnection overload and make the call ambiguous.
        /// </summary>
        public void ExecuteNonQuery(string sql, DataCacheInformation dataCacheInformation) => ExecuteNonQuery((SmartConnectionString)null, sql, null, dataCacheInformation);
        public void ExecuteNonQuery(string sql) => ExecuteNonQuery((SmartConnectionString)null, sql, null, null);
        public void ExecuteNonQuery(SmartConnectionString connectionString, string sql) => ExecuteNonQuery(connectionString, sql, null, null);
        public void ExecuteNonQuery(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation) => ExecuteNonQuery(connectionString, sql, null, dataCacheInformation);
        public void ExecuteNonQuery(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation) => ExecuteNonQuery((SmartConnectionString)null, spName, spParameters, dataCacheInformation);
        public void ExecuteNonQuery(string spName, IAdoNetParameterCollection spParameters) => ExecuteNonQuery((SmartConnectionString)null, spName, spParameters, null);
        public void ExecuteNonQuery(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters) => ExecuteNonQuery(connectionString, spName, spParameters, null);
        public void ExecuteNonQuery(IAdoNetTransactionScope scope, string sql, DataCacheInformation dataCacheInformation) => ExecuteNonQuery(sql, dataCacheInformation);

        public void ExecuteNonQuery(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation)
        {
            // If run throws, the cache is not invalidated. If the error handler chose IgnoreError,
            // run returns normally and invalidation still happens.
            run(connectionString, spName, spParameters, c => c.ExecuteNonQuery());
            // Without related object names nothing tells which cached tables are stale, so the
            // whole cache goes.
            InvalidateData(dataCacheInformation);
        }

        /// <summary>
        /// Same as the overload above, but on the caller's connection, which stays open and is
        /// owned by the caller.
        /// </summary>
        public void ExecuteNonQuery(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation)
        {
            run(connection, spName, spParameters, c => c.ExecuteNonQuery());
            InvalidateData(dataCacheInformation);
        }

        public void ExecuteNonQuery(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters) => ExecuteNonQuery(connection, spName, spParameters, null);
        public void ExecuteNonQuery(IDbConnection connection, string spName, DataCacheInformation dataCacheInformation) => ExecuteNonQuery(connection, spName, null, dataCacheInformation);
        public void ExecuteNonQuery(IDbConnection connection, string spName) => ExecuteNonQuery(connection, spName, null, null);

        public void ExecuteNonQueryBatch(string[] sqlQueries) => ExecuteNonQueryBatch(null, sqlQueries, null);
        public void ExecuteNonQueryBatch(SmartConnectionString connectionString, string[] sqlQueries) => ExecuteNonQueryBatch(connectionString, sqlQueries, null);
        public void ExecuteNonQueryBatch(string[] sqlQueries, DataCacheInformation dataCacheInformation) => ExecuteNonQueryBatch(null, sqlQueries, dataCacheInformation);

        /// <summary>
        /// Runs the statements one after the other on one connection.
        /// </summary>
        public void ExecuteNonQueryBatch(SmartConnectionString connectionString, string[] sqlQueries, DataCacheInformation cacheItemInfo)
        {
            // A null or empty batch returns before any connection is opened and leaves the cache
            // untouched.
            if (sqlQueries == null || sqlQueries.Length <= 0) return;
            // All statements share one connection. Each one still gets its own run call, so each
            // has its own SQL rewriting and its own error and retry handling.
            withConnection(connectionString, connection =>
            {
                // Blank entries, such as those left by splitting a script, are skipped rather than
                // sent.
                foreach (var sql in sqlQueries.Where(q => !string.IsNullOrWhiteSpace(q)))
                {
                    run(connection, sql, null, c => c.ExecuteNonQuery());
                }
                // withConnection needs a result; the value is never used.
                return 0;
            });
            // The cache is invalidated once, after the whole batch, rather than per statement.
            InvalidateData(cacheItemInfo);
        }
        #endregion

        #region Schema
        public string DumpSchemaInformation() => DumpSchemaInformation(ConnectionString);

        /// <summary>
        /// One line per table, listing its columns with their types.
        /// </summary>
        public string DumpSchemaInformation(SmartConnectionString connectionString)
        {
            var sb = new StringBuilder();
            // A null name list is treated as no tables. The output has the form "Users: Id
            // (Int32), Name (String)".
            foreach (var tableName in GetTableNames(connectionString) ?? [])
            {
                var columns = GetTableSchema(connectionString, tableName);
                sb.AppendLine(tableName + ": " + string.Join(", ",
                    columns.Cast<DataColumn>().Select(c => c.ColumnName + " (" + c.DataType.Name + ")")));
            }
            return sb.ToString();
        }

        public DataColumnCollection GetTableSchema(string tableName) => GetTableSchema(ConnectionString, tableName);

        public DataColumnCollection GetTableSchema(SmartConnectionString connectionString, string tableName)
        {
            // For example, "[Users]" with brackets as quote characters gives "SELECT * FROM
            // [Users] WHERE 1=0". That query returns no rows, only the column layout. Trimming
            // first keeps a name that is already quoted from being quoted twice.
            var sql = "SELECT * FROM " + QuotePrefix + TrimQuotes(tableName) + QuoteSuffix + " WHERE 1=0";
            return run(connectionString, sql, null, c =>
            {
                using var adapter = new TDataAdapter { SelectCommand = c };
                var t = new DataTable(TrimQuotes(tableName));
                // FillSchema with SchemaType.Source takes the column names and types from the data
                // source without loading rows.
                adapter.FillSchema(t, SchemaType.Source);
                return t.Columns;
            });
        }

        public bool ContainsTableColumn(string tableName, string columnName) => ContainsTableColumn(ConnectionString, tableName, columnName);

        /// <summary>
        /// The table check runs first, so a missing table short-circuits to false instead of
        /// running a SELECT against it.
        /// </summary>
        public virtual bool ContainsTableColumn(SmartConnectionString connectionString, string tableName, string columnName) =>
            ContainsTable(connectionString, tableName) && GetTableSchema(connectionString, tableName).Contains(TrimQuotes(columnName));

        public void DropTableColumn(string tableName, string columnName) => DropTableColumn(ConnectionString, tableName, columnName);
        public void DropIndex(string tableName, string indexName) => DropIndex(ConnectionString, tableName, indexName);
        public void DropConstraint(string tableName, string constraintName) => DropConstraint(ConnectionString, tableName, constraintName);
        public void DropAllTableConstraints(string tableName) => DropAllTableConstraints(ConnectionString, tableName);
        public bool ContainsTable(string tableName) => ContainsTable(ConnectionString, tableName);

        public virtual bool ContainsTable(SmartConnectionString connectionString, string tableName)
        {
            var name = TrimQuotes(tableName);
            // Compares case-insensitively and ordinally. A null list from GetTableNames gives
            // false.
            return GetTableNames(connectionString)?.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) == true;
        }

        public bool ContainsConstraint(string tableName, string constraintName) => ContainsConstraint(ConnectionString, tableName, constraintName);
        public bool ContainsIndex(string tableName, string indexName) => ContainsIndex(ConnectionString, tableName, indexName);
        public string[] GetTableNames() => GetTableNames(ConnectionString);
        public string[] GetViewNames() => GetViewNames(ConnectionString);

        /// <summary>
        /// Reads TABLE_NAME from the provider's "Views" schema collection. If the collection has no
        /// such column, the result is an empty array.
        /// </summary>
        public virtual string[] GetViewNames(SmartConnectionString connectionString) =>
            withConnection(connectionString, c => readSchemaColumn(c.GetSchema("Views"), "TABLE_NAME").ToArray());

        public SchemaIndexInfo[] GetIndexInfos() => GetIndexInfos(ConnectionString);

        public virtual SchemaIndexInfo[] GetIndexInfos(SmartConnectionString connectionString) =>
            withConnection(connectionString, c => c.GetSchema("Indexes").Rows.Cast<DataRow>()
                .Select(r => new SchemaIndexInfo(field(r, "TABLE_CATALOG"), field(r, "TABLE_SCHEMA"),
                    field(r, "INDEX_NAME") ?? field(r, "CONSTRAINT_NAME"), SchemaIndexType.Other, field(r, "TABLE_NAME")))
                .ToArray());

        public abstract string[] GetTableNames(SmartConnectionString connectionString);
        public abstract void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName);
        public abstract void DropIndex(SmartConnectionString connectionString, string tableName, string indexName);
        public abstract void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName);
        public abstract bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName);
        public abstract void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName);
        public abstract bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName);
        public abstract void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName);
        public abstract void DropAllTableConstraints(SmartConnectionString connectionString, string tableName);
        public abstract bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName);
        public abstract bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName);
        #endregion

        public void CheckSetCommandTimeout(DbCommand command)
        {
            // A timeout of zero or less leaves the command's provider default in place.
            if (command != null && CommandTimeoutSeconds > 0) command.CommandTimeout = CommandTimeoutSeconds;
        }

        /// <summary>
        /// The connection string is not used; both overloads just apply ReplaceQueryPlaceholders.
        /// </summary>
        public string ReplaceQueryBoolean(SmartConnectionString connectionString, string sql) => ReplaceQueryPlaceholders(sql);
        public string ReplaceQueryBoolean(string sql) => ReplaceQueryPlaceholders(sql);

        public abstract string FormatDateAndTime(DateTime dateToFormat);
        public abstract string FormatDateOnly(DateTime dateToFormat);
        public abstract string FormatTimeOnly(DateTime dateToFormat);
        public abstract string ReplaceQueryPlaceholders(string sql);

        public void NotifyReplaceSpecificSql(ReplaceSpecificSqlEventArgs eventArgs) => ReplaceSpecificSql?.Invoke(this, eventArgs);
        public void NotifyQueryErrorOccured(QueryErrorOccurredEventArgs args) => QueryErrorOccurred?.Invoke(this, args);

        /// <summary>
        /// Splits a script into its statements at the lines that hold only "GO".
        /// </summary>
        public static string[] SplitSqlStatementsOnGO(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql)) return [];
            // Multiline makes ^ and $ match at each line, and IgnoreCase also accepts "go".
            // "CREATE A\nGO\nCREATE B" gives ["CREATE A", "CREATE B"]. A line like "GO 5" is not a
            // separator, and blank pieces are dropped.
            return System.Text.RegularExpressions.Regex.Split(sql, @"^\s*GO\s*$",
                    System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                .Where(statement => !string.IsNullOrWhiteSpace(statement)).Select(statement => statement.Trim()).ToArray();
        }

        /// <summary>
        /// Strips the querier's quote characters around a name, so "[Users]" gives "Users".
        /// </summary>
        protected string TrimQuotes(string name)
        {
            // Surrounding blanks are removed first, so " [Users] " is unwrapped like "[Users]".
            // Null or empty input is returned as it is.
            name = name?.Trim();
            if (string.IsNullOrEmpty(name)) return name;
            // Each side is stripped independently, so "[Users" gives "Users". Inner quote
            // characters are left alone.
            if (name.StartsWith(QuotePrefix, StringComparison.Ordinal)) name = name.Substring(QuotePrefix.Length);
            if (name.EndsWith(QuoteSuffix, StringComparison.Ordinal)) name = name.Substring(0, name.Length - QuoteSuffix.Length);
            return name;
        }

        #region Implementation
        /// <summary>
        /// The central read path: builds a cache key, serves a hit from the cache, or fills a table
        /// through run and stores it.
        /// </summary>
        private DataTable table(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters,
            int startIndex, int maxCount, AdoNetExecuteOption options, DataCacheInformation dataCacheInformation)
        {
            // A null connection string keys as ConnectionString, so explicit and implicit use of
            // the default connection share cache entries.
            var cacheKey = wantsCache(dataCacheInformation)
                ? cacheKeyOf(connectionString ?? ConnectionString, sql, parameters, startIndex, maxCount, options)
                : null;
            if (cacheKey != null && CacheManager.GetDataTable(out DataTable cached, cacheKey))
            {
                // A cache hit counts as a performed query without touching the database.
                NumberOfPerformedQueries++;
                NumberOfQueriesFromCache++;
                // The cached table is stored before null-conversion. Its options are part of the
                // key, so a hit applies the same rule as the call that filled it.
                return emptyToNull(cached, options);
            }
            // result is null when the error handler chose IgnoreError, and then nothing is cached.
            var result = run(connectionString, sql, parameters, c => fill(c, startIndex, maxCount, options));
            if (cacheKey != null && result != null)
            {
                // Stored under the related object names, so InvalidateData with those names can
                // later drop this entry.
                CacheManager.SetDataTable(cacheKey, result, dataCacheInformation.RelatedObjectNames);
            }
            return emptyToNull(result, options);
        }

        /// <summary>
        /// Unless DontNullEmptyResults is set, an empty result comes back as null.
        /// </summary>
        private static DataTable emptyToNull(DataTable t, AdoNetExecuteOption options) =>
            t == null || (t.Rows.Count <= 0 && (options & AdoNetExecuteOption.DontNullEmptyResults) == 0) ? null : t;

        /// <summary>
        /// Caching needs a manager that is set and not disposed, and the manager itself must agree
        /// for this DataCacheInformation.
        /// </summary>
        private bool wantsCache(DataCacheInformation dataCacheInformation) =>
            CacheManager != null && !CacheManager.IsDisposed && CacheManager.CheckWantCache(dataCacheInformation);

        private static string cacheKeyOf(SmartConnectionString cs, string sql, IAdoNetParameterCollection parameters,
            int startIndex, int maxCount, AdoNetExecuteOption options)
        {
            // The key joins connection string, SQL, paging and the options' integer value with
            // newlines. Any difference in these makes a separate cache entry.
            var sb = new StringBuilder().Append(cs?.ConnectionString).Append('\n').Append(sql)
                .Append('\n').Append(startIndex).Append('/').Append(maxCount).Append('/').Append((int)options);
            if (parameters != null)
            {
                foreach (DbParameter p in parameters)
                {
                    // A parameter @id with value 5 adds "\n@id=5". Byte arrays go in as Base64 so
                    // that different contents give different keys rather than the same type name.
                    sb.Append('\n').Append(p.ParameterName).Append('=').Append(p.Value is byte[] b ? Convert.ToBase64String(b) : p.Value);
                }
            }
            return sb.ToString();
        }

        private DataTable fill(TCommand command, int startIndex, int maxCount, AdoNetExecuteOption options)
        {
            using var adapter = new TDataAdapter { SelectCommand = command };
            // Set per call from the option flag, because each fill uses a new adapter.
            adapter.ReturnProviderSpecificTypes = (options & AdoNetExecuteOption.ReturnProviderSpecificTypes) != 0;
            var t = new DataTable();
            // Paging uses Fill(startRecord, maxRecords). startIndex 20 and maxCount 10 load result
            // rows 20 to 29 (zero-based). With maxCount 0, ADO.NET loads from startIndex to the
            // end. With both at 0, the whole result is loaded.
            if (startIndex > 0 || maxCount > 0)
                adapter.Fill(startIndex, maxCount, t);
            else
                adapter.Fill(t);
            return t;
        }

        private TConnection openConnection(SmartConnectionString connectionString)
        {
            var cs = connectionString?.ConnectionString;
            // A null or blank connection string fails before any connection object is created.
            if (string.IsNullOrWhiteSpace(cs)) throw new ArgumentNullException(nameof(connectionString));
            var connection = new TConnection { ConnectionString = cs };
            try
            {
                // If Open throws, the connection is disposed before the exception goes on, so a
                // failed open does not leave an object behind.
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        /// <summary>
        /// Runs on a connection of the given string, or on the external provider's connection when
        /// no string is given and a provider is set; a connection opened here is disposed here.
        /// </summary>
        private T withConnection<T>(SmartConnectionString connectionString, Func<TConnection, T> action)
        {
            // The external connection is considered only for the querier's own database, meaning
            // no string or one equal to ConnectionString. Any other string always gets a new
            // connection.
            if (SmartConnectionString.IsNullOrEmpty(connectionString) || connectionString.Equals(ConnectionString))
            {
                var external = ExternalConnectionProvider?.GetConnection();
                // If the provider returns nothing, or a connection of another type, the code falls
                // through and opens its own connection.
                if (external is TConnection ec)
                {
                    if (ec.State != ConnectionState.Open) ec.Open();
                    // The external connection is not disposed here; its provider keeps ownership.
                    return action(ec);
                }
            }
            var connection = openConnection(SmartConnectionString.IsNullOrEmpty(connectionString) ? ConnectionString : connectionString);
            try
            {
                return action(connection);
            }
            finally
            {
                // The hook runs after disposal, so it receives a connection that can no longer be
                // used for commands.
                connection.Dispose();
                AfterConnectionDispose?.Invoke(connection);
            }
        }

        /// <summary>
        /// Chooses the connection, then runs the command on it inside that same connection's
        /// lifetime.
        /// </summary>
        private T run<T>(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, Func<TCommand, T> action) =>
            withConnection(connectionString, connection => run(connection, sql, parameters, action));

        private T run<T>(IDbConnection connection, string sql, IAdoNetParameterCollection parameters, Func<TCommand, T> action)
        {
            // Opens the connection if needed, since the IDbConnection overloads accept caller
            // connections in any state.
            if (connection.State != ConnectionState.Open) connection.Open();
            // Placeholders are replaced first, and then ReplaceSpecificSql handlers see and may
            // rewrite the result.
            var e = new ReplaceSpecificSqlEventArgs(ReplaceQueryPlaceholders(sql));
            NotifyReplaceSpecificSql(e);
            // Counts the failed attempts so far. The first failure reports 0, and each retry
            // raises it by one.
            var retryCount = 0;
            while (true)
            {
                // A new command is built on every pass, so a retry starts from a fresh command.
                // The using disposes the previous one when the loop continues.
                using var command = new TCommand
                {
                    Connection = (DbConnection)connection,
                    CommandText = e.Sql,
                    // A bare name is a stored procedure; anything with blanks is SQL text.
                    CommandType = e.Sql != null && !e.Sql.Trim().Any(char.IsWhiteSpace)
                        ? CommandType.StoredProcedure
                        : CommandType.Text,
                    Transaction = (ExternalConnectionProvider as IAdoNetTransactionHolder)?.GetTransaction(connection)
                };
                // Applied before execution, so a positive CommandTimeoutSeconds covers every
                // command this querier runs.
                CheckSetCommandTimeout(command);
                if (parameters != null)
                {
                    foreach (DbParameter p in parameters)
                    {
                        // A parameter belongs to one command at a time, so each run gets a copy.
                        var copy = p is ICloneable cloneable ? (DbParameter)cloneable.Clone() : p;
                        command.Parameters.Add(copy);
                    }
                }
                try
                {
                    // Counted before the action, so failed attempts and retries also count as
                    // database queries.
                    NumberOfPerformedQueries++;
                    NumberOfQueriesFromDatabase++;
                    return action(command);
                }
                catch (Exception x) when (x is DbException or InvalidOperationException)
                {
                    DataTrace.QueryFailed(e.Sql, x);
                    var args = new QueryErrorOccurredEventArgs(x, retryCount++);
                    NotifyQueryErrorOccured(args);
                    switch (args.ContinueMode)
                    {
                        case ErrorContinueMode.IgnoreError:
                            // The error is swallowed and the caller gets null, or 0 for value
                            // types.
                            return default;
                        case ErrorContinueMode.Retry:
                            // continue runs the finally block, disposes the command and builds a
                            // new one with the same e.Sql.
                            continue;
                        default:
                            // Any other mode rethrows the original exception, keeping its stack
                            // trace.
                            throw;
                    }
                }
                finally
                {
                    command.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Returns no names when the schema table lacks the column, rather than throwing.
        /// </summary>
        private static IEnumerable<string> readSchemaColumn(DataTable schema, string column) =>
            schema.Columns.Contains(column) ? schema.Rows.Cast<DataRow>().Select(r => field(r, column)) : [];

        /// <summary>
        /// A missing column gives null, so provider schema tables with different layouts can be
        /// read through one helper.
        /// </summary>
        private static string field(DataRow row, string column) =>
            row.Table.Columns.Contains(column) ? DBHelper.ReadFieldString(row[column]) : null;

        /// <summary>
        /// Immutable snapshot returned by GetStatisticInformation.
        /// </summary>
        private sealed class StatisticInformation(int performed, int fromCache, int fromDatabase) : IAdoNetStatisticInformation
        {
            public int NumberOfPerformedQueries { get; } = performed;
            public int NumberOfQueriesFromCache { get; } = fromCache;
            public int NumberOfQueriesFromDatabase { get; } = fromDatabase;
        }
        #endregion
    }
}
