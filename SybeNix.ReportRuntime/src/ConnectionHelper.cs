/*
 * Strips the first "provider" key and its value from a connection string, so the rest can be given
 * to a connection type that works with a single provider.
 */
namespace SybeNix.ReportRuntime.Code
{
    #region using

    using System;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    public static class ConnectionHelper
    {
        #region public methods

        /*----------------------------------------------------------------------*/
        public static string RemoveProviderFromConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString)) return connectionString;

            // The search is case-insensitive and finds the first match. For "Provider=X;Data
            // Source=y" it finds 0 and the ";" at 10 ends the cut, which leaves ";Data Source=y".
            // Trim then turns that into "Data Source=y".
            var providerPosition = connectionString.IndexOf("provider", StringComparison.InvariantCultureIgnoreCase);
            if (providerPosition < 0) return connectionString;

            var delimiterPosition = connectionString.IndexOf(";", providerPosition, StringComparison.Ordinal);
            // When no ";" follows, the cut runs to the end of the string.
            if (delimiterPosition < 0) delimiterPosition = connectionString.Length;
            var sb = connectionString.Remove(providerPosition, delimiterPosition - providerPosition);
            return sb.Trim(';');
        }

        #endregion
    } // class ConnectionHelper
} // namespace
