/*
 * Describes test data storage: column definitions named for data binding, and tables for data sets
 * and their rows.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using System.Data.Common;
    using Microsoft.Data.SqlClient;
    using VistaDB;
    using VistaDB.Provider;
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using SybeNix.Runtime.Code.Data.VistaDB;

    internal static class TestDataSchema
    {
        /// <summary>
        /// Each entry pairs a column name with its type only, with no NULL or default clause.
        /// </summary>
        internal static readonly (string Name, string TypeName)[] Columns =
        [
            ("DataBindingSetID", "NVARCHAR(36)"), ("DataBindingRowID", "NVARCHAR(36)"),
            ("DataBindingPayload", "NTEXT"), ("DataTextMaterialized", "INTEGER"),
        ];

        /// <summary>
        /// Row IDs are unique only within a DataSetID; Position is not constrained, so two rows may
        /// share one.
        /// </summary>
        internal static readonly string[] Tables =
        [
            "CREATE TABLE [TestDataSets] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY,[TestUnitID] INTEGER NOT NULL,[Name] NVARCHAR(200) NOT NULL,[Revision] NVARCHAR(64) NOT NULL,[ColumnsJson] NTEXT NOT NULL)",
            "CREATE TABLE [TestDataRows] ([DataSetID] NVARCHAR(36) NOT NULL,[ID] NVARCHAR(36) NOT NULL,[Position] INTEGER NOT NULL,[ValuesJson] NTEXT NOT NULL,CONSTRAINT [PK_TestDataRows] PRIMARY KEY ([DataSetID],[ID]))",
        ];
    }
}
