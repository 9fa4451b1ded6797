using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

namespace Ralvenor.VoyagerLibrary.Core.Data.Sql
{
    /// <summary>
    /// Defines a querying abstraction for Microsoft SQL (MSSQL).
    /// This class provides methods for SQL Server data selection, execution, population and manipulation.
    /// </summary>
    public sealed class AdoNetSqlQuerier : AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>
    {
        /// <summary>
        /// Each querier instance has its own lock object, so locking on it does not serialise work
        /// across instances.
        /// </summary>
        public override object LockObject { get; } = new(); 
      
        /// <summary>
        /// Gets the quote prefix for each safe sql string to use when building queries.
        /// </summary>
        public override string QuotePrefix => "[";

        /// <summary>
        /// Gets the quote suffix for each safe sql string to use when building queries.
        /// </summary>
        public override string QuoteSuffix => "]";

        #region Overrides

        /// <summary>
        /// Creates an ado.net parameter collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>IAdoNetParameterCollection. An AdoNetParameterCollection object.</returns>
        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
        {
            return new AdoNetSqlParameterCollection(parameters);
        }

        /// <summary>
        /// Creates an ado.net data updater.
        /// </summary>
        /// <returns>IAdoNetUpdater. An AdoNetUpdater object.</returns>
        public override IAdoNetUpdater CreateUpdater()
        {
            return new AdoNetSqlUpdater(this);
        }

        /// <summary>
        /// Gets the table names.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>string[]. An array of strings containing table names.</returns>
        public override string[]? GetTableNames(SmartConnectionString connectionString)
        {
            // Only base tables are listed, and views are excluded. Only the bare name is kept, so
            // same-named tables in different schemas appear twice.
            var results = ExecuteTable(connectionString,
                       @"SELECT * 
                FROM INFORMATION_SCHEMA.TABLES
                WHERE TABLE_TYPE = 'BASE TABLE'
                ORDER BY TABLE_TYPE, TABLE_NAME");

            if (results == null)
            {
                return null;
            }

            List<string> tableNames = new();

            foreach (DataRow row in results.Rows)
            {
                DBHelper.ReadField(out string? tableName, row["TABLE_NAME"]);
                tableNames.Add(tableName);
            }

            // No tables and no result both give null rather than an empty array, so callers must
            // check for null.
            return tableNames.Count > 0 ? tableNames.ToArray() : null;
        }

        /// <summary>
        /// Drops the table column.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            // Any surrounding quotes are stripped first so the name can be wrapped in brackets
            // exactly once, with embedded "]" doubled by escapeIdentifier.
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);

            // The existence check makes the drop a no-op for a missing column instead of a SQL
            // error. The check and the drop are separate round trips.
            if (ContainsTableColumn(connectionString, tableName, columnName))
            {
                ExecuteNonQuery(connectionString, $"ALTER TABLE [{escapeIdentifier(tableName)}] DROP COLUMN [{escapeIdentifier(columnName)}]");
            }
        }


        /// <summary>
        /// Drops the index.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="indexName">Name of the index.</param>
        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            tableName = TrimQuotes(tableName);
            indexName = TrimQuotes(indexName);

