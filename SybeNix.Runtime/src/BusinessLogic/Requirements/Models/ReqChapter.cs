/*
 * Represents a requirements chapter stored as one row of the ReqChapters table and placed in a
 * tree, either under a parent chapter or, at top level, directly under a document. Load reads a
 * DataRow into the private fields and Store writes them back through an updater, and both run
 * between before and after dependency checks that share a context. Most interface members either
 * expose those fields or hand the work to project managers and helpers such as
 * RequirementsManager, AttributeManager, ChainingManager and OrderPositionHelper. Parents are
 * found through _parentChapterID and _documentID, and the rule "parent chapter, else document"
 * drives the hierarchy, attribute, settings, permission and visual path lookups. Cached heading
 * numbers and hierarchy order positions are cleared when the order position changes and are
 * rebuilt on demand. The external ticket sync values are snapshotted on load and on store, so they
 * are written only when they have changed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

/// <summary>A requirement chapter, either in a document or in a chapter.</summary>
public class ReqChapter : DBObjectBase,
    IComparable<ReqChapter>
    , IComparable
    , IOrderPositionExtended
    , IOrderPosition
    , ITitle
    , IAttachmentAware
    , ISimpleAttachmentAware
    , IDescriptionAware
    , IAttributeAware
    , IAutoNumbering
    , IHierarchy
    , IVisualPathProvider
    , IReportingResultContainerAware
    , IChainElement
    , IReviewable
    , IBugTrackerAware
    , IDynamicSettingsProvider
{
    #region Private fields

    /// <summary>
    /// Backing field for Title, which ITitle exposes. It is also part of the edit fingerprint and
    /// is used to break ties when sorting.
    /// </summary>
    private string _title;
    /// <summary>
    /// _documentID and _parentChapterID are plain IDs, with 0 meaning "none". Document and
    /// ParentChapter resolve them through RequirementsManager on every access instead of holding
    /// object references.
    /// </summary>
    private int _documentID;
    private int _parentChapterID;
    private int _orderPosition;
    /// <summary>
    /// _description holds the HTML text, while _descriptionRaw holds the markdown source that was
    /// set through DescriptionRaw. The getters expand the image folder placeholders that either
    /// field may contain.
    /// </summary>
    private string _description;
    private string _descriptionRaw;
    private string _originUnique;
    /// <summary>
    /// Cached strings that the hierarchy and order position helpers compute. Setting OrderPosition
    /// clears the last two, so they are rebuilt the next time they are needed.
    /// </summary>
    private string _parentHierarchyIDs;
    private string _parentHierarchyOrderPositions;
    private string _headingNumbers;
    /// <summary>
    /// The three settings scopes (global, user and machine) are created lazily by the
    /// IDynamicSettingsProvider getters. CopyFrom clones them and Store flushes all three.
    /// </summary>
    private ISettingsArrayAccess _dynamicSettings;
    private ISettingsArrayAccess _dynamicSettingsUser;
    private ISettingsArrayAccess _dynamicSettingsUserMachine;
    /// <summary>
    /// Review workflow values, loaded and stored with the row. User and group IDs of 0 and an empty
    /// comment are written to the database as null.
    /// </summary>
    private ReviewItemState _reviewState;
    private string _reviewMostRecentComment;
    private int _reviewStarterUserID;
    private int _reviewUserID;
    private int _reviewUserGroupID;

    // External ticket sync
    private string _externalTicketHistory;

    #endregion Private fields

    #region Public properties

    /// <summary>
    /// Gets an adaptor interface for reading and writing the description.
    /// </summary>
    public string Description
    {
        // The getter returns the stored HTML with image placeholders expanded to full paths. The
        // setter stores the value exactly as given and leaves _descriptionRaw as it is.
        get => ((IDescriptionAware)this).GetDescription(ImageExpandMode.FullPath);
        set => _description = value;
    }

    /// <summary>
    /// Gets or sets the raw (markdown) description. When an empty string is provided, then the normal description will be returned.
    /// </summary>
    public string DescriptionRaw
    {
        get
        {
            // Outside markdown mode the raw text is never used. In markdown mode a null or empty
            // raw value also falls back to the HTML description, so a chapter without markdown
            // source still shows its text.
            if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                return Description;
            var descRaw = GetDescriptionRaw(ImageExpandMode.FullPath);
            if (!string.IsNullOrEmpty(descRaw))
                return descRaw;
            return Description;
        }
        set
        {
            // Both fields are written together. In markdown mode the HTML is produced from the
            // markdown by MarkdownToHtmlConverter; in any other mode the same text goes into both
            // fields.
            _descriptionRaw = value;
            _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                ? MarkdownToHtmlConverter.Convert(value)
                : value;
        }
    }

    /// <summary>
    /// Gets or sets the parent chapter in which this chapter is contained.
    /// If it is a direct child of a requirements document," the Document
    /// property will be used instead.
    /// </summary>
    public ReqChapter ParentChapter
    {
        // Looked up by ID on every read, so a change to _parentChapterID takes effect at once. The
        // setter maps null to 0.
        get => Project.RequirementsManager.GetChapterByID(_parentChapterID);
        set => _parentChapterID = value != null ? value.ID : 0;
    }

    /// <summary>
    /// Gets or sets the parent document in which this chapter is contained.
    /// This property is set only for chapters that are directly contained in a document.
    /// If the chapter is a child of a parent chapter, the ParentChapter property will be used instead.
    /// </summary>
    public ReqDocument Document
    {
        // Resolved on every access like ParentChapter. Assigning null stores 0 as the document ID.
        get => Project.RequirementsManager.GetDocumentByID(_documentID);
        set => _documentID = value != null ? value.ID : 0;
    }

    /// <summary>
    /// Gets a collection of the child chapters that are contained in this chapter.
    /// Child chapters are ordered by their OrderPosition property.
    /// </summary>
    public ReqChapterCollection ChildChapters => Project.RequirementsManager.GetChaptersByParentChapter(ID);

    #endregion Public properties

    #region Base methods

    /// <summary>Adds the properties of this instance to the specified property grid.</summary>
    public override void AddToPropertyGrid(ExtendedPropertyTable grid)
    {
        // Adds the raw IDs and the origin key to the grid after the base entries, without
        // resolving them to objects.
        base.AddToPropertyGrid(grid);
        grid[Properties.Resources.SR_AddToPropertyGrid_ParentID] = _parentChapterID;
        grid[Properties.Resources.SR_AddToPropertyGrid_DocumentID] = _documentID;
        grid[Properties.Resources.SR_AddToPropertyGrid_OriginUnique] = _originUnique;
    }

    /// <summary>Copies all properties of the source instance to the current instance.</summary>
    public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
    {
        base.CopyFrom(source, attributeMaterialization);
        // The cast throws InvalidCastException when the source is not a ReqChapter.
        var typedSource = (ReqChapter)source;
        _title = typedSource._title;
        _documentID = typedSource._documentID;
        _parentChapterID = typedSource._parentChapterID;
        _orderPosition = typedSource._orderPosition;
        _description = typedSource._description;
        _descriptionRaw = typedSource._descriptionRaw;
        _originUnique = typedSource._originUnique;
        _parentHierarchyIDs = typedSource._parentHierarchyIDs;
        _parentHierarchyOrderPositions = typedSource._parentHierarchyOrderPositions;
        _headingNumbers = typedSource._headingNumbers;
        // Each settings scope is cloned and bound to this instance rather than shared, so flushing
        // the copy writes to this chapter's settings. When the source scope was never created, or
        // is not a PersistentDynamicSettings, the field stays null and is created lazily later.
        _dynamicSettings = (typedSource._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
        _dynamicSettingsUser = (typedSource._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
        _dynamicSettingsUserMachine = (typedSource._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);
        // This step must come after the plain copy because it rewrites the description that was
        // just copied. The source, the target and the HTML go to InlineImageCopyController, and
        // the HTML it returns replaces _description.
        _description = InlineImageCopyController.CopyInlineImages(source, this, _description);
    }

    /// <summary>
    /// Reloads this instance from the database in the simplest way possible.
    /// </summary>
    public override void Reload()
    {
        // An empty instance has no row to reload, so nothing happens.
        if (!IsEmpty)
        {
                // The read runs inside DataAccessProtector.Protect and may be served from the data
                // cache. When no row is found, the instance keeps its current values.
                DataAccessProtector.Protect(Project, () =>
                                                    {
                                                        var row = Project.RequirementsManager.GetChapterByIDCore(ID, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Use);
                                                        if (row != null)
                                                            Load(row);
                                                    });
        }
    }

    /// <summary>
    /// Returns the path to the folder that is used for storing inline images that are stored in HTML descriptions.
    /// The returned path is always a relative path, which has to be combined with the root folder path of
    /// the ProjectMirror folder.
    /// </summary>
    protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "ReqChapter";

    /// <summary>Gets the name of the table that is used to store data of this type.</summary>
    public override string TableName => "ReqChapters";

    /// <summary>Gets the short table name. A short table name is used for the ID of chain elements.</summary>
    public override string ShortTableName => "ReqCha";

    /// <summary>Gets the user readable object type.</summary>
    public override string UserReadableObjectType => Resources.ReqChapter_UserReadableObjectType_Requirements_chapter;

    /// <summary>
    /// Returns an object that contains information about delete queries.
    /// </summary>
    public override DeleteQueryInfos GetDeleteQueryInfos()
    {
        // The delete prompt shows the chapter's title. It is filled in through
        // Resources.QueryDeleteReqChapter.
        var result = new DeleteQueryInfos
                     {
                         QuestionToUser = string.Format(Resources.QueryDeleteReqChapter, ((ITitle)this).Title),
                         DeleteButtonCaption = Resources.ButtonDeleteReqChapter
                     };
        return result;
    }

    #endregion Base methods

    #region Implementation of IComparable<ReqChapter>

     /// <summary>
     /// Chapters sort by order position first. A tie is broken by ID, and the title (ordinal,
     /// case-insensitive) decides only when the IDs are equal too. Example: two chapters at
     /// position 3 with IDs 10 and 7 sort as ID 7 first.
     /// </summary>
     int IComparable<ReqChapter>.CompareTo(ReqChapter other)
    {
        if (_orderPosition == other._orderPosition)
        {
            if (_id != other._id)
                return _id.CompareTo(other._id);
            return string.Compare(_title, other._title, StringComparison.OrdinalIgnoreCase);
        }
        return _orderPosition.CompareTo(other._orderPosition);
    }

    #endregion Implementation of IComparable<ReqChapter>

    #region Implementation of IComparable

    /// <summary>
    /// Forwards to the typed comparison. An argument that is not a ReqChapter makes the cast throw.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
        return ((IComparable<ReqChapter>)this).CompareTo((ReqChapter)obj);
    }

    #endregion Implementation of IComparable

    #region Implementation of IOrderPosition

     /// <summary>
     /// Writes only the OrderPosition column, straight to the database, and does not use
     /// storeInformation. The cached heading numbers and hierarchy positions are not written by
     /// this method.
     /// </summary>
     void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
    {
        Project.DataQuerier.ExecuteNonQuery($@"UPDATE [ReqChapters]
                    SET [OrderPosition]={_orderPosition}
                    WHERE [ID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqChapters"));
    }

     int IOrderPosition.OrderPosition
    {
        get => _orderPosition;
        set
        {
            // Changing the position makes the cached heading numbers and parent order positions
            // stale, so both are cleared. HeadingNumber then recomputes on its next read, and
            // ParentHierarchyOrderPositions reads null until it is recalculated.
            _orderPosition = value;
            _parentHierarchyOrderPositions = null;
            _headingNumbers = null;
        }
    }

    #endregion Implementation of IOrderPosition

    #region Implementation of IOrderPositionExtended

    int IOrderPositionExtended.SiblingIndex
    {
        get
        {
            // Scans the siblings in order and matches on ID, returning the zero-based index.
            // Example: sibling IDs [4, 9, 2] with this ID 9 give 1. The result is -1 when this
            // chapter is not in the list, for instance when it has no resolvable parent.
            var index = 0;
            foreach (var sibling in ((IOrderPositionExtended)this).SiblingOrderPositionItems)
            {
                if (((DBObjectBase)sibling).ID == ID)
                    return index;
                index++;
            }
            return -1;
        }
    }

    IOrderPositionExtended[] IOrderPositionExtended.SiblingOrderPositionItems
    {
        get
        {
            // Siblings are the parent chapter's child chapters when there is a parent. Otherwise
            // they come from the document's Chapters collection, and an empty array is returned
            // when neither parent resolves.
            var parentChapter = ParentChapter;
            if (parentChapter != null)
                return parentChapter.ChildChapters.Cast<IOrderPositionExtended>().ToArray();
            return Document?.Chapters.Cast<IOrderPositionExtended>().ToArray() ?? Array.Empty<IOrderPositionExtended>();
        }
    }

    string IOrderPositionExtended.ParentHierarchyOrderPositions
    {
        get => _parentHierarchyOrderPositions;
        set => _parentHierarchyOrderPositions = value;
    }

    string IOrderPositionExtended.FullOwnHierarchyOrderPositions => OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);

    string IOrderPositionExtended.HeadingNumber
    {
        get
        {
            // Computed lazily. An empty string counts as "not computed", so an empty result is
            // recalculated on every read.
            if (string.IsNullOrEmpty(_headingNumbers))
                _headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
            return _headingNumbers;
        }
        // Lets OrderPositionHelper push freshly computed numbers into the cache without a
        // recalculation.
        set => _headingNumbers = value;
    }

    void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
    {
        // The recalculation and store members pass this chapter to OrderPositionHelper, which does
        // the work. asynchronousMode is passed through unchanged.
        OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
    }

    void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
    {
        OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
    }

    void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished)
    {
        OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode, successfullyFinished);
    }

    void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
    {
        OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
    }

    int IOrderPositionExtended.OrderPositionExtendedItemID => ID;

    string IOrderPositionExtended.OrderPositionExtendedItemTypeName => ShortTableName;

    string IOrderPositionExtended.OrderPositionExtendedItemTableName => TableName;

    Project IOrderPositionExtended.Project => Project;

    /// <summary>
    /// Returns only the parent chapter, so top-level chapters report null here, whereas the
    /// hierarchy and attribute parents fall back to the document.
    /// </summary>
    IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem => ParentChapter;

    IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems => ChildChapters.Cast<IOrderPositionExtended>().ToArray();

    #endregion Implementation of IOrderPositionExtended

    #region Implementation of ITitle

    public string Title
    {
        get => _title;
        set => _title = value;
    }

    /// <summary>
    /// When the project shows numbers in the tree, the heading number is prefixed with an en dash,
    /// for example "2.1" and "Scope" give "2.1 – Scope". Reading it can trigger a heading number
    /// recalculation.
    /// </summary>
    public string TitleIntelligent => Project.Settings.ShowNumbersInTree ? ((IOrderPositionExtended)this).HeadingNumber + " – " + ((ITitle)this).Title : ((ITitle)this).Title;

    #endregion Implementation of ITitle

    #region Implementation of ISimpleAttachmentAware

    string ISimpleAttachmentAware.Type => TableName;

    #endregion Implementation of ISimpleAttachmentAware

    #region Implementation of IAttributeAware

    AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
    {
        // The style is stored in the global dynamic settings as an ID and resolved through
        // AttributeManager on read; assigning null stores 0. The value is persisted only when the
        // settings are flushed, either by StoreDefaultAttributeStyleForChildElements or by Store.
        get => Project.AttributeManager.GetAttributeStyleByID(((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"].ToInt32());
        set => ((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"] = value != null ? value.ID : 0;
    }

    AttributeStyle IAttributeAware.
        AlternativeDefaultAttributeStyleForChildElements
    {
        // Alternative styles are not supported for chapters: the getter always returns null and
        // the setter discards its value.
        get => null;
        set
        {
        }
    }

    AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
    {
        get
        {
            // Walks up the parents (chapter, then document, and so on) and returns the first
            // non-null default style that any ancestor sets for its children. This chapter's own
            // setting is not consulted. When no ancestor sets one, the project default for
            // ReqChapters applies.
            IAttributeAware attributeAware = ((IAttributeAware)this).ParentAttributeAware;
            while (attributeAware != null)
            {
                AttributeStyle attributeStyle = attributeAware.DefaultAttributeStyleForChildElements;
                if (attributeStyle != null)
                    return attributeStyle;
                attributeAware = attributeAware.ParentAttributeAware;
            }
            return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.ReqChapters);
        }
    }

    AttributeStyle IAttributeAware.
        AlternativeEffectiveDefaultAttributeStyleForThisElement => null;

     void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
    {
        ((IDynamicSettingsProvider)this).DynamicSettings.Flush();
    }

     /// <summary>
     /// These attribute members pass this chapter to the matching AttributeManager method and
     /// return its result.
     /// </summary>
     AttributeCollection IAttributeAware.Attributes => Project.AttributeManager.GetAttributesForObject(this);

     AttributeCollection IAttributeAware.PromotedAttributes => Project.AttributeManager.GetPromotedAttributesForObject(this);

     AttributeCollection IAttributeAware.PromotedAttributesDeep => Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);

     AttributeCollection IAttributeAware.CumulatedEffectiveAttributes => Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

     /// <summary>
     /// The attribute parent is the parent chapter, or the document for a top-level chapter.
     /// </summary>
     IAttributeAware IAttributeAware.ParentAttributeAware => ParentChapter ?? (IAttributeAware)Document;

     IAttributeAware[] IAttributeAware.ChildAttributeAwares => ChildChapters.Cast<IAttributeAware>().ToArray();

     Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
    {
        return Project.AttributeManager.GetAttribute(this, field);
    }

     Attribute IAttributeAware.GetAttribute(string attributeName, AttributeStyleField field)
    {
        return Project.AttributeManager.GetAttribute(this, attributeName, field);
    }

     Attribute IAttributeAware.GetAttribute(string attributeName, bool inheritedToo)
    {
        return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
    }

     void IAttributeAware.DeleteAllAttributes()
    {
        Project.AttributeManager.DeleteAllAttributes(this);
    }

#endregion Implementation of IAttributeAware

#region Implementation of IAttachmentAware

    /// <summary>
    /// Inherited attachments are worked out by DescriptionAndAttachmentInheritanceHelper from this
    /// chapter's position in the tree.
    /// </summary>
    AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments => DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);

     AttachmentCollection IAttachmentAware.Attachments => Project.AttachmentManager.GetAttachmentsForObject(this);

     void IAttachmentAware.DeleteAllAttachments()
    {
        // Calls the static AttachmentManager method with this chapter as the owner.
        AttachmentManager.DeleteAllAttachments(this);
    }

    #endregion Implementation of IAttachmentAware

    #region Implementation of IDescriptionAware

    string IDescriptionAware.Description
    {
        get => Description;
        set => Description = value;
    }

    /// <summary>
    /// Checks the stored HTML directly, without expanding image placeholders first.
    /// </summary>
    bool IDescriptionAware.IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(_description);

    string IDescriptionAware.PlainTextDescription => ((IDescriptionAware)this).GetPlainTextDescription(ImageExpandMode.FullPath);

    string IDescriptionAware.EffectiveInheritedDescription => ((IDescriptionAware)this).GetEffectiveInheritedDescription(ImageExpandMode.FullPath);

    bool IDescriptionAware.IsEffectiveInheritedDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(((IDescriptionAware)this).EffectiveInheritedDescription);

    string IDescriptionAware.GetDescription(ImageExpandMode expandImagePaths)
    {
        // The image placeholders in the stored HTML are expanded according to the requested mode.
        // Description always asks for FullPath.
        return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
    }

    /// <summary>
    /// Returns the raw description in  markdown format.
    /// Returns an empty string when no markdown string is available.
    /// </summary>
    public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
    {
        // Works the same way as the HTML getter but reads the markdown field, which is null for
        // chapters that have no markdown source.
        return ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
    }

    string IDescriptionAware.GetPlainTextDescription(ImageExpandMode expandImagePaths)
    {
        // The text is always taken from Description, which uses full-path expansion. HTML tags are
        // stripped first and entities are cleaned up afterwards; the expandImagePaths argument
        // does not change the result.
        return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
    }

    string IDescriptionAware.GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
    {
        // The helper walks the parents to find the description that applies to this chapter,
        // passing the expansion mode along.
        return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
    }

    #endregion Implementation of IDescriptionAware

    #region Implementation of IHierarchy

     string IAttributeAware.Type => TableName;

     int IHierarchy.HierarchyItemID => ID;

     string IHierarchy.HierarchyItemTypeName => ShortTableName;

     /// <summary>
     /// The hierarchy parent is the parent chapter, or the document when there is no parent
     /// chapter. A chapter can therefore sit under either kind of node.
     /// </summary>
     IHierarchy IHierarchy.ParentHierarchyItem => ParentChapter ?? (IHierarchy)Document;

     IHierarchy[] IHierarchy.ChildHierarchyItems => ChildChapters.Cast<IHierarchy>().ToArray();

     /// <summary>
     /// Returns the cached value as loaded or last recalculated. It is refreshed by
     /// RecalculateParentHierarchyIDs.
     /// </summary>
     string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

     /// <summary>
     /// Example: a chapter under chapter 12 reports 12, while a top-level chapter in document 5
     /// reports 5.
     /// </summary>
     int IHierarchy.ParentHierarchyItemID => _parentChapterID > 0 ? _parentChapterID : _documentID;

     HierarchyRootType IHierarchy.RootType => HierarchyRootType.Requirements;

     bool IHierarchy.DoParticipateInResultCumulation => true;

     void IHierarchy.RecalculateParentHierarchyIDs()
    {
        // The IDs are recomputed from the current parents, kept in memory and written at once with
        // a parameterized UPDATE, independently of Store.
        string ids = HierarchyHelper.RecalculateParentHierarchyIDs(this);
        _parentHierarchyIDs = ids;
        Project.DataQuerier.ExecuteNonQuery("UPDATE [ReqChapters] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@IDs", ids),
                    ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)),
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqChapters"));
    }

     void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
    {
        // With a chapter as the new parent, only ParentChapterID is changed and DocumentID keeps
        // its old value.
        if (parent is ReqChapter)
        {
            _parentChapterID = parent.HierarchyItemID;
            Project.DataQuerier.ExecuteNonQuery($@"UPDATE [ReqChapters]
                        SET [ParentChapterID]={_parentChapterID}
                        WHERE [ID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqChapters"));
        }
        else
        {
            // With a document or null as the new parent, the chapter becomes top level: DocumentID
            // is set (0 for null) and ParentChapterID is cleared, which is 0 in memory and NULL in
            // the table. Only these columns are written.
            _documentID = parent != null ? parent.HierarchyItemID : 0;
            _parentChapterID = 0;

            Project.DataQuerier.ExecuteNonQuery($@"UPDATE [ReqChapters]
                    SET [DocumentID]={_documentID}, [ParentChapterID]=NULL
                    WHERE [ID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqChapters"));
        }
    }

    #endregion Implementation of IHierarchy

    #region Implementation of IVisualPathProvider

    /// <summary>
    /// Public access to the explicit IVisualPathProvider implementation, so callers do not need to
    /// cast.
    /// </summary>
    public string FullVisualPath => ((IVisualPathProvider)this).FullVisualPath;

    // Public aliases of the interface members that the desktop client's chapter list and test case creation call.
    public Attribute GetAttribute(AttributeStyleField field) => ((IAttributeAware)this).GetAttribute(field);

    public ReviewItemState ReviewState => ((IReviewable)this).ReviewState;

     string IVisualPathProvider.FullVisualPath
    {
        get
        {
            // With a parent the result is "ParentPath Separator Title". With no parent it starts
            // from the project's path, and Trim removes the leading blanks when there is no
            // project either, for example "  Scope" becomes "Scope".
            IVisualPathProvider parent = ParentChapter ?? (IVisualPathProvider)Document;
            if (parent == null)
            {
                var project = Project;
                return $"{(project == null ? string.Empty : project.FullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {((ITitle)this).Title}".Trim();
            }
            return $"{parent.FullVisualPath} {VisualPathHelper.VisualPathSeparator} {((ITitle)this).Title}";
        }
    }

     string IVisualPathProvider.FullVisualParentPath
    {
        get
        {
            // Returns the parent's full path, falling back to the project's path and then to an
            // empty string.
            IVisualPathProvider parent = ParentChapter ?? (IVisualPathProvider)Document;
            if (parent == null)
            {
                var project = Project;
                return project != null ? project.FullVisualPath : string.Empty;
            }
            return parent.FullVisualPath;
        }
    }

     string IVisualPathProvider.NumberedFullVisualPath
    {
        get
        {
            // Built like FullVisualPath but from the parents' numbered paths. The chapter's own
            // segment is still its plain title.
            IVisualPathProvider parent = ParentChapter ?? (IVisualPathProvider)Document;
            if (parent == null)
            {
                var project = Project;
                return $"{(project == null ? string.Empty : project.NumberedFullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {((ITitle)this).Title}".Trim();
            }
            return $"{parent.NumberedFullVisualPath} {VisualPathHelper.VisualPathSeparator} {((ITitle)this).Title}";
        }
    }

    #endregion Implementation of IVisualPathProvider

    #region Implementation of IReportingResultContainerAware

     /// <summary>
     /// The report values come from the project and this chapter. No cumulated result name is
     /// given.
     /// </summary>
     string IReportingResultContainerAware.ProjectName => Project.Name;

    /// <summary>
    /// Gets the optional logo image base64 string which will be used in reports. Returns an empty string when the current reporting container type has no logo image.
    /// </summary>
    public string LogoImageBase64
    {
        // Every chapter of a project returns the same logo, taken from the project's report
        // settings.
        get {
            return Project.Settings.ReportSettings.CompanyLogoBase64;
        }
    }
    
     int IReportingResultContainerAware.ElementID => ID;

     string IReportingResultContainerAware.ElementName => ((ITitle)this).Title;

     string IReportingResultContainerAware.CumulatedResultName => null;

#endregion Implementation of IReportingResultContainerAware

#region Implementation of IDynamicSettingsProvider

     /// <summary>
     /// Each scope is created on first access with its own mode (global, user or machine) and then
     /// reused. Changes collect in that instance until it is flushed.
     /// </summary>
     ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings =>
         _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true,PersistentDynamicSettings.SettingsModes.Global));

     ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser =>
         _dynamicSettingsUser ?? (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true,
                                                                                       PersistentDynamicSettings.SettingsModes.User));

     ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine =>
         _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true,
                                                                                                     PersistentDynamicSettings
                                                                                                         .SettingsModes.Machine));

     /// <summary>
     /// Settings lookups climb the same way as the rest of the tree: parent chapter, then document,
     /// with the project as the root.
     /// </summary>
     IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider => ParentChapter ?? (IDynamicSettingsProvider)Document;

     IDynamicSettingsProvider IDynamicSettingsProvider.RootSettingsProvider => Project;

     int IDynamicSettingsProvider.OwnerID => ID;

     /// <summary>
     /// Uses the runtime type name, so a subclass reports its own name as the owner type.
     /// </summary>
     string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

#endregion Implementation of IDynamicSettingsProvider

#region Implementation of IHotLinkable

    string[] IChainElement.ChainUniqueIDs
    {
        // Chain IDs are not kept in fields here. ChainingManager reads and writes them for this
        // chapter.
        get => ChainingManager.GetChainUniqueIDs(this);
        set => ChainingManager.SetChainUniqueIDs(this, value);
    }

     int IChainElement.ChainItemID => ID;

     /// <summary>
     /// Chain listings show the numbered title and the visual parent path.
     /// </summary>
     string IChainElement.ChainItemName => ((ITitle)this).TitleIntelligent;

     string IChainElement.ChainItemUserReadableType => UserReadableObjectType;

     string IChainElement.ChainItemVisualParentPath => VisualParentPath;

     void IChainElement.AddChainUniqueID(string chainUniqueID)
    {
        ChainingManager.AddChainUniqueID(this, chainUniqueID);
    }

     void IChainElement.RemoveChainUniqueID(string chainUniqueID)
    {
        ChainingManager.RemoveChainUniqueID(this, chainUniqueID);
    }

     string IChainElement.ChainItemTableName => TableName;

     string IChainElement.ChainItemCustomStatus => null;

     bool IChainElement.IsHotLinkable => true;

#endregion Implementation of IHotLinkable

    #region Implementation of ISearchResultListable

    /// <summary>
    /// Gets an alternative open URL which should be used instead of VisualPath. Returns null when the default path is used.
    /// </summary>
    public string GetAlternativeOpenUrl(Project project)
    {
        // Chapters use the default open path, so no alternative URL is returned.
        return null;
    }

    #endregion

    #region Other public properties

    /// <summary>
    /// Gets the visual parent path of this chapter as string to be shown in various views.
    /// </summary>
    public string VisualParentPath
    {
        get
        {
            // A positive parent chapter ID selects the parent chapter's VisualPath; otherwise the
            // document's path is used. Either lookup gives an empty string when the object does
            // not resolve.
            if (_parentChapterID > 0)
                return ParentChapter?.VisualPath ?? string.Empty;
            return Document?.VisualPath ?? string.Empty;
        }
    }

    /// <summary>
    /// Gets the number of this chapter as string to be shown in various views.
    /// </summary>
    public string VisualPath
    {
        get
        {
            // The parent path is built recursively and the separator and title are appended.
            // Example: document "Spec" with chapter "Intro" gives "Spec Separator Intro". With an
            // empty parent path the result starts with the spaced separator.
            var visualPathBuilder = new System.Text.StringBuilder(VisualParentPath);
            visualPathBuilder.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);
            visualPathBuilder.Append(((ITitle)this).Title);
            return visualPathBuilder.ToString();
        }
    }

    /// <summary>
    /// Gets the document ID.
    /// </summary>
    public int DocumentID
    {
        // Sets the raw ID without any lookup. The Document setter assigns the same field.
        get => _documentID;
        set => _documentID = value;
    }

    /// <summary>
    /// Gets or sets the unique origin identifier. Chapters having the same unique ID belong to the same origin chapter.
    /// </summary>
    public string OriginUnique
    {
        // A plain field, loaded and stored with the row and copied by CopyFrom.
        get => _originUnique;
        set => _originUnique = value;
    }

    #endregion

    #region Implementation of IPermission

    /// <summary>
    /// Gets a value indicating whether allow permission entail. This means that when this object is entitled for permissions,
    /// then the permissions of the parent permission objects will be checked too.
    /// </summary>
    protected override bool AllowPermissionEntail => true;

    /// <summary>
    /// Gets all child permission objects of this permissions.
    /// </summary>
    public override IPermittableObject[] ChildPermittableObjects
    {
        get
        {
            // Returns only the direct child chapters. Deeper levels are reached through each
            // child's own ChildPermittableObjects.
            var list = new System.Collections.Generic.List<IPermittableObject>();
            list.AddRange(ChildChapters.ToArray());
            return list.ToArray();
        }
    }

    /// <summary>
    /// Gets the parent permission object. This is used when no specific permissions for this object are available.
    /// </summary>
    public override IPermittableObject ParentPermittableObject =>
        ParentChapter ?? (IPermittableObject)Document;

    #endregion

    #region Implementation of IReviewable

     /// <summary>
     /// Review listings identify the chapter by its ID, its table, the "reqchapter" template folder
     /// and its numbered title.
     /// </summary>
     int IReviewable.ReviewItemID => _id;

     string IReviewable.ReviewItemTableName => TableName;

     string IReviewable.ReviewItemTemplateFolderName => "reqchapter";

     string IReviewable.ReviewItemName => ((ITitle)this).TitleIntelligent;

     string IReviewable.ReviewItemVisualParentPath => VisualParentPath;

     string IReviewable.ReviewItemUserReadableType => UserReadableObjectType;

     /// <summary>
     /// The readable state is the description text of the current ReviewItemState enum value.
     /// </summary>
     string IReviewable.UserReadableReviewItemEditState => Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.GetEnumDescription(((IReviewable)this).ReviewState, true);

     ReviewItemState IReviewable.ReviewState
    {
        get => _reviewState;
        set => _reviewState = value;
    }

     int IReviewable.ReviewUserGroupID
    {
        get => _reviewUserGroupID;
        set => _reviewUserGroupID = value;
    }

     int IReviewable.ReviewUserID
    {
        get => _reviewUserID;
        set => _reviewUserID = value;
    }

     int IReviewable.ReviewStarterUserID
    {
        get => _reviewStarterUserID;
        set => _reviewStarterUserID = value;
    }

     string IReviewable.ReviewMostRecentComment
    {
        get => _reviewMostRecentComment;
        set => _reviewMostRecentComment = value;
    }

    #endregion Implementation of IReviewable
    #region Implementation of IBugTrackerAware

     int IBugTrackerAware.ID => ID;

     string IBugTrackerAware.Type => TableName;

     Project IBugTrackerAware.Project => Project;

     string IBugTrackerAware.VisualPath => VisualPath;

     public IDescriptionAware AssociatedDescriptionAware => this;

     IAttributeAware IBugTrackerAware.AssociatedAttributeAware => this;

     void IBugTrackerAware.GetInformation(out string summary, out string description)
    {
        // The summary is the numbered title. The description is the full-path HTML reduced to
        // plain text and trimmed, and a null or empty result is left as it is.
        summary = ((ITitle)this).TitleIntelligent;
        description = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(((IDescriptionAware)this).GetDescription(ImageExpandMode.FullPath)));
        if (!string.IsNullOrEmpty(description))
            description = description.Trim();
    }

     public BugTrackerPropertyGridProviderBase CreatePropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase)
    {
        // Creates a grid provider for this chapter. Chapters offer no provider for child items.
        return new ReqChapterPropertyGridProvider(bugTrackerModuleBase, this);
    }

     BugTrackerPropertyGridProviderBase IBugTrackerAware.CreateChildPropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase)
    {
        return null;
    }

    /// <summary>
    /// Stores the modifications of this instance to the database.
    /// The method is suppressed when no modifications are available.
    /// </summary>
     void IBugTrackerAware.Store()
    {
        // Passes no store options, so no edit fingerprint is checked.
        Store(null);
    }

    #endregion Implementation of IBugTrackerAware

    #region Delete

    /// <summary>Deletes this instance from the database.</summary>
    public override void Delete()
    {
        // A normal delete removes the whole subtree; unlike the leaf delete, it never refuses.
        DeleteCore(deleteChildren: true);
    }

    /// <summary>
    /// Tries to delete an imported leaf chapter used by external ticket sync.
    /// Returns false when this chapter has children or attachments.
    /// </summary>
    public virtual bool TryDeleteImportedLeaf()
    {
        // Returns false, and deletes nothing, when the chapter has children or attachments or the
        // row could not be removed.
        return DeleteCore(deleteChildren: false);
    }

    /// <summary>
    /// Common delete body. When <paramref name="deleteChildren"/> is false, the delete is guarded against
    /// chapters with children/attachments and falls back to SQL if the cached object's child collection lags the DB.
    /// </summary>
    private bool DeleteCore(bool deleteChildren)
    {
        // The delete runs as the action passed to ChainingManager.TrackLinkChange, along with a
        // getter for the chain IDs. The lambda stores DeleteChapter's result in this captured
        // local, which is then returned.
        bool deleted = false;
        ChainingManager.TrackLinkChange(this, () => ((IChainElement)this).ChainUniqueIDs, () => deleted = DeleteChapter(deleteChildren), null);
        return deleted;
    }

    /// <summary>
    /// Deletes the chapter using the SQL predicate pattern. WITH <paramref name="deleteChildren"/> = true
    /// each child chapter is deleted recursively before this row is removed; the external ticket sync keeps
    /// its guarded behavior and refuses to delete when children/attachments exist.
    /// </summary>
    private bool DeleteChapter(bool deleteChildren)
    {
        // In leaf mode the cached child and attachment counts are checked first, so that the
        // common refusal returns before any dependency check or SQL runs.
        if (!deleteChildren)
        {
            // Externally imported leaf chapter: don't delete chapters that already have children or
            // attachments.
            if (ChildChapters.Count > 0 || ((IAttachmentAware)this).Attachments.Count > 0)
                return false;
        }

        // The context returned by the before-delete check is handed to the after-delete check at
        // the end. It is taken before any child is deleted.
        var dependencyContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
        {
            Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject
        }, DependencyCheckContext.Empty);

        if (deleteChildren)
        {
            // Children are removed first through their own Delete, so every level runs its own
            // chain tracking and dependency checks before the parent row goes.
            foreach (var childChapter in ChildChapters)
                childChapter.Delete();
        }

        // In leaf mode the DELETE carries its own guard and removes the row only if no child
        // chapter and no attachment row exists at that moment. For ID 42 it adds NOT EXISTS checks
        // on ParentChapterID=42 and ObjectID=42.
        string extraPredicate = deleteChildren
            ? string.Empty
            : $@" AND NOT EXISTS (SELECT [ID] FROM [ReqChapters] WHERE [ParentChapterID]={ID})
                AND NOT EXISTS (SELECT [ID] FROM [Attachments] WHERE [ObjectID]={ID} AND [ObjectType]='{TableName}')";
        Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [ReqChapters] WHERE [ID]={ID}{extraPredicate}",
            new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqChapters"));

        if (!deleteChildren)
        {
            // Defensive fallback: if the row still exists, the predicate prevented the delete (e.g. a child row
            // was inserted between the cached count and our SQL execution), so bail out without orphaning.
            int remaining = Convert.ToInt32(Project.DataQuerier.ExecuteValue(
                $"SELECT COUNT(*) FROM [ReqChapters] WHERE [ID]={ID}"));
            if (remaining > 0)
                return false;
        }

        // These steps run only after the row is gone: chain references are removed, the base class
        // delete runs, and the after-delete dependency check gets the saved context.
        ChainingManager.DeleteChainReferences(this);
        base.Delete();
        Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
        {
            Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject
        }, dependencyContext);
        return true;
    }

    #endregion Delete

    #region External ticket sync

    /// <summary>Identifying system for an external ticket this object mirrors (e.g. "Jira"). Null/empty when not from an external source.</summary>
    public string ExternalTicketSystem { get; set; }
    /// <summary>Origin or instance of the external ticket (e.g. base URL or "Jira Cloud"). Null/empty when not from an external source.</summary>
    public string ExternalTicketSource { get; set; }
    /// <summary>The external ticket key or id (e.g. "PROJ-123"). Null/empty when not from an external source.</summary>
    public string ExternalTicketId { get; set; }
    /// <summary>Deep link back to the external ticket. Null/empty when not from an external source.</summary>
    public string ExternalTicketUrl { get; set; }
    /// <summary>Timestamp of the most recent external sync (UTC kind). Null means never synced.</summary>
    public DateTime? ExternalTicketUpdatedUtc { get; set; }
    /// <summary>True when the mapped external ticket could not be found during the last sync.</summary>
    public bool ExternalTicketMissing { get; set; }
    /// <summary>Hash of the external-to-local assertion currently applied, used for conflict detection. Null/empty when not applicable.</summary>
    public string ExternalTicketAppliedHash { get; set; }

    /// <summary>Reads the chapter's change history (newest first) for the external ticket.</summary>
    public RequirementTicketHistoryEntry[] ReadExternalTicketHistory()
    {
        // A null history yields an empty array, and so does JSON text that deserializes to null.
        // The stored order is newest first.
        if (_externalTicketHistory == null)
            return [];
        var entries = System.Text.Json.JsonSerializer.Deserialize<RequirementTicketHistoryEntry[]>(_externalTicketHistory);
        return entries ?? [];
    }

    /// <summary>Records <paramref name="change"/> at the head of the in-memory ticket history; not persisted until Store.</summary>
    public void RecordExternalTicketChange(string change)
    {
        // The new entry is stamped with the current UTC time and placed at index 0, ahead of the
        // existing entries. Example: two stored entries become an array of three with the new one
        // first. Only the JSON string is updated, and Store writes it because the snapshot then
        // differs.
        var entry = new RequirementTicketHistoryEntry(DateTime.UtcNow, change);
        var current = ReadExternalTicketHistory();

        int count = 0;
        var combined = new RequirementTicketHistoryEntry[1 + current.Length];
        combined[count++] = entry;

        // The existing entries are copied in their original order into the slots after the new
        // entry.
        ReadOnlySpan<RequirementTicketHistoryEntry> rest = current;
        rest.CopyTo(combined.AsSpan(count, rest.Length));
        count += rest.Length;

        _externalTicketHistory = System.Text.Json.JsonSerializer.Serialize(combined);
    }

    /// <summary>
    /// Immutable snapshot of the external-ticket-sync properties used to compute <see cref="HasExternalTicketChanges"/>.
    /// </summary>
    private readonly record struct ExternalTicketState(
        string System,
        string Source,
        string Id,
        string Url,
        DateTime? UpdatedUtc,
        bool Missing,
        string AppliedHash,
        string History);

    /// <summary>
    /// Snapshot of the values as last loaded or stored. It is compared with CurrentExternalTicket
    /// to decide whether Store must write them.
    /// </summary>
    private ExternalTicketState _storedExternalTicket;

    /// <summary>
    /// Record struct equality compares every member by value, and strings by content. So changing
    /// any one property, or the history JSON, makes HasExternalTicketChanges true.
    /// </summary>
    private ExternalTicketState CurrentExternalTicket => new(
        ExternalTicketSystem, ExternalTicketSource,
        ExternalTicketId, ExternalTicketUrl, ExternalTicketUpdatedUtc,
        ExternalTicketMissing, ExternalTicketAppliedHash,
        _externalTicketHistory);

    /// <summary>True when any external-ticket-sync property has changed since the last load/store.</summary>
    public bool HasExternalTicketChanges => _storedExternalTicket != CurrentExternalTicket;

    private void LoadExternalTicket(DataRow row)
    {
        // A missing column reads as null, so a table without these columns loads them as null or
        // false. DBNull values fail the as and is checks and map to null or false in the same way.
        object ReadColumn(string name) => row.Table.Columns.Contains(name) ? row[name] : null;

        ExternalTicketSystem = ReadColumn("ExternalTicketSystem") as string;
        ExternalTicketSource = ReadColumn("ExternalTicketSource") as string;
        ExternalTicketId = ReadColumn("ExternalTicketId") as string;
        ExternalTicketUrl = ReadColumn("ExternalTicketUrl") as string;
        // Database values are marked as UTC without converting the clock time.
        ExternalTicketUpdatedUtc = ReadColumn("ExternalTicketUpdatedUtc") is DateTime d ? DateTime.SpecifyKind(d, DateTimeKind.Utc) : null;
        ExternalTicketMissing = ReadColumn("ExternalTicketMissing") is bool b && b;
        ExternalTicketAppliedHash = ReadColumn("ExternalTicketAppliedHash") as string;
        _externalTicketHistory = ReadColumn("ExternalTicketHistory") as string;
        // The snapshot is taken after reading, so freshly loaded values count as unchanged.
        _storedExternalTicket = CurrentExternalTicket;
    }

    private void StoreExternalTicket(DataRow row)
    {
        // Unchanged values are not written, so a row from a table without these columns is left
        // alone; assigning a missing DataRow column throws.
        if (!HasExternalTicketChanges)
            return;

        row["ExternalTicketSystem"] = ExternalTicketSystem ?? (object)DBNull.Value;
        row["ExternalTicketSource"] = ExternalTicketSource ?? (object)DBNull.Value;
        row["ExternalTicketId"] = ExternalTicketId ?? (object)DBNull.Value;
        row["ExternalTicketUrl"] = ExternalTicketUrl ?? (object)DBNull.Value;
        // The nullable timestamp is boxed, so null becomes DBNull. The flag is always written as a
        // boolean.
        row["ExternalTicketUpdatedUtc"] = (object)ExternalTicketUpdatedUtc ?? DBNull.Value;
        row["ExternalTicketMissing"] = ExternalTicketMissing;
        row["ExternalTicketAppliedHash"] = ExternalTicketAppliedHash ?? (object)DBNull.Value;
        row["ExternalTicketHistory"] = _externalTicketHistory ?? (object)DBNull.Value;
    }

    #endregion External ticket sync

    #region Edit fingerprint

    public string BasicsEditFingerprint
    {
        get
        {
            // Combines title, both description fields and DateModified. When this value is passed
            // to Store as ExpectedEditFingerprint, it is checked against the row freshly read from
            // the database.
            return DBObjectEditFingerprint.Create(_title, _description, _descriptionRaw, DateModified);
        }
    }

    #endregion Edit fingerprint

    #region Load / Store

    public override void Load(DataRow row)
    {
        // The load runs between the before-load and after-load dependency checks, which share the
        // returned context.
        var depCheckCtx = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
        {
            Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject
        }, DependencyCheckContext.Empty);
        // Base fields are read first, then this type's columns by name.
        base.Load(row);
        DBHelper.ReadField(out _title, row["Title"]);
        DBHelper.ReadField(out _documentID, row["DocumentID"]);
        DBHelper.ReadField(out _parentChapterID, row["ParentChapterID"]);
        DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
        DBHelper.ReadField(out _description, row["Description"]);
        DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
        DBHelper.ReadField(out _originUnique, row["OriginUnique"]);
        DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
        DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
        DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
        // The review state is read from the ReviewEditState column, which Store writes as an
        // integer.
        DBHelper.ReadField(out _reviewState, row["ReviewEditState"]);
        DBHelper.ReadField(out _reviewUserGroupID, row["ReviewUserGroupID"]);
        DBHelper.ReadField(out _reviewUserID, row["ReviewUserID"]);
        DBHelper.ReadField(out _reviewStarterUserID, row["ReviewStarterUserID"]);
        DBHelper.ReadField(out _reviewMostRecentComment, row["ReviewMostRecentComment"]);
        // Reading the external ticket values last also resets their change snapshot.
        LoadExternalTicket(row);
        Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
        {
            Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject
        }, depCheckCtx);
    }

    public override void Store(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectStoreOptions storeOptions = null)
    {
        DependencyCheckContext dependencyContext;
        using (var updater = Project.DataQuerier.CreateUpdater())
        {
            bool needsEditFingerprintValidation = storeOptions?.ExpectedEditFingerprint != null;
            // The data cache is bypassed when a fingerprint must be validated or the external
            // ticket values changed, so the row being checked or updated comes straight from the
            // database.
            updater.Open(new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                needsEditFingerprintValidation || HasExternalTicketChanges
                    ? Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.DoNotUse
                    : Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Use,
                "ReqChapters"),
                $"SELECT * FROM [ReqChapters] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
            // Returns the existing row for this ID or, for a chapter that is not yet stored, a new
            // row.
            var row = updater.CheckGetOrAddNewRow();
            string expectedEditFingerprint = storeOptions?.ExpectedEditFingerprint;
            // The fingerprint is validated before the dependency check and before any field is
            // written into the row.
            if (expectedEditFingerprint != null)
                SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectEditFingerprint.Validate(
                    row, expectedEditFingerprint, updater.CommandBuilder);
            dependencyContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);
            // Fills the row, then passes _id by reference to the updater so it can set it.
            Store(row, storeOptions);
            updater.Update(ref _id, "ReqChapters");
            // The snapshot is reset right after the update, inside the updater scope, so
            // HasExternalTicketChanges is false afterwards.
            _storedExternalTicket = CurrentExternalTicket;
        }
        // The base store and the settings flushes come after the row is written. Reading the
        // settings properties here creates any scope that was not yet created before flushing it.
        base.Store(storeOptions);
        ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettings).Flush();
        ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUser).Flush();
        ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUserMachine).Flush();
        // The after-store check receives the context from the before-store check.
        Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
        {
            Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject
        }, dependencyContext);
        if (storeOptions?.ExpectedEditFingerprint != null)
        {
            // DateModified is re-read with the cache bypassed, so the in-memory value matches the
            // database and a fingerprint computed next reflects this save.
            var dt = Project.DataQuerier.ExecuteRow(
                "SELECT [DateModified] FROM [" + TableName + "] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", ID)),
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.DoNotUse, TableName));
            if (dt?["DateModified"] is DateTime dm)
                DateModified = dm;
        }
    }

    protected internal override void Store(DataRow row, SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectStoreOptions storeOptions = null)
    {
        // Base columns are written first. Zero IDs and an empty review comment become DBNull; for
        // example, a top-level chapter stores ParentChapterID as NULL, matching
        // SetAndStoreNewParent.
        base.Store(row, storeOptions);
        row["Title"] = DBHelper.WriteField(_title);
        row["DocumentID"] = DBHelper.WriteField(_documentID);
        row["ParentChapterID"] = DBHelper.WriteField(_parentChapterID, NullBehaviour.DbNullIfZero);
        row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
        row["Description"] = DBHelper.WriteField(_description);
        row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
        row["OriginUnique"] = DBHelper.WriteField(_originUnique);
        row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs);
        row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(_parentHierarchyOrderPositions);
        row["HeadingNumbers"] = DBHelper.WriteField(_headingNumbers);
        row["ReviewEditState"] = DBHelper.WriteField((int)_reviewState);
        row["ReviewUserGroupID"] = DBHelper.WriteField(_reviewUserGroupID, NullBehaviour.DbNullIfZero);
        row["ReviewUserID"] = DBHelper.WriteField(_reviewUserID, NullBehaviour.DbNullIfZero);
        row["ReviewStarterUserID"] = DBHelper.WriteField(_reviewStarterUserID, NullBehaviour.DbNullIfZero);
        row["ReviewMostRecentComment"] = DBHelper.WriteField(_reviewMostRecentComment, NullBehaviour.DbNullIfEmpty);
        // The external ticket columns are written only when they changed since load or the last
        // store.
        StoreExternalTicket(row);
    }

    #endregion Load / Store
}
