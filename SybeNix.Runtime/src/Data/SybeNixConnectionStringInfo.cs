/*
 * Picks the querier for a connection string. A missing or empty provider name, or one containing
 * "vistadb" in any letter case, gets a VistaDB querier, and every other provider is handled by the
 * base class.
 */
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using SybeNix.Runtime.Code.Data.VistaDB;

namespace SybeNix.Runtime.Code.Data;

public class SybeNixConnectionStringInfo : ConnectionStringInfo
{
    /// <summary>
    /// Only the VistaDB querier receives this flag. The base-class path ignores it.
    /// </summary>
    private readonly bool isQuick;

    public SybeNixConnectionStringInfo(SmartConnectionString? connectionString, bool isQuick = false)
        : base(connectionString)
    {
        this.isQuick = isQuick;
    }

    public override IAdoNetQuerier CreateQuerierInstance()
    {
        if (string.IsNullOrEmpty(ConnectionString?.ProviderName)
            || ConnectionString.ProviderName.ToLowerInvariant().Contains("vistadb"))
        {
            return new AdoNetVistaDBQuerier(isQuick);
        }

        return base.CreateQuerierInstance();
    }
}