            if (ContainsIndex(connectionString, tableName, indexName))
            {
                ExecuteNonQuery(connectionString, $"DROP INDEX [{escapeIdentifier(indexName)}] ON [{escapeIdentifier(tableName)}]");
            }
        }


        /// <summary>
        /// Drops all constraints on the supplied table.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table.</param>
        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
        {
            tableName = TrimQuotes(tableName);
            using SqlConnection connection = new SqlConnection();
            string connStr = requireConnectionString(connectionString);
            connection.ConnectionString = connStr;
            connection.Open();

            // Four null restrictions apply no filter, so every index in the database is read and
            // matched on table name in memory, ignoring case and schema.
            DataTable results = connection.GetSchema("Indexes", new string?[4]);
            foreach (DataRow row in results.Rows)
            {
                DBHelper.ReadField(out string? tn, row["TABLE_NAME"]);
                DBHelper.ReadField(out string? constraintName, row["CONSTRAINT_NAME"]);

                if (string.Compare(tn, tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Each drop re-checks existence and runs on its own connection while this one
                    // stays open. Indexes are handled before foreign keys.
                    DropIndex(connectionString, tn, constraintName);
                }
            }

            results = connection.GetSchema("ForeignKeys", new string?[4]);
            foreach (DataRow row in results.Rows)
            {
                DBHelper.ReadField(out string? tn, row["TABLE_NAME"]);
                DBHelper.ReadField(out string? constraintName, row["CONSTRAINT_NAME"]);

                if (string.Compare(tn, tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    DropConstraint(connectionString, tn, constraintName);
                }
            }
        }


        /// <summary>
        /// Determines whether constraint exists in a table.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="constraintName">Name of the constraint.</param>
        /// <returns>
        ///   <c>true</c> if the supplied constraint exists; otherwise, <c>false</c>.
        /// </returns>
        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            tableName = TrimQuotes(tableName);
            constraintName = TrimQuotes(constraintName);

            using SqlConnection connection = new SqlConnection();
            string connStr = requireConnectionString(connectionString);
            connection.ConnectionString = connStr;
            connection.Open();
            // An index entry and a foreign key both count as a constraint. The first match returns
            // without reading the rest.
            DataTable results = connection.GetSchema("Indexes", new string?[4]);
            foreach (DataRow row in results.Rows)
            {
                DBHelper.ReadField(out string? tn, row["TABLE_NAME"]);
                DBHelper.ReadField(out string? cn, row["CONSTRAINT_NAME"]);

                if (string.Compare(tn, tableName, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(cn, constraintName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            results = connection.GetSchema("ForeignKeys", new string?[4]);
            foreach (DataRow row in results.Rows)
            {
                DBHelper.ReadField(out string? tn, row["TABLE_NAME"]);
                DBHelper.ReadField(out string? cn, row["CONSTRAINT_NAME"]);

                if (string.Compare(tn, tableName, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(cn, constraintName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Determines whether index exists in a table.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns>
        ///   <c>true</c> if the supplied index exists; otherwise, <c>false</c>.
        /// </returns>
        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            tableName = TrimQuotes(tableName);
            indexName = TrimQuotes(indexName);

            using SqlConnection connection = new SqlConnection();
            string connStr = requireConnectionString(connectionString);
            connection.ConnectionString = connStr;
            connection.Open();
            // The index name is read from the CONSTRAINT_NAME column of the same schema
            // collection, with no schema filter.
            DataTable results = connection.GetSchema("Indexes", new string?[4]);
            foreach (DataRow row in results.Rows)
            {
                DBHelper.ReadField(out string? tn, row["TABLE_NAME"]);
                DBHelper.ReadField(out string? iN, row["CONSTRAINT_NAME"]);

                if (string.Compare(tn, tableName, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(iN, indexName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Drops a constraint from a table.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="constraintName">Name of the constraint.</param>
        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            tableName = TrimQuotes(tableName);
            constraintName = TrimQuotes(constraintName);

            if (ContainsConstraint(connectionString, tableName, constraintName))
            {
                ExecuteNonQuery(connectionString, $"ALTER TABLE [{escapeIdentifier(tableName)}] DROP CONSTRAINT [{escapeIdentifier(constraintName)}]");
            }

        }


        /// <summary>
        /// Determines whether the specified column is an identity.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table containing the column.</param>
        /// <param name="columnName">The name of the column to evaluate.</param>
        /// <returns>
        ///   <c>true</c> if an identity; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);

            // The join yields a row for any column of a user table, whether or not it is indexed.
            var result = ExecuteValue(connectionString, $@"SELECT COLUMNPROPERTY(t.id, c.name, 'IsIdentity') AS IsIdentity
                            FROM syscolumns c
                            INNER JOIN sysobjects t ON c.id=t.id AND t.xtype='U'
                            WHERE t.Name='{escapeLiteral(tableName)}' AND c.Name='{escapeLiteral(columnName)}'");

            if (result == null)
            {
                return false;
            }
            else
            {
                // COLUMNPROPERTY gives 1 for identity and 0 otherwise. A DBNull result turns into
                // an empty string, fails TryParse, and counts as false.
                return int.TryParse(result.ToString(), out int res) && res == 1;
            }
        }

        /// <summary>
        /// Converts exiting column to an identity column.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table containing the column.</param>
        /// <param name="columnName">The name of the column to alter.</param>
        public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);

            // The seed is the row count plus one. For example, 40 rows give IDENTITY (41, 1). A
            // null count converts to 0, giving a seed of 1.
            var countCheck = Convert.ToInt32(ExecuteValue(connectionString, $"SELECT COUNT(*) FROM [{escapeIdentifier(tableName)}]"));

            ExecuteNonQuery(connectionString, $"ALTER TABLE [{escapeIdentifier(tableName)}] ALTER COLUMN [{escapeIdentifier(columnName)}] INTEGER NOT NULL IDENTITY ({countCheck + 1}, 1)");
        }

        /// <summary>
        /// Determines whether the specified column is primary key in supplied table.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table containing the column.</param>
        /// <param name="columnName">The name of the column to evaluate.</param>
        /// <returns>
        ///   <c>true</c> if a primary key; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);

            // Constraints are joined by name only. A composite key yields one row per column, so
            // the query is filtered to the requested column.
            var result = ExecuteValue(connectionString, @"SELECT ccu.COLUMN_NAME
                        FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS tc
                        INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE AS ccu
                              ON tc.CONSTRAINT_NAME = ccu.CONSTRAINT_NAME
                        WHERE tc.TABLE_NAME = '" + escapeLiteral(tableName) + @"'
                        AND tc.CONSTRAINT_TYPE = 'PRIMARY KEY'
                        AND ccu.COLUMN_NAME = @ColumnName",
                        CreateParameterCollection(CreateParameter("@ColumnName", columnName)));

            // The column comparison ignores case under the invariant culture.
            return result != null && string.Equals(columnName, result.ToString(), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Converts exiting column to a primary key column.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="tableName">Name of the table containing the column.</param>
        /// <param name="columnName">The name of the column to alter.</param>
        public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);

            // The constraint is named pk_ plus the escaped table name, so a table named a]b gets
            // [pk_a]]b]. SQL Server allows only one primary key per table, so this fails if one
            // already exists.
            ExecuteNonQuery(connectionString, string.Format("ALTER TABLE [{0}] ADD CONSTRAINT [pk_{0}] PRIMARY KEY ([{1}])", escapeIdentifier(tableName), escapeIdentifier(columnName)));
        }

        /// <summary>
        /// Format provided date and time.
        /// </summary>
        /// <param name="dateToFormat">The date to format.</param>
        public override string FormatDateAndTime(DateTime dateToFormat)
        {
            return DBHelper.FormatSqlServerDateAndTime(dateToFormat);
        }

        /// <summary>
        /// Format provided date only.
        /// </summary>
        /// <param name="dateToFormat">The date to format.</param>
        public override string FormatDateOnly(DateTime dateToFormat)
        {
            return DBHelper.FormatSqlServerDateOnly(dateToFormat);
        }

        /// <summary>
        /// Format provided time only.
        /// </summary>
        /// <param name="dateToFormat">The date to format.</param>
        public override string FormatTimeOnly(DateTime dateToFormat)
        {
            return DBHelper.FormatSqlServerTimeOnly(dateToFormat);
        }

        public override string ReplaceQueryPlaceholders(string sql)
        {
            // Null, empty or whitespace-only SQL is returned unchanged.
            if (string.IsNullOrWhiteSpace(sql))
            {
                return sql;
            }

            // Placeholders are replaced case-sensitively, and every occurrence is replaced.
            // Booleans become 1 and 0. "$(text)(50)" becomes "NVARCHAR(50)", so any length must
            // follow the placeholder.
            sql = sql.Replace("$(true)", "1");
            sql = sql.Replace("$(false)", "0");
            sql = sql.Replace("$(memo)", "NTEXT");
            sql = sql.Replace("$(text)", "NVARCHAR");

            return sql;
        }
        #endregion

        /// <summary>
        /// A null, empty or whitespace-only string throws ArgumentNullException before any
        /// connection is opened.
        /// </summary>
        private static string requireConnectionString(SmartConnectionString connectionString)
        {
            string? sql = connectionString?.ConnectionString;
            if (string.IsNullOrWhiteSpace(sql))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }
            return sql;
        }

        /// <summary>
        /// Doubling "]" keeps the name inside one bracket pair, so a]b becomes a]]b. Null becomes
        /// an empty string.
        /// </summary>
        private static string escapeIdentifier(string? name)
        {
            return name?.Replace("]", "]]") ?? string.Empty;
        }

        /// <summary>
        /// Doubling single quotes keeps the value inside one quoted literal, so O'Brien becomes
        /// O''Brien. Null becomes an empty string.
        /// </summary>
        private static string escapeLiteral(string? value)
        {
            return value?.Replace("'", "''") ?? string.Empty;
        }
    }
}
