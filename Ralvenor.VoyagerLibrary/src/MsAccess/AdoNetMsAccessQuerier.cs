/*
 * Supplies the Access-specific parts of the generic ADO.NET querier on top of OleDb: bracket
 * quoting, #-delimited date literals, placeholder replacement and schema questions. schema opens a
 * new connection on each call and returns one schema collection as a list of rows. indexRows
 * filters the Indexes collection by table, and the index, constraint and primary-key checks all
 * read from it, so every check costs a separate connection. Each drop method checks existence
 * first and does nothing when the object is absent. The parameter collection and updater only bind
 * the OleDb types, and the updater also supplies the command builder.
 */
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

namespace Ralvenor.VoyagerLibrary.Core.Data.MsAccess
{
    /// <summary>
    /// Querier for Microsoft Access (.mdb/.accdb) databases through OLE DB; the schema is read
    /// from the provider's schema collections.
    /// </summary>
    public sealed class AdoNetMsAccessQuerier : AdoNetBaseQuerier<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter>
    {
        /// <summary>
        /// Each querier instance gets its own lock object.
        /// </summary>
        public override object LockObject { get; } = new();
        public override string QuotePrefix => "[";
        public override string QuoteSuffix => "]";

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters) =>
            new AdoNetMsAccessParameterCollection(parameters);

        public override IAdoNetUpdater CreateUpdater() => new AdoNetMsAccessUpdater(this);

        public override string[] GetTableNames(SmartConnectionString connectionString)
        {
            // Only rows whose TABLE_TYPE is TABLE, compared case-insensitively, are kept; other
            // table types such as views are left out.
            var names = schema(connectionString, "Tables").Where(r => string.Equals(r["TABLE_TYPE"] as string, "TABLE", StringComparison.OrdinalIgnoreCase))
                .Select(r => DBHelper.ReadFieldString(r["TABLE_NAME"])).ToArray();
            // No tables gives null rather than an empty array.
            return names.Length > 0 ? names : null;
        }

        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            // Does nothing when the column is absent, so calling it twice does not fail.
            if (ContainsTableColumn(connectionString, tableName, columnName))
                ExecuteNonQuery(connectionString, $"ALTER TABLE [{TrimQuotes(tableName)}] DROP COLUMN [{TrimQuotes(columnName)}]");
        }

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            if (ContainsIndex(connectionString, tableName, indexName))
                ExecuteNonQuery(connectionString, $"DROP INDEX [{TrimQuotes(indexName)}] ON [{TrimQuotes(tableName)}]");
        }

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            if (ContainsConstraint(connectionString, tableName, constraintName))
                ExecuteNonQuery(connectionString, $"ALTER TABLE [{TrimQuotes(tableName)}] DROP CONSTRAINT [{TrimQuotes(constraintName)}]");
        }

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
        {
            // Names are collected into a list first because each DropConstraint reads the schema
            // again. Distinct is needed because the Indexes collection has one row per indexed
            // column, so a two-column index would otherwise be dropped twice.
            foreach (var name in indexRows(connectionString, tableName).Select(r => DBHelper.ReadFieldString(r["INDEX_NAME"])).Distinct().ToList())
                DropConstraint(connectionString, tableName, name);
        }

        /// <summary>
        /// Constraints are looked up in the Indexes collection, so a constraint and an index of the
        /// same name are not told apart.
        /// </summary>
        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName) =>
            ContainsIndex(connectionString, tableName, constraintName);

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName) =>
            indexRows(connectionString, tableName).Any(r => string.Equals(DBHelper.ReadFieldString(r["INDEX_NAME"]), TrimQuotes(indexName), StringComparison.OrdinalIgnoreCase));

        public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            var columns = GetTableSchema(connectionString, tableName);
            var name = TrimQuotes(columnName);
            // An unknown column gives false instead of reaching the indexer.
            return columns.Contains(name) && columns[name].AutoIncrement;
        }

        /// <summary>
        /// Access cannot turn a column with data into an AutoNumber column.
        /// </summary>
        public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName) =>
            throw new NotSupportedException("Access cannot convert an existing column to an AutoNumber column.");

        /// <summary>
        /// PRIMARY_KEY must be the boxed bool true; DBNull falls back to false, and any non-bool
        /// value counts as false as well.
        /// </summary>
        public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) =>
            indexRows(connectionString, tableName).Any(r => DBHelper.ReadFieldObject(r["PRIMARY_KEY"], false) is true &&
                string.Equals(DBHelper.ReadFieldString(r["COLUMN_NAME"]), TrimQuotes(columnName), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The constraint is named after the table: table Orders with column Id gives [pk_Orders]
        /// on [Id].
        /// </summary>
        public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) =>
            ExecuteNonQuery(connectionString, string.Format("ALTER TABLE [{0}] ADD CONSTRAINT [pk_{0}] PRIMARY KEY ([{1}])", TrimQuotes(tableName), TrimQuotes(columnName)));

        /// <summary>
        /// The # characters are copied as literal text, giving Access date literals such as
        /// #yyyy-MM-dd HH:mm:ss# with the digits filled in.
        /// </summary>
        public override string FormatDateAndTime(DateTime dateToFormat) => dateToFormat.ToString("#yyyy-MM-dd HH:mm:ss#", CultureInfo.InvariantCulture);
        public override string FormatDateOnly(DateTime dateToFormat) => dateToFormat.ToString("#yyyy-MM-dd#", CultureInfo.InvariantCulture);
        public override string FormatTimeOnly(DateTime dateToFormat) => dateToFormat.ToString("#HH:mm:ss#", CultureInfo.InvariantCulture);

        /// <summary>
        /// Access stores True as -1 and has MEMO and TEXT for long and short text.
        /// </summary>
        public override string ReplaceQueryPlaceholders(string sql)
        {
            // Null, empty or whitespace-only SQL is returned unchanged.
            if (string.IsNullOrWhiteSpace(sql)) return sql;
            // Matching is case-sensitive, so $(TRUE) is left as is.
            return sql.Replace("$(true)", "-1").Replace("$(false)", "0").Replace("$(memo)", "MEMO").Replace("$(text)", "TEXT");
        }

        private IEnumerable<DataRow> indexRows(SmartConnectionString connectionString, string tableName) =>
            schema(connectionString, "Indexes").Where(r => string.Equals(DBHelper.ReadFieldString(r["TABLE_NAME"]), TrimQuotes(tableName), StringComparison.OrdinalIgnoreCase));

        private static List<DataRow> schema(SmartConnectionString connectionString, string collection)
        {
            // The connection is disposed on return; ToList copies the rows out first, so callers
            // can still enumerate them afterwards.
            using var connection = new OleDbConnection(connectionString?.ConnectionString);
            connection.Open();
            return connection.GetSchema(collection).Rows.Cast<DataRow>().ToList();
        }
    }

    public sealed class AdoNetMsAccessParameterCollection : AdoNetBaseParameterCollection<OleDbParameter>
    {
        public AdoNetMsAccessParameterCollection(params DbParameter[] parameters) : base(parameters)
        {
        }
    }

    public sealed class AdoNetMsAccessUpdater : AdoNetBaseUpdater<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter>
    {
        public AdoNetMsAccessUpdater(AdoNetMsAccessQuerier querier) : base(querier)
        {
        }

        /// <summary>
        /// OleDbCommandBuilder lets the base updater generate insert, update and delete commands
        /// from the adapter's select command.
        /// </summary>
        protected override DbCommandBuilder CreateCommandBuilder(OleDbDataAdapter adapter) => new OleDbCommandBuilder(adapter);
    }
}
