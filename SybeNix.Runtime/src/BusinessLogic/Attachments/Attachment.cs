/*
 * Represents one file attached to another database object, stored as a row of the Attachments
 * table, whose file either sits in the owner's attachment folder or is linked to an outside path.
 * The owner is held only as ObjectID and ObjectType, and Parent wraps these in a DummyParent so
 * the project's AttachmentManager can resolve the folder and the sibling attachments. FilePath
 * switches on IsDynamicallyLinked, and FileExists, FileChangeDate, FileSize and PrintableFileSize
 * all read it. Load and the row-level Store map the same ten columns in the same order, and
 * CopyFrom copies those same fields. The public Store and Delete run inside a version-tracking
 * transaction that is completed only after every step before it has returned.
 */
using System;
using System.Data;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attachments;
using Path = System.IO.Path;

public class Attachment : DBObjectBase, ICloneable
{
    private string _fileName;
    /// <summary>
    /// Together with _objectType this identifies the owning object; the Parent setter resets both
    /// to 0 and null when given null.
    /// </summary>
    private int _objectID;
    private string _objectType;
    private string _remarks;
    private string _userReadableName;
    private string _importedFromFilePath;
    /// <summary>
    /// When true, the file is read from _linkedToFilePath and _fileName is not used for the path or
    /// the name.
    /// </summary>
    private bool _isDynamicallyLinked;
    private string _linkedToFilePath;
    private byte[] _content;
    /// <summary>
    /// Holds the integer written to the Type column; the Type property casts it to and from
    /// AttachmentType.
    /// </summary>
    private int _type;

    public override string UserReadableObjectType
    {
        get { return Resources.SR_Attachment_UserReadableObjectType_Attachment; }
    }

    public int ObjectID
    {
        get => _objectID;
        set => _objectID = value;
    }

    public bool IsDynamicallyLinked
    {
        get => _isDynamicallyLinked;
        set => _isDynamicallyLinked = value;
    }

    public string LinkedToFilePath
    {
        get => _linkedToFilePath;
        set => _linkedToFilePath = value;
    }

    public byte[] Content
    {
        get => _content;
        set => _content = value;
    }

    public AttachmentType Type
    {
        get => (AttachmentType)_type;
        set => _type = (int)value;
    }

    public string ObjectType
    {
        get => _objectType;
        set => _objectType = value;
    }

