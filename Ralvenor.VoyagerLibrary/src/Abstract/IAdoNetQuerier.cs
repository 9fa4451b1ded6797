/*
 * Declares the contracts for an ADO.NET query layer: IAdoNetQuerier runs SQL text, or a name with
 * an IAdoNetParameterCollection, and returns a DataTable, a DataRow, a single object or nothing,
 * and it also reads and alters database schema. Most execute overloads differ only in which of a
 * SmartConnectionString, a start index and maximum count, an AdoNetExecuteOption and a
 * DataCacheInformation they take. A DataCacheManager reaches the querier through Initialize or the
 * CacheManager property. IAdoNetStatisticInformation exposes the three query counters read-only,
 * IAdoNetUpdater wraps an adapter, command builder and DataSet for opening a result, adding rows
 * and calling Update, and IExternalConnectionProvider hands out a connection.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

namespace Ralvenor.VoyagerLibrary.Core.Data.Abstract
{
    //--------------------------------
	// Interface IAdoNetQuerier
    //--------------------------------
	/// <summary>
	/// Implements AdoNetQuerier interface.
	/// </summary>
    public interface IAdoNetQuerier: IAdoNetParameterCreator
    {
        //Fields and properties
        object Tag {get;set;}
        /// <summary>
        /// These three counters are settable here but get-only on IAdoNetStatisticInformation, so a
        /// caller holding only the statistics view cannot reset them.
        /// </summary>
        int NumberOfPerformedQueries{get; set;}
        int NumberOfQueriesFromCache{get; set;}
        int NumberOfQueriesFromDatabase{get;set;}
        DataCacheManager CacheManager {get;set;}
        /// <summary>
        /// Get-only, so the quoting characters come from the implementation; IAdoNetUpdater
        /// declares its own pair with the same names.
        /// </summary>
        string QuotePrefix { get; }
        string QuoteSuffix { get; }
        /// <summary>
        /// Overloads that take a SmartConnectionString get a connection string on each call; the
        /// other forms take no connection argument.
        /// </summary>
        SmartConnectionString ConnectionString { get; set; }    
        int CommandTimeoutSeconds {get; set;}
        /// <summary>
        /// Exposed as a plain object, which is what a C# lock statement takes, so callers that need
        /// to coordinate can lock on this one shared instance.
        /// </summary>
        object LockObject {get;}

        /// <summary>
        /// Returns the get-only view of the three counters declared above.
        /// </summary>
        IAdoNetStatisticInformation GetStatisticInformation();
        /// <summary>
        /// Takes the same DataCacheManager type that the CacheManager property holds, and that
        /// property stays settable after this call.
        /// </summary>
        void Initialize(DataCacheManager cacheManager);
        /// <summary>
        /// The returned updater is IDisposable, so the caller owns it and should dispose it, for
        /// example in a using block.
        /// </summary>
        IAdoNetUpdater CreateUpdater();
        /// <summary>
        /// Opens a transaction on one connection; until the scope is disposed every command of
        /// this querier runs in it.
        /// </summary>
        IAdoNetTransactionScope CreateTransactionScope();
        /// <summary>
        /// The out flag reports on each call whether the caller is to close the returned
        /// connection, so callers should check it rather than always closing the connection or
        /// always leaving it open.
        /// </summary>
        IDbConnection GetConnection(out bool mustClose);

        //Events
        IExternalConnectionProvider ExternalConnectionProvider {get;set;}        
        /// <summary>
        /// Uses the QueryErrorOccurredEvent delegate with QueryErrorOccurredEventArgs, while the
        /// two events below use the standard EventHandler&lt;T&gt;; ExternalConnectionProvider,
        /// listed above under Events, is a settable property, not an event.
        /// </summary>
        event QueryErrorOccurredEvent QueryErrorOccurred;        
        event EventHandler<ReplaceSpecificSqlEventArgs> ReplaceSpecificSql;
        event EventHandler<DatabaseDataModifiedEventArgs> DatabaseDataModified;

        void InvalidateData();
        void InvalidateData(DataCacheInformation dataCacheInformation);

        /// <summary>
        /// The ExecuteTable forms combine an optional SmartConnectionString, startIndex with
        /// optional maxCount, an optional AdoNetExecuteOption and an optional DataCacheInformation;
        /// maxCount never appears without startIndex, and not every combination is declared, for
        /// example the connection-string form with startIndex alone always also takes
        /// DataCacheInformation.
        /// </summary>
        DataTable ExecuteTable(string sql, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        /// <summary>
        /// executeOptions is a flags value, so members combine with |, for example
        /// DontNullEmptyResults | ReturnProviderSpecificTypes gives 1 | 2 = 3.
        /// </summary>
        DataTable ExecuteTable(string sql, AdoNetExecuteOption executeOptions);
        DataTable ExecuteTable(string sql, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string sql, int startIndex, int maxCount, AdoNetExecuteOption executeOptions);
        DataTable ExecuteTable(string sql, int startIndex, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string sql, int startIndex, AdoNetExecuteOption executeOptions);
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql, AdoNetExecuteOption executeOptions);        
        DataTable ExecuteTable(string sql, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string sql);        
        DataTable ExecuteTable(string sql, int startIndex, int maxCount, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string sql, int startIndex, int maxCount);        
        DataTable ExecuteTable(string sql, int startIndex, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string sql, int startIndex);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, int maxCount, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, int maxCount);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string sql, int startIndex, DataCacheInformation dataCacheInformation);

        /// <summary>
        /// In the forms taking an IAdoNetParameterCollection the text is named spName; a literal
        /// null second argument matches both this and ExecuteTable(string, DataCacheInformation),
        /// so a cast may be needed to choose between them.
        /// </summary>
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters);        
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount);        
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters);        
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions);        
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, AdoNetExecuteOption executeOptions);        
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(string spName, IAdoNetParameterCollection spParameters, int startIndex, AdoNetExecuteOption executeOptions);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, AdoNetExecuteOption executeOptions);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount, AdoNetExecuteOption executeOptions, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, int maxCount);        
        DataTable ExecuteTable(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, int startIndex, DataCacheInformation dataCacheInformation);

        /// <summary>
        /// ExecuteRow has no paging or AdoNetExecuteOption arguments; only the connection string
        /// and cache information vary.
        /// </summary>
        DataRow ExecuteRow(string sql, DataCacheInformation dataCacheInformation);
        DataRow ExecuteRow(string sql);
        DataRow ExecuteRow(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation);
        DataRow ExecuteRow(SmartConnectionString connectionString, string sql);

        DataRow ExecuteRow(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        DataRow ExecuteRow(string spName, IAdoNetParameterCollection spParameters);
        DataRow ExecuteRow(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters);
        DataRow ExecuteRow(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);

        /// <summary>
        /// Declared to return object, so callers cast or convert the value themselves.
        /// </summary>
        object ExecuteValue(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation);
        object ExecuteValue(string sql, DataCacheInformation dataCacheInformation);
        object ExecuteValue(string sql);
        object ExecuteValue(SmartConnectionString connectionString, string sql);

        object ExecuteValue(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        object ExecuteValue(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        object ExecuteValue(string spName, IAdoNetParameterCollection spParameters);
        object ExecuteValue(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters);
        /// <summary>
        /// The scope forms run inside the transaction of a scope that CreateTransactionScope opened
        /// on this querier.
        /// </summary>
        object ExecuteValue(IAdoNetTransactionScope scope, string sql, DataCacheInformation dataCacheInformation);

        /// <summary>
        /// The ExecuteNonQuery forms return void, so they pass no affected-row count back to the
        /// caller.
        /// </summary>
        void ExecuteNonQuery(string sql, DataCacheInformation dataCacheInformation);
        void ExecuteNonQuery(string sql);
        void ExecuteNonQuery(SmartConnectionString connectionString, string sql);
        void ExecuteNonQuery(SmartConnectionString connectionString, string sql, DataCacheInformation dataCacheInformation);

        void ExecuteNonQuery(string spName, IAdoNetParameterCollection spParameters, DataCacheInformation informationWithAffectedCacheHandles);
        void ExecuteNonQuery(string spName, IAdoNetParameterCollection spParameters);
        void ExecuteNonQuery(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters);
        void ExecuteNonQuery(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        /// <summary>
        /// A scope is accepted only with SQL text here and in ExecuteValue; no
        /// parameter-collection, table or row form takes one.
        /// </summary>
        void ExecuteNonQuery(IAdoNetTransactionScope scope, string sql, DataCacheInformation dataCacheInformation);
        /// <summary>
        /// The IDbConnection forms run on a connection the caller passes in and take no
        /// SmartConnectionString; the two-argument form has no parameter collection at all.
        /// </summary>
        void ExecuteNonQuery(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        void ExecuteNonQuery(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters);
        void ExecuteNonQuery(IDbConnection connection, string spName, DataCacheInformation dataCacheInformation);
        void ExecuteNonQuery(IDbConnection connection, string spName);

        /// <summary>
        /// Mirrors the four IDbConnection forms of ExecuteNonQuery above, but returns a DataTable.
        /// </summary>
        DataTable ExecuteTable(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(IDbConnection connection, string spName, IAdoNetParameterCollection spParameters);
        DataTable ExecuteTable(IDbConnection connection, string spName, DataCacheInformation dataCacheInformation);
        DataTable ExecuteTable(IDbConnection connection, string spName);

        /// <summary>
        /// Each statement is one element of sqlQueries, and no batch overload accepts an
        /// IAdoNetParameterCollection, so no parameter objects can travel with them.
        /// </summary>
        void ExecuteNonQueryBatch(string[] sqlQueries);
        void ExecuteNonQueryBatch(SmartConnectionString connectionString, string[] sqlQueries);
        void ExecuteNonQueryBatch(string[] sqlQueries, DataCacheInformation dataCacheInformation);
        void ExecuteNonQueryBatch(SmartConnectionString connectionString, string[] sqlQueries, DataCacheInformation cacheItemInfo);

        string DumpSchemaInformation();
        string DumpSchemaInformation(SmartConnectionString connectionString);
        /// <summary>
        /// Schema members mostly come in pairs, one with an explicit SmartConnectionString and one
        /// with only names; IsIdentityColumn through MakePrimaryKeyColumn exist only in the
        /// connection-string form.
        /// </summary>
        DataColumnCollection GetTableSchema(string tableName);
        DataColumnCollection GetTableSchema(SmartConnectionString connectionString, string tableName);
        bool ContainsTableColumn(string tableName, string columnName);
        bool ContainsTableColumn(SmartConnectionString connectionString, string tableName, string columnName);        
        void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName);        
        void DropTableColumn(string tableName, string columnName);  
        void DropIndex(string tableName, string indexName);
        void DropIndex(SmartConnectionString connectionString, string tableName, string indexName);                
        void DropConstraint(string tableName, string constraintName);
        void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName);        
        bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName);        
        /// <summary>
        /// Returns void, so IsIdentityColumn is the declared way to learn the column's state before
        /// or after the change; the same holds for MakePrimaryKeyColumn and IsPrimaryKeyColumn.
        /// </summary>
        void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName);        
        bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName);        
        void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName);        
        void DropAllTableConstraints(string tableName);
        void DropAllTableConstraints(SmartConnectionString connectionString, string tableName);
        bool ContainsTable(string tableName);
        bool ContainsTable(SmartConnectionString connectionString, string tableName);        
        bool ContainsConstraint(string tableName, string constraintName);
        bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName);        
        bool ContainsIndex(string tableName, string indexName);
        bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName);        
        string[] GetTableNames();
        string[] GetTableNames(SmartConnectionString connectionString);        
        string[] GetViewNames();
        string[] GetViewNames(SmartConnectionString connectionString);        
        SchemaIndexInfo[] GetIndexInfos();
        SchemaIndexInfo[] GetIndexInfos(SmartConnectionString connectionString);
        
        /// <summary>
        /// Takes the provider-neutral DbCommand base class, so a command from any ADO.NET provider
        /// can be passed; CommandTimeoutSeconds is the timeout value the querier carries.
        /// </summary>
        void CheckSetCommandTimeout(DbCommand command);

        /// <summary>
        /// .NET strings cannot be changed in place, so callers must use the returned text; the same
        /// applies to ReplaceQueryPlaceholders.
        /// </summary>
        string ReplaceQueryBoolean(SmartConnectionString connectionString, string sql);
        string ReplaceQueryBoolean(string sql);
        /// <summary>
        /// Calling this with no arguments passes an empty DbParameter array through params.
        /// </summary>
        IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters);        

        /// <summary>
        /// All three take a single DateTime and return text, which lets each implementation choose
        /// its own notation.
        /// </summary>
        string FormatDateAndTime(DateTime dateToFormat);
        string FormatDateOnly(DateTime dateToFormat);
        string FormatTimeOnly(DateTime dateToFormat);

        /// <summary>
        /// These public methods take the same argument types that the ReplaceSpecificSql and
        /// QueryErrorOccurred events carry, so code outside the querier can hand in those
        /// arguments.
        /// </summary>
        void NotifyReplaceSpecificSql(ReplaceSpecificSqlEventArgs eventArgs);
        void NotifyQueryErrorOccured(QueryErrorOccurredEventArgs args);

        string ReplaceQueryPlaceholders(string sql);
    }

    //--------------------------------
	// Interface IAdoNetStatisticInformation
    //--------------------------------
	/// <summary>
	/// Implements IAdoNetStatisticInformation.
	/// </summary>
    public interface IAdoNetStatisticInformation
    {
        /// <summary>
        /// Get-only counterparts of the querier's settable counters; GetStatisticInformation is the
        /// declared way to obtain one.
        /// </summary>
        int NumberOfPerformedQueries {get;}
        int NumberOfQueriesFromCache {get;}
        int NumberOfQueriesFromDatabase { get;}
    }

    //--------------------------------
	// Interface IAdoNetUpdater
    //--------------------------------
	/// <summary>
	/// Implements IAdoNetUpdater.
	/// </summary>
    public interface IAdoNetUpdater : IDisposable
    {
        int UpdateBatchSize {get;set;}
        DataRow this[int index] {get;}
        DataTable Table {get;}
        DataRow Row {get;}
        /// <summary>
        /// A bool to check before relying on Row.
        /// </summary>
        bool HasRow {get;}
        DataRowCollection Rows {get;}

        /// <summary>
        /// All five are settable and typed as DbConnection, DbDataAdapter and DbCommandBuilder base
        /// classes, so objects from any ADO.NET provider fit and a caller may replace each one.
        /// </summary>
        SmartConnectionString ConnectionString {get;set;}        
        DbConnection Connection {get;set;}
        DbDataAdapter DataAdapter {get;set;}
        DataSet DataSet {get;set;}
        DbCommandBuilder CommandBuilder {get;set;}
        string QuotePrefix{get;}
        string QuoteSuffix {get;}

        event QueryErrorOccurredEvent QueryErrorOccurred;        

        /// <summary>
        /// Unlike the querier's Initialize, this one also takes a DataCacheInformation.
        /// </summary>
        void Initialize(DataCacheManager cacheManager, DataCacheInformation cacheInformation);
        /// <summary>
        /// The Open forms take SQL text or spName with a parameter collection, plus an optional
        /// connection string or DataCacheInformation, which comes first in its two forms.
        /// </summary>
        void Open(string query);
        void Open(SmartConnectionString connectionString, string query);
        void Open(string spName, IAdoNetParameterCollection spParameters);
        void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters);
        void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters);
        void Open(DataCacheInformation cacheInformation, string sql);
        DataRow NewRow();
        void AddRow(DataRow row);
        DataRow AddNewRow();
        DataRow CheckGetOrAddNewRow();
        void Close();        
        /// <summary>
        /// Every Update form but the last returns an int; Update(ref int id, hintTableName) returns
        /// void and hands its result back through id, which the caller must initialise because it
        /// is ref, not out.
        /// </summary>
        int Update();        
        int Update(IdentityControl identityControl);
        int Update(IdentityControl identityControl, string hintTableName);
        int Update(string hintTableName);
        void Update(ref int id, string hintTableName);
    }

    //--------------------------------
	// Interface IExternalConnectionProvider
    //--------------------------------
	/// <summary>
	/// Implements IExternalConnectionProvider.
	/// </summary>
    public interface IExternalConnectionProvider
    {
        /// <summary>
        /// The single argument-free method behind the querier's ExternalConnectionProvider
        /// property.
        /// </summary>
        IDbConnection GetConnection();
    }
}
