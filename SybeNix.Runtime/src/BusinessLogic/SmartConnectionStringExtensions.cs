using Ralvenor.VoyagerLibrary.Core.Data;

namespace SybeNix.Runtime.Code.BusinessLogic
{
    public static class SmartConnectionStringExtensions
    {
        /// <summary>
        /// True for the project's own database file: no provider name, or a VistaDB provider (the same rule that
        /// picks the VistaDB querier).
        /// </summary>
        public static bool IsVistaDB(this SmartConnectionString connectionString)
        {
            return string.IsNullOrEmpty(connectionString?.ProviderName)
                || connectionString.ProviderName.ToLowerInvariant().Contains("vistadb");
        }
    }
}
