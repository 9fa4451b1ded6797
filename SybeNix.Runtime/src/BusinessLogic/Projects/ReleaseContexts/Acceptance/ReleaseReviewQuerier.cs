/*
 * Intercepts calls to an IAdoNetQuerier through DispatchProxy so that, during a release review,
 * database work runs inside one ReleaseReviewTransaction. Create builds the proxy and stores the
 * wrapped querier and the transaction in it. Invoke then dispatches on the called method's name.
 * Updater and transaction scope requests get objects bound to the transaction. Table and column
 * lookups and the four supported Execute methods build commands through transaction.Command, using
 * SQL prepared by the wrapped querier and copied parameters. Other Execute methods and
 * GetConnection throw, and every remaining member is forwarded to the wrapped querier.
 */
using System.Data;
using System.Data.Common;
using System.Reflection;
using Microsoft.Data.SqlClient;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

public class ReleaseReviewQuerier : DispatchProxy
{
    /// <summary>
    /// Both fields are assigned only by Create, right after the proxy instance is made.
    /// </summary>
    private IAdoNetQuerier original = null!;
    private ReleaseReviewTransaction transaction = null!;
    internal static IAdoNetQuerier Create(IAdoNetQuerier original, ReleaseReviewTransaction transaction)
    {
        IAdoNetQuerier proxy = DispatchProxy.Create<IAdoNetQuerier, ReleaseReviewQuerier>();
        ReleaseReviewQuerier typed = (ReleaseReviewQuerier)(object)proxy;
        typed.original = original;
        typed.transaction = transaction;
        return proxy;
    }
    /// <summary>
    /// Adds copies to the command so the caller's parameters stay in their own collection.
    /// Non-VistaDB parameters are cloned through ICloneable, which throws InvalidCastException if
    /// the type doesn't implement it.
    /// </summary>
    internal static DbParameter CloneParameter(DbCommand command, DbParameter source)
    {
        if (source is not VistaDBParameter vista)
            return (DbParameter)((ICloneable)source).Clone();
        VistaDBParameter clone = (VistaDBParameter)command.CreateParameter();
        clone.ParameterName = source.ParameterName;
        clone.Value = source.Value;
        clone.Direction = source.Direction;
        // Unknown and GeoGraphy are not copied, so the new parameter keeps the type it was created
        // with.
        if (vista.VistaDBType is not (VistaDB.VistaDBType.Unknown or VistaDB.VistaDBType.GeoGraphy))
            clone.VistaDBType = vista.VistaDBType;
        // A size of 0 or less leaves the new parameter's default size.
        if (source.Size > 0)
            clone.Size = source.Size;
        return clone;
    }
    /// <summary>
    /// Placeholders are replaced first, so the notification handlers see and may rewrite the
    /// replaced text, which is what gets returned.
    /// </summary>
    internal static string PrepareSql(IAdoNetQuerier original, string sql)
    {
        ReplaceSpecificSqlEventArgs e = new(original.ReplaceQueryPlaceholders(sql));
        original.NotifyReplaceSpecificSql(e);
        return e.Sql;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        ArgumentNullException.ThrowIfNull(targetMethod);
        // A null argument array is treated as empty, so the OfType lookups below work.
        args ??= [];
        if (targetMethod.Name == nameof(IAdoNetQuerier.CreateUpdater))
            return new ReleaseReviewUpdater(original, transaction);
        // A transaction scope opened inside the release transaction joins it: its commands run in
        // that transaction, which its owner commits or rolls back.
        if (targetMethod.Name == nameof(IAdoNetQuerier.CreateTransactionScope))
            return new JoinedTransactionScope();
        if (targetMethod.Name is nameof(IAdoNetQuerier.ContainsTable) or nameof(IAdoNetQuerier.GetTableNames))
        {
            using DbCommand schema = transaction.Command("");
            // VistaDB lists tables from its own schema table, while SQL Server reads base tables
            // from INFORMATION_SCHEMA.
            schema.CommandText = schema is VistaDBCommand
                ? "SELECT [name] FROM [database schema] WHERE [typeid]=1"
                : "SELECT [TABLE_NAME] FROM [INFORMATION_SCHEMA].[TABLES] WHERE [TABLE_TYPE]='BASE TABLE'";
            using DbDataReader reader = schema.ExecuteReader();
            List<string> tables = [];
            while (reader.Read())
                tables.Add(reader.GetString(0).Trim());
            // ContainsTable takes its single string argument, strips the brackets and compares
            // case-insensitively, so "[users]" matches a stored "Users".
            return targetMethod.Name == nameof(IAdoNetQuerier.GetTableNames)
                ? tables.ToArray()
                : tables.Contains(args.OfType<string>().Single().Trim('[', ']'), StringComparer.OrdinalIgnoreCase);
        }
        if (targetMethod.Name == nameof(IAdoNetQuerier.ContainsTableColumn))
        {
            string[] names = args.OfType<string>().ToArray();
            string table = names[0].Trim('[', ']');
            // The name is put into SQL text, so it must be letters, digits and underscores not
            // starting with a digit: "Users" passes, "dbo.Users" throws.
            if (!System.Text.RegularExpressions.Regex.IsMatch(table, "^[A-Za-z_][A-Za-z0-9_]*$"))
                throw new ArgumentException("Invalid table identifier.");
            using DbCommand schema = transaction.Command($"SELECT TOP 0 * FROM [{table}]");
            using DbDataReader reader = schema.ExecuteReader();
            // TOP 0 returns no rows but still gives the column names. The second string argument,
            // with its brackets stripped, is compared to each name case-insensitively.
            return Enumerable.Range(0, reader.FieldCount).Any(index =>
                string.Equals(reader.GetName(index), names[1].Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
        }
        if (targetMethod.Name is nameof(IAdoNetQuerier.ExecuteTable) or nameof(IAdoNetQuerier.ExecuteRow)
            or nameof(IAdoNetQuerier.ExecuteValue) or nameof(IAdoNetQuerier.ExecuteNonQuery))
        {
            // Single() requires exactly one string argument, the SQL text, and throws if there are
            // none or several.
            string sql = args.OfType<string>().Single();
            using DbCommand command = transaction.Command(PrepareSql(original, sql));
            // Parameters from every parameter collection argument are added, in argument order.
            foreach (IAdoNetParameterCollection collection in args.OfType<IAdoNetParameterCollection>())
                foreach (DbParameter source in collection)
                    command.Parameters.Add(CloneParameter(command, source));
            if (targetMethod.Name == nameof(IAdoNetQuerier.ExecuteValue))
                return command.ExecuteScalar();
            if (targetMethod.Name == nameof(IAdoNetQuerier.ExecuteNonQuery))
            {
                int rows = command.ExecuteNonQuery();
                // Only writes through ExecuteNonQuery pass the wrapped querier to the
                // transaction's invalidation step. Reads and scalar queries don't.
                transaction.InvalidateAfterCompletion(original);
                return rows;
            }
            DataTable table = new();
            using DbDataAdapter adapter = command is VistaDBCommand vista
                ? new VistaDBDataAdapter(vista) : new SqlDataAdapter((SqlCommand)command);
            // Add lets Fill create the result's columns in the empty table.
            adapter.MissingSchemaAction = MissingSchemaAction.Add;
            adapter.Fill(table);
            if (targetMethod.Name == nameof(IAdoNetQuerier.ExecuteRow))
                return table.Rows.Count == 0 ? null : table.Rows[0];
            // Any int argument, which marks a paged overload, makes the call throw.
            if (args.OfType<int>().ToArray().Length != 0)
                throw new NotSupportedException("Release capture does not support paged querier calls.");
            return table;
        }
        // Execute variants not handled above, and GetConnection, would reach the database outside
        // the transaction, so they are refused.
        if (targetMethod.Name.StartsWith("Execute", StringComparison.Ordinal)
            || targetMethod.Name is nameof(IAdoNetQuerier.GetConnection) or nameof(IAdoNetQuerier.CreateUpdater))
        {
            throw new NotSupportedException("Unsupported operation inside release capture: " + targetMethod.Name);
        }
        // Reflection wraps exceptions in TargetInvocationException. The inner exception is
        // rethrown with its original stack trace so callers see the real error.
        try { return targetMethod.Invoke(original, args); }
        catch (TargetInvocationException ex) when (ex.InnerException != null)
        { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
    }

    private sealed class JoinedTransactionScope : IAdoNetTransactionScope
    {
        public void Commit() { }
        public void Rollback() { }
        public void Dispose() { }
    }
}
