using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace SqliteStorage.Hangfire.Internal
{
    /// <summary>
    /// Tiny ADO.NET helpers shared by the SqliteStorage component classes: parameterized
    /// command execution, scalar reads and list materialization. Keeps the component code
    /// readable while still building real parameterized commands (never string concatenation
    /// of values).
    /// </summary>
    internal static class DbExtensions
    {
        /// <summary>
        /// Executes a non-query command built from <paramref name="sql"/> with the given
        /// inline parameters, enlisted in <paramref name="transaction"/> when provided.
        /// Returns the number of affected rows.
        /// </summary>
        public static int Exec(this SqliteConnection connection, string sql,
            SqliteTransaction transaction, params (string Name, object Value)[] parameters)
        {
            using (var command = Build(connection, sql, transaction, parameters))
            {
                // ExecuteNonQuery runs every statement in the text, so multi-statement SQL such as
                // the schema or the state insert plus update executes completely.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Executes the command and returns its first-column value, or null for SQL NULL.</summary>
        public static object Scalar(this SqliteConnection connection, string sql,
            SqliteTransaction transaction, params (string Name, object Value)[] parameters)
        {
            using (var command = Build(connection, sql, transaction, parameters))
            {
                var result = command.ExecuteScalar();
                // SQL NULL comes back as DBNull and no row comes back as null; callers see both as
                // null.
                return result == DBNull.Value ? null : result;
            }
        }

        /// <summary>Executes the command and returns its first-column value as an Int64 (0 when null).</summary>
        public static long ScalarLong(this SqliteConnection connection, string sql,
            SqliteTransaction transaction, params (string Name, object Value)[] parameters)
        {
            var result = connection.Scalar(sql, transaction, parameters);
            // Missing rows and NULL both read as 0, so for this helper an absent value cannot be
            // told apart from a stored zero.
            return result == null ? 0 : Convert.ToInt64(result);
        }

        /// <summary>Executes the command and returns its first-column value as a string, or null.</summary>
        public static string ScalarString(this SqliteConnection connection, string sql,
            SqliteTransaction transaction, params (string Name, object Value)[] parameters)
        {
            // The cast throws if the column holds a non-text value; null passes through.
            return (string)connection.Scalar(sql, transaction, parameters);
        }

        /// <summary>Executes the query and maps every row with <paramref name="map"/>.</summary>
        public static List<T> Query<T>(this SqliteConnection connection, string sql,
            Func<SqliteDataReader, T> map, SqliteTransaction transaction, params (string Name, object Value)[] parameters)
        {
            var items = new List<T>();

            using (var command = Build(connection, sql, transaction, parameters))
            using (var reader = command.ExecuteReader())
            {
                // Every row is collected before the reader closes, so an empty result gives an
                // empty list, never null.
                while (reader.Read())
                {
                    items.Add(map(reader));
                }
            }

            return items;
        }

        /// <summary>Executes the query and maps the first row, or returns default(T) when empty.</summary>
        public static T QueryFirstOrDefault<T>(this SqliteConnection connection, string sql,
            Func<SqliteDataReader, T> map, SqliteTransaction transaction, params (string Name, object Value)[] parameters)
        {
            using (var command = Build(connection, sql, transaction, parameters))
            using (var reader = command.ExecuteReader())
            {
                // Only the first row is mapped; any further rows are ignored.
                return reader.Read() ? map(reader) : default(T);
            }
        }

        /// <summary>Reads a nullable string column by ordinal.</summary>
        public static string GetStringOrNull(this SqliteDataReader reader, int ordinal)
        {
            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        /// <summary>Reads a nullable 64-bit integer column by ordinal.</summary>
        public static long? GetInt64OrNull(this SqliteDataReader reader, int ordinal)
        {
            return reader.IsDBNull(ordinal) ? (long?)null : reader.GetInt64(ordinal);
        }

        private static SqliteCommand Build(SqliteConnection connection, string sql,
            SqliteTransaction transaction, (string Name, object Value)[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;

            // Leaving Transaction unset means the command runs in autocommit mode.
            if (transaction != null)
            {
                command.Transaction = transaction;
            }

            foreach (var parameter in parameters)
            {
                // A null value would leave the parameter without a value and make the command
                // fail, so it is bound as DBNull.Value instead, which SQLite stores as NULL.
                command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
            }

            return command;
        }
    }
}
