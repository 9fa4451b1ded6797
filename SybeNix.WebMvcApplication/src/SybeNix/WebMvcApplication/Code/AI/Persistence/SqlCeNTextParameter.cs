using System;
using System.Data;
using Dapper;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// SQL-CE NTEXT braucht einen Wert von System.String; der normale Dapper-String-Handler übergibt ihn als metadatenlosen
    /// KeString und verursacht deshalb einen internen SQL-CE-Fehler.
    /// </summary>
    internal sealed class SqlCeNTextParameter : SqlMapper.ICustomQueryParameter
    {
        private readonly string? _value;

        public SqlCeNTextParameter(string? value)
        {
            _value = value;
        }

        public static SqlCeNTextParameter Create(string? value) => new(value);

        public void AddParameter(IDbCommand command, string name)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // A null text is sent as DBNull, because a null parameter value is not accepted by
            // ADO.NET as SQL NULL.
            parameter.Value = _value is null ? DBNull.Value : _value;
            // The explicit System.String value with DbType.String replaces Dapper's default string
            // handling, which SQL CE rejects for NTEXT.
            parameter.DbType = DbType.String;
            command.Parameters.Add(parameter);
        }
    }
}
