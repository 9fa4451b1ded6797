using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

/// <summary>
/// Represents TestCaseQuickCell.
/// </summary>
[DebuggerDisplay("ID = {ID}, value = {Value}, parent row = {_testCaseQuickRowID}")]
public class TestCaseQuickCell:
    DBObjectBase, IComparable<TestCaseQuickCell>, IComparable, ICloneable, IHierarchy, IVisualPathProvider, IOrderPosition, IAttachmentAware, ISimpleAttachmentAware
{
    #region Properties

    int _testCaseQuickRowID;
    int _quickStyleFieldID;

    /// <summary>
    /// Gets or sets the parent test case quick row.
    /// </summary>
    /// <value>The parent test case quick row.</value>
    public TestCaseQuickRow QuickRow
    {
        get
        {
            // The row is looked up by ID on every read, so a changed TestCaseQuickRowID takes
            // effect at once without reloading.
            return Project.TestCaseManager.GetTestCaseQuickRowByID(_testCaseQuickRowID);
        }
        set
        {
            // A null or empty row is stored as ID 0, which means the cell has no parent row.
            _testCaseQuickRowID = value == null || value.IsEmpty ? 0 : value.ID;
        }
    }

    /// <summary>
    /// Gets or sets the quick style field.
    /// </summary>
    /// <value>The quick style field.</value>
    public QuickStyleField QuickStyleField
    {
        get
        {
            return Project.QuickManager.GetQuickStyleFieldByID(_quickStyleFieldID);
        }
        set
        {
            // A null or empty field is stored as ID 0; Store writes IDs of 0 or below as database
            // null.
            _quickStyleFieldID = value == null || value.IsEmpty ? 0 : value.ID;
        }
    }

    /// <summary>
    /// Gets or sets the test case quick row ID.
    /// </summary>
    /// <value>The test case quick row ID.</value>
    public int TestCaseQuickRowID
    {
        get
        {
            return _testCaseQuickRowID;
        }
        set
        {
            _testCaseQuickRowID = value;
        }
    }

    /// <summary>
    /// Gets or sets the quick style field ID.
    /// </summary>
    /// <value>The quick style field ID.</value>
    public int QuickStyleFieldID
    {
        get
        {
            return _quickStyleFieldID;
        }
        set
        {
            _quickStyleFieldID = value;
        }
    }
    #endregion //Properties

    #region Value
    string _value;

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    public string Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
        }
    }

    string _valueRaw;

    /// <summary>
    /// Gets or sets the value raw.
    /// </summary>
    /// <value>
    /// The value raw.
    /// </value>
    public string ValueRaw
    {
        get
        {
            return _valueRaw;
        }
        set
        {
            _valueRaw = value;
        }
    }

    /// <summary>
    /// Get's the test case quick cell's value with image paths expanded with the specified mode.
    /// </summary>
    /// <param name="expandImagePaths">The expand image paths mode.</param>
    /// <returns>Cell value with expanded image paths.</returns>
    public string GetValue(ImageExpandMode expandImagePaths)
    {
        // Expansion happens on read only; the stored value keeps the placeholders.
        return ExpandImageFolderPathPlaceHolders(_value, expandImagePaths);
    }
    #endregion //Value

    #region HTML Editor Integration
    /// <summary>
    /// This is the actual relative path under project's image folder path 
    /// where all inline images will be copied to
    /// </summary>
    protected override internal string RelativeHtmlEditorInlineImagesFolderPath
    {
        get
        {
            // Subfolder of the project image folder that holds inline images of cells, so renaming
            // it separates existing images from their cells.
            return "TestCaseQuickCell";
        }
    }
    #endregion //HTML Editor Integration

    #region DBObjectBase implementation
    /// <summary>
    /// Gets the type of the table for storing the object.
    /// </summary>
    /// <value>The type of the table for storing the object.</value>
    public override string TableName
    {
        get
        {
            return "TestCaseQuickCells";
        }
    }

    /// <summary>
    /// Gets the short form of table name.
    /// </summary>
    /// <value>The short form of table name.</value>
    public override string ShortTableName
    {
        get
        {
            return "TCQC";
        }
    }

    /// <summary>
    /// Gets the user readable type of the object.
    /// </summary>
    /// <value>The user type of the object.</value>
    public override string UserReadableObjectType
    {
        get
        {
            return Resources.TestCaseQuickCell_UserReadableObjectType;
        }
    }

    /// <summary>
    /// Creates a clone of this instance.
    /// </summary>
    /// <returns>Clone of this instance</returns>
    public object Clone()
    {
        var result = new TestCaseQuickCell();
        // Attributes are copied with AttributeMaterialization.Leave, so the clone does not force
        // attributes to load.
        result.CopyFrom(this, AttributeMaterialization.Leave);
        return result;
    }
    #endregion //DBObjectBase implementation

    #region IHierarchy implementation
    int IHierarchy.HierarchyItemID => ID;

    string IHierarchy.HierarchyItemTypeName => ShortTableName;

    IHierarchy IHierarchy.ParentHierarchyItem => QuickRow;

    /// <summary>
    /// A cell is a leaf in the hierarchy and never has children.
    /// </summary>
    IHierarchy[] IHierarchy.ChildHierarchyItems => [];

    string _parentHierarchyIDs;
    string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

    int IHierarchy.ParentHierarchyItemID => _testCaseQuickRowID;

    bool IHierarchy.DoParticipateInResultCumulation => true;

    void IHierarchy.RecalculateParentHierarchyIDs()
    {
        // The cached ID string is updated before it is saved, so the object and the database agree
        // once the update succeeds.
        string ids = HierarchyHelper.RecalculateParentHierarchyIDs(this);
        _parentHierarchyIDs = ids;

        Project.DataQuerier.ExecuteNonQuery("UPDATE [TestCaseQuickCells] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(
            Project.DataQuerier.CreateParameter("@IDs", ids),
            Project.DataQuerier.CreateParameter("@ID", ID)),
            new DataCacheInformation("TestCaseQuickCells"));
    }

    void IHierarchy.SetAndStoreNewParent(IHierarchy parent, VelbeLio.AsynchronousMode asynchronousMode)
    {
        // A null parent detaches the cell by giving it row ID 0; the row is updated directly
        // instead of through a full Store.
        _testCaseQuickRowID = (parent == null ? 0 : parent.HierarchyItemID);

        Project.DataQuerier.ExecuteNonQuery(
            $@"UPDATE [TestCaseQuickCells]
                    SET [TestCaseQuickRowID]={_testCaseQuickRowID} 
                    WHERE [ID]={ID}",
            new DataCacheInformation("TestCaseQuickCells"));
    }

    HierarchyRootType IHierarchy.RootType
    {
        get
        {
            return HierarchyRootType.TestCaseLibrary;
        }
    }
    #endregion //IHierarchy implementation

    #region IOrderPosition implementation

    int _orderPosition;

    public int OrderPosition
    {
        get => ((IOrderPosition)this).OrderPosition;
        set => ((IOrderPosition)this).OrderPosition = value;
    }

    int IOrderPosition.OrderPosition
    {
        get
        {
            return _orderPosition;
        }
        set
        {
            _orderPosition = value;
        }
    }

    void IOrderPosition.StoreOrderPosition(VelbeLio.OrderPositionStoreInformation storeInformation)
    {
        // Only the OrderPosition column is written here; other changed fields still need Store.
        Project.DataQuerier.ExecuteNonQuery(
            $@"UPDATE [TestCaseQuickCells]
                    SET [OrderPosition]={_orderPosition} 
                    WHERE [ID]={ID}",
            new DataCacheInformation("TestCaseQuickCells"));
    }
    #endregion //IOrderPosition implementation

    #region IVisualPathProvider implementation
    string IVisualPathProvider.FullVisualPath
    {
        get
        {
            IVisualPathProvider row = QuickRow;
            // Trim removes the spaces around the empty parts when there is no row, so the path is
            // just the value, for example "Login".
            return $"{(row == null ? String.Empty : row.FullVisualPath)} {(row == null ? String.Empty : VisualPathHelper.VisualPathSeparator)} {Value}".Trim();
        }
    }

    string IVisualPathProvider.FullVisualParentPath
    {
        get
        {
            IVisualPathProvider row = QuickRow;
            return row == null ? String.Empty : row.FullVisualPath;
        }
    }

    string IVisualPathProvider.NumberedFullVisualPath
    {
        get
        {
            IVisualPathProvider row = QuickRow;
            return $"{(row == null ? String.Empty : row.NumberedFullVisualPath)} {(row == null ? String.Empty : VisualPathHelper.VisualPathSeparator)} {Value}".Trim();
        }
    }
    #endregion IVisualPathProvider implementation

    #region ICopyable mothods implementation

    /// <summary>
    /// Copies values from another instance by the specified attribute instantiation behaviour
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="attributeMaterialization">Attribte instantiation behaviour.</param>
    public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
    {
        base.CopyFrom(source, attributeMaterialization);

        // The cast throws when the source is not a TestCaseQuickCell.
        TestCaseQuickCell casted = (TestCaseQuickCell)source;
        _testCaseQuickRowID = casted._testCaseQuickRowID;
        _orderPosition = casted._orderPosition;
        _quickStyleFieldID = casted._quickStyleFieldID;
        _parentHierarchyIDs = casted._parentHierarchyIDs;
        _value = casted._value;
        _valueRaw = casted._valueRaw;
    }
    #endregion //ICopyable methods implementation

    #region IDeletable methods implementation
    /// <summary>
    /// Deletes the object from the database.
    /// </summary>
    public override void Delete()
    {
        // The row is deleted before the base delete, which can then handle what belongs to the
        // base class.
        Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [TestCaseQuickCells] WHERE [ID]={ID}",
            new DataCacheInformation("TestCaseQuickCells"));
        base.Delete();
    }
    #endregion //IDeletable methods implementation

    #region IStorable methods implementation
    /// <summary>
    /// Stores the object to the database.
    /// </summary>
    public override void Store(DBObjectStoreOptions storeOptions = null)
    {
        using (var updater = Project.DataQuerier.CreateUpdater())
        {
            // For a new cell the query matches no row, and CheckGetOrAddNewRow then adds a row to
            // insert.
            updater.Open(
                new DataCacheInformation("TestCaseQuickCells"),
                $"SELECT * FROM [TestCaseQuickCells] WHERE [ID]={ID}",
                Project.DataQuerier.CreateParameterCollection());

            DataRow row = updater.CheckGetOrAddNewRow();

            Store(row);

            // Update writes back the ID given by the database, so a new cell has its real ID
            // before base.Store runs.
            updater.Update(ref this._id, "TestCaseQuickCells");
        }

        base.Store(storeOptions);
    }

    /// <summary>
    /// Stores the properties associated with the object to properly named columns in the specified row.
    /// </summary>
    /// <param name="row">The row.</param>
    protected override internal void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
    {
        base.Store(row, storeOptions);

        row["TestCaseQuickRowID"] = DBHelper.WriteField(_testCaseQuickRowID);
        row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
        // Field IDs of 0 or below become database null.
        row["QuickStyleFieldID"] = DBHelper.WriteField(_quickStyleFieldID, NullBehaviour.DbNullOnNegative);
        // An empty ID string is stored as database null rather than as an empty string.
        row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DbNullOnEmpty);
        row["Value"] = DBHelper.WriteField(_value);
        row["ValueRaw"] = DBHelper.WriteField(_valueRaw);
    }
    #endregion //IStorable methods implementation

    #region ILoadable methods implementation
    /// <summary>
    /// Loads the properties associated with the object from appropriately named columns in the specified row.
    /// </summary>
    /// <param name="row">The row.</param>
    public override void Load(DataRow row)
    {
        base.Load(row);

        DBHelper.ReadField(out this._testCaseQuickRowID, row["TestCaseQuickRowID"]);
        DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);
        DBHelper.ReadField(out this._quickStyleFieldID, row["QuickStyleFieldID"]);
        DBHelper.ReadField(out this._parentHierarchyIDs, row["ParentHierarchyIDs"]);
        DBHelper.ReadField(out this._value, row["Value"]);
        DBHelper.ReadField(out this._valueRaw, row["ValueRaw"]);
    }
    #endregion //ILoadable methods implementation

    #region IAttachmentAware implementation
    AttachmentCollection IAttachmentAware.Attachments
    {
        get
        {
            return Project.AttachmentManager.GetAttachmentsForObject(this);
        }
    }

    bool IAttachmentAware.CanStore
    {
        get
        {
            return CanStore;
        }
    }

    void IAttachmentAware.StoreIfEmpty(DBObjectStoreOptions storeOptions)
    {
        StoreIfEmpty(storeOptions);
    }

    void IAttachmentAware.DeleteAllAttachments()
    {
        AttachmentManager.DeleteAllAttachments(this);
    }
    #endregion //IAttachmentAware implementation

    #region ISimpleAttachmentAware implementation
    int ISimpleAttachmentAware.ID
    {
        get
        {
            return ID;
        }
    }

    string ISimpleAttachmentAware.Type
    {
        get
        {
            return TableName;
        }
    }

    Project ISimpleAttachmentAware.Project
    {
        get
        {
            return Project;
        }
    }

    AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments
    {
        get
        {
            // Attachments are taken through inheritance from the parent objects, not only from
            // attachments stored on this cell.
            return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);
        }
    }
    #endregion //ISimpleAttachmentAware implementation

    #region IComparable<TestCaseQuickCell> Members

    /// <summary>
    /// Compares the current instance with another object of the same type.
    /// </summary>
    /// <returns>
    /// A value that indicates the relative order of the objects being compared. The return value has these meanings: 
    /// Value Meaning Less than zero This instance precedes <paramref name="other"/> in the sort order. 
    /// Zero This instance occurs in the same position in the sort order as <paramref name="other"/>. 
    /// Greater than zero This instance follows <paramref name="other"/> in the sort order.
    /// </returns>
    int IComparable<TestCaseQuickCell>.CompareTo(TestCaseQuickCell other)
    {
        // Cells are ordered by position, and the ID breaks ties, so cells with the same position
        // still sort in a stable order.
        int positionCompare = this._orderPosition.CompareTo(other._orderPosition);
        return positionCompare != 0 ? positionCompare : this._id.CompareTo(other._id);
    }

    int IComparable.CompareTo(object obj)
    {
        // The cast throws when obj is not a TestCaseQuickCell.
        return ((IComparable<TestCaseQuickCell>)this).CompareTo((TestCaseQuickCell)obj);
    }
    #endregion //IComparable<TestCaseQuickCell> Members
}
