using Ralvenor.VoyagerLibrary.Core.Data;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.Data;

public static class SmartConnectionStringGarravioExtensions
{
    /// <summary>
    /// Get a new SmartConnectionString, that appends the TrustServerCertificate argument for SQL Server connections.
    /// Will only add that argument, if ProviderName is System.Data.SqlClient or Microsoft.Data.SqlClient and ConnectionString does not contain TrustServerCertificate.
    ///
    /// Will return unchanged scs, if ProviderName is not a SQL Server client or if it already contains TrustServerCertificate.
    /// </summary>
    public static SmartConnectionString? CheckAddSqlServerTrustServerCertificate(this SmartConnectionString? scs)
    {
        if (scs == null)
            return null;

        if (scs.ProviderName.EqualsNoCase("System.Data.SqlClient")
            || scs.ProviderName.EqualsNoCase("Microsoft.Data.SqlClient"))
        {
            var conString = scs.ConnectionString;

            if (conString == null)
                return null;

            bool hasTrustServerCertificate = conString.ContainsNoCase("TrustServerCertificate");

            if (!hasTrustServerCertificate)
            {
                conString += ";TrustServerCertificate=True";
                return new SmartConnectionString(conString, scs.ProviderName ?? string.Empty);
            }

            return scs;
        }
        else
        {
            return scs;
        }
    }
}
