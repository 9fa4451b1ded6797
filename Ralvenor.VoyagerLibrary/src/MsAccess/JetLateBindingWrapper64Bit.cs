/*
 * Compacts an Access database file by calling DAO.DBEngine.120 through COM late binding, with no
 * compile-time reference to DAO. Refreshing the cache is only traced, not performed.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Ralvenor.VoyagerLibrary.Core.Data.MsAccess
{
    internal static class JetLateBindingWrapper64Bit
    {
        public static void CompactDatabase(string sourceFilePath, string destinationFilePath)
        {
            // GetTypeFromProgID returns null instead of throwing when the ProgID is not
            // registered, hence the explicit check.
            Type daoDbEngine120Type = Type.GetTypeFromProgID("DAO.DBEngine.120");
            if (daoDbEngine120Type == null)
            {
                throw new Exception("DAO.DBEngine.120 not found.");
            }

            object daoDbEngine = Activator.CreateInstance(daoDbEngine120Type);
            // Both paths are passed to the COM method unchanged.
            daoDbEngine120Type.InvokeMember("CompactDatabase", BindingFlags.InvokeMethod, null, daoDbEngine, new object[] { sourceFilePath, destinationFilePath });
        }

        public static void RefreshDatabaseCache(string connectionString)
        {
            Trace.TraceInformation("NOT refreshing the database cache of '" + connectionString + "' because being in a 64-bit process, and no way yet found to do so here.");
        }
    }
}
