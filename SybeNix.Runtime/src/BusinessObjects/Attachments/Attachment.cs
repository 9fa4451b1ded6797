namespace SybeNix.Runtime.Code.BusinessObjects.Attachments
{
    using System;
    using System.Data;
    using System.IO;
    using Attributes;
    using Base;
    using Helper;
    using Properties;
    using Sys;
    using Ralvenor.VoyagerLibrary.Common.IO;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;
    using Ralvenor.VoyagerLibrary.Tools;

    /// <summary>
    /// Represents an attachment of alternately a <see cref="TestCase"/>, <see cref="TestPlan"/>  or a <see cref="TestExecution"/>.
    /// </summary>
    public class Attachment : DBObjectBase, ICloneable
    {
        #region FIELDS

        /// <summary>
        /// A value of -1 means the size has not been read yet. FileSize replaces it with the real
        /// length, or with 0 once it has looked.
        /// </summary>
        private int _fileSize = -1;

        private string _fileName;

        private int _objectID;

        private string _objectType;

        private string _remarks;

        private string _userReadableName;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public Attachment()
        {
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets a user readable representation of this object.
        /// </summary>
        /// <value>User readable object type string.</value>
        public override String UserReadableObjectType
        {
            get { return Resources.SR_Attachment_UserReadableObjectType_Attachment; }
        }

        /// <summary>
        /// Gets/sets the ID of the parent object (e. g. a test plan or a test case) this attachment belongs to.
        /// </summary>
        public Int32 ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        /// <summary>
        /// Gets/sets the "type string" of the parent object (e. g. "TestPlan", "TestCase" or "TestExecution") this attachment belongs to.
        /// </summary>
        public String ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        /// <summary>
        /// Gets/sets the object this attachment belongs to.
        /// </summary>
        /// <remarks>Getting this property is a bit performance wise. Not recommmened to use for now.</remarks>
        public IAttachmentAware Parent
        {
            // Each get builds a new wrapper around ObjectID and ObjectType, so it never loads the
            // real parent object. Two reads give two different instances.
            get { return new DummyParent(this); }

            // A null parent resets the owner to ID 0 and a null type. After that, FilePath would
            // still call GetAttachmentFolderPath with a null Type.
            set
            {
                if (value == null)
                {
                    _objectID = 0;
                    _objectType = null;
                }
                else
                {
                    _objectID = value.ID;
                    _objectType = value.Type;
                }
            }
        }

        /// <summary>
        /// Returns the relative HTML editor inline images folder path.
        /// </summary>
        /// <value>The relative HTML editor inline images folder path.</value>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "Attachment"; }
        }

        /// <summary>
        /// Gets the name of the database table associated with this object. Each derived class must override this property.
        /// </summary>
        /// <value>Name of the database table.</value>
        public override String TableName
        {
            get { return "Attachments"; }
        }

        /// <summary>
        /// Gets the abbreviatory name of the database table associated with this object. 
        /// Each derived class must override this property.
        /// </summary>
        /// <value>Name of the short database table.</value>
        public override String ShortTableName
        {
            get { return "ATM"; }
        }

        /// <summary>
        /// Returns the name of the file associated with this attachment.
        /// </summary>
        public String FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                _fileSize = -1;
            }
        }

        /// <summary>
        /// Returns a user readable name of this attachment (in opposite to the GUID used as <see cref="FileName"/>).
        /// </summary>
        public String UserReadableName
        {
            get { return _userReadableName; }
            set { _userReadableName = value; }
        }

        /// <summary>
        /// Returns the remarks for this attachment.
        /// </summary>
        public String Remarks
        {
            get { return _remarks; }
            set { _remarks = value; }
        }

        /// <summary>
        /// Gets the formatted file change date. If there is no such file in the file system `String.Empty` is returned.
        /// </summary>
        /// <value>The formatted file change date.</value>
        public String FormattedFileChangeDate
        {
            get
            {
                DateTime date = FileChangeDate;
                // FileChangeDate uses DateTime.MinValue to mean that no file exists, so any real
                // date compares greater than it.
                if (date > DateTime.MinValue)
                    return SybeNixStringHelper.FormatDateAndTime(date);
                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the file change date (retrieved from the hard disk).
        /// </summary>
        /// <value>The file change date.</value>
        public DateTime FileChangeDate
        {
            get
            {
                FileInfo filePath = FilePath;
                if (filePath != null && filePath.Exists)
                    return filePath.LastWriteTime;
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this file exists.
        /// </summary>
        /// <value><c>True</c> if this instance file exists; otherwise, <c>false</c>.</value>
        public bool FileExists
        {
            get { return FilePath != null && FilePath.Exists; }
        }

        /// <summary>
        /// Gets/sets the filename of this instance with no path information and without extension.
        /// </summary>
        /// <value>The file name without extension.</value>
        public string FileNameWithoutExtension
        {
            get
            {
                // A null or empty FileName is passed through unchanged instead of being run
                // through Path.
                if (!String.IsNullOrEmpty(FileName))
                    return Path.GetFileNameWithoutExtension(FileName);
                return FileName;
            }
            set
            {
                // The extension is read before FileName is overwritten, because FileExtension is
                // derived from the current FileName.
                string extension = FileExtension;

                // For "abc.pdf", setting "xyz" gives "xyz.pdf". Setting null or "" leaves only
                // ".pdf", and a name without an extension is simply replaced.
                if (String.IsNullOrEmpty(value))
                {
                    FileName = extension;
                }
                else if (String.IsNullOrEmpty(extension))
                {
                    FileName = value;
                }
                else
                {
                    FileName = value + extension;
                }
            }
        }

        /// <summary>
        /// Gets the file extension of this instance.
        /// </summary>
        /// <value>The file extension (with leading dot) or an empty string.</value>
        public String FileExtension
        {
            get
            {
                if (String.IsNullOrEmpty(FileName))
                    return String.Empty;
                PathHelper.SplittedPath splittedPath = PathHelper.SplitPath(FileName);
                return splittedPath.Extension;
            }
        }

        /// <summary>
        /// Gets the printable file size. If there is no such file in the file system `String.Empty` is returned.
        /// </summary>
        /// <value>The size of the printable file.</value>
        public String PrintableFileSize
        {
            get
            {
                // Checks that the file exists before reading FileSize, which would otherwise cache
                // 0 and print a size for a missing file.
                if (FilePath != null && FilePath.Exists)
                    return StringHelper.FormatFileSize(FileSize);
                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the file size (in bytes). If there is no such file in the file system 0 is returned.
        /// </summary>
        /// <value>The size of the file.</value>
        public int FileSize
        {
            get
            {
                // The size is cached after the first read and never refreshed, so replacing the
                // file later does not update this value.
                if (_fileSize == -1)
                {
                    FileInfo filePath = FilePath;
                    if (filePath != null && filePath.Exists)
                        _fileSize = (Int32)filePath.Length;
                    else
                        _fileSize = 0; // We can't return that, so lets return 0 which means "uncertain or unknown".
                }
                return _fileSize;
            }
        }

        /// <summary>
        /// Gets the full file name of this attachment file on the hard disk.
        /// </summary>
        /// <value>The file path or null if there is no such file name.</value>
        public FileInfo FilePath
        {
            get
            {
                if (String.IsNullOrEmpty(_fileName))
                    return null;
                // The folder comes from Parent.Type, so changing ObjectType moves where the file
                // is looked for. This call also creates the folder if it is missing.
                DirectoryInfo folderPath = Project.AttachmentManager.GetAttachmentFolderPath(Parent);
                FileInfo newPath = new FileInfo(PathHelper.Combine(folderPath.FullName, _fileName));
                return newPath;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Needed for copying an attachment.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            Attachment clone = new Attachment();
            // Leave is passed through to the base copy. ID handling is up to the caller, as
            // CopyAttachmentsFromTo shows by resetting IDs after copying.
            clone.CopyFrom(this, AttributeMaterialization.Leave);
            return clone;
        }

        /// <summary>
        /// Loads the content of this object from the specified DataRow.
        /// </summary>
        /// <param name="row">Row to load object from.</param>
        public override void Load(DataRow row)
        {
            // The base fields, including ID, are read before this class adds its own columns.
            base.Load(row);
            DBHelper.ReadField(out _objectID, row["ObjectID"]);
            DBHelper.ReadField(out _objectType, row["ObjectType"]);
            DBHelper.ReadField(out _fileName, row["FileName"]);
            _fileSize = -1;
            DBHelper.ReadField(out _remarks, row["Remarks"]);
            DBHelper.ReadField(out _userReadableName, row["UserReadableName"]);
        }

        /// <summary>
        /// Stores the content of this object to the specified DataRow.
        /// </summary>
        /// <param name="row">Row.</param>
        protected internal override void Store(DataRow row)
        {
            base.Store(row);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["ObjectType"] = DBHelper.WriteField(_objectType);
            row["FileName"] = DBHelper.WriteField(_fileName);
            row["Remarks"] = DBHelper.WriteField(_remarks);
            row["UserReadableName"] = DBHelper.WriteField(_userReadableName);
        }

        /// <summary>
        /// Deletes this attachment, not only the entry in database, but also the file.
        /// </summary>
        public override void Delete()
        {
            // Delete file first.
            if (FileExists)
                SafeFileOperations.SafeDeleteFile(FilePath.FullName);

            // Delete entry.
            Project.DataQuerier.ExecuteNonQuery(
                String.Format("DELETE FROM [Attachments] WHERE [ID]={0}", ID),
                new DataCacheInformation("Attachments"));

            // OK, now base class may delete the current object.
            base.Delete();
        }

        /// <summary>
        /// This method store contents of this project to the database.
        /// </summary>
        public override void Store()
        {
            // The SELECT by the current ID returns either the existing row or no row at all. For a
            // new object the updater adds a row, and Update writes the generated ID back into _id.
            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // Open query.
                updater.Open(
                    new DataCacheInformation("Attachments"),
                    String.Format("SELECT * FROM [Attachments] WHERE [ID]={0}", ID),
                    Project.DataQuerier.CreateParameterCollection());

                // Get/set row.
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);

                // Save info.
                updater.Update(ref _id, "Attachments");
            }

            // The base Store runs only after the row is saved, so it sees the final ID.
            base.Store();
        }

        public override void CopyFrom(
            DBObjectBase source,
            AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            // Throws InvalidCastException if the source is not an Attachment.
            Attachment attachment = (Attachment)source;
            _objectID = attachment._objectID;
            _objectType = attachment._objectType;
            _fileName = attachment._fileName;
            _remarks = attachment._remarks;
            _userReadableName = attachment._userReadableName;
        }

        #endregion

        private class DummyParent : IAttachmentAware, ISimpleAttachmentAware
        {
            private readonly Attachment _attachment;

            public DummyParent(Attachment attachment)
            {
                _attachment = attachment;
            }

            void IAttachmentAware.DeleteAllAttachments()
            {
                // Deletes every attachment stored for this ID/type pair, which includes the
                // attachment that created this wrapper.
                AttachmentManager.DeleteAllAttachments(this);
            }

            int ISimpleAttachmentAware.ID
            {
                get { return _attachment.ObjectID; }
            }

            string ISimpleAttachmentAware.Type
            {
                get { return _attachment.ObjectType; }
            }

            public AttachmentCollection Attachments
            {
                get { return _attachment.Project.AttachmentManager.GetAttachmentsForObject(this); }
            }

            public AttachmentCollection EffectiveInheritedAttachments
            {
                get { return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
            }

            bool IAttachmentAware.CanStore
            {
                get { return _attachment.CanStore; }
            }

            void IAttachmentAware.StoreIfEmpty()
            {
                _attachment.StoreIfEmpty();
            }

            public Projects.Project Project
            {
                get { return _attachment.Project; }
            }
        }
    }
}
