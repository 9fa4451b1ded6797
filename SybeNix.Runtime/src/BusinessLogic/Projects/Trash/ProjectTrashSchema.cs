/*
 * Creates and upgrades the ProjectTrashEntries table that holds trashed items, and declares the
 * records for snapshot tables and files. EnsureCreated can be called on every start: each step
 * first checks for its table, column or index, except when newDatabase is true, where all of them
 * are created without checks.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

internal static class ProjectTrashSchema
{
    internal static void EnsureCreated(IAdoNetQuerier db, bool newDatabase = false)
    {
        if (newDatabase || !db.ContainsTable("[ProjectTrashEntries]"))
        {
            // The payload column type depends on the database engine.
            var image = db.ConnectionString.IsVistaDB() ? "IMAGE" : "VARBINARY(MAX)";
            db.ExecuteNonQuery($@"CREATE TABLE {"[ProjectTrashEntries]"} (
    [ID] NVARCHAR(36) NOT NULL PRIMARY KEY,
    [Kind] NVARCHAR(32) NOT NULL,
    [ObjectID] INTEGER NOT NULL,
    [Title] NVARCHAR(512) NOT NULL,
    [OriginalPath] NTEXT NOT NULL,
    [OriginalParentKind] NVARCHAR(32) NOT NULL,
    [OriginalParentID] INTEGER NOT NULL,
    [OriginAccess] NTEXT NULL,
    [DeletedByUserID] INTEGER NOT NULL,
    [DeletedUtc] DATETIME NOT NULL,
    [ExpiresUtc] DATETIME NOT NULL,
    [ObjectCount] INTEGER NOT NULL,
    [PayloadVersion] INTEGER NOT NULL,
    [Payload] {image} NOT NULL
)");
        }
        // Older tables get the nullable OriginAccess column. New tables already have it from the
        // CREATE above.
        if (!newDatabase && !db.ContainsTableColumn("ProjectTrashEntries", "OriginAccess"))
            db.ExecuteNonQuery("ALTER TABLE [ProjectTrashEntries] ADD [OriginAccess] NTEXT NULL");
        if (newDatabase || !db.ContainsIndex("[ProjectTrashEntries]", "[IX_ProjectTrashEntries_ExpiresUtc]"))
            db.ExecuteNonQuery("CREATE INDEX [IX_ProjectTrashEntries_ExpiresUtc] ON [ProjectTrashEntries] ([ExpiresUtc])");
        if (newDatabase || !db.ContainsIndex("[ProjectTrashEntries]", "[IX_ProjectTrashEntries_DeletedUtc]"))
            db.ExecuteNonQuery("CREATE INDEX [IX_ProjectTrashEntries_DeletedUtc] ON [ProjectTrashEntries] ([DeletedUtc], [ID])");
    }
}

/// <summary>
/// Each row holds one value per entry in Columns, in the same order, and ReplayTable rejects rows
/// that do not.
/// </summary>
internal sealed record ProjectTrashTable(string Name, string[] Columns, List<object[]> Rows);
internal sealed record ProjectTrashFile(string Path, byte[] Bytes);
