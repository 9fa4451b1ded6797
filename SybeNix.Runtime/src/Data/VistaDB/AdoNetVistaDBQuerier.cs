/*
 * Adapts the shared ADO.NET querier base to VistaDB, supplying bracket quoting, SQL placeholder
 * substitution, date formatting and schema inspection and changes. Existence checks and identity
 * or primary-key tests run SQL against the `[database schema]` table, filtered by `typeid` and
 * `options` values. Table, index and constraint lookups share one pattern: run a query, read each
 * row's `name` field, trim it, and return null rather than an empty array. Each drop method
 * removes quotes from the names, checks that the object exists, and only then runs an `ALTER` or
 * `DROP` statement. Updaters, transaction scopes and parameter collections are built around this
 * querier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

namespace SybeNix.Runtime.Code.Data.VistaDB
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AdoNetVistaDBQuerier
        : AdoNetBaseQuerier<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>
    {
        private readonly bool _isQuick;

        public AdoNetVistaDBQuerier(bool isQuick)
        {
            _isQuick = isQuick;
            // Each querier gets its own lock object, so locking on it only serializes work that
            // goes through the same instance.
            LockObject = new object();
        }

        protected override Action<VistaDBConnection> AfterConnectionDispose => null;

        /// <summary>
        /// Identifiers are wrapped in square brackets, the same quoting that the SQL text in this
        /// class writes by hand.
        /// </summary>
        public override string QuotePrefix => "[";

        public override string QuoteSuffix => "]";

        public override object LockObject { get; }

        #region Metadata

        public override IAdoNetUpdater CreateUpdater()
        {
            return new AdoNetVistaDBUpdater(this);
        }

        public override IAdoNetTransactionScope CreateTransactionScope()
        {
            return new AdoNetVistaDBTransactionScope(this);
        }

        public override string[] GetTableNames(SmartConnectionString connectionString)
        {
            // Rows from `[database schema]` with typeid 1 supply the names; a null table from
            // `ExecuteTable` is passed back as null.
            var schemas = ExecuteTable(connectionString, "select * from [database schema] where typeid = 1");
            if (schemas == null) return null;
            var names = new List<string>();
            foreach (var schema in schemas.AsEnumerable()) {
                string name;
                DBHelper.ReadField(out name, schema["name"]);
                names.Add(name.Trim());
            }
            // A query with no rows gives null, not an empty array, so callers must test for null.
            return (names.Count > 0) ? names.ToArray() : null;
        }

        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            // Quotes are removed first so the names can be wrapped in brackets below without being
            // quoted twice.
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);

            // Dropping a column that does not exist does nothing instead of raising a database
            // error.
            if (!ContainsTableColumn(connectionString, tableName, columnName)) return;
            ExecuteNonQuery(connectionString, string.Format(@"ALTER TABLE [{0}]
                        DROP COLUMN [{1}]", tableName, columnName));
        }

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            tableName = TrimQuotes(tableName);
            indexName = TrimQuotes(indexName);

            // As with columns, a missing index is skipped quietly.
            if (!ContainsIndex(connectionString, tableName, indexName)) return;
            ExecuteNonQuery(connectionString, string.Format("DROP INDEX [{0}] ON [{1}]", indexName, tableName));
        }

        // select * from [database schema] where typeid = 2 and options = 16
        private string[] getConstraintNames(SmartConnectionString connectionString)
        {
            // The names are read from the whole database, not from one table, so equal names on
            // different tables are not told apart.
            var schemas = ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and options = 16");
            if (schemas == null) return null;
            var names = new List<string>();
            foreach (var schema in schemas.AsEnumerable()) {
                string name;
                DBHelper.ReadField(out name, schema["name"]);
                names.Add(name.Trim());
            }
            return (names.Count > 0) ? names.ToArray() : null;
        }

        private string[] getIndexNames(SmartConnectionString connectionString)
        {
            // Uses the same read, trim and null-if-empty pattern as the constraint lookup, with a
            // different `options` filter.
            var schemas = ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and (options = 0 or options = 4)");
            if (schemas == null) return null;
            var names = new List<string>();
            foreach (var schema in schemas.AsEnumerable()) {
                string name;
                DBHelper.ReadField(out name, schema["name"]);
                names.Add(name.Trim());
            }
            return (names.Count > 0) ? names.ToArray() : null;
        }

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
        {
        }

        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            // Constraints are stored as indexed in VistaDB.
            constraintName = TrimQuotes(constraintName);
            var names = getConstraintNames(connectionString);
            if (names == null || names.Length <= 0) return false;
            // The match ignores case, so "PK_Orders" finds "pk_orders"; `tableName` plays no part
            // in the lookup.
            return names.Any(contraint => string.Compare(contraint, constraintName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            // Constraints are stored IN the indices in VistaDB.
            // Columns with a constraint cannot be attached to an index.
            indexName = TrimQuotes(indexName);
            var names = getIndexNames(connectionString);
            if (names == null || names.Length <= 0) return false;
            // As with constraints, the name is matched across every row returned, whatever table
            // it belongs to.
            return names.Any(contraint => string.Compare(contraint, indexName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public override string ReplaceQueryPlaceholders(string sql)
        {
            // Null, empty or whitespace-only SQL is returned unchanged.
            if (string.IsNullOrWhiteSpace(sql)) return sql;

            // Replacement is ordinal and case-sensitive, so "$(TEXT)" is left alone, while
            // "$(text)(50)" becomes "NVARCHAR(50)".
            sql = sql.Replace("$(true)", "1");
            sql = sql.Replace("$(false)", "0");
            sql = sql.Replace("$(memo)", "NTEXT");
            sql = sql.Replace("$(text)", "NVARCHAR");
            return sql;

        }

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            tableName = TrimQuotes(tableName);
            constraintName = TrimQuotes(constraintName);
            // A constraint that is not found is skipped, which matches the check-then-drop pattern
            // of the other drop methods.
            if (!ContainsConstraint(connectionString, tableName, constraintName)) return;
            ExecuteNonQuery(connectionString,
                string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", tableName, constraintName));
        }

        public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);
            // Counts rows with typeId 6 whose name is the column and whose parent object is named
            // after the table; any count above zero means true.
            return ExecuteValue(connectionString,
                string.Format(@"SELECT COUNT(*) 
                            FROM [database schema] 
                            WHERE typeId=6 AND name='{1}'
                            AND foreignReference IN (SELECT objectId FROM [database schema] WHERE name='{0}')", escapeSqlLiteral(tableName), escapeSqlLiteral(columnName))).ToInt32() > 0;
        }

        public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);
            // The identity seed continues from the current row count: a table with 5 rows gets
            // `IDENTITY (6, 1)`.
            int numCurrentRows = ExecuteValue(connectionString, "SELECT COUNT(*) FROM [" + tableName + "]").ToInt32();
            ExecuteNonQuery(connectionString, string.Format(@"ALTER TABLE [{0}]
                    ALTER COLUMN [{1}] INTEGER NOT NULL IDENTITY ({2}, 1)", tableName, columnName, numCurrentRows + 1));
        }

        public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);
            var result = ExecuteValue(connectionString,
                string.Format(@"SELECT COUNT(*) 
                            FROM [database schema] 
                            WHERE typeId=2 AND scriptValue='{1}'
                            AND foreignReference IN (SELECT objectId FROM [database schema] WHERE typeId=1 AND name='{0}')", escapeSqlLiteral(tableName), escapeSqlLiteral(columnName)));
            // A null result means false, and so does any count other than exactly one; a count of
            // 2 returns false.
            if (result == null) return false;

            return int.TryParse(result.ToString(), out var num) && num == 1;
        }

        public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);
            // The constraint name is built from the table name, so table Orders gets `pk_Orders`.
            ExecuteNonQuery(connectionString,
                string.Format("ALTER TABLE [{0}] ADD CONSTRAINT [pk_{0}] PRIMARY KEY ([{1}])",
                tableName, columnName));
        }

        private static string escapeSqlLiteral(string value)
        {
            // Doubles every single quote so a name can sit inside a SQL string literal: `O'Brien`
            // becomes `O''Brien`. Null passes through as null.
            return value?.Replace("'", "''");
        }
        #endregion

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
        {
            // The given parameters are wrapped in the VistaDB-specific collection type.
            return new AdoNetVistaDBParameterCollection(parameters);
        }

        public override string FormatDateAndTime(DateTime dateToFormat)
        {
            // Dates are formatted with the SQL Server helpers, and the time-only and date-only
            // methods below follow the same approach.
            return DBHelper.FormatSqlServerDateAndTime(dateToFormat);
        }

        public override string FormatDateOnly(DateTime dateToFormat)
        {
            return DBHelper.FormatSqlServerDateOnly(dateToFormat);
        }

        public override string FormatTimeOnly(DateTime dateToFormat)
        {
            return DBHelper.FormatSqlServerTimeOnly(dateToFormat);
        }
    }
}
