/*
 * Defines the two tables for library baselines: one payload row per baseline plus its binary
 * assets.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using System.Data.Common;
    using Microsoft.Data.SqlClient;
    using VistaDB;
    using VistaDB.Provider;
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using SybeNix.Runtime.Code.Data.VistaDB;

    internal static class LibraryBaselinesSchema
    {
        /// <summary>
        /// UX_LibraryBaselineOperation allows one baseline per OperationID, so recording the same
        /// operation twice fails; an asset ID may repeat across baselines but only once within one
        /// baseline.
        /// </summary>
        internal static readonly string[] Tables =
        [
            "CREATE TABLE [LibraryBaselines] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY,[OperationID] NVARCHAR(36) NOT NULL,[RequestHash] NVARCHAR(64) NOT NULL,[CapturedUtc] DATETIME NOT NULL,[PayloadHash] NVARCHAR(64) NOT NULL,[Payload] NTEXT NOT NULL,CONSTRAINT [UX_LibraryBaselineOperation] UNIQUE ([OperationID]))",
            "CREATE TABLE [LibraryBaselineAssets] ([BaselineID] NVARCHAR(36) NOT NULL,[AssetID] NVARCHAR(64) NOT NULL,[Content] IMAGE NOT NULL,CONSTRAINT [PK_LibraryBaselineAssets] PRIMARY KEY ([BaselineID],[AssetID]))",
        ];
    }
}
