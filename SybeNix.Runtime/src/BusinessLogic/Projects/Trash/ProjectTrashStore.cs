/*
 * Persists trash entries in the ProjectTrashEntries table through the project's DataQuerier. Add
 * writes a full entry including payload. ReadMetadata and ReadBatch return only catalog columns,
 * and only for unexpired rows. ReadBatch pages newest-first with a cursor. Read loads the full
 * entry, and Remove deletes by ID. Every call keys rows by the GUID's hyphenated "D" text.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash
{
    public sealed class ProjectTrashStore
    {
        /// <summary>
        /// Catalog columns shared by ReadMetadata and ReadBatch. They leave out ObjectID,
        /// PayloadVersion and Payload, so listings never load payload bytes. ReadMetadataRow reads
        /// exactly these names, so the two must change together.
        /// </summary>
        private const string CatalogFields = @"[ID],[Kind],[Title],[OriginalPath],[OriginalParentKind],[OriginalParentID],[OriginAccess],
[DeletedByUserID],[DeletedUtc],[ExpiresUtc],[ObjectCount]";

        /// <summary>
        /// Supplies the DataQuerier for every query; it is set once in the constructor.
        /// </summary>
        private Project project;

        /// <summary>
        /// Returns null both when no row has this ID and when its ExpiresUtc is at or before
        /// utcNow, so a caller cannot tell expired from missing.
        /// </summary>
        internal ProjectTrashMetadata? ReadMetadata(Guid id, DateTime utcNow)
        {
            var querier = project.DataQuerier;
            var row = querier.ExecuteRow($@"SELECT {CatalogFields} FROM [ProjectTrashEntries] WHERE [ID]=@ID AND [ExpiresUtc]>@Now",
                querier.CreateParameterCollection(
                    querier.CreateParameter("@ID", id.ToString("D")),
                    querier.CreateParameter("@Now", utcNow)),
                new DataCacheInformation(DataCacheUsage.OutOfScope, Table));
            return row != null ? ReadMetadataRow(row) : null;
        }

        /// <summary>
        /// Returns up to limit unexpired entries, newest deletion first. Passing the previous
        /// page's last entry as after continues just past it; null starts from the top.
        /// </summary>
        internal ProjectTrashMetadata[] ReadBatch(DateTime utcNow, int limit,
            ProjectTrashPageCursor? after)
        {
            var querier = project.DataQuerier;
            var parameters = querier.CreateParameterCollection(querier.CreateParameter("@Now", utcNow));

            var sql = "";
            if (after != null)
            {
                // Keyset condition matching the ORDER BY, keeping only rows strictly after the
                // cursor. For example, cursor (10:00, B) keeps rows deleted before 10:00, plus
                // rows at exactly 10:00 whose ID sorts below B. Entries that share a timestamp are
                // therefore neither repeated nor skipped.
                sql = " AND ([DeletedUtc]<@After OR ([DeletedUtc]=@After AND [ID]<@AfterId))";
                parameters.Add(querier.CreateParameter("@After", after.DeletedUtc));
                parameters.Add(querier.CreateParameter("@AfterId", after.Id.ToString("D")));
            }
            // Sorting by ID after DeletedUtc gives equal timestamps a fixed order, which the
            // cursor condition above depends on.
            return querier.ExecuteTable($@"SELECT TOP {limit} {CatalogFields} FROM [{Table}] WHERE [ExpiresUtc]>@Now{sql} ORDER BY [DeletedUtc] DESC, [ID] DESC",
                parameters, new DataCacheInformation(DataCacheUsage.OutOfScope, Table)).AsEnumerable().Select(ReadMetadataRow).ToArray();
        }

        private static ProjectTrashMetadata ReadMetadataRow(DataRow row)
        {
            // SpecifyKind relabels stored values as UTC without shifting them. OriginAccess is the
            // only column read as nullable, and a DBNull becomes null through the as cast.
            return new ProjectTrashMetadata(
                Guid.Parse((string)row["ID"]),
                (string)row["Kind"],
                (string)row["Title"],
                (string)row["OriginalPath"],
                new ProjectTrashLocation((string)row["OriginalParentKind"], (int)row["OriginalParentID"]),
                row["OriginAccess"] as string,
                (int)row["DeletedByUserID"],
                DateTime.SpecifyKind((DateTime)row["DeletedUtc"], DateTimeKind.Utc),
                DateTime.SpecifyKind((DateTime)row["ExpiresUtc"], DateTimeKind.Utc),
                (int)row["ObjectCount"]);
        }

        /// <summary>
        /// Used for cache information and in ReadBatch's FROM clause. The other statements spell
        /// the table name out, so a rename must touch both.
        /// </summary>
        private const string Table = "ProjectTrashEntries";

        public ProjectTrashStore(Project project)
        {
            this.project = project;
        }

        public void Add(ProjectTrashEntry entry)
        {
            var querier = project.DataQuerier;
            var payload = querier.CreateParameter("@Payload", entry.Payload);
            // Typed explicitly as binary rather than leaving the byte array to the provider's
            // inference.
            payload.DbType = DbType.Binary;
            // A null OriginAccess is sent as DBNull, since the parameter needs a value. Writes
            // pass only the table to DataCacheInformation, while reads also pass
            // DataCacheUsage.OutOfScope.
            querier.ExecuteNonQuery(@"INSERT INTO [ProjectTrashEntries]
    ([ID],[Kind],[ObjectID],[Title],[OriginalPath],[OriginalParentKind],[OriginalParentID],[OriginAccess],
     [DeletedByUserID],[DeletedUtc],[ExpiresUtc],[ObjectCount],[PayloadVersion],[Payload])
VALUES
    (@ID,@Kind,@ObjectID,@Title,@OriginalPath,@OriginalParentKind,@OriginalParentID,@OriginAccess,
     @DeletedByUserID,@DeletedUtc,@ExpiresUtc,@ObjectCount,@PayloadVersion,@Payload)",
                querier.CreateParameterCollection(
                    querier.CreateParameter("@ID", entry.Id.ToString("D")),
                    querier.CreateParameter("@Kind", entry.Kind),
                    querier.CreateParameter("@ObjectID", entry.ObjectId),
                    querier.CreateParameter("@Title", entry.Title),
                    querier.CreateParameter("@OriginalPath", entry.OriginalPath),
                    querier.CreateParameter("@OriginalParentKind", entry.OriginalParentKind),
                    querier.CreateParameter("@OriginalParentID", entry.OriginalParentId),
                    querier.CreateParameter("@OriginAccess", entry.OriginAccess ?? (object)DBNull.Value),
                    querier.CreateParameter("@DeletedByUserID", entry.DeletedByUserId),
                    querier.CreateParameter("@DeletedUtc", entry.DeletedUtc),
                    querier.CreateParameter("@ExpiresUtc", entry.ExpiresUtc),
                    querier.CreateParameter("@ObjectCount", entry.ObjectCount),
                    querier.CreateParameter("@PayloadVersion", entry.PayloadVersion),
                    payload),
                new DataCacheInformation(Table));
        }

        /// <summary>
        /// Loads the full entry with payload, or null if no row has this ID. There is no ExpiresUtc
        /// filter, so an expired row not yet removed is still returned.
        /// </summary>
        public ProjectTrashEntry? Read(Guid id)
        {
            var querier = project.DataQuerier;
            var row = querier.ExecuteRow(
@"SELECT [Kind],[ObjectID],[Title],[OriginalPath],[OriginalParentKind],[OriginalParentID],
       [DeletedByUserID],[DeletedUtc],[ExpiresUtc],[ObjectCount],[PayloadVersion],[Payload],[OriginAccess]
FROM [ProjectTrashEntries] WHERE [ID]=@ID",
                querier.CreateParameterCollection(querier.CreateParameter("@ID", id.ToString("D"))),
                new DataCacheInformation(DataCacheUsage.OutOfScope, Table));
            // The ID comes from the argument, not the row. Columns are selected in a different
            // order than the constructor's parameters, so each value is mapped by name.
            return row == null ? null : new ProjectTrashEntry(
                id,
                (string)row["Kind"],
                (int)row["ObjectID"],
                (string)row["Title"],
                (string)row["OriginalPath"],
                (string)row["OriginalParentKind"],
                (int)row["OriginalParentID"],
                (int)row["DeletedByUserID"],
                DateTime.SpecifyKind((DateTime)row["DeletedUtc"], DateTimeKind.Utc),
                DateTime.SpecifyKind((DateTime)row["ExpiresUtc"], DateTimeKind.Utc),
                (int)row["ObjectCount"],
                (int)row["PayloadVersion"],
                (byte[])row["Payload"],
                row["OriginAccess"] as string);
        }

        /// <summary>
        /// Deletes the row outright. An ID with no row changes nothing, and the affected count is
        /// not checked.
        /// </summary>
        internal void Remove(Guid id)
        {
            var querier = project.DataQuerier;
            querier.ExecuteNonQuery("DELETE FROM [ProjectTrashEntries] WHERE [ID]=@ID",
                querier.CreateParameterCollection(querier.CreateParameter("@ID", id.ToString("D"))),
                new DataCacheInformation(Table));
        }
    }
}
