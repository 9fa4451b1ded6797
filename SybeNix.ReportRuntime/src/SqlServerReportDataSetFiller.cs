/*
 * Fills a DataSet from SQL Server and checks whether a connection string works, as one
 * IReportDataSetFiller. Both methods go through the same helper. It uses the provider-free
 * connection string when one is given, and otherwise strips the provider from the full one.
 */
namespace SybeNix.ReportRuntime.Code
{
    #region using

    using System;
    using System.Data;
    using SybeNix.ReportRuntime.Properties;

    #endregion

    public class SqlServerReportDataSetFiller : IReportDataSetFiller
    {
        #region IReportDataSetFiller Members

        /*----------------------------------------------------------------------*/
        public DataSet Fill(DataSet dataSet, string connectionStringWithoutProvider, string connectionString, string sqlQueries)
        {
            // The connection is disposed when the block ends; the adapter opens and closes it
            // itself around Fill.
            using (var con = new Microsoft.Data.SqlClient.SqlConnection(getEffectiveConnectionStringWithoutProvider(connectionStringWithoutProvider, connectionString))) {
                var da = new Microsoft.Data.SqlClient.SqlDataAdapter {
                    SelectCommand = new Microsoft.Data.SqlClient.SqlCommand {
                        CommandText = sqlQueries, Connection = con
                    }
                };
                // The result sets of the query text are loaded into the DataSet passed in, which
                // is also the return value.
                da.Fill(dataSet);
                return dataSet;
            }
        }

        /*----------------------------------------------------------------------*/
        public bool TestConnectionValid(out Exception error, string connectionStringWithoutProvider, string connectionString)
        {
            var cs = getEffectiveConnectionStringWithoutProvider(connectionStringWithoutProvider, connectionString);
            // Checked before connecting, so an empty string is reported as an error instead of
            // being passed to the connection.
            if (string.IsNullOrEmpty(cs)) {
                error = new Exception(Resources.ReportRuntime_SR_VistaDBReportDataSetFiller_CS_Empty);
                return false;
            }
            try {
                using (var con = new Microsoft.Data.SqlClient.SqlConnection(cs)) {
                    var ds = new DataSet();
                    var da = new Microsoft.Data.SqlClient.SqlDataAdapter {
                        SelectCommand = new Microsoft.Data.SqlClient.SqlCommand {
                            CommandText = "SELECT TOP 1 * FROM [TestCases]", Connection = con
                        }
                    };
                    da.Fill(ds);
                    error = null;
                    return true;
                }
            } catch (Exception ex) {
                error = ex;
            }
            return false;
        }

        #endregion

        /*----------------------------------------------------------------------*/
        static string getEffectiveConnectionStringWithoutProvider(string connectionStringWithoutProvider, string connectionString) =>
            string.IsNullOrEmpty(connectionStringWithoutProvider) ? ConnectionHelper.RemoveProviderFromConnectionString(connectionString ?? string.Empty) : connectionStringWithoutProvider;
    } // class SqlServerReportDataSetFiller
} // namespace
