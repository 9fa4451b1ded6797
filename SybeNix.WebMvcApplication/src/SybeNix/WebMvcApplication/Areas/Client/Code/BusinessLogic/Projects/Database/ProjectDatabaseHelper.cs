/*
 * Builds an unopened IDbConnection for a project connection string. It picks VistaDB when the
 * string contains the fixed VistaDB file name. Otherwise it uses SQL Server and lets the
 * ApplicationName decide how ProjectWriteProtocol marks the string.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using VistaDB.Provider;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using Ralvenor.VoyagerLibrary.Core.Data;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Database
{
    public static class ProjectDatabaseHelper
    {
        public static IDbConnection GetProjectConnection(string projectConnectionString)
        {
            // An empty string is rejected the same way as null.
            if (string.IsNullOrEmpty(projectConnectionString))
            {
                throw new ArgumentNullException("projectConnectionString");
            }
            
            // VistaDB is used
            if (projectConnectionString.ContainsNoCase(ServerProjectHelper.FixVistaDBFileName))
            {
                // VistaDB strings are always marked with the single-argument overload, so they
                // carry no enabled/disabled flag.
                var vistaConnectionString = ProjectWriteProtocol.MarkConnectionString(
                    new SmartConnectionString(projectConnectionString, "VistaDB.NET20"));
                return new VistaDBConnection(vistaConnectionString.ConnectionString);
            }

            { // analyse SQL Server application name:
                // A string that is not a valid SQL Server connection string throws here.
                var connectionStringBuilder = new SqlConnectionStringBuilder(projectConnectionString);
                var appName = connectionStringBuilder.ApplicationName;
                switch (appName)
                {
                // This name is connected as-is, without calling MarkConnectionString.
                case "SybeNix.WriteProtocol186": {
                    // re-connect but "forget" to enable write protocol
                    return new SqlConnection(connectionStringBuilder.ConnectionString);
                }
                default: {
                    // Only "SybeNix.WriteProtocol187" passes true. Any other name, including none,
                    // passes false.
                    var writeProtocolEnabled = appName == "SybeNix.WriteProtocol187";
                    var enabledConnectionString =
                        ProjectWriteProtocol.MarkConnectionString(
                            new SmartConnectionString(projectConnectionString, "System.Data.SqlClient"),
                            writeProtocolEnabled);
                    return new SqlConnection(enabledConnectionString.ConnectionString);
                }
                }
            }
        }
    }
}
