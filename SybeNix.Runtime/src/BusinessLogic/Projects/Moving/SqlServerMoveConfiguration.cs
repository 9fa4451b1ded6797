/*
 * Prepares SQL Server data access for a project move: Initialize builds a querier and updater
 * information from the given connection string and exposes them as properties, which stay null
 * until Initialize has run.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;

using System;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Sql;

public class SqlServerMoveConfiguration : IMoveConfiguration, IDisposable
{
    public void Dispose()
    {
        doDispose();
        // Stops the finalizer from running after an explicit Dispose has already called doDispose.
        GC.SuppressFinalize(this);
    }

    public void Initialize(DbConnectionStringBuilder connectionStringBuilder)
    {
        // The second argument names the SqlClient provider for this connection string.
        var connectionString = new SmartConnectionString(connectionStringBuilder.ConnectionString, "System.Data.SqlClient");

        DataQuerier = new AdoNetSqlQuerier();
        DataQuerier.Initialize((DataCacheManager)null);
        // The querier gets the string as returned by MarkConnectionString, not the raw one.
        DataQuerier.ConnectionString = SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility.ProjectWriteProtocol.MarkConnectionString(connectionString);

        DataUpdaterInfo = new AdoNetUpdaterInformation(false);
    }

    public IAdoNetQuerier DataQuerier { get; private set; }

    public string AlternativeConnectionStringForConfigFile { get; set; }

    public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

    ~SqlServerMoveConfiguration()
    {
        doDispose();
    }

    private void doDispose()
    {
    }
}
