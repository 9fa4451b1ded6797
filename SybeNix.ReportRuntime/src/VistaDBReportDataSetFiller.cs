/*
 * Does the same work as the SQL Server filler, but against VistaDB. Both methods use the full
 * connection string as given and ignore the provider-free one.
 */
namespace SybeNix.ReportRuntime.Code
{
    #region using

    using System;
    using System.Data;
    using VistaDB.Provider;
    using SybeNix.ReportRuntime.Properties;

    #endregion

    public class VistaDBReportDataSetFiller : IReportDataSetFiller
    {
        #region IReportDataSetFiller Members

        /*----------------------------------------------------------------------*/
        public DataSet Fill(DataSet dataSet, string connectionStringWithoutProvider, string connectionString, string sqlQueries)
        {
            // connectionStringWithoutProvider is not read here; the full string goes to
            // VistaDBConnection unchanged.
            using (var con = new VistaDBConnection(connectionString)) {
                var da = new VistaDBDataAdapter {
                    SelectCommand = new VistaDBCommand {
                        CommandText = sqlQueries, Connection = con
                    }
                };
                da.Fill(dataSet);
                return dataSet;
            }
        }

        /*----------------------------------------------------------------------*/
        public bool TestConnectionValid(out Exception error, string connectionStringWithoutProvider, string connectionString)
        {
            // Only the full string is checked. A null or empty string returns false, with an error
            // built from a resource message.
            if (string.IsNullOrEmpty(connectionString)) {
                error = new Exception(Resources.ReportRuntime_SR_VistaDBReportDataSetFiller_CS_Empty);
                return false;
            }
            try {
                using (var con = new VistaDBConnection(connectionString)) {
                    var ds = new DataSet();
                    var da = new VistaDBDataAdapter {
                        SelectCommand = new VistaDBCommand {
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
    } // class VistaDBReportDataSetFiller
} // namespace
