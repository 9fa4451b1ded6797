/*
 * Holds the table DDL for test case revision history: revision rows with payloads, a map from
 * objects to the revision they came from, and binary assets per revision.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using System.Data.Common;
    using Microsoft.Data.SqlClient;
    using VistaDB;
    using VistaDB.Provider;
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using SybeNix.Runtime.Code.Data.VistaDB;

    /// <summary>Hard-cut native version-history schema.</summary>
    internal static class TestCaseVersionsSchema
    {
        /// <summary>
        /// A test case can hold each RevisionNumber once and each OperationID once, so replaying
        /// one operation for the same case fails instead of adding a revision.
        /// TestCaseRevisionOrigins keeps one row per ObjectType and ObjectID, and these tables
        /// declare no foreign keys among themselves.
        /// </summary>
        internal static readonly string[] Tables =
        [
            "CREATE TABLE [TestCaseRevisions] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY,[TestCaseID] INTEGER NOT NULL,[RevisionNumber] INTEGER NOT NULL,[PredecessorID] NVARCHAR(36) NULL,[ContentHash] NVARCHAR(64) NOT NULL,[CreatedByUserID] INTEGER NOT NULL,[CreatedByName] NVARCHAR(350) NOT NULL,[CreatedUtc] DATETIME NOT NULL,[Note] NTEXT NOT NULL,[OperationID] NVARCHAR(36) NOT NULL,[RestoredFromID] NVARCHAR(36) NULL,[IsBaseline] INTEGER NOT NULL,[Payload] NTEXT NOT NULL,CONSTRAINT [UX_TestCaseRevisionNumber] UNIQUE ([TestCaseID],[RevisionNumber]),CONSTRAINT [UX_TestCaseRevisionOperation] UNIQUE ([TestCaseID],[OperationID]))",
            "CREATE TABLE [TestCaseRevisionOrigins] ([ObjectType] NVARCHAR(32) NOT NULL,[ObjectID] INTEGER NOT NULL,[RevisionID] NVARCHAR(36) NOT NULL,[ContentHash] NVARCHAR(64) NOT NULL,CONSTRAINT [PK_TestCaseRevisionOrigins] PRIMARY KEY ([ObjectType],[ObjectID]))",
            "CREATE TABLE [TestCaseRevisionAssets] ([RevisionID] NVARCHAR(36) NOT NULL,[AssetID] NVARCHAR(64) NOT NULL,[Content] IMAGE NOT NULL,CONSTRAINT [PK_TestCaseRevisionAssets] PRIMARY KEY ([RevisionID],[AssetID]))",
        ];
    }
}
