namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using System;
    using Microsoft.Data.SqlClient;
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using Ralvenor.VoyagerLibrary.Core.Data.Base;
    using SybeNix.Runtime.Code.Data.VistaDB;
    using SybeNix.Runtime.Properties;

    /// <summary>
    /// Applies the SQL Server query/index optimizations to a connected database.
    /// </summary>
    public static class SqlServerOptimizationApplier
    {
        /// <summary>
        /// Executes the SQL Server optimization batches against the querier.
        /// </summary>
        public static void ApplyOptimizations(IAdoNetQuerier querier)
        {
            if ((object)querier == null)
            {
                throw new ArgumentNullException(nameof(querier));
            }

            // A VistaDB querier is rejected before any batch runs, so nothing is partly applied.
            if (querier is AdoNetVistaDBQuerier)
            {
                throw new ArgumentException(Resources.OptimizeOnlySqlServer);
            }

            var sb = Resources.Str_SqlServerOptimizations;
            // GO is a batch separator, not SQL, so the script is split on it and the parts run as
            // separate batches.
            querier.ExecuteNonQueryBatch(AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(sb));
        }
    }
}
