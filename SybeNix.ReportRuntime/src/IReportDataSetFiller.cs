/*
 * Declares how a DataSet gets filled from SQL query text using both a provider-free and a full
 * connection string, and how a connection is tested.
 */
using System;
using System.Data;

namespace SybeNix.ReportRuntime.Code {
    public interface IReportDataSetFiller {

        // Methods
        DataSet Fill(DataSet dataSet, String connectionStringWithoutProvider, String connectionString, String sqlQueries);

        /// <summary>
        /// A failed test reports its cause through the out error.
        /// </summary>
        Boolean TestConnectionValid(out Exception error, String connectionStringWithoutProvider, String connectionString);

    }
}
