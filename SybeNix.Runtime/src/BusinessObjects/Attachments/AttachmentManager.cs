namespace SybeNix.Runtime.Code.BusinessObjects.Attachments
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using Base;
    using Properties;
    using Sys;
    using Ralvenor.VoyagerLibrary.Common.IO;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;
    using Ralvenor.VoyagerLibrary.Data.Common;
    using ZetaHtmlEditControl.Code.Html;

    /// <summary>
    /// Manager class for Attachment objects. 
    /// Database queries concerning <see cref="Attachment"/> objects take place in this class.
    /// </summary>
    public class AttachmentManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public AttachmentManager(Projects.Project project)
            : base(project)
        {
        }

        #endregion

        #region METHODS

        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(Int32 id, String tableName)
        {
            // Answers only for the Attachments table. Returning null lets other discoverers handle
            // other tables.
            if (tableName != new Attachment().TableName)
                return null;
            return GetAttachmentByID(id);
        }

        /// <summary>
        /// Creates a new attachment.
        /// </summary>
        /// <returns>The new attachment.</returns>
        public Attachment CreateNewAttachment()
        {
            Attachment attachment = new Attachment();
            attachment.OwningManager = this;
            return attachment;
        }

        /// <summary>
        /// Gets an attachment by its ID. If the attachment ID does not exist null is returned.
        /// </summary>
        /// <param name="id">Attachment ID.</param>
        /// <returns>Attachment or null.</returns>
        public Attachment GetAttachmentByID(int id)
        {
            // IDs of 0 or below are never stored rows, so no query is sent for them.
            if (id <= 0)
                return null;
            return LoadObjectFromRow<Attachment>(GetAttachmentByIDCore(id));
        }

        /// <summary>
        /// Gets an attachment by its ID or null if there is no such ID.
        /// </summary>
        /// <param name="id">ID of the attachment.</param>
        /// <returns>The data row with the attachment content.</returns>
        internal DataRow GetAttachmentByIDCore(int id)
        {
            IAdoNetQuerier adoNET = Project.DataQuerier;
            string sql = 
                @"SELECT *
						FROM [Attachments]
						WHERE [ID]=@ID";
            IAdoNetParameterCollection para = Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@ID", id));
            DataRow row = adoNET.ExecuteRow(
                sql,
                para,
                new DataCacheInformation("Attachments"));
            return row;
        }

        /// <summary>
        /// Gets the full path of the attachment folder for a specified object type. 
        /// If there is no such path the path is going to be created.
        /// </summary>
        /// <param name="obj">Object to get attachment path for.</param>
        /// <returns>Full path of the attachment folder (is guaranteed to exist).</returns>
        public DirectoryInfo GetAttachmentFolderPath(IAttachmentAware obj)
        {
            // The folder is the base folder plus the owner's type name, for example ...\TestCase.
            // A null or empty Type would point at the base folder itself or fail.
            DirectoryInfo attachmentFolder = new DirectoryInfo(
                PathHelper.Combine(
                    Project.AttachmentsBaseFolderPath.FullName,
                    makePlural(obj.Type)));
            if (!attachmentFolder.Exists)
                attachmentFolder.Create();
            return attachmentFolder;
        }

        /// <summary>
        /// Make plural of the specified (singular) string.
        /// </summary>
        /// <remarks>Currently the singular is returned unchanged.</remarks>
        /// <param name="singular">Singular to change to plural.</param>
        /// <returns>Plural string.</returns>
        private static string makePlural(string singular)
        {
            return singular;
        }

        /// <summary>
        /// Gets all attachments for a specified object.
        /// </summary>
        /// <param name="obj">Gets all attachments for a specific attachment aware object.</param>
        /// <returns>
        /// An array with attachments (for the plan specified) (may be 0 length, but no null value).
        /// </returns>
        public AttachmentCollection GetAttachmentsForObject(IAttachmentAware obj)
        {
            // The SQL sorts by UserReadableName, but AttachmentCollection re-sorts by ID, so the
            // result ends up in ID order.
            AttachmentCollection result =
                new AttachmentCollection(
                    LoadArrayFromTable<Attachment>(
                        Project.DataQuerier.ExecuteTable(
                            @"SELECT *
								FROM [Attachments] 
								WHERE [ObjectID]=@ObjectID
								AND [ObjectType]=@ObjectType
								ORDER BY [UserReadableName]",
                            Project.DataQuerier.CreateParameterCollection(
                                Project.DataQuerier.CreateParameter("@ObjectID", obj.ID),
                                Project.DataQuerier.CreateParameter("@ObjectType", obj.Type)),
                            new DataCacheInformation("Attachments"))));
            return result;
        }

        /// <summary>
        /// Imports the file specified and attaches it to this plan.
        /// </summary>
        /// <param name="fileContent">File content.</param>
        /// <param name="fileName">Original name of the file.</param>
        /// <param name="obj">Object to attach attachment to.</param>
        /// <returns>A reference to the new attachment.</returns>
        public Attachment ImportFile(byte[] fileContent, string fileName, IAttachmentAware obj)
        {
            Attachment attachment = CreateNewAttachment();
            attachment.Parent = obj;
            // The stored file name is a new GUID plus the original extension, so "report.pdf"
            // becomes "<guid>.pdf". The original name is kept only in UserReadableName.
            attachment.FileName = String.Format("{0}{1}", Guid.NewGuid(), Path.GetExtension(fileName));
            attachment.UserReadableName = fileName;
            attachment.Remarks = String.Format(
                Resources.SR_AttachmentManager_ImportFile_ImportedAtByUser,
                DateTime.Now,
                Project.Settings.CurrentUser);
            // The file is written before the row is stored. If Store fails, an orphan file stays
            // in the folder. OpenWrite does not truncate an existing file, but the GUID name makes
            // such a file unlikely.
            using (FileStream stream = attachment.FilePath.OpenWrite())
            {
                stream.Write(fileContent, 0, fileContent.Length);
            }
            attachment.Store();
            return attachment;
        }

        /// <summary>
        /// Imports the file specified and attaches it to this plan.
        /// </summary>
        /// <param name="sourceFilePath">Path of file to read from.</param>
        /// <param name="obj">Object to attach attachment to.</param>
        /// <returns>A reference to the new attachment.</returns>
        public Attachment ImportFile(FileInfo sourceFilePath, IAttachmentAware obj)
        {
            Attachment attachment = CreateNewAttachment();
            attachment.Parent = obj;
            attachment.FileName = String.Format("{0}{1}", Guid.NewGuid(), sourceFilePath.Extension);
            attachment.UserReadableName = sourceFilePath.Name;
            attachment.Remarks = String.Format(
                Resources.SR_AttachmentManager_ImportFile_ImportedAtByUser,
                DateTime.Now,
                Project.Settings.CurrentUser);
            // The copy happens before Store, so a failed copy leaves no database row behind.
            SafeFileOperations.SafeCopyFile(sourceFilePath.FullName, attachment.FilePath.FullName, false);
            attachment.Store();
            return attachment;
        }

        /// <summary>
        /// Copies the attachments of one attachment aware object to another's object.
        /// </summary>
        /// <param name="destinationProject">The destination project.</param>
        /// <param name="source">Source object to copy attachments from. (This object has to exist in db, thus it has to have an ID).</param>
        /// <param name="destination">Destination object to copy attachments to. (This object has to exist in db, thus it has to have an ID).</param>
        public void CopyAttachmentsFromTo(
            Projects.Project destinationProject,
            IAttachmentAware source,
            IAttachmentAware destination)
        {
            // Both objects must already be stored. Attachments are matched by owner ID, and ID 0
            // would mean no owner.
            if (source.ID <= 0)
                throw new ArgumentException(
                    Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying,
                    "source");
            if (destination.ID <= 0)
                throw new ArgumentException(
                    Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying,
                    "destination");

            AttachmentCollection attachments = GetAttachmentsForObject(source);
            if (attachments.Count > 0)
            {
                using (IAdoNetUpdater updater = destinationProject.DataQuerier.CreateUpdater())
                {
                    updater.Open(
                        new DataCacheInformation("Attachments"),
                        "SELECT * FROM [Attachments] WHERE [ID]=0");
                    foreach (Attachment sourceAttachment in attachments)
                    {
                        Attachment attachment = destinationProject.AttachmentManager.CreateNewAttachment();
                        attachment.CopyFrom(sourceAttachment, AttributeMaterialization.Leave);
                        // IDs are reset so each copy is inserted as a new row instead of
                        // overwriting the source row.
                        attachment.ResetID();
                        attachment.ResetUniqueID();
                        attachment.ObjectID = destination.ID;
                        attachment.ObjectType = destination.Type;
                        // Only the base name is replaced and the extension is kept, so the copy
                        // gets its own file next to the source's file.
                        attachment.FileNameWithoutExtension = Guid.NewGuid().ToString();
                        // The file path is taken from the destination project's folder, because
                        // the attachment was created by that project's manager. The third argument
                        // is false here, while the inline image copy passes true.
                        SafeFileOperations.SafeCopyFile(
                            sourceAttachment.FilePath.FullName,
                            attachment.FilePath.FullName,
                            false);
                        DataRow row = updater.AddNewRow();
                        attachment.Store(row);
                    }
                    // All rows are inserted one by one in a single batch at the end, so IDs are
                    // assigned per row.
                    updater.Update(IdentityControl.UpdateRowsOneByOne);
                }
            }
        }

        /// <summary>
        /// Deletes all attachments of an attachment aware object.
        /// </summary>
        /// <param name="attachmentAware">The attachment aware.</param>
        public static void DeleteAllAttachments(IAttachmentAware attachmentAware)
        {
            // Each Delete removes both the file and the row for that attachment.
            foreach (Attachment att in attachmentAware.Attachments)
            {
                att.Delete();
            }
            // Attachments is read a second time, and on the wrapper it is a fresh query. Clear
            // only affects the collection that this second read returns.
            attachmentAware.Attachments.Clear();
        }

        #endregion
    }
}
