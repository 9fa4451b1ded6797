namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;

    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using Ralvenor.VoyagerLibrary.Core.Data.Base;

    /// <summary>
    /// Extension methods and operators for ADO.NET updaters.
    /// </summary>
    public static class AdoNetUpdaterExtensions
    {
        /// <summary>
        /// Sets the primary keys for the table accessible by the ADO.NET updater.
        /// </summary>
        /// <param name="updater">
        /// This ADO.NET updater.
        /// </param>
        /// <param name="primaryKey">
        /// The (first) primary key.
        /// </param>
        /// <param name="additionalPrimaryKeys">
        /// The additional primary keys.
        /// </param>
        /// <typeparam name="TCommand">
        /// Type of the ADO.NET command object.
        /// </typeparam>
        /// <typeparam name="TConnection">
        /// Type of the ADO.NET connection object.
        /// </typeparam>
        /// <typeparam name="TDataAdapter">
        /// Type of the ADO.NET data adapter object.
        /// </typeparam>
        /// <typeparam name="TParameter">
        /// Type of the ADO.NET parameter object.
        /// </typeparam>
        public static void SetPrimaryKey<TCommand, TConnection, TDataAdapter, TParameter>(
            this AdoNetBaseUpdater<TCommand, TConnection, TDataAdapter, TParameter> updater, string primaryKey,
            params string[] additionalPrimaryKeys) where TCommand : DbCommand, new()
                                                   where TConnection : DbConnection, new()
                                                   where TDataAdapter : DbDataAdapter, new()
                                                   where TParameter : DbParameter, new()
        {
            // The "Table" name in the third check refers to the updater property, not to a method
            // parameter.
            if (updater == null)
                throw new ArgumentNullException("updater");
            if (string.IsNullOrEmpty(primaryKey))
                throw new ArgumentNullException("primaryKey");
            if (updater.Table == null)
                throw new ArgumentNullException("Table");
            // The first key always leads the list; the additional keys are appended after it.
            var primaryKeys = new List<string>
                                  {
                                      primaryKey
                                  };
            // Union drops duplicate names, so passing ("Id", "Id") gives a single key entry. The
            // params array is read without a null check, so an explicit null throws here.
            if (additionalPrimaryKeys.Length > 0)
                primaryKeys = new List<string>(primaryKeys.Union(additionalPrimaryKeys).ToList());
            // The key columns follow the table's column order, not the order of the arguments, and
            // names that match no column are skipped silently. If nothing matches, the primary key
            // is set to an empty array, which clears it.
            updater.Table.PrimaryKey =
                updater.Table.Columns.Cast<DataColumn>().Where(c => primaryKeys.Contains(c.ColumnName)).ToArray();
        }

        /// <summary>
        /// Sets the primary keys for the table accessible by the ADO.NET updater.
        /// </summary>
        /// <param name="updater">
        /// This ADO.NET updater.
        /// </param>
        /// <param name="primaryKey">
        /// The (first) primary key.
        /// </param>
        /// <param name="additionalPrimaryKeys">
        /// The additional primary keys.
        /// </param>
        public static void SetPrimaryKey(
            this IAdoNetUpdater updater, string primaryKey,
            params string[] additionalPrimaryKeys)
        {
            if (updater == null)
                throw new ArgumentNullException("updater");
            if (string.IsNullOrEmpty(primaryKey))
                throw new ArgumentNullException("primaryKey");
            if (updater.Table == null)
                throw new ArgumentNullException("Table");
            var primaryKeys = new List<string>
                                  {
                                      primaryKey
                                  };
            // This overload repeats the generic one step for step, so a change to one of them
            // needs the same change in the other.
            if (additionalPrimaryKeys.Length > 0)
                primaryKeys = new List<string>(primaryKeys.Union(additionalPrimaryKeys).ToList());
            updater.Table.PrimaryKey =
                updater.Table.Columns.Cast<DataColumn>().Where(c => primaryKeys.Contains(c.ColumnName)).ToArray();
        }
    }
}
