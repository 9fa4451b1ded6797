/*
 * Fills a report's DataSet by running the given SQL text against the database of the host's
 * current project. It picks a VistaDB or a SQL Server adapter from the project's settings, and
 * tests that same connection by handing it to the matching library filler. The connection string
 * is read from the current project on each call. Only the SQL Server command gets the project's
 * configured command timeout, through checkSetCommandTimeout.
 */
using VistaDB.Provider;
using SybeNix.ReportRuntime.Code;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Data;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Main.Reporting
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    internal sealed class MyReportFiller : IReportDataSetFiller
    {
        /// <summary>
        /// Fills and returns the same DataSet that was passed in. The adapter opens and closes the
        /// connection around the query, and the using block disposes it afterwards.
        /// </summary>
        public DataSet Fill(DataSet dataSet, string connectionStringWithoutProvider,
            string connectionString, string sqlQueries)
        {
            Project project = MainHost.Current.CurrentProject;
            // Compared with true so that a null project falls through to the SQL Server branch.
            if (project?.Settings.IsVistaDBDatabase == true)
            {
                using (var connection = new VistaDBConnection(project.ConnectionString.ConnectionString))
                {
                    var vistaDbAdapter = new VistaDBDataAdapter
                    {
                        SelectCommand =
                                new VistaDBCommand
                                {
                                    Connection = connection,
                                    CommandText = sqlQueries
                                }
                    };
                    vistaDbAdapter.Fill(dataSet);
                }
            }
            else
            {
                using (var connection = new SqlConnection(project?.ConnectionString.ConnectionString))
                {
                    var sqlDataAdapater = new SqlDataAdapter
                    {
                        SelectCommand = (SqlCommand)checkSetCommandTimeout(
                            new SqlCommand
                            {
                                Connection = connection,
                                CommandText = sqlQueries
                            })
                    };
                    sqlDataAdapater.Fill(dataSet);
                }
            }

            return dataSet;
        }
        public bool TestConnectionValid(out Exception error, string connectionStringWithoutProvider,
            string connectionString)
        {
            Project project = MainHost.Current.CurrentProject;
            if (project?.Settings.IsVistaDBDatabase == true)
            {
                return (new VistaDBReportDataSetFiller())
                .TestConnectionValid(out error, null, project.ConnectionString.ConnectionString);
            }

            string connectionString2 = project?.ConnectionString.ConnectionString;
            // The same project connection string is passed as both arguments.
            return (new SqlServerReportDataSetFiller())
                .TestConnectionValid(out error, connectionString2, connectionString2);

        }
        /// <summary>
        /// Sets the timeout only for a positive configured value; zero, a negative value or a null
        /// project keeps the command's default. For example, 120 is applied but 0 is not.
        /// </summary>
        static DbCommand checkSetCommandTimeout(DbCommand command)
        {
            Project project = MainHost.Current.CurrentProject;
            if (project?.Settings.ConfigurationSettings.CommandTimeoutSeconds > 0)
                command.CommandTimeout = project.Settings.ConfigurationSettings.CommandTimeoutSeconds;

            return command;
        }
    }
}
