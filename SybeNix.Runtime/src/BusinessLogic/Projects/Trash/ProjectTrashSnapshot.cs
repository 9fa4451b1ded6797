/*
 * Collects copies of a project object's database rows, related rows and referenced files before
 * the owner disappears, and hands them out as a ProjectTrashPayload. Callers feed rows through
 * Add, and owners through AddOwner or AddOwnedTickets. These read related rows by ObjectType and
 * ObjectID, append them to per-table captures, and pull inline images and attachment files into a
 * map keyed by project-relative path. Both maps and a running size estimate are shared across
 * calls, so one instance builds one payload. The estimate aborts capture once it passes a fixed
 * limit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using RalvenorHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash
{
    using Path = System.IO.Path;
    internal sealed class ProjectTrashSnapshot
    {
        private Project project;
        /// <summary>
        /// Keyed by table name ignoring case, so "Attributes" and "attributes" share one capture.
        /// </summary>
        private readonly Dictionary<string, ProjectTrashTable> tables;
        /// <summary>
        /// Keyed by path relative to the project base folder, ignoring case.
        /// </summary>
        private readonly Dictionary<string, ProjectTrashFile> files;
        /// <summary>
        /// Running total over every row value and file added; TrackSize checks it.
        /// </summary>
        private long estimatedBytes;

        public ProjectTrashSnapshot(Project project)
        {
            this.project = project;
            tables = new Dictionary<string, ProjectTrashTable>(StringComparer.OrdinalIgnoreCase);
            files = new Dictionary<string, ProjectTrashFile>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the current captures into arrays. Plan references are always empty here, and the
        /// planning references and sibling index stay null. A later call after more adds returns a
        /// larger payload.
        /// </summary>
        internal ProjectTrashPayload GetPayload()
        {
            return new ProjectTrashPayload(
                tables.Values.ToArray(),
                files.Values.ToArray(),
                Array.Empty<ProjectTrashPlanReference>());
        }

        internal void Add(string table, DataRow row)
        {
            // The first row seen for a table fixes its column list. Later rows under that name are
            // read by those column names, so each must contain all of them or the DataRow indexer
            // throws.
            if (!tables.TryGetValue(table, out var capture))
            {
                capture = new ProjectTrashTable(
                    table,
                    row.Table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray(),
                    new List<object[]>());
                tables.Add(table, capture);
            }

            // Binary/text blobs are embedded, so account for their real size instead
            // of treating them as ordinary small metadata cells.
            var values = capture.Columns
                .Select(column => row[column] is DBNull ? null : row[column])
                .ToArray();
            foreach (object? value in values)
            {
                // Example: a row holding a 1000-byte array, a 10-character string and an int adds
                // 1000 + 20 + 16 = 1036 to the estimate. DBNull values become null and count as
                // 16.
                TrackSize(value switch
                {
                    byte[] bytes => bytes.Length,
                    string text => text.Length * 2L,
                    _ => 16L,
                });
            }

            capture.Rows.Add(values);
        }

        internal void AddOwner(DBObjectBase owner)
        {
            // Attributes and attachments live in sibling tables. Capture them before
            // the owner disappears, ordered by ID.
            if (owner is IAttributeAware attributeOwner)
            {
                // Attribute rows may name inline images, so each row is scanned against the shared
                // Attribute image folder.
                foreach (DataRow row in ReadOwned(
                    "Attributes", attributeOwner.Type, owner.ID))
                {
                    Add("Attributes", row);
                    CaptureInline(Path.Combine(
                        project.HtmlEditorInlineImagesBaseFolderPath.FullName,
                        "Attribute"), row.ItemArray);
                }
            }

            if (owner is IAttachmentAware attachmentOwner)
            {
                foreach (DataRow row in ReadOwned(
                    "Attachments", attachmentOwner.Type, owner.ID))
                {
                    Add("Attachments", row);
                    // Each attachment row is loaded into a fresh Attachment so its own permission
                    // rows and file path can be read.
                    Attachment? attachment = project.AttachmentManager.CreateNewAttachment();
                    attachment.Load(row);
                    AddPermissions(attachment);
                    Attachment captured = attachment;
                    // Never resolve the path of dynamically linked content as local bytes.
                    if (!captured.IsDynamicallyLinked)
                    {
                        FileInfo info = captured.FilePath;
                        if (info is not null)
                        {
                            // Passing the stored content lets CaptureFile skip a missing file when
                            // the bytes are already held in the row.
                            CaptureFile(info.FullName, captured.Content);
                        }
                    }
                }
            }

            // The owner's own permissions are captured after its attachments' permissions, so
            // ObjectPermissions rows land in that order.
            AddPermissions(owner);

            // Chain rows are matched on the chain table name and chain item ID, not on the owner's
            // type and ID.
            if (owner is IChainElement chain && chain.ChainItemTableName is string chainTable)
            {
                foreach (DataRow row in ReadOwned(
                    "ChainElements", chainTable, chain.ChainItemID))
                {
                    Add("ChainElements", row);
                }
            }

            // Read the newest captured row with that owner's ID.
            if (owner.TableName is { } tableName
                && tables.TryGetValue(tableName, out var ownerTable))
            {
                // The owner's row is found only if the caller added it under owner.TableName
                // before this call. With no ID column or no matching row, no inline images are
                // captured for the owner.
                int idIndex = Array.IndexOf(ownerTable.Columns, "ID");
                object?[]? row = idIndex < 0
                    ? null
                    : ownerTable.Rows.LastOrDefault(values =>
                        object.Equals(values[idIndex], owner.ID));
                if (row is not null)
                {
                    CaptureInline(Path.Combine(
                        project.HtmlEditorInlineImagesBaseFolderPath.FullName,
                        owner.RelativeHtmlEditorInlineImagesFolderPath), row);
                }
            }
        }

        internal void AddOwnedTickets(IBugTrackerAware owner)
        {
            BugTrackerItemManager manager = new BugTrackerItemManager(project);
            foreach (DataRow row in ReadOwned(
                "BugTrackerItems", owner.Type, owner.ID))
            {
                Add("BugTrackerItems", row);
                // Each ticket row is added first, then loaded as a BugTrackerItem and passed to
                // AddOwner, so its attributes, attachments, permissions and chain rows are
                // captured too.
                AddOwner(manager.LoadObjectFromRow<BugTrackerItem>(row));
            }
        }

        private void AddPermissions(IPermittableObject owner)
        {
            // An owner without a type has no ObjectType to match, so no permission rows are read.
            if (owner.Type is not { } type)
            {
                return;
            }

            foreach (DataRow row in ReadOwned(
                "ObjectPermissions", type, owner.ID))
            {
                Add("ObjectPermissions", row);
            }
        }

        private IEnumerable<DataRow> ReadOwned(string table, string type, int id)
        {
            var querier = project.DataQuerier;
            // Only the type and ID are parameters; the table name is spliced into the SQL, and
            // every caller here passes a literal. Results are cached by table name, and ORDER BY
            // [ID] keeps the captured rows in ID order.
            return querier.ExecuteTable(
                $@"SELECT * FROM [{table}] WHERE [ObjectType]=@Type AND [ObjectID]=@ID ORDER BY [ID]",
                querier.CreateParameterCollection(
                    querier.CreateParameter("@Type", type),
                    querier.CreateParameter("@ID", id)),
                new DataCacheInformation(DataCacheUsage.ByKey, table)).Rows.Cast<DataRow>();
        }

        private void CaptureInline(string directory, object?[] values)
        {
            // The exact bytes are captured at delete time. Name matching is case-insensitive.
            // Encoded names are decoded for the filesystem lookup.
            foreach (string fileName in values.OfType<string>()
                .SelectMany(HtmlConversionHelper.GetContainedImageFileNames)
                .Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // Example: the name "my%20pic.png" is looked up as "my pic.png".
                string actual = Uri.UnescapeDataString(fileName);
                // A name with a directory part is rejected, for example "../x.png", whose file
                // name is "x.png". Empty or dot names and invalid characters are rejected too. The
                // exception aborts the whole snapshot.
                if (actual is "" or "." or ".."
                    || Path.GetFileName(actual) != actual
                    || actual.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw new InvalidDataException("Invalid project inline image name.");
                }

                // Null stored bytes mean the image can come only from disk.
                CaptureFile(Path.Combine(directory, actual), null);
            }
        }

        private void CaptureFile(string path, byte[]? stored)
        {
            string relative = Path.GetRelativePath(project.BaseFolderPath.FullName, path);
            string resolved = ProjectTrashFiles.Resolve(project, relative);
            // The relative path is the dedupe key, so an image referenced by several owners is
            // read and counted only once.
            if (files.ContainsKey(relative))
            {
                return;
            }

            // Stored attachment bytes are the asset now; a missing source path
            // must not abort the move.
            var info = new FileInfo(resolved);
            if (!info.Exists && stored is not null)
            {
                return;
            }
            // The file's full length counts toward the same limit as the row data, before its
            // bytes are read through ReadBounded.
            TrackSize(info.Length);
            files.Add(relative, new ProjectTrashFile(relative,
                ProjectTrashFiles.ReadBounded(info.FullName)));
        }

        private void TrackSize(long bytes)
        {
            estimatedBytes += bytes;
            // The total is cumulative for this instance. Passing 256,000,000 estimated bytes
            // throws, and captures already added stay in the maps.
            if (estimatedBytes > 256000000L)
            {
                throw new InvalidDataException(
                    "Project trash snapshot exceeds the supported size.");
            }
        }
    }
}
