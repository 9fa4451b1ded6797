/*
 * Creates a SQL Server database on request: the name is validated, then the database is created
 * through a connection to master unless sys.databases already lists it. A second entry point
 * issues the same CREATE DATABASE on a connection the caller has already opened. Validation
 * returns a message instead of throwing, and an empty string means the name is acceptable.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    /// <summary>
    /// Stellt die optionale Anlage einer neuen SQL-Server-Datenbank vor dem Schreiben
    /// der normalen Ralvenor-Datentabellen sicher bereit.
    /// </summary>
    public static class SqlServerDatabaseProvisioningHelper
    {
        /// <summary>
        /// These names are refused as new databases, matched case-insensitively.
        /// </summary>
        private static readonly string[] SystemDatabaseNames =
        {
            "master",
            "model",
            "msdb",
            "tempdb"
        };

        /// <summary>
        /// Legt die SQL-Server-Datenbank über die Master-Datenbank desselben Servers an,
        /// wenn sie korrekt benannt und noch nicht vorhanden ist.
        /// </summary>
        public static void EnsureDatabaseExistsIfRequested(SqlConnectionStringBuilder destinationConnectionStringBuilder, bool createDatabaseIfMissing)
        {
            // Nothing is validated or opened when creation was not requested.
            if (createDatabaseIfMissing is false)
            {
                return;
            }

            // The trimmed name is used for both the existence check and the CREATE statement.
            string databaseName = destinationConnectionStringBuilder.InitialCatalog.Trim();
            string databaseNameViolation = ValidateNewDatabaseName(databaseName);
            if (string.IsNullOrEmpty(databaseNameViolation) is false)
            {
                throw new InvalidOperationException(databaseNameViolation);
            }

            // The copy keeps the server and credentials but targets master, because the
            // destination database may not exist yet to connect to.
            SqlConnectionStringBuilder masterConnectionStringBuilder = new SqlConnectionStringBuilder(destinationConnectionStringBuilder.ConnectionString)
            {
                InitialCatalog = "master"
            };

            using SqlConnection connection = new SqlConnection(masterConnectionStringBuilder.ConnectionString);
            connection.Open();

            // An existing database is left unchanged, so repeated calls complete without error.
            if (DatabaseExists(connection, databaseName))
            {
                return;
            }

            using SqlCommand command = CreateDatabaseCommand(connection, databaseName);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Legt die bereits auf einer System-Datenbank geöffnete Ziel-Datenbank an.
        /// </summary>
        internal static async Task CreateDatabaseAsync(SqlConnection connection, string databaseName)
        {
            // Same validation as the synchronous path, but there is no existence check, so the
            // statement runs whether or not the database exists.
            string databaseNameViolation = ValidateNewDatabaseName(databaseName);
            if (string.IsNullOrEmpty(databaseNameViolation) is false)
            {
                throw new InvalidOperationException(databaseNameViolation);
            }

            using SqlCommand command = CreateDatabaseCommand(connection, databaseName);
            await command.ExecuteNonQueryAsync(CancellationToken.None);
        }

        /// <summary>
        /// Both callers validate the name first; because it then contains no brackets or single
        /// quotes, wrapping it in [ ] delimits it as one identifier, e.g. My Db becomes CREATE
        /// DATABASE [My Db].
        /// </summary>
        private static SqlCommand CreateDatabaseCommand(SqlConnection connection, string databaseName)
        {
            SqlCommand command = connection.CreateCommand();
            command.CommandText = "CREATE DATABASE [" + databaseName + "]";
            return command;
        }

        /// <summary>
        /// Prüft den vom Administrator eingegebenen Namen vor Anmeldung oder DDL-Ausführung.
        /// </summary>
        public static string ValidateNewDatabaseName([AllowNull] string databaseName)
        {
            // Null and whitespace-only input both become empty and receive the name-required
            // message.
            string name = databaseName?.Trim() ?? string.Empty;
            if (string.IsNullOrEmpty(name))
            {
                return "Bitte geben Sie den Namen der neuen SQL-Datenbank an.";
            }

            // Brackets and single quotes are rejected because the name is later placed inside [ ]
            // in the DDL text.
            if (name.Contains('\'') || name.Contains('[') || name.Contains(']'))
            {
                return "Der Name der neuen SQL-Datenbank darf keine einfachen Anführungszeichen oder eckigen Klammern enthalten.";
            }

            // An ordinal case-insensitive match, so MASTER is refused just like master.
            if (SystemDatabaseNames.Any(systemName => string.Equals(systemName, name, StringComparison.OrdinalIgnoreCase)))
            {
                return "Der Name der neuen SQL-Datenbank darf keine SQL-Server-Systemdatenbank sein.";
            }

            return string.Empty;
        }

        private static bool DatabaseExists(SqlConnection connection, string databaseName)
        {
            using SqlCommand command = connection.CreateCommand();
            // Here the name is passed as a parameter rather than concatenated into the SQL text.
            command.CommandText = "SELECT COUNT(1) FROM sys.databases WHERE name = @name";
            command.Parameters.AddWithValue("@name", databaseName);
            // COUNT(1) returns a single integer; any positive count means the name is already
            // taken.
            return Convert.ToInt32(command.ExecuteScalar()) > 0;
        }
    }
}