    public IAttachmentAware Parent
    {
        // A new wrapper is built on each read, and it reads ObjectID and ObjectType at call time,
        // so later changes to the owner fields show through it.
        get { return new DummyParent(this); }
        set
        {
            // Only the owner's ID and Type are kept; the object passed in is not held.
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
    
    protected internal override string RelativeHtmlEditorInlineImagesFolderPath
    {
        get { return "Attachment"; }
    }

    public override string TableName
    {
        get { return "Attachments"; }
    }

    public override string ShortTableName
    {
        get { return "ATM"; }
    }

    public string FileName
    {
        get
        {
            // For linked attachments the name comes from the link path, so a value assigned
            // through the setter is not returned while IsDynamicallyLinked is true; an empty link
            // path yields null.
            if (IsDynamicallyLinked)
            {
                var filePath = LinkedToFilePath;
                if (filePath is { Length: > 0 })
                {
                    return ZspPathHelper.GetFileNameFromFilePath(filePath);
                }
                return null;
            }
            return _fileName;
        }
        set => _fileName = value;
    }

    public string ImportedFromFilePath
    {
        get => _importedFromFilePath;
        set => _importedFromFilePath = value;
    }

    public string UserReadableName
    {
        get => _userReadableName;
        set => _userReadableName = value;
    }

    public string Remarks
    {
        get => _remarks;
        set => _remarks = value;
    }
    
    public string FormattedFileChangeDate
    {
        get
        {
            DateTime fileChangeDate = FileChangeDate;
            // FileChangeDate returns DateTime.MinValue for a missing file, which this turns into
            // an empty string.
            if (fileChangeDate > DateTime.MinValue)
            {
                return SybeNixStringHelper.FormatDateAndTime(fileChangeDate);
            }
            return String.Empty;
        }
    }

    public DateTime FileChangeDate
    {
        get
        {
            FileInfo filePath = FilePath;
            if (filePath is null || !filePath.Exists)
            {
                return DateTime.MinValue;
            }
            return filePath.LastWriteTime;
        }
    }

    public bool FileExists
    {
        get
        {
            FileInfo filePath = FilePath;
            return filePath != null && filePath.Exists;
        }
    }

    public string FileNameWithoutExtension
    {
        get
        {
            if (!String.IsNullOrEmpty(FileName))
            {
                return Path.GetFileNameWithoutExtension(FileName);
            }
            return FileName;
        }
        set
        {
            // The extension is taken from the current name before it is replaced: with FileName
            // report.pdf, setting summary gives summary.pdf, and setting an empty value leaves
            // only .pdf.
            string fileExtension = FileExtension;
            if (String.IsNullOrEmpty(value))
            {
                FileName = fileExtension;
            }
            else if (String.IsNullOrEmpty(fileExtension))
            {
                FileName = value;
            }
            else
            {
                FileName = value + fileExtension;
            }
        }
    }

    public string FileExtension
    {
        get
        {
            if (!String.IsNullOrEmpty(FileName))
            {
                return ZspPathHelper.SplitPath(FileName).Extension;
            }
            return String.Empty;
        }
    }

    /// <summary>
    /// -1 marks the size as not yet read; FileSize fills it on first access and returns that value
    /// from then on, while PrintableFileSize checks the file on each call.
    /// </summary>
    private int _fileSize = -1;
    public string PrintableFileSize
    {
        get
        {
            FileInfo filePath = FilePath;
            if (filePath is null ||! filePath.Exists)
            {
                return String.Empty;
            }
            return StringHelper.FormatFileSize(filePath.Length);
        }
    }

    public int FileSize
    {
        get
        {
            if (_fileSize == -1)
            {
                FileInfo filePath = FilePath;
                if (filePath != null && filePath.Exists)
                {
                    // Sizes beyond the int range are held at int.MaxValue.
                    _fileSize = (int)Math.Min(filePath.Length, int.MaxValue);
                }
                else
                {
                    _fileSize = 0;
                }
            }

            return _fileSize;
        }
    }
    
    public FileInfo FilePath
    {
        get
        {
            // Linked attachments point straight at their external path; an empty link path yields
            // null, which FileExists, FileChangeDate and the size properties treat as a missing
            // file.
            if (_isDynamicallyLinked)
            {
                if (!String.IsNullOrEmpty(_linkedToFilePath))
                {
                    return new FileInfo(_linkedToFilePath);
                }
                return null;
            }
            if (String.IsNullOrEmpty(FileName))
            {
                return null;
            }

            // Stored attachments live under FileName in the folder the AttachmentManager assigns
            // to the owner described by Parent.
            return new( ZspPathHelper.Combine(Project.AttachmentManager.GetAttachmentFolderPath(Parent).FullName, FileName));
        }
    }

    public string GetExportFileName()
    {
        if (IsDynamicallyLinked)
        {
            return ZspPathHelper.GetFileNameFromFilePath(LinkedToFilePath);
        }
        // Never-imported attachments are exported under their user-readable name made into a valid
        // file name; FileExtension is added unless the name already ends with it ignoring case, so
        // Spec.PDF stays Spec.PDF when FileExtension is .pdf.
        if (String.IsNullOrEmpty(_importedFromFilePath))
        {
            string text = SybeNixStringHelper.MakeValidFileName(UserReadableName);
            if(!((ZspPathHelper.GetExtension(text) ?? String.Empty).EqualsNoCase(FileExtension))){
                text += FileExtension;
            }
            return text;
        }
        // Imported attachments keep the name of the file they came from.
        return ZspPathHelper.GetFileNameFromFilePath(_importedFromFilePath);
    }
    
    public object Clone()
    {
        Attachment attachment = new Attachment();
        // The clone gets all ten fields including the owner; Content is copied by reference, so
        // both objects share one byte array.
        attachment.CopyFrom(this, AttributeMaterialization.Leave);
        return attachment;
    }

    public override void Load(DataRow row)
    {
        // Base fields are read first; the column names here must match those written by
        // Store(DataRow).
        base.Load(row);
        DBHelper.ReadField(out _objectID, row["ObjectID"]);
        DBHelper.ReadField(out _objectType, row["ObjectType"]);
        DBHelper.ReadField(out _fileName, row["FileName"]);
        DBHelper.ReadField(out _remarks, row["Remarks"]);
        DBHelper.ReadField(out _userReadableName, row["UserReadableName"]);
        DBHelper.ReadField(out _importedFromFilePath, row["ImportedFromFilePath"]);
        DBHelper.ReadField(out _isDynamicallyLinked, row["IsDynamicallyLinked"]);
        DBHelper.ReadField(out _linkedToFilePath, row["LinkedToFilePath"]);
        DBHelper.ReadField(out _content, row["Content"]);
        DBHelper.ReadField(out _type, row["Type"]);
    }

    protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
    {
        // The owner check runs before the base class or any column writes to the row.
        TestRun.EnsureMetadataOwnerWritable(Project, _objectID, _objectType, row);
        base.Store(row, storeOptions);
        row["ObjectID"] = DBHelper.WriteField(_objectID);
        row["ObjectType"] = DBHelper.WriteField(_objectType);
        row["FileName"] = DBHelper.WriteField(_fileName);
        row["Remarks"] = DBHelper.WriteField(_remarks);
        row["UserReadableName"] = DBHelper.WriteField(_userReadableName);
        row["ImportedFromFilePath"] = DBHelper.WriteField(_importedFromFilePath);
        row["IsDynamicallyLinked"] = DBHelper.WriteField(_isDynamicallyLinked);
        row["LinkedToFilePath"] = DBHelper.WriteField(_linkedToFilePath);
        row["Content"] = DBHelper.WriteField(_content);
        row["Type"] = DBHelper.WriteField(_type);
    }

    public override void Delete()
    {
        // The owner check receives the attachment as currently stored, looked up by ID, or null
        // for one that was never saved.
        TestRun.EnsureMetadataOwnerWritable(Project, _objectID, _objectType,
            ID > 0 ? Project.AttachmentManager.GetAttachmentByIDCore(ID) : null);
        using var deleteTransaction = TestCaseVersionService.Track(this);
        // Only files kept in the attachment folder are removed; a linked file is left on disk.
        if (!IsDynamicallyLinked && FileExists)
        {
            // The path is captured now, so a deferred deletion uses it as it was at this point.
            var path = FilePath.FullName;
            var releaseTransaction = Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction.Current(Project);
            // Without a release review transaction the file is removed at once; inside one,
            // removal is registered to run when that transaction commits.
            if (releaseTransaction == null)
            {
                ZspSafeFileOperations.SafeDeleteFile(path);
            }
            else
            {
                releaseTransaction.OnCommitted(() =>
                    ZspSafeFileOperations.SafeDeleteFile(path));
            }
        }
        // The row goes after the file step, then the base class deletes its part and the tracking
        // transaction is completed last.
        Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [Attachments] WHERE [ID]={ID}", new DataCacheInformation("Attachments"));
        base.Delete();
        deleteTransaction?.Complete();
    }

    public override void Store(DBObjectStoreOptions? storeOptions = null)
    {
        using var versionTransaction = TestCaseVersionService.Track(this);
        using (IAdoNetUpdater adoNetUpdater = Project.DataQuerier.CreateUpdater())
        {
            // Selecting by ID returns the existing row, or nothing for an attachment not yet
            // saved, in which case CheckGetOrAddNewRow supplies a new row.
            adoNetUpdater.Open(new DataCacheInformation("Attachments"), $"SELECT * FROM [Attachments] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
            DataRow row = adoNetUpdater.CheckGetOrAddNewRow();
            Store(row);
            // _id is passed by reference so the updater can write back the ID of a newly inserted
            // row.
            adoNetUpdater.Update(ref _id, "Attachments");
        }
        base.Store(storeOptions);
        versionTransaction?.Complete();
    }

    public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
    {
        base.CopyFrom(source, attributeMaterialization);
        // Throws InvalidCastException if source is not an Attachment.
        var attachment = (Attachment)source;
        _objectID = attachment._objectID;
        _objectType = attachment._objectType;
        _fileName = attachment._fileName;
        _remarks = attachment._remarks;
        _userReadableName = attachment._userReadableName;
        _importedFromFilePath = attachment._importedFromFilePath;
        _isDynamicallyLinked = attachment._isDynamicallyLinked;
        _linkedToFilePath = attachment._linkedToFilePath;
        _content = attachment._content;
        _type = attachment._type;
    }
    
    /// <summary>
    /// Presents the stored owner reference as an IAttachmentAware so AttachmentManager calls that
    /// expect the owning object can be made from the attachment alone; each member reads through to
    /// the attachment at call time.
    /// </summary>
    private class DummyParent : IAttachmentAware, ISimpleAttachmentAware
    {
        private Attachment _attachment;

        public DummyParent(Attachment attachment)
        {
            _attachment = attachment;
        }

        void IAttachmentAware.DeleteAllAttachments()
        {
            // Deletes the owner's attachments as a whole, not just this one.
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
            get { return Projects.DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
        }

        bool IAttachmentAware.CanStore
        {
            get { return _attachment.CanStore; }
        }

        void IAttachmentAware.StoreIfEmpty(DBObjectStoreOptions? storeOptions)
        {
            // Forwarded to the attachment itself, not to the owning object.
            _attachment.StoreIfEmpty(storeOptions);
        }

        public Project Project
        {
            get { return _attachment.Project; }
        }
    }
}
