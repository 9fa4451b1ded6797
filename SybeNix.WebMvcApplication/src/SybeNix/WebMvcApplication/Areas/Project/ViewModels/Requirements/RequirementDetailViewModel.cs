/*
 * View model for one requirement item's detail page. It holds stored capability flags, content
 * strings and lists that the calling code fills, plus derived properties computed on each read.
 * Most Has* properties are computed from those collections or flags, so they need no separate
 * assignment and stay consistent with the data. Several sections depend on IsChapter, which
 * compares ItemKind with "chapter". Collections default to empty arrays or lists, so the derived
 * counts work on a fresh instance.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

/// <summary>
/// Immutable record. UpdatedUtc is nullable, so an origin without a known update time can be
/// represented, and Missing is a flag kept separately from Url.
/// </summary>
public sealed record RequirementTicketOriginViewModel(
    string Id,
    string SourceName,
    string Url,
    DateTime? UpdatedUtc,
    bool Missing,
    bool CanViewImpact);

public sealed class RequirementDetailViewModel
{
    public int ItemId { get; set; }
    /// <summary>
    /// Assigning AiMaintenance is the only way to show this section, because the flag below is
    /// computed from it; null hides the section.
    /// </summary>
    public int DescriptionEditorHeight { get; set; }
    public bool CanEditBasics { get; set; }
    public bool CanDelete { get; set; }
    public bool CanCopy { get; set; }
    public bool CanCut { get; set; }
    public bool CanPasteFolderInto { get; set; }
    public bool CanPasteDocumentInto { get; set; }
    public bool CanPasteChapterInto { get; set; }
    public bool CanMove { get; set; }
    public bool CanMoveUp { get; set; }
    public bool CanMoveDown { get; set; }
    public bool CanMoveFirst { get; set; }
    public bool CanMoveLast { get; set; }
    public bool CanAddFolder { get; set; }
    public bool CanAddDocument { get; set; }
    public bool CanAddChapter { get; set; }
    public bool CanCreateTestCases { get; set; }
    public bool CanUseAiReviewer { get; set; }
    public bool CanUseAiTestGeneration { get; set; }
    public RequirementMaintenanceViewModel? AiMaintenance { get; set; }
    public bool HasAiMaintenanceSection => this.AiMaintenance is not null;
    public bool CanImportWord { get; set; }
    public bool CanPrepareWord { get; set; }
    public bool CanExportWord { get; set; }
    public bool CanExportReport { get; set; }
    /// <summary>
    /// These three flags follow the report lists' counts, so an empty list hides its reports;
    /// assigning null to a list makes the matching getter throw.
    /// </summary>
    public bool HasHtmlTemplateReports => this.HtmlTemplateReports.Count > 0;
    public bool HasRuntimeReports => this.RuntimeReports.Count > 0;
    public bool HasLocalBridgeReportActions => this.LocalBridgeReportActions.Count > 0;
    public bool CanStartReview { get; set; }
    public bool CanPerformReview { get; set; }
    public bool CanEditReviewSettings { get; set; }
    public bool CanShowLinkedItems { get; set; }
    public bool CanLinkToTestCase { get; set; }
    public bool CanCopyLink { get; set; }
    public bool CanEditPermissions { get; set; }
    public bool AllowPermissionEntail { get; set; }
    /// <summary>
    /// Mirrors CanEditPermissions exactly and has no setter of its own.
    /// </summary>
    public bool HasPermissionsSection => this.CanEditPermissions;
    public int ReviewCommentMinCharacters { get; set; }
    public int ReviewUserGroupId { get; set; }
    public bool HasReviewHistory { get; set; }
    /// <summary>
    /// True only for chapters, and then only if the review state text is not blank, a review action
    /// is allowed, or history exists. Example: a chapter with blank ReviewState, all three review
    /// permissions false and HasReviewHistory false gives false; a folder always gives false.
    /// </summary>
    public bool HasReviewSection =>
        this.IsChapter
        && (!string.IsNullOrWhiteSpace(this.ReviewState) || this.CanStartReview || this.CanPerformReview || this.CanEditReviewSettings || this.HasReviewHistory);
    /// <summary>
    /// Ordinal, case-sensitive comparison, so "Chapter" does not count as a chapter.
    /// </summary>
    public bool IsChapter => this.ItemKind == "chapter";
    public bool HasDynamicAttributes => this.DynamicAttributes.Count > 0;
    public bool HasObjectAttributesSection { get; set; }
    /// <summary>
    /// Both flags must be true; being allowed to edit basics does not by itself allow attribute
    /// editing.
    /// </summary>
    public bool CanEditObjectAttributes => this.CanEditBasics && this.HasObjectAttributesSection;
    /// <summary>
    /// Constant true, so the attachment section is always present; only editing depends on
    /// CanEditBasics.
    /// </summary>
    public bool HasAttachmentSection => true;
    public bool CanEditAttachments => this.CanEditBasics;
    public bool AllowAttachmentLinking { get; set; }
    public bool ShowBugTrackerSection { get; set; }
    /// <summary>
    /// Needs both IsChapter and ShowBugTrackerSection, so setting the show flag on a non-chapter
    /// does not show the section.
    /// </summary>
    public bool HasBugTrackerSection => this.IsChapter && this.ShowBugTrackerSection;
    public bool CanRefreshBugTrackerStatus { get; set; }
    public bool CanCreateBugTrackerItem { get; set; }
    public bool CanUpdateBugTrackerItems { get; set; }
    public bool HasInformationSection => this.InformationItems.Count > 0;
    public RequirementTicketOriginViewModel? TicketOrigin { get; set; }
    public string ProjectName { get; set; } = string.Empty;
    public string ProjectUniqueId { get; set; } = string.Empty;
    public string AreaTitle { get; set; } = string.Empty;
    public string BasicsEditFingerprint { get; set; } = string.Empty;
    public string AttributesEditFingerprint { get; set; } = string.Empty;
    public string ReviewEditFingerprint { get; set; } = string.Empty;
    public string ItemKind { get; set; } = string.Empty;
    public string TypeCaption { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string VisualPath { get; set; } = string.Empty;
    public string DescriptionHtml { get; set; } = string.Empty;
    public string EffectiveDescriptionHtml { get; set; } = string.Empty;
    /// <summary>
    /// These lists default to empty read-only arrays, and the Has* properties above read their
    /// Count.
    /// </summary>
    public IReadOnlyList<HtmlEditorTextModuleViewModel> TextModules { get; set; } = Array.Empty<HtmlEditorTextModuleViewModel>();
    public IReadOnlyList<RequirementHtmlTemplateReportViewModel> HtmlTemplateReports { get; set; } = Array.Empty<RequirementHtmlTemplateReportViewModel>();
    public IReadOnlyList<ReportsRuntimeReportViewModel> RuntimeReports { get; set; } = Array.Empty<ReportsRuntimeReportViewModel>();
    public IReadOnlyList<LocalBridgeReportActionViewModel> LocalBridgeReportActions { get; set; } = Array.Empty<LocalBridgeReportActionViewModel>();
    public string ReviewObjectTableName { get; set; } = string.Empty;
    public string ReviewState { get; set; } = string.Empty;
    public string ReviewMostRecentComment { get; set; } = string.Empty;
    public string ReviewEffectiveUserGroupName { get; set; } = string.Empty;
    public List<RequirementSelectOptionViewModel> ReviewUserGroupOptions { get; set; } = new();
    public List<AttributeViewModel> DynamicAttributes { get; set; } = new();
    public List<RequirementObjectAttributeViewModel> ObjectAttributes { get; set; } = new();
    public List<RequirementObjectAttributeStyleFieldViewModel> AvailableObjectAttributeStyleFields { get; set; } = new();
    public List<AttachmentViewModel> Attachments { get; set; } = new();
    public List<BugTrackerItemViewModel> BugTrackerEntryFields { get; set; } = new();
    public List<BugTrackerItemViewModel> BugTrackerItems { get; set; } = new();
    public List<RequirementPermissionViewModel> Permissions { get; set; } = new();
    public List<RequirementSelectOptionViewModel> PermissionUserGroupOptions { get; set; } = new();
    public List<RequirementInformationItemViewModel> InformationItems { get; set; } = new();
}
