using System.Diagnostics;

namespace Ralvenor.VoyagerLibrary.Core.Data.Logging
{
    /// <summary>
    /// Traces failed queries of the queriers.
    /// </summary>
    internal static class DataTrace
    {
        public static void QueryFailed(string sql, Exception error)
        {
            Trace.TraceWarning("[Data] Query failed: {0}{1}{2}", error.Message, Environment.NewLine, sql);
        }
    }
}
