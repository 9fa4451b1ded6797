namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;
    using System.Diagnostics;
    using System.Text.RegularExpressions;

    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using Ralvenor.VoyagerLibrary.Core.Data.Logging;
    using Ralvenor.VoyagerLibrary.Core.Data.MsAccess;
    using Ralvenor.VoyagerLibrary.Core.Data.Sql;

    /// <summary>
    /// Information about a <see cref="SmartConnectionString"/>.
    /// </summary>
    public class ConnectionStringInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStringInfo"/> class.
        /// </summary>
        /// <param name="connectionString">
        /// The smart connection string.
        /// </param>
        public ConnectionStringInfo(SmartConnectionString connectionString)
        {
            if (connectionString == null)
                throw new ArgumentNullException(nameof(connectionString));
            // The stored value is a clone, so later changes to the caller's instance do not affect
            // it. The null check is done first, which keeps Clone from being called on null.
            ConnectionString = connectionString.Clone() as SmartConnectionString;
            if (!SmartConnectionString.IsNullOrEmpty(connectionString))
            {
                Trace.WriteLine("Using connection string: ");
                // The string is masked before it is logged so that password values never reach the
                // trace output.
                Trace.WriteLine(hideSecrets(connectionString.ConnectionString));
            }
            else Trace.TraceInformation("The database type cannot be detected from the passed connection string.");
        }

        /// <summary>
        /// Gets the smart connection string.
        /// </summary>
        /// <value>
        /// The smart connection string.
        /// </value>
        public SmartConnectionString ConnectionString { get; }

        /// <summary>
        /// Creates an appropriate instance of an <see cref="IAdoNetQuerier"/>.
        /// </summary>
        /// <returns>
        /// An appropriate querier instance.
        /// </returns>
        public virtual IAdoNetQuerier CreateQuerierInstance()
        {
            // An explicit provider name takes priority over guessing from the connection string.
            // The comparison is case-insensitive, and an unknown provider falls through to the
            // file-extension check.
            if (!string.IsNullOrEmpty(ConnectionString?.ProviderName))
            {
                switch (ConnectionString.ProviderName.ToLowerInvariant())
                {
                    case "system.data.oledb":
                        return new AdoNetMsAccessQuerier();
                    case "system.data.sqlclient":
                        return new AdoNetSqlQuerier();
                }
            }
            // Without a usable provider name, an .mdb or .accdb file reference anywhere in the
            // string selects the Access querier. For example, "Data Source=C:\\x.ACCDB" matches.
            if (ConnectionString?.ConnectionString?.ToLowerInvariant().Contains(".mdb") == true
                || ConnectionString?.ConnectionString?.ToLowerInvariant().Contains(".accdb") == true)
            {
                return new AdoNetMsAccessQuerier();

            }
            // A string that fits neither rule, including a null or empty one, throws here rather
            // than returning a default querier.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Replaces password values in a connection string so that it can be logged.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <returns>
        /// The connection string without password values.
        /// </returns>
        private static string hideSecrets(string connectionString)
        {
            // This replaces everything up to the next semicolon. For example, "User=a;Pwd = s3;"
            // becomes "User=a;Pwd=*****;", and the matched key keeps its original case.
            return string.IsNullOrEmpty(connectionString)
                       ? connectionString
                       : Regex.Replace(
                           connectionString,
                           @"(password|pwd)\s*=\s*[^;]*",
                           "$1=*****",
                           RegexOptions.IgnoreCase);
        }
    }
}
