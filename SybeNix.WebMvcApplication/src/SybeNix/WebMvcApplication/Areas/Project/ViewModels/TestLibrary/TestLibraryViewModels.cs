/*
 * Data shapes passed between the test library views and their endpoints: tree rows with per-item
 * action flags, request bodies for item actions, moving, pasting, saving, project and Excel
 * import, permissions, unit defaults, variants, quick rows and external tools, and the responses
 * sent back. None of these classes has any behavior beyond property initializers, so every rule
 * about their values is kept by the code that fills or reads them. String and list members start
 * empty rather than null, while nullable members let a missing value be told apart from false or
 * zero.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

/// <summary>
/// The three feature flags declared with init can be assigned only in an object initializer or
/// constructor, so they are fixed once the model exists. The other flags can still be changed
/// afterwards.
/// </summary>
public sealed class TestLibraryIndexViewModel
{
    public string ProjectUniqueId { get; set; } = string.Empty;
    public string ProjectName { get; set; } = string.Empty;
    public string AreaTitle { get; set; } = string.Empty;
    public bool ReusableTestStepsEnabled { get; init; }
    public bool ReferenceBaselinesEnabled { get; init; }
    public bool LibraryHealthEnabled { get; init; }
    public bool IsReviewEnabled { get; set; }
    public bool ShowReviewedRequirementChaptersOnlyHint { get; set; }
    public bool IsRequirementsEnabled { get; set; }
    public bool UseTestVariants { get; set; }
    public bool CanAddRootTestUnit { get; set; }
    public bool CanPasteRootTestUnit { get; set; }
    public bool CanMultiSelectInMainTree { get; set; }
    public bool CanDragDropInMainTree { get; set; }
    public bool UseIntelligentDoubleClickOnNodes { get; set; }
    public bool UseSimpleDialogsWhereApplicable { get; set; }
    public bool CanImportExcelAtRoot { get; set; }
    public bool CanImportFromProjectAtRoot { get; set; }
    public bool CanImportFromBugTrackerAtRoot { get; set; }
    public bool CanViewBugTrackerSettings { get; set; }
    public bool CanExportRootTestLibrary { get; set; }
    public bool CanCreateReviewReportAtRoot { get; set; }
    public bool CanCreateDependencyReportAtRoot { get; set; }
    public bool CanCreateBugTrackerReportAtRoot { get; set; }
    public bool CanCreateRequirementLinkReportAtRoot { get; set; }
    public bool CanCreateAttachmentReportAtRoot { get; set; }
    public bool CanRefreshBugTrackerStatus { get; set; }
    public bool CanSyncBugTrackerTestCases { get; set; }
    /// <summary>
    /// Starts as an empty list, so a view that loops over the column options gets no entries rather
    /// than a null reference when none are added.
    /// </summary>
    public List<TestLibraryUniversalExportColumnOptionViewModel> UniversalExportColumns { get; set; } = [];
}

/// <summary>
/// One node of the library tree. ItemKind is a plain string defaulting to empty, so nothing here
/// limits it to the three kind constants below.
/// </summary>
public sealed class TestLibraryTreeItemViewModel
{
    /// <summary>
    /// These are plain literals, so any code comparing ItemKind against them needs the exact
    /// spelling, including the hyphen in "case-variant".
    /// </summary>
    public const string UnitKind = "unit";
    public const string CaseKind = "case";
    public const string CaseVariantKind = "case-variant";

    /// <summary>
    /// The string Id and ParentId are separate from the numeric ItemId and ParentItemId. ParentId
    /// can be null while ParentItemId falls back to 0, so each pair can express "no parent" in its
    /// own way.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public int ItemId { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public string ItemTableName { get; set; } = string.Empty;
    public int ParentItemId { get; set; }
    public string? ParentId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string TypeCaption { get; set; } = string.Empty;
    public string IconCssClass { get; set; } = string.Empty;
    public string VariantCountCaption { get; set; } = string.Empty;
    /// <summary>
    /// The review and test-run display columns are strings defaulting to empty, so a row without
    /// that data shows empty text rather than null.
    /// </summary>
    public string ReviewState { get; set; } = string.Empty;
    public string LastTest { get; set; } = string.Empty;
    public string LastTester { get; set; } = string.Empty;
    public string UsedInTestRun { get; set; } = string.Empty;
    public string TestRunSuccess { get; set; } = string.Empty;
    public string LastTestRun { get; set; } = string.Empty;
    public bool HasDynamicAttributes { get; set; }
    public bool IsQuickTestCase { get; set; }
    public bool HasPrimaryVariantContent { get; set; }
    public bool HasTestPlanReferences { get; set; }
    public bool CanDeleteTestPlanReferencedItems { get; set; }
    /// <summary>
    /// Every Can flag defaults to false, so an action is offered on a row only when the code
    /// building the row sets its flag explicitly.
    /// </summary>
    public bool CanEdit { get; set; }
    public bool CanCopy { get; set; }
    public bool CanDuplicate { get; set; }
    public bool CanCut { get; set; }
    public bool CanDrag { get; set; }
    public bool CanDelete { get; set; }
    public bool CanMove { get; set; }
    public bool CanMoveUp { get; set; }
    public bool CanMoveDown { get; set; }
    public bool CanMoveFirst { get; set; }
    public bool CanMoveLast { get; set; }
    public bool CanExport { get; set; }
    public bool CanCreateCoverageReport { get; set; }
    public bool CanCreateReviewReport { get; set; }
    public bool CanCreateDependencyReport { get; set; }
    public bool CanCreateBugTrackerReport { get; set; }
    public bool CanCreateRequirementLinkReport { get; set; }
    public bool CanCreateAttachmentReport { get; set; }
    public bool CanImportExcel { get; set; }
    public bool CanImportFromProject { get; set; }
    public bool CanImportFromBugTracker { get; set; }
    public bool CanRefreshBugTrackerStatus { get; set; }
    public bool CanSyncBugTrackerTestCases { get; set; }
    public bool CanShowLinkedItems { get; set; }
    public bool CanLinkRequirementChapter { get; set; }
    public bool CanPasteTestCaseInto { get; set; }
    public bool CanPasteTestUnitInto { get; set; }
    public bool CanAddTestUnit { get; set; }
    public bool CanAddTestCase { get; set; }
    public bool CanAddQuickTestCase { get; set; }
    public bool CanCreateTestCasesFromRequirements { get; set; }
}

/// <summary>
/// Id alone does not say which kind of item it names, so the kind string travels with it.
/// </summary>
public sealed class TestLibraryItemActionRequest
{
    public int Id { get; set; }
    public string ItemKind { get; set; } = string.Empty;
}

/// <summary>
/// Batch form of the single-item request. Items starts empty, so a body without the list binds to
/// zero items instead of null.
/// </summary>
public sealed class TestLibraryItemsActionRequest
{
    public List<TestLibraryItemActionRequest> Items { get; set; } = [];
}

/// <summary>
/// Direction is a free string defaulting to empty. The four constants are the values a move is
/// expressed in, and an empty or unknown value matches none of them.
/// </summary>
public sealed class TestLibraryItemMoveRequest
{
    public const string UpDirection = "up";
    public const string DownDirection = "down";
    public const string FirstDirection = "first";
    public const string LastDirection = "last";

    public int Id { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public string Direction { get; set; } = string.Empty;
}

public sealed class TestLibraryUniversalExportColumnOptionViewModel
{
    public string Key { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public bool IsDefaultSelected { get; set; }
}

/// <summary>
/// IsArchive and EstimatedDurationMinutes are nullable, so an omitted value stays null and can be
/// told apart from false or 0 minutes. Title and ExpectedEditFingerprint default to empty instead.
/// </summary>
public sealed class TestLibraryItemSaveBasicsRequest
{
    public bool? IsArchive { get; set; }
    public int Id { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? DescriptionHtml { get; set; }
    public int? EstimatedDurationMinutes { get; set; }
    public string? Tags { get; set; }
    public string ExpectedEditFingerprint { get; set; } = string.Empty;
}

public sealed class TestLibraryLinkedItemActionRequest
{
    public int TestCaseId { get; set; }
    public string ItemTableName { get; set; } = string.Empty;
    public int ItemId { get; set; }
}

public sealed class TestLibraryLinkRequirementChapterRequest
{
    public int TestCaseId { get; set; }
    public int ChapterId { get; set; }
}

public sealed class TestLibraryLinkedItemViewModel
{
    public string Key { get; set; } = string.Empty;
    public string ItemTableName { get; set; } = string.Empty;
    public int ItemId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string TypeCaption { get; set; } = string.Empty;
    public string ParentPath { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public string ResultMode { get; set; } = string.Empty;
    public string OpenUrl { get; set; } = string.Empty;
    public bool IsCurrentItem { get; set; }
    public bool CanOpen { get; set; }
    public bool CanRemove { get; set; }
}

/// <summary>
/// Operation is a free-form string with no constants in this file. TargetUnitId reads 0 when it is
/// not supplied.
/// </summary>
public sealed class TestLibraryPasteRequest
{
    public string SourceItemKind { get; set; } = string.Empty;
    public int SourceId { get; set; }
    public int TargetUnitId { get; set; }
    public string Operation { get; set; } = string.Empty;
}

/// <summary>
/// Several sources share one target unit and one operation, and each source carries its own kind
/// and id.
/// </summary>
public sealed class TestLibraryPasteManyRequest
{
    public List<TestLibraryPasteSourceRequest> Items { get; set; } = [];
    public int TargetUnitId { get; set; }
    public string Operation { get; set; } = string.Empty;
}

public sealed class TestLibraryPasteSourceRequest
{
    public string SourceItemKind { get; set; } = string.Empty;
    public int SourceId { get; set; }
}

/// <summary>
/// A failed response can leave Projects at its empty default, so a client can iterate the list
/// whether or not IsSuccess is set.
/// </summary>
public sealed class TestLibraryProjectImportProjectsResponseViewModel
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public List<TestLibraryProjectImportProjectViewModel> Projects { get; set; } = [];
}

public sealed class TestLibraryProjectImportTreeResponseViewModel
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public List<TestLibraryProjectImportTreeItemViewModel> Items { get; set; } = [];
}

public sealed class TestLibraryProjectImportTreeItemViewModel
{
    public string Id { get; set; } = string.Empty;
    public int ItemId { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string TypeCaption { get; set; } = string.Empty;
    public string IconCssClass { get; set; } = string.Empty;
    public string? ParentId { get; set; }
}

/// <summary>
/// Every member except SelectedItems is nullable, so each omitted option arrives as null.
/// SelectedItems starts empty, and its entries carry a nullable ItemKind as well.
/// </summary>
public sealed class TestLibraryProjectImportRequest
{
    public string? ProjectUniqueId { get; set; }
    public List<TestLibraryProjectImportSelectionItemRequest> SelectedItems { get; set; } = [];
    public string? TestUnitNamePrefix { get; set; }
    public string? TestUnitNameSuffix { get; set; }
    public string? TestCaseNamePrefix { get; set; }
    public string? TestCaseNameSuffix { get; set; }
    public string? ConflictHandling { get; set; }
    public string? ExpectedFingerprint { get; set; }
}

public sealed class TestLibraryProjectImportSelectionItemRequest
{
    public int ItemId { get; set; }
    public string? ItemKind { get; set; }
}

public sealed class TestLibraryProjectImportResponseViewModel
{
    public bool IsSuccess { get; set; }
    public int ImportedTestUnitCount { get; set; }
    public int ImportedTestCaseCount { get; set; }
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// NameConflictCount is a separate field from the NameConflicts list, so nothing in this class
/// keeps the two equal. The per-kind counts are likewise plain integers set by whoever builds the
/// preview.
/// </summary>
public sealed class TestLibraryProjectImportPreviewResponseViewModel
{
    public bool IsSuccess { get; set; }
    public int TestUnitCount { get; set; }
    public int TestCaseCount { get; set; }
    public int TestVariantCount { get; set; }
    public int TestVariantValueCount { get; set; }
    public int NameConflictCount { get; set; }
    public string Message { get; set; } = string.Empty;
    public List<TestLibraryProjectImportPreviewConflictViewModel> NameConflicts { get; set; } = [];
    public string Fingerprint { get; set; } = string.Empty;
}

/// <summary>
/// Version starts at 1 rather than 0, so a new profile built without an explicit version reports 1.
/// All string members default to empty rather than null.
/// </summary>
public sealed class TestLibraryProjectImportProfileViewModel
{
    public string Kind { get; set; } = string.Empty;
    public int Version { get; set; } = 1;
    public string Name { get; set; } = string.Empty;
    public string ProjectUniqueId { get; set; } = string.Empty;
    public string TestUnitNamePrefix { get; set; } = string.Empty;
    public string TestUnitNameSuffix { get; set; } = string.Empty;
    public string TestCaseNamePrefix { get; set; } = string.Empty;
    public string TestCaseNameSuffix { get; set; } = string.Empty;
    public string ConflictHandling { get; set; } = string.Empty;
}

/// <summary>
/// Profile is nullable, so a save body without it binds with Profile null, and the receiver has to
/// check for that before use.
/// </summary>
public sealed class TestLibraryProjectImportProfileSaveRequest
{
    public TestLibraryProjectImportProfileViewModel? Profile { get; set; }
}

public sealed class TestLibraryProjectImportProfileDeleteRequest
{
    public string? Name { get; set; }
}

public sealed class TestLibraryProjectImportProfilesResponseViewModel
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public List<TestLibraryProjectImportProfileViewModel> Profiles { get; set; } = [];
}

public sealed class TestLibraryExcelImportResponseViewModel
{
    public bool IsSuccess { get; set; }
    public int ImportedRowCount { get; set; }
    public int ImportedDataCount { get; set; }
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// The four Want options are nullable booleans, so each can be absent, true or false. An absent
/// option stays null rather than reading as false.
/// </summary>
public sealed class TestLibraryExcelImportMappingRequest
{
    public string Destination { get; set; } = string.Empty;
    public string SourceColumn { get; set; } = string.Empty;
    public string NewAttributeFieldType { get; set; } = string.Empty;
    public bool? WantTrim { get; set; }
    public bool? WantHtmlEncode { get; set; }
    public bool? WantConvertLineBreaksToHtml { get; set; }
    public bool? WantDetectUrls { get; set; }
}

public sealed class TestLibraryExcelImportProfileSaveRequest
{
    public TestLibraryExcelImportProfileViewModel? Profile { get; set; }
}

public sealed class TestLibraryExcelImportProfileDeleteRequest
{
    public string Name { get; set; } = string.Empty;
}

public sealed class TestLibraryExcelImportProfilesResponseViewModel
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public List<TestLibraryExcelImportProfileViewModel> Profiles { get; set; } = [];
}

public sealed class TestLibraryHtmlTemplateReportViewModel
{
    public string TemplateFileName { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}

/// <summary>
/// Attributes to save and ids of attributes to delete travel in separate lists. Both start empty,
/// so either one can be left out of the body.
/// </summary>
public sealed class TestLibraryObjectAttributesSaveRequest
{
    public string ItemKind { get; set; } = string.Empty;
    public int Id { get; set; }
    public List<TestLibraryObjectAttributeSaveItem> Attributes { get; set; } = [];
    public List<int> DeletedAttributeIds { get; set; } = [];
}

/// <summary>
/// AllowedPermissions holds the raw integer and AllowedPermissionsText its display form. The class
/// does not derive one from the other, so whoever fills it must keep them consistent.
/// </summary>
public sealed class TestLibraryPermissionViewModel
{
    public int PermissionId { get; set; }
    public int UserGroupId { get; set; }
    public string UserGroupName { get; set; } = string.Empty;
    public string UserGroupCategoryName { get; set; } = string.Empty;
    public int AllowedPermissions { get; set; }
    public string AllowedPermissionsText { get; set; } = string.Empty;
    public bool Entail { get; set; }
    public bool IsInherited { get; set; }
    public bool CanEdit { get; set; }
    public bool CanDelete { get; set; }
    public string SourceText { get; set; } = string.Empty;
}

/// <summary>
/// PermissionId and UserGroupId are plain ints that read 0 when missing. The target item is named
/// by ItemKind and Id, as in the other item requests.
/// </summary>
public sealed class TestLibraryPermissionSaveRequest
{
    public string ItemKind { get; set; } = string.Empty;
    public int Id { get; set; }
    public int PermissionId { get; set; }
    public int UserGroupId { get; set; }
    public int AllowedPermissions { get; set; }
    public bool Entail { get; set; }
}

public sealed class TestLibraryPermissionDeleteRequest
{
    public string ItemKind { get; set; } = string.Empty;
    public int Id { get; set; }
    public int PermissionId { get; set; }
}

/// <summary>
/// Applies a list of permission ids to one item. The list starts empty, so a body without ids still
/// binds.
/// </summary>
public sealed class TestLibraryPermissionPasteRequest
{
    public string ItemKind { get; set; } = string.Empty;
    public int Id { get; set; }
    public List<int> PermissionIds { get; set; } = [];
}

public sealed class TestLibraryPermissionRemoveChildRequest
{
    public string ItemKind { get; set; } = string.Empty;
    public int Id { get; set; }
}

/// <summary>
/// PermissionCount and TargetCount are stored apart from the Targets list, so nothing here keeps
/// TargetCount equal to Targets.Count. IsTruncated is set separately by whoever fills the response.
/// </summary>
public sealed class TestLibraryPermissionRemoveChildPreviewResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public int PermissionCount { get; set; }
    public int TargetCount { get; set; }
    public bool IsTruncated { get; set; }
    public List<TestLibraryPermissionRemoveChildPreviewTargetViewModel> Targets { get; set; } = [];
}

public sealed class TestLibraryPermissionRemoveChildPreviewTargetViewModel
{
    public int ItemId { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public string TypeCaption { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public int PermissionCount { get; set; }
}

/// <summary>
/// Each default is nullable, so a field left out of the body stays null and can be told apart from
/// an explicit id or false. TestUnitId is the only non-nullable member and reads 0 when missing.
/// </summary>
public sealed class TestLibraryUnitDefaultsSaveRequest
{
    public int TestUnitId { get; set; }
    public int? DefaultTestVariantPresetId { get; set; }
    public bool? EntailDefaultTestVariantPreset { get; set; }
    public int? DefaultQuickStyleId { get; set; }
    public int? DefaultAttributeStyleId { get; set; }
}

public sealed class TestLibraryUnitQuickStyleDefaultsResetRequest
{
    public int TestUnitId { get; set; }
}

/// <summary>
/// SelectedVariantId is given beside the full list of variants. Each entry has a nullable Id, so an
/// entry can be sent without one, and each carries its own OrderPosition, IsPrimary flag and value
/// ids.
/// </summary>
public sealed class TestLibraryVariantListSaveRequest
{
    public int TestCaseId { get; set; }
    public int SelectedVariantId { get; set; }
    public List<TestLibraryVariantListSaveItem> Variants { get; set; } = [];
}

public sealed class TestLibraryVariantListSaveItem
{
    public int? Id { get; set; }
    public int OrderPosition { get; set; }
    public bool IsPrimary { get; set; }
    public List<int> ValueIds { get; set; } = [];
}

/// <summary>
/// The rows form a grid: each row has an optional Id and a list of cells keyed by
/// QuickStyleFieldId. Every cell value is a string, so numbers or dates must be formatted and
/// parsed at each end.
/// </summary>
public sealed class TestLibraryQuickRowsSaveRequest
{
    public int TestCaseId { get; set; }
    public int VariantId { get; set; }
    public List<TestLibraryQuickRowSaveValue> Rows { get; set; } = [];
}

public sealed class TestLibraryQuickRowSaveValue
{
    public int? Id { get; set; }
    public List<TestLibraryQuickCellSaveValue> Cells { get; set; } = [];
}

public sealed class TestLibraryQuickCellSaveValue
{
    public int QuickStyleFieldId { get; set; }
    public string Value { get; set; } = string.Empty;
}

public sealed class TestLibrarySelectOptionViewModel
{
    public int Value { get; set; }
    public string Text { get; set; } = string.Empty;
}

public sealed class TestLibrarySetPrimaryVariantRequest
{
    public int TestCaseId { get; set; }
    public int VariantId { get; set; }
}

public sealed class TestLibraryExternalToolCannedOptionViewModel
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string StartupCode { get; set; } = string.Empty;
    public bool ScriptIsCancellable { get; set; }
    public bool KillExternalProgramOnCancel { get; set; }
}

/// <summary>
/// StartupCode is nullable while the two cancellation flags are plain booleans. An omitted flag
/// therefore reads as false, but an omitted code stays null.
/// </summary>
public sealed class TestLibraryExternalToolSaveRequest
{
    public int TestCaseId { get; set; }
    public int CannedExternalToolCallId { get; set; }
    public string? StartupCode { get; set; }
    public bool ScriptIsCancellable { get; set; }
    public bool KillExternalProgramOnCancel { get; set; }
}
