/*
 * Builds the detail view models that the project area renders for a selected requirement folder,
 * document or chapter. The constructor captures the opened project and current user, which nearly
 * every instance method then reads. Each of the three Create*Model methods follows the same path.
 * A per-kind user-actions controller supplies the permission flags, and sibling ordering decides
 * the move buttons. Shared helpers add attributes, attachments, permission rows, information items
 * and report lists. The chapter model also adds review state, bug-tracker items and entry fields,
 * and the origin of an imported ticket. No call order is needed beyond constructing the helper
 * before use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;

using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using Attachment = SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment;

/// <summary>
/// View model helper for requirement folders, documents, and chapters.
/// </summary>
public sealed class RequirementDetailViewModelHelper
{
    /// <summary>
    /// Project and user are assigned only in the constructor and are read by every instance method
    /// for settings, managers and permission checks.
    /// </summary>
    private Project _project;
    private User _user;
    /// <summary>
    /// Resolved once per helper instance from the project's terminology, so every model built by
    /// this instance shows the same area caption.
    /// </summary>
    private readonly string _areaTitle;

    /// <summary>
    /// Creates ready-to-render attachment models below a requirement item.
    /// </summary>
    /// <param name="attachments">Loaded attachment objects from the requirement.</param>
    /// <returns>Attachment models in stable display order.</returns>
    public static List<AttachmentViewModel> CreateAttachmentModels(IEnumerable<Attachment> attachments)
    {
        // Sorts on the display name, falling back to the stored file name when no readable name
        // exists. The same fallback becomes FileName, so the list order matches what the user
        // sees. Preview is offered only for files that exist and are not dynamically linked;
        // otherwise PreviewKind is null and CanPreview is false. The change date is also exposed
        // as ticks so the client can sort numerically. The method uses no instance state, and
        // callers substitute an empty collection for a null attachment list.
        return attachments
                .OrderBy(x => x.UserReadableName ?? x.FileName)
                .Select(x => new AttachmentViewModel
                {
                    ID = x.ID,
                    FileName = x.UserReadableName ?? x.FileName,
                    OriginalFileName = x.FileName,
                    Remarks = x.Remarks ?? string.Empty,
                    Ext = x.FileExtension,
                    FileSize = x.FileSize,
                    FileSizeIntelli = x.PrintableFileSize,
                    FileChangeDate = x.FormattedFileChangeDate,
                    FileChangeDateSortValue = x.FileChangeDate.Ticks,
                    IsDynamicallyLinked = x.IsDynamicallyLinked,
                    PreviewKind = x.IsDynamicallyLinked || !x.FileExists ? null : "document",
                    CanPreview = !x.IsDynamicallyLinked && x.FileExists,
                })
                .ToList();
    }

    /// <summary>
    /// Creates read-only bug-tracker item models bound to a requirement chapter.
    /// </summary>
    /// <param name="chapter">Requirement chapter.</param>
    /// <returns>Linked bug-tracker item models.</returns>
    public List<BugTrackerItemViewModel> CreateBugTrackerItemModels(ReqChapter chapter)
    {
        // Uses the host-level bug-tracker module from the project context, not a module created
        // per request.
        var bugTrackerModule = _project.Context.Host.BugTrackerModule;
        // When the tracker is unusable for this chapter, callers always receive an empty list
        // rather than null, so the view can iterate it unconditionally.
        if (!IsBugTrackerUsable(bugTrackerModule, chapter))
        {
            return new List<BugTrackerItemViewModel>();
        }

        // Orders by the readable issue ID and uses the numeric ID as a tiebreaker, so items with
        // equal issue IDs still appear in a stable order.
        return bugTrackerModule
                .BugTrackerItemManager
                .GetBugTrackerItemsForObject(chapter)
                .OrderBy(x => x.AlternativeIssueIDIntelligent)
                .ThenBy(x => x.ID)
                .Select(x => BugTrackerItemViewModelHelper.ToViewModel(x, _project, _user))
                .ToList();
    }

    /// <summary>
    /// Builds the input fields for creating a new bug-tracker item from a chapter, prefilled with
    /// the subject and description that the module extracts from the chapter. Only
    /// CreateChapterModel calls this, and only when the user may edit and the tracker is usable.
    /// </summary>
    private List<BugTrackerItemViewModel> CreateBugTrackerEntryFieldModels(ReqChapter chapter)
    {
        var bugTrackerModule = new BugTrackerModule(_project, () => _user);
        var configuration = chapter.CreatePropertyGridProvider(bugTrackerModule);
        bugTrackerModule.ExtractInformation(chapter, out var subject, out var description, out var attachments);

        // An attachments field is kept only when the chapter has at least one attachment; a null
        // attachment collection counts as zero and drops the field.
        var fieldModels = configuration
                          .LookupBugEnteringFieldInfos()
                          .Select(x => BugTrackerItemViewModelHelper.ToViewModel(x, chapter))
                          .Where(x => x.FieldType != SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.Attachments || (chapter.Attachments?.Count ?? 0) > 0)
                          .ToList();

        // When the tracker configuration yields no entry fields, the method returns a fixed pair:
        // a required text field for the title and a text area for the description. These are
        // prefilled the same way as configured fields.
        if (fieldModels.Count == 0)
        {
            return new List<BugTrackerItemViewModel>
            {
                new()
                {
                    FieldType = SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.Text,
                    Name = WebUiRes.UiSummary_399379A3,
                    NameForCode = "BugTitle",
                    DefaultValue = subject,
                    InputRequired = true,
                },
                new()
                {
                    FieldType = SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.TextArea,
                    Name = WebUiRes.UiDescription_076F651B,
                    NameForCode = "BugDescription",
                    DefaultValue = description,
                },
            };
        }

        // Prefills the configured fields by type. Every Text field gets the extracted subject and
        // every TextArea field gets the description. Fields of any other type keep the default
        // produced by ToViewModel.
        foreach (var fieldModel in fieldModels)
        {
            switch (fieldModel.FieldType)
            {
                case SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.Text:
                    fieldModel.DefaultValue = subject;
                    break;
                case SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.TextArea:
                    fieldModel.DefaultValue = description;
                    break;
            }
        }

        return fieldModels;
    }

    /// <summary>
    /// Applies three checks in order. The module must exist and be enabled. When a scope element is
    /// given, the module must implement IBugTrackerModule and report the element as configurable; a
    /// module without that interface yields null, and null is treated as false. The project-level
    /// property grid provider must be a ProjectPropertyGridProvider whose IsUsable is true.
    /// </summary>
    private bool IsBugTrackerUsable(BugTrackerModuleBase bugTrackerModule, object? scopeElement = null)
    {
        if (bugTrackerModule == null || !bugTrackerModule.IsEnabled)
        {
            return false;
        }

        if (scopeElement != null && (bugTrackerModule as IBugTrackerModule)?.IsConfigurable(scopeElement) != true)
        {
            return false;
        }

        var propertyGridProvider = bugTrackerModule.GetPropertyGridProvider(_project) as SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider;
        return propertyGridProvider?.IsUsable == true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RequirementDetailViewModelHelper"/> class.
    /// </summary>
    /// <param name="project">Opened project.</param>
    /// <param name="user">Current user.</param>
    public RequirementDetailViewModelHelper(Project project, User user)
    {
        // Stores the project and user that all later model-building calls depend on.
        _project = project;
        _user = user;
        // Computed here so the three Create*Model methods share the same caption without resolving
        // terminology each time.
        _areaTitle = ProjectTerminology.Create(_project).Requirements;
    }

    /// <summary>
    /// Creates the detail model for one requirement folder.
    /// </summary>
    /// <param name="folder">Selected requirement folder.</param>
    /// <returns>Generated detail model.</returns>
    public RequirementDetailViewModel CreateFolderModel(ReqFolder folder)
    {
        // The folder controller decides every permission flag. The cut permission is passed on as
        // the move permission, so a user who cannot cut a folder sees no move buttons. Edit rights
        // gate the text modules. Import/export rights gate Word import and preparation, report
        // export and the HTML template report list. Adding or pasting subfolders additionally
        // requires folders to be enabled in the project settings, while runtime and local-bridge
        // reports are listed regardless of import/export rights.
        var actionController = new ReqFolderUserActionsController(_project, _user);
        var canEdit = actionController.CanEditReqFolder(folder);
        var canCut = actionController.CanCutReqFolder(folder);
        var canImportExport = actionController.CanImportExport(folder);
        var moveCapabilities = CreateFolderMoveCapabilities(folder, canCut);
        // Null descriptions and titles become empty strings, but DescriptionHtml is passed through
        // unchanged. Attachments fall back to an empty collection so CreateAttachmentModels never
        // receives null.
        return new RequirementDetailViewModel
        {
            ProjectName = _project.Name,
            ProjectUniqueId = _project.UniqueIDAsString,
            AreaTitle = _areaTitle,
            ItemId = folder.ID,
            BasicsEditFingerprint = folder.BasicsEditFingerprint,
            ItemKind = "folder",
            TypeCaption = RequirementTreeViewModelHelper.GetFolderCaption(),
            Title = folder.Title ?? string.Empty,
            VisualPath = folder.FullVisualPath ?? string.Empty,
            DescriptionHtml = folder.DescriptionRaw,
            EffectiveDescriptionHtml = folder.EffectiveInheritedDescription ?? string.Empty,
            DescriptionEditorHeight = RequirementEditorHeightPreferences.LoadHeight(_project, _user, "description"),
            TextModules = canEdit ? CreateGeneralTextModules() : Array.Empty<HtmlEditorTextModuleViewModel>(),
            CanEditBasics = canEdit,
            CanDelete = actionController.CanDeleteReqFolder(folder),
            CanCopy = actionController.CanCopyReqFolder(folder),
            CanCut = canCut,
            CanPasteFolderInto = _project.Settings.ReqFoldersEnabled && actionController.CanAddNewReqFolder(folder),
            CanPasteDocumentInto = actionController.CanAddNewReqDocument(folder),
            CanMove = moveCapabilities.CanMove,
            CanMoveUp = moveCapabilities.CanMoveUp,
            CanMoveDown = moveCapabilities.CanMoveDown,
            CanMoveFirst = moveCapabilities.CanMoveFirst,
            CanMoveLast = moveCapabilities.CanMoveLast,
            CanAddFolder = _project.Settings.ReqFoldersEnabled && actionController.CanAddNewReqFolder(folder),
            CanAddDocument = actionController.CanAddNewReqDocument(folder),
            CanImportWord = canImportExport,
            CanPrepareWord = canImportExport,
            CanExportReport = canImportExport,
            HtmlTemplateReports = canImportExport ? CreateHtmlTemplateReports("reqfolder") : Array.Empty<RequirementHtmlTemplateReportViewModel>(),
            RuntimeReports = CreateRuntimeReports("ReqFolder", folder),
            LocalBridgeReportActions = CreateLocalBridgeReportActions("ReqFolder", folder),
            CanEditPermissions = CanEditPermissions(folder),
            AllowPermissionEntail = folder?.AllowEntail == true,
            DynamicAttributes = CreateDynamicAttributes(folder),
            ObjectAttributes = CreateObjectAttributeModels(folder),
            AvailableObjectAttributeStyleFields = CreateAvailableObjectAttributeStyleFieldModels(folder),
            HasObjectAttributesSection = HasObjectAttributesSection(),
            AllowAttachmentLinking = _project.Settings.AllowAttachmentLinking,
            Attachments = CreateAttachmentModels(folder.Attachments ?? new AttachmentCollection()),
            Permissions = CreatePermissionModels(folder),
            PermissionUserGroupOptions = CreateUserGroupOptions(),
            InformationItems = CreateInformationItems(folder),
        };
    }

    /// <summary>
    /// Creates the detail model for one requirement document.
    /// </summary>
    /// <param name="document">Selected requirement document.</param>
    /// <returns>Generated detail model.</returns>
    public RequirementDetailViewModel CreateDocumentModel(ReqDocument document)
    {
        // The document model mirrors the folder model but draws its flags from the document
        // controller. It adds chapter creation and pasting, test-case creation and Word export. It
        // has no folder-specific add or paste flags. As with folders, cut permission doubles as
        // the move permission passed to the sibling-based move calculation.
        var actionController = new ReqDocumentUserActionsController(_project, _user);
        var canEdit = actionController.CanEditReqDocument(document);
        var canCut = actionController.CanCutReqDocument(document);
        var canImportExport = actionController.CanImportExport(document);
        var moveCapabilities = CreateDocumentMoveCapabilities(document, canCut);
        // The kind strings differ by use: lowercase "reqdocument" selects HTML templates, while
        // "ReqDocument" selects runtime and local-bridge reports.
        return new RequirementDetailViewModel
        {
            ProjectName = _project.Name,
            ProjectUniqueId = _project.UniqueIDAsString,
            AreaTitle = _areaTitle,
            ItemId = document.ID,
            BasicsEditFingerprint = document.BasicsEditFingerprint,
            ItemKind = "document",
            TypeCaption = RequirementTreeViewModelHelper.GetDocumentCaption(),
            Title = document.Title ?? string.Empty,
            VisualPath = document.FullVisualPath ?? string.Empty,
            DescriptionHtml = document.DescriptionRaw,
            EffectiveDescriptionHtml = document.EffectiveInheritedDescription ?? string.Empty,
            DescriptionEditorHeight = RequirementEditorHeightPreferences.LoadHeight(_project, _user, "description"),
            TextModules = canEdit ? CreateGeneralTextModules() : Array.Empty<HtmlEditorTextModuleViewModel>(),
            CanEditBasics = canEdit,
            CanDelete = actionController.CanDeleteReqDocument(document),
            CanCopy = actionController.CanCopyReqDocument(document),
            CanCut = canCut,
            CanPasteChapterInto = actionController.CanAddNewReqChapter(document),
            CanMove = moveCapabilities.CanMove,
            CanMoveUp = moveCapabilities.CanMoveUp,
            CanMoveDown = moveCapabilities.CanMoveDown,
            CanMoveFirst = moveCapabilities.CanMoveFirst,
            CanMoveLast = moveCapabilities.CanMoveLast,
            CanAddChapter = actionController.CanAddNewReqChapter(document),
            CanCreateTestCases = actionController.CanCreateTestCases(document),
            CanImportWord = canImportExport,
            CanPrepareWord = canImportExport,
            CanExportWord = canImportExport,
            CanExportReport = canImportExport,
            HtmlTemplateReports = canImportExport ? CreateHtmlTemplateReports("reqdocument") : Array.Empty<RequirementHtmlTemplateReportViewModel>(),
            RuntimeReports = CreateRuntimeReports("ReqDocument", document),
            LocalBridgeReportActions = CreateLocalBridgeReportActions("ReqDocument", document),
            CanEditPermissions = CanEditPermissions(document),
            AllowPermissionEntail = document?.AllowEntail == true,
            DynamicAttributes = CreateDynamicAttributes(document),
            ObjectAttributes = CreateObjectAttributeModels(document),
            AvailableObjectAttributeStyleFields = CreateAvailableObjectAttributeStyleFieldModels(document),
            HasObjectAttributesSection = HasObjectAttributesSection(),
            AllowAttachmentLinking = _project.Settings.AllowAttachmentLinking,
            Attachments = CreateAttachmentModels(document.Attachments ?? new AttachmentCollection()),
            Permissions = CreatePermissionModels(document),
            PermissionUserGroupOptions = CreateUserGroupOptions(),
            InformationItems = CreateInformationItems(document),
        };
    }

    /// <summary>
    /// Creates the detail model for one requirement chapter.
    /// </summary>
    /// <param name="chapter">Selected requirement chapter.</param>
    /// <returns>Generated detail model.</returns>
    public RequirementDetailViewModel CreateChapterModel(ReqChapter chapter)
    {
        // The chapter is cast directly to IReviewable, so a chapter type that does not implement
        // it throws InvalidCastException before any model is built.
        var reviewable = (IReviewable)chapter;
        var actionController = new ReqChapterUserActionsController(_project, _user);
        var canEdit = actionController.CanEditReqChapter(chapter);
        var canShowLinkedItems = actionController.CanShowLinkedItems(chapter);
        var canLinkToTestCase = actionController.CanLinkToTestCase(chapter);
        var canCut = actionController.CanCutReqChapter(chapter);
        var canImportExport = actionController.CanImportExport(chapter);
        var moveCapabilities = CreateChapterMoveCapabilities(chapter, canCut);
        // Linked items are always requested; the method itself returns an empty list when the
        // tracker is not usable for this chapter.
        var bugTrackerItems = CreateBugTrackerItemModels(chapter);
        // Usability is checked with the chapter as scope, so a tracker that is enabled
        // project-wide can still be hidden for chapters it cannot configure.
        var bugTrackerUsable = IsBugTrackerUsable(_project.Context.Host.BugTrackerModule, chapter);
        // Creating tracker items needs both edit rights on the chapter and a usable tracker; this
        // one flag also decides whether entry fields are built at all.
        var canCreateBugTrackerItem = canEdit && bugTrackerUsable;
        // The review fields depend on the project's review switch. When review is disabled, state,
        // latest comment, effective group name and group options are blank or empty, while the raw
        // group ID and minimum comment length still pass through. A review can be started only by
        // an editor and only when the chapter is not already in review. Copying a link follows the
        // linked-items permission.
        return new RequirementDetailViewModel
        {
            ProjectName = _project.Name,
            ProjectUniqueId = _project.UniqueIDAsString,
            AreaTitle = _areaTitle,
            ItemId = chapter.ID,
            BasicsEditFingerprint = chapter.BasicsEditFingerprint,
            ReviewEditFingerprint = RequirementStructureService.ReadReviewSettingsEditFingerprint(chapter),
            ItemKind = "chapter",
            TypeCaption = RequirementTreeViewModelHelper.GetChapterCaption(),
            Title = chapter.Title ?? string.Empty,
            VisualPath = chapter.FullVisualPath ?? string.Empty,
            DescriptionHtml = chapter.DescriptionRaw,
            EffectiveDescriptionHtml = chapter.EffectiveInheritedDescription ?? string.Empty,
            DescriptionEditorHeight = RequirementEditorHeightPreferences.LoadHeight(_project, _user, "description"),
            TextModules = canEdit ? CreateGeneralTextModules() : Array.Empty<HtmlEditorTextModuleViewModel>(),
            CanEditBasics = canEdit,
            CanDelete = actionController.CanDeleteReqChapter(chapter),
            CanCopy = actionController.CanCopyReqChapter(chapter),
            CanCut = canCut,
            CanPasteChapterInto = actionController.CanAddNewReqChapter(chapter),
            CanMove = moveCapabilities.CanMove,
            CanMoveUp = moveCapabilities.CanMoveUp,
            CanMoveDown = moveCapabilities.CanMoveDown,
            CanMoveFirst = moveCapabilities.CanMoveFirst,
            CanMoveLast = moveCapabilities.CanMoveLast,
            CanAddChapter = actionController.CanAddNewReqChapter(chapter),
            CanCreateTestCases = actionController.CanCreateTestCases(chapter),
            CanImportWord = canImportExport,
            CanPrepareWord = canImportExport,
            CanExportWord = canImportExport,
            CanExportReport = canImportExport,
            HtmlTemplateReports = canImportExport ? CreateHtmlTemplateReports("reqchapter") : Array.Empty<RequirementHtmlTemplateReportViewModel>(),
            RuntimeReports = CreateRuntimeReports("ReqChapter", chapter),
            LocalBridgeReportActions = CreateLocalBridgeReportActions("ReqChapter", chapter),
            CanEditPermissions = CanEditPermissions(chapter),
            AllowPermissionEntail = chapter?.AllowEntail == true,
            CanStartReview = _project.Settings.ReviewSettings.EnableReview && canEdit && reviewable.ReviewState != ReviewItemState.InReview,
            CanPerformReview = CanPerformReview(reviewable),
            CanEditReviewSettings = _project.Settings.ReviewSettings.EnableReview && canEdit,
            CanShowLinkedItems = canShowLinkedItems,
            CanLinkToTestCase = canLinkToTestCase,
            CanCopyLink = canShowLinkedItems,
            ReviewObjectTableName = reviewable.ReviewItemTableName,
            ReviewState = _project.Settings.ReviewSettings.EnableReview ? reviewable.UserReadableReviewItemEditState : string.Empty,
            ReviewMostRecentComment = _project.Settings.ReviewSettings.EnableReview ? ReviewListViewModelHelper.CreatePlainTextComment(reviewable.ReviewMostRecentComment) : string.Empty,
            ReviewCommentMinCharacters = _project.Settings.ReviewSettings.ReviewCommentMinCharacters,
            ReviewUserGroupId = reviewable.ReviewUserGroupID,
            ReviewEffectiveUserGroupName = _project.Settings.ReviewSettings.EnableReview ? CreateReviewEffectiveUserGroupName(reviewable) : string.Empty,
            ReviewUserGroupOptions = _project.Settings.ReviewSettings.EnableReview ? CreateReviewUserGroupOptions() : new List<RequirementSelectOptionViewModel>(),
            HasReviewHistory = HasReviewHistory(reviewable),
            DynamicAttributes = CreateDynamicAttributes(chapter),
            ObjectAttributes = CreateObjectAttributeModels(chapter),
            AvailableObjectAttributeStyleFields = CreateAvailableObjectAttributeStyleFieldModels(chapter),
            HasObjectAttributesSection = HasObjectAttributesSection(),
            AllowAttachmentLinking = _project.Settings.AllowAttachmentLinking,
            Attachments = CreateAttachmentModels(chapter.Attachments ?? new AttachmentCollection()),
            ShowBugTrackerSection = bugTrackerUsable,
            CanRefreshBugTrackerStatus = bugTrackerUsable && canEdit,
            CanCreateBugTrackerItem = canCreateBugTrackerItem,
            CanUpdateBugTrackerItems = canEdit && bugTrackerUsable,
            BugTrackerEntryFields = canCreateBugTrackerItem ? CreateBugTrackerEntryFieldModels(chapter) : new List<BugTrackerItemViewModel>(),
            BugTrackerItems = bugTrackerItems,
            Permissions = CreatePermissionModels(chapter),
            PermissionUserGroupOptions = CreateUserGroupOptions(),
            InformationItems = CreateInformationItems(chapter),
            TicketOrigin = CreateTicketOrigin(chapter),
        };
    }

    /// <summary>
    /// Loads the project's general-category text modules for the HTML editor and expands the
    /// placeholders in each module's HTML through the project settings while converting it. It is
    /// called only when the user may edit.
    /// </summary>
    private IReadOnlyList<HtmlEditorTextModuleViewModel> CreateGeneralTextModules()
    {
        var controller = new HtmlEditorTextModuleController(_project);
        var modules = controller.GetHtmlEditorTextModulesByCategory(TextModuleCategory.General);
        return HtmlEditorTextModuleViewModelHelper.ToTextModuleViewModels(
                modules,
                html => _project.Settings.ExpandTinyPlaceholders(html));
    }

    /// <summary>
    /// Creates promoted attribute models for a designer attribute section.
    /// </summary>
    /// <param name="attributeAware"> the attribute aware. </param>
    /// <returns> the list of attribute view models. </returns>
    public List<AttributeViewModel> CreateDynamicAttributes(IAttributeAware attributeAware)
    {
        // Builds the promoted attributes first, then overlays the user's stored editor heights on
        // that same list before returning it.
        var attributes = AttributeViewModelHelper.CreatePromotedAttributes(_project, attributeAware);
        RequirementEditorHeightPreferences.ApplyDynamicAttributeHeights(_project, _user, attributes);
        return attributes;
    }

    /// <summary>
    /// The same kind string is passed as both arguments to the file provider, and each template is
    /// reduced to its file name and title.
    /// </summary>
    private IReadOnlyList<RequirementHtmlTemplateReportViewModel> CreateHtmlTemplateReports(string reportKind)
    {
        return HtmlTemplateReportFileProvider.GetFiles(_project, reportKind, reportKind)
                                            .Select(report => new RequirementHtmlTemplateReportViewModel
                                            {
                                                TemplateFileName = report.TemplateFileName,
                                                Title = report.Title,
                                            })
                                            .ToArray();
    }

    /// <summary>
    /// Returns nothing when the user has turned off information tab pages. Otherwise the item
    /// writes its properties into a fresh property table. Each named property becomes one row whose
    /// value is looked up in the table's value map by that name. A missing value formats as an
    /// empty string, and a blank category falls into the standard group label.
    /// </summary>
    private List<RequirementInformationItemViewModel> CreateInformationItems(IPropertyGridInformationProvider infoProvider)
    {
        if (!_user.ProjectSettings.ShowInformationTabPages)
        {
            return new List<RequirementInformationItemViewModel>();
        }

        var properties = new ExtendedPropertyTable();
        infoProvider.AddToPropertyGrid(properties);

        return properties.Properties
                         .Cast<PropertySpec>()
                         .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                         .Select(x =>
                         {
                             var key = x.Name ?? string.Empty;
                             properties.PropValues.TryGetValue(key, out var value);

                             return new RequirementInformationItemViewModel
                             {
                                 Group = string.IsNullOrWhiteSpace(x.Category) ? WebUiRes.UiStandard_9B297F1A : x.Category ?? string.Empty,
                                 Key = key,
                                 Value = FormatInformationValue(value),
                                 ToolTip = x.Description ?? string.Empty,
                             };
                         })
                         .Where(x => !string.IsNullOrWhiteSpace(x.Key))
                         .ToList();
    }

    /// <summary>
    /// Returns null for chapters without an external ticket ID, so the view shows an origin block
    /// only for imported requirements.
    /// </summary>
    private RequirementTicketOriginViewModel? CreateTicketOrigin(ReqChapter chapter)
    {
        var importedTicketId = chapter.ExternalTicketId;
        if (string.IsNullOrEmpty(importedTicketId))
        {
            return null;
        }

        var sourceUrl = Uri.TryCreate(chapter.ExternalTicketUrl, UriKind.Absolute, out var parsedUrl)
                        && (parsedUrl.Scheme == Uri.UriSchemeHttp || parsedUrl.Scheme == Uri.UriSchemeHttps)
                        && parsedUrl.Host.Length > 0
                        && parsedUrl.UserInfo.Length == 0
            ? parsedUrl.AbsoluteUri
            : null;

        // The last argument is true only for an active user in a project whose settings allow
        // change impact for requirements, with false given as the fallback.
        return new RequirementTicketOriginViewModel(
            importedTicketId,
            TicketRequirementImportLocalization.SourceName(chapter.ExternalTicketSystem),
            sourceUrl,
            chapter.ExternalTicketUpdatedUtc,
            chapter.ExternalTicketMissing,
            _user.IsActive && ProjectFeatureAttribute.AllowsChangeImpact(_project.Settings, "requirement", false));
    }

    /// <summary>
    /// Formats values using the current UI culture. Null gives an empty string. A DateTime strictly
    /// between MinValue and MaxValue uses the general short "g" pattern, while either boundary
    /// value is treated as unset and gives an empty string. Other IFormattable values use their
    /// default format, and everything else falls back to ToString, with null results becoming
    /// empty.
    /// </summary>
    private static string FormatInformationValue(object? value)
    {
        return value switch
        {
            null => string.Empty,
            DateTime dateTime when dateTime > DateTime.MinValue && dateTime < DateTime.MaxValue => dateTime
                .ToString("g", CultureInfo.CurrentUICulture),
            DateTime => string.Empty,
            IFormattable formattable => formattable.ToString(null, CultureInfo.CurrentUICulture) ?? string.Empty,
            _ => value.ToString() ?? string.Empty,
        };
    }

    /// <summary>
    /// A folder without a parent is ordered among the project's root folders; otherwise it is
    /// ordered among its parent's child folders.
    /// </summary>
    private RequirementDetailMoveCapabilities CreateFolderMoveCapabilities(ReqFolder folder, bool canMove)
    {
        var siblings = DBObjectBase.IsNullOrEmpty(folder.ParentFolder)
                           ? _project.RequirementsManager.GetRootFolders().Cast<ReqFolder>()
                           : folder.ParentFolder.ChildFolders.Cast<ReqFolder>();
        return CreateMoveCapabilities(siblings, folder, canMove);
    }

    /// <summary>
    /// A document without a folder is ordered among the project's root documents; otherwise among
    /// the child documents of its folder.
    /// </summary>
    private RequirementDetailMoveCapabilities CreateDocumentMoveCapabilities(ReqDocument document, bool canMove)
    {
        var siblings = DBObjectBase.IsNullOrEmpty(document.Folder)
                           ? _project.RequirementsManager.GetRootDocuments().Cast<ReqDocument>()
                           : document.Folder.ChildDocuments.Cast<ReqDocument>();
        return CreateMoveCapabilities(siblings, document, canMove);
    }

    /// <summary>
    /// A nested chapter is ordered among its parent's children and a top-level chapter among its
    /// document's chapters. A chapter with neither gets an empty sibling list, which yields no move
    /// capabilities.
    /// </summary>
    private RequirementDetailMoveCapabilities CreateChapterMoveCapabilities(ReqChapter chapter, bool canMove)
    {
        var siblings = chapter.ParentChapter != null
            ? chapter.ParentChapter.ChildChapters.Cast<ReqChapter>()
            : chapter.Document?.Chapters.Cast<ReqChapter>() ?? Enumerable.Empty<ReqChapter>();
        return CreateMoveCapabilities(siblings, chapter, canMove);
    }

    /// <summary>
    /// Returns all-false capabilities when moving is not permitted, when the item is not found
    /// among its siblings, or when it has no siblings. Siblings are sorted by the element type's
    /// default comparison and matched by ID rather than by reference. For example, with three
    /// siblings and the item at index 0, it can move down and last but not up or first; at index 2
    /// the reverse holds; at index 1 all four are allowed.
    /// </summary>
    private static RequirementDetailMoveCapabilities CreateMoveCapabilities<T>(IEnumerable<T> siblings, T item, bool canMove) where T : DBObjectBase
    {
        if (!canMove)
        {
            return new RequirementDetailMoveCapabilities();
        }

        var orderedSiblings = siblings.OrderBy(x => x).ToList();
        var currentIndex = orderedSiblings.FindIndex(x => x.ID == item.ID);
        if (currentIndex < 0 || orderedSiblings.Count <= 1)
        {
            return new RequirementDetailMoveCapabilities();
        }

        var hasPrevious = currentIndex > 0;
        var hasNext = currentIndex < orderedSiblings.Count - 1;

        return new RequirementDetailMoveCapabilities
        {
            CanMove = hasPrevious || hasNext,
            CanMoveUp = hasPrevious,
            CanMoveDown = hasNext,
            CanMoveFirst = hasPrevious,
            CanMoveLast = hasNext,
        };
    }

    /// <summary>
    /// The object attribute section appears only when both attributes and attribute tabs are
    /// enabled in the project's attribute-style settings.
    /// </summary>
    private bool HasObjectAttributesSection()
    {
        return _project.Settings.SettingsAttributeStyles.AttributesEnabled && _project.Settings.SettingsAttributeStyles.AttributeTabsEnabled;
    }

    /// <summary>
    /// Lists every effective attribute, direct and inherited. They are ordered by category and then
    /// by name, both case-insensitive in the current culture, with the ID as a final tiebreaker so
    /// equal names keep a fixed order.
    /// </summary>
    internal static List<RequirementObjectAttributeViewModel> CreateObjectAttributeModels(IAttributeAware attributeAware)
    {
        return attributeAware.CumulatedEffectiveAttributes
                             .Cast<Attribute>()
                             .OrderBy(attribute => attribute.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                             .ThenBy(attribute => attribute.Name, StringComparer.CurrentCultureIgnoreCase)
                             .ThenBy(attribute => attribute.ID)
                             .Select(attribute => ToObjectAttributeModel(attributeAware, attribute))
                              .ToList();
    }

    /// <summary>
    /// Offers the fields of the element's effective default attribute style that can still be
    /// added. A missing style or a style with no fields gives an empty list.
    /// </summary>
    internal static List<RequirementObjectAttributeStyleFieldViewModel> CreateAvailableObjectAttributeStyleFieldModels(IAttributeAware attributeAware)
    {
        var attributeStyle = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
        var fields = attributeStyle?.Fields;
        if (fields == null || fields.Count <= 0)
        {
            return new List<RequirementObjectAttributeStyleFieldViewModel>();
        }

        return fields.Cast<AttributeStyleField>()
                     .Where(field => IsObjectAttributeStyleFieldAvailable(attributeAware, field))
                     .Select(field => new RequirementObjectAttributeStyleFieldViewModel
                     {
                         Id = field.ID,
                         Caption = CreateObjectAttributeStyleFieldCaption(field),
                         Name = CreateObjectAttributeName(field),
                         DefaultValue = field.FieldInfo.DefaultValueExpanded ?? string.Empty,
                         AllowMultipleInstances = field.FieldInfo.AllowMultipleInstances,
                     })
                     .ToList();
    }

    /// <summary>
    /// Promoted fields are never offered here because they belong to the dynamic attribute section.
    /// A field allowing multiple instances is always offered. A single-instance field is offered
    /// only while no effective attribute, direct or inherited, already uses its ID.
    /// </summary>
    internal static bool IsObjectAttributeStyleFieldAvailable(IAttributeAware attributeAware, AttributeStyleField field)
    {
        if (field.FieldInfo.IsPromoted)
        {
            return false;
        }

        if (field.FieldInfo.AllowMultipleInstances)
        {
            return true;
        }

        return !attributeAware.CumulatedEffectiveAttributes
                              .Cast<Attribute>()
                              .Any(attribute => attribute.AttributeStyleFieldID == field.ID);
    }

    /// <summary>
    /// An attribute counts as direct only when it belongs to this exact object: the IDs must match
    /// and the object type strings must match case-sensitively. A null attribute is never direct.
    /// </summary>
    internal static bool IsDirectObjectAttribute(IAttributeAware attributeAware, Attribute attribute)
    {
        return attribute != null && attribute.ObjectID == attributeAware.ID && string.Equals(attribute.ObjectType, attributeAware.Type, StringComparison.Ordinal);
    }

    /// <summary>
    /// The row is flagged and labelled as direct or inherited, and the style field ID is narrowed
    /// to int for the view model.
    /// </summary>
    private static RequirementObjectAttributeViewModel ToObjectAttributeModel(IAttributeAware attributeAware, Attribute attribute)
    {
        var isDirect = IsDirectObjectAttribute(attributeAware, attribute);
        return new RequirementObjectAttributeViewModel
        {
            ClientKey = attribute.ID,
            Id = attribute.ID,
            AttributeStyleFieldId = (int)attribute.AttributeStyleFieldID,
            CategoryName = attribute.UICategoryName,
            Name = attribute.Name ?? string.Empty,
            Value = attribute.Value ?? string.Empty,
            ValueFormatted = attribute.ValueFormatted,
            Entail = attribute.Entail,
            IsDirect = isDirect,
            SourceCaption = isDirect ? WebUiRes.UiDirect_7FD39342 : WebUiRes.UiInherited_D4104297,
        };
    }

    /// <summary>
    /// Derives the attribute name from the field's promotion text label, passed through
    /// CheckRemoveColon.
    /// </summary>
    private static string CreateObjectAttributeName(AttributeStyleField field)
    {
        return SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos.AttributeStyleFieldTypeInfoBase.CheckRemoveColon(field.FieldInfo.PromotionTextLabelIntelli);
    }

    /// <summary>
    /// Prefixes the field name with its style name unless the style name is blank or equals the
    /// field name ignoring case. For example, style "Risk" with field "Severity" gives "Risk -
    /// Severity", while style "Risk" with field "risk" gives just "risk".
    /// </summary>
    private static string CreateObjectAttributeStyleFieldCaption(AttributeStyleField field)
    {
        var name = field.Name ?? string.Empty;
        var styleName = field.AttributeStyle?.Name?.Trim() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(styleName) || string.Equals(name, styleName, StringComparison.CurrentCultureIgnoreCase))
        {
            return name;
        }

        return styleName + " - " + name;
    }

    /// <summary>
    /// Creates permission rows for a requirement item.
    /// </summary>
    public List<RequirementPermissionViewModel> CreatePermissionModels(IPermittableObject item)
    {
        // The edit check runs once and applies to every row. A null permission collection becomes
        // empty. Rows are ordered by group category and then by group name.
        var canEdit = CanEditPermissions(item);
        return (item.CumulatedEffectivePermissions ?? new ObjectPermissionCollection())
                .OrderBy(x => x.UserGroupUICategoryName)
                .ThenBy(x => x.UserGroupName)
                .Select(x => CreatePermissionModel(item, x, canEdit))
                .ToList();
    }

    /// <summary>
    /// A permission is direct when it was set on this item itself: the IDs must match and the
    /// object types must match ignoring case. Inherited rows still carry the edit flag, but only
    /// direct rows can be deleted.
    /// </summary>
    private static RequirementPermissionViewModel CreatePermissionModel(IPermittableObject item, ObjectPermission permission, bool canEdit)
    {
        var isDirect = permission.ObjectID == item.ID && string.Equals(permission.ObjectType, item.Type, StringComparison.OrdinalIgnoreCase);
        return new RequirementPermissionViewModel
        {
            PermissionId = permission.ID,
            UserGroupId = permission.UserGroupID,
            UserGroupName = permission.UserGroupName ?? string.Empty,
            UserGroupCategoryName = permission.UserGroupUICategoryName ?? string.Empty,
            AllowedPermissions = (int)permission.AllowedPermissions,
            AllowedPermissionsText = permission.DisplayAllowedPermissions ?? string.Empty,
            Entail = permission.Entail,
            IsInherited = !isDirect,
            SourceText = isDirect ? WebUiRes.UiDirect_7FD39342 : WebUiRes.UiInherited_D4104297,
            CanEdit = canEdit,
            CanDelete = canEdit && isDirect,
        };
    }

    /// <summary>
    /// Lists all user groups ordered by category and name, labelled "Category / Name" or just the
    /// name when the category is blank.
    /// </summary>
    private List<RequirementSelectOptionViewModel> CreateUserGroupOptions()
    {
        return _project.UserManager.GetAllUserGroups()
                       .OrderBy(x => x.UICategoryName)
                       .ThenBy(x => x.Name)
                       .Select(x => new RequirementSelectOptionViewModel
                       {
                           Value = x.ID,
                           Text = string.IsNullOrWhiteSpace(x.UICategoryName) ? x.Name ?? string.Empty : x.UICategoryName + " / " + x.Name,
                       })
                       .ToList();
    }

    /// <summary>
    /// Creates a fresh permission controller on each call. A single model build calls this twice,
    /// once for the model flag and once inside CreatePermissionModels.
    /// </summary>
    private bool CanEditPermissions(IPermittableObject item)
    {
        var actionController = new SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers.PermissionUserActionsController(_project, _user);
        return actionController.CanEditPermissions(item);
    }

    /// <summary>
    /// A user can perform a review only when review is enabled, the item is currently in review,
    /// and the item appears in that user's pending review list. Matching requires the same review
    /// item ID and an ordinally equal table name.
    /// </summary>
    private bool CanPerformReview(IReviewable reviewable)
    {
        return _project.Settings.ReviewSettings.EnableReview
               && reviewable.ReviewState == ReviewItemState.InReview
               && _project.ReviewManager.GetItemsToReviewForUser(_user, reviewable.ReviewItemTableName)
                          .Any(x => x.ReviewItemID == reviewable.ReviewItemID && string.Equals(x.ReviewItemTableName, reviewable.ReviewItemTableName, StringComparison.Ordinal));
    }

    /// <summary>
    /// The first option, with value 0, stands for the project default group; the remaining options
    /// list every group in the same order and format as CreateUserGroupOptions.
    /// </summary>
    private List<RequirementSelectOptionViewModel> CreateReviewUserGroupOptions()
    {
        var options = new List<RequirementSelectOptionViewModel>
        {
            new()
            {
                Value = 0,
                Text = CreateReviewDefaultUserGroupOptionText(),
            },
        };

        options.AddRange(_project.UserManager.GetAllUserGroups()
                                    .OrderBy(x => x.UICategoryName)
                                    .ThenBy(x => x.Name)
                                    .Select(x => new RequirementSelectOptionViewModel
                                    {
                                        Value = x.ID,
                                        Text = string.IsNullOrWhiteSpace(x.UICategoryName) ? x.Name ?? string.Empty : x.UICategoryName + " / " + x.Name,
                                    }));
        return options;
    }

    /// <summary>
    /// With review disabled this reports no history, even if review items exist.
    /// </summary>
    private bool HasReviewHistory(IReviewable reviewable)
    {
        return _project.Settings.ReviewSettings.EnableReview && _project.ReviewManager.GetReviewItems(reviewable).Count > 0;
    }

    /// <summary>
    /// Shows a "not configured" label when the project default group cannot be resolved to a name.
    /// Otherwise the resolved group name is inserted into the localized default label.
    /// </summary>
    private string CreateReviewDefaultUserGroupOptionText()
    {
        var groupName = GetReviewUserGroupName(GetDefaultReviewUserGroupId(_project));
        return string.IsNullOrWhiteSpace(groupName)
            ? WebUiRes.UiProjectDefaultNotConfigured_3401739E
            : string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiProjectDefault0_C27A6120, groupName);
    }

    /// <summary>
    /// Uses the chapter's own review group when it resolves to a name and falls back to the project
    /// default otherwise, so an ID of 0 or an unknown ID shows the default group.
    /// </summary>
    private string CreateReviewEffectiveUserGroupName(IReviewable reviewable)
    {
        var itemGroupName = GetReviewUserGroupName(reviewable.ReviewUserGroupID);
        return string.IsNullOrWhiteSpace(itemGroupName)
            ? GetReviewUserGroupName(GetDefaultReviewUserGroupId(_project))
            : itemGroupName;
    }

    /// <summary>
    /// IDs of zero or below mean no group. An ID the user manager does not find also yields an
    /// empty string, which callers treat as unresolved.
    /// </summary>
    private string GetReviewUserGroupName(int userGroupId)
    {
        if (userGroupId <= 0)
        {
            return string.Empty;
        }

        var group = _project.UserManager.GetUserGroupByID(userGroupId);
        if (group == null)
        {
            return string.Empty;
        }

        return string.IsNullOrWhiteSpace(group.UICategoryName)
            ? group.Name ?? string.Empty
            : group.UICategoryName + " / " + group.Name;
    }

    /// <summary>
    /// Reads a group ID from the default-group setting text by locating the first "ID=", matched
    /// case-insensitively, and parsing the run of digits that follows. For example, "Team (ID=42)"
    /// gives 42 and "id=7x" gives 7. An empty or missing setting, no "ID=", no digits after it, or
    /// a value too large for int all give 0.
    /// </summary>
    private static int GetDefaultReviewUserGroupId(Project project)
    {
        var value = project.Settings.ReviewSettings.DefaultReviewUserGroup;
        if (string.IsNullOrWhiteSpace(value))
        {
            return 0;
        }

        var idIndex = value.IndexOf("ID=", StringComparison.OrdinalIgnoreCase);
        if (idIndex < 0)
        {
            return 0;
        }

        var digitsStart = idIndex + 3;
        var digitsEnd = digitsStart;
        while (digitsEnd < value.Length && char.IsDigit(value[digitsEnd]))
        {
            digitsEnd++;
        }

        return int.TryParse(value.AsSpan(digitsStart, digitsEnd - digitsStart), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)
            ? id
            : 0;
    }

    /// <summary>
    /// Lists the report-designer reports runnable for this user, category and scope object, keeping
    /// only the token, title, category and project-report flag.
    /// </summary>
    private IReadOnlyList<ReportsRuntimeReportViewModel> CreateRuntimeReports(string category, IPermittableObject scopeObject)
    {
        return ProjectReportDesignerStorage.GetRunnableObjectItems(_project, _user, category, scopeObject)
            .Select(x => new ReportsRuntimeReportViewModel
            {
                Token = x.Token,
                Title = x.DisplayName,
                Category = x.Category,
                IsProjectReport = x.IsProjectReport,
            })
            .ToArray();
    }

    /// <summary>
    /// Passes straight through to the local-bridge helper with the same project, user, category and
    /// scope.
    /// </summary>
    private IReadOnlyList<LocalBridgeReportActionViewModel> CreateLocalBridgeReportActions(string category, IReportingResultContainerAware scopeObject)
    {
        return LocalBridgeReportActionViewModelHelper.Create(_project, _user, category, scopeObject);
    }

    /// <summary>
    /// Holds the result of CreateMoveCapabilities. A default instance has every flag false, which
    /// is what the early returns there rely on.
    /// </summary>
    private sealed class RequirementDetailMoveCapabilities
    {
        public bool CanMove { get; init; }

        public bool CanMoveUp { get; init; }

        public bool CanMoveDown { get; init; }

        public bool CanMoveFirst { get; init; }

        public bool CanMoveLast { get; init; }
    }
}
