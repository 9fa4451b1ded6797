/*
 * Binds the generic base updater to SqlClient types; its only own work is supplying a
 * SqlCommandBuilder for the adapter the base passes in.
 */
using Microsoft.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

namespace Ralvenor.VoyagerLibrary.Core.Data.Sql
{
    public sealed class AdoNetSqlUpdater : AdoNetBaseUpdater<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>
    {
        public AdoNetSqlUpdater(AdoNetSqlQuerier querier) : base(querier)
        {
        }

        protected override System.Data.Common.DbCommandBuilder CreateCommandBuilder(SqlDataAdapter adapter) => new SqlCommandBuilder(adapter);
    }
}
