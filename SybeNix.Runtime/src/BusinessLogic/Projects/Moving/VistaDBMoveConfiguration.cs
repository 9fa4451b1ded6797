/*
 * Prepares VistaDB data access for a project move: Initialize builds a VistaDB querier and updater
 * information from the given connection string, and both properties stay null until Initialize has
 * run.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;

using System;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;

public class VistaDBMoveConfiguration : IMoveConfiguration, IDisposable
{
    public void Dispose()
    {
        doDispose();
        GC.SuppressFinalize(this);
    }

    public void Initialize(DbConnectionStringBuilder connectionStringBuilder)
    {
        // No provider name is given here, unlike the SQL Server configuration.
        var connectionString = new SmartConnectionString(connectionStringBuilder.ConnectionString);

        DataQuerier = new SybeNix.Runtime.Code.Data.VistaDB.AdoNetVistaDBQuerier(true);
        DataQuerier.Initialize((DataCacheManager)null);
        // The connection string is assigned unchanged, after Initialize has been called on the
        // querier.
        DataQuerier.ConnectionString = connectionString;

        DataUpdaterInfo = new AdoNetUpdaterInformation(false);
    }

    public IAdoNetQuerier DataQuerier { get; private set; }

    public string AlternativeConnectionStringForConfigFile { get; set; }

    public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

    ~VistaDBMoveConfiguration()
    {
        doDispose();
    }

    private void doDispose()
    {
    }
}
