using System.Data.Common;
using Microsoft.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

namespace Ralvenor.VoyagerLibrary.Core.Data.Sql
{
    /// <summary>
    /// Defines a collection of sql adonet parameters.
    /// </summary>
    public class AdoNetSqlParameterCollection : AdoNetBaseParameterCollection<SqlParameter>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetSqlParameterCollection"/> class.
        /// </summary>
        public AdoNetSqlParameterCollection() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetSqlParameterCollection"/> class.
        /// </summary>
        public AdoNetSqlParameterCollection(params DbParameter[] parameters) : base(parameters)
        {

        }
    }
}
