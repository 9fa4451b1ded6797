/*
 * Carries everything the test library detail page needs to render one selected item, which is
 * either a test case (ItemKind "case") or some other item kind. Most members are plain flags,
 * texts, ids and option lists that are filled in before rendering. The rest are computed on each
 * read from those values and decide which sections and action groups appear. IsTestCase drives
 * most of these: case-only sections require it, while the paste, create, import, permission and
 * unit-default sections require its negation. The computed members read collection Counts
 * directly, so the list and array properties start empty and must not be replaced with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryDetailViewModel
    {
        /// <summary>
        /// Has an empty body, so every member keeps its declared initializer: strings start empty,
        /// lists start empty, ShowDescriptionEditor and ShowTagsEditor start true, and all other
        /// flags and ids start false or 0.
        /// </summary>
        public TestLibraryDetailViewModel()
        {
        }

        /// <summary>
        /// This flag, ReferenceBaselinesEnabled and GenerationReview are init-only, so they can be
        /// set only in an object initializer; all other stored members have ordinary setters.
        /// </summary>
        public bool ReusableTestStepsEnabled { get; init; }

        public bool ReferenceBaselinesEnabled { get; init; }

        public bool HasStandardOrigin { get; set; }

        public RequirementTestGenerationReview GenerationReview { get; init; }

        public ExploratoryFindingConversionOrigin ExploratoryFindingOrigin { get; set; }
        public bool IsArchive { get; set; }
        public int ItemId { get; set; }
        public int DescriptionEditorHeight { get; set; }
        public string ProjectName { get; set; } = string.Empty;
        public string ProjectUniqueId { get; set; } = string.Empty;
        public string BasicsEditFingerprint { get; set; } = string.Empty;
        public string EditFingerprint { get; set; } = string.Empty;
        public string AreaTitle { get; set; } = string.Empty;
        public string ItemKind { get; set; } = string.Empty;
        public string CurrentRevisionID { get; set; } = string.Empty;
        public string TypeCaption { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string VisualPath { get; set; } = string.Empty;
        public string ParentPath { get; set; } = string.Empty;
        public string DescriptionHtml { get; set; } = string.Empty;
        public string EffectiveDescriptionHtml { get; set; } = string.Empty;
        /// <summary>
        /// These six report lists default to empty arrays because HasHtmlTemplateReports,
        /// HasRuntimeReports and HasLocalBridgeReportActions read their Count, and a null list
        /// would make those properties throw.
        /// </summary>
        public IReadOnlyList<TestLibraryHtmlTemplateReportViewModel> HtmlTemplateReports { get; set; } = Array.Empty<TestLibraryHtmlTemplateReportViewModel>();
        public IReadOnlyList<TestLibraryHtmlTemplateReportViewModel> SelectedVariantHtmlTemplateReports { get; set; } = Array.Empty<TestLibraryHtmlTemplateReportViewModel>();
        public IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.ReportsRuntimeReportViewModel> RuntimeReports { get; set; } = Array.Empty<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.ReportsRuntimeReportViewModel>();
        public IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.ReportsRuntimeReportViewModel> SelectedVariantRuntimeReports { get; set; } = Array.Empty<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.ReportsRuntimeReportViewModel>();
        public IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.LocalBridgeReportActionViewModel> LocalBridgeReportActions { get; set; } = Array.Empty<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.LocalBridgeReportActionViewModel>();
        public IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.LocalBridgeReportActionViewModel> SelectedVariantLocalBridgeReportActions { get; set; } = Array.Empty<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports.LocalBridgeReportActionViewModel>();

        public bool CanEditBasics { get; set; }
        public bool CanUseAiReviewer { get; set; }
        public bool CanUseAutomationDraft { get; set; }
        public bool CanSaveAutomationDraft { get; set; }
        public bool CanUseAiTestDesign { get; set; }
        public bool CanCommitAiTestDesign { get; set; }
        public bool CanCopy { get; set; }
        public bool CanCut { get; set; }
        public bool CanDelete { get; set; }
        public bool CanDuplicate { get; set; }
        public bool CanMoveUp { get; set; }
        public bool CanMoveDown { get; set; }
        public bool CanMoveFirst { get; set; }
        public bool CanMoveLast { get; set; }
        public bool CanPasteTestCaseInto { get; set; }
        public bool CanPasteTestUnitInto { get; set; }
        /// <summary>
        /// Paste requires a non-case item and at least one paste permission. For example,
        /// CanPasteTestCaseInto true gives true on a unit, but the same flags on a case give false.
        /// </summary>
        public bool CanPasteInto => !IsTestCase && (CanPasteTestCaseInto || CanPasteTestUnitInto);
        /// <summary>
        /// True when any single structure flag is set. It uses CanPasteInto rather than the raw
        /// paste flags, so paste permissions on a test case never make this group appear.
        /// </summary>
        public bool HasStructureActions =>
            CanCopy
            || CanCut
            || CanPasteInto
            || CanDelete
            || CanDuplicate
            || CanMoveUp
            || CanMoveDown
            || CanMoveFirst
            || CanMoveLast;
        public bool CanAddTestUnit { get; set; }
        public bool CanAddTestCase { get; set; }
        public bool CanAddQuickTestCase { get; set; }
        public bool CanCreateTestCasesFromRequirements { get; set; }
        public bool CanImportExcel { get; set; }
        public bool CanImportFromProject { get; set; }
        public bool CanImportFromBugTracker { get; set; }
        /// <summary>
        /// The three import flags also feed HasImportActions, so any import permission on a
        /// non-case item makes both the create group and the import group visible.
        /// </summary>
        public bool HasCreateActions =>
            !IsTestCase
            && (CanAddTestUnit
                || CanAddTestCase
                || CanAddQuickTestCase
                || CanCreateTestCasesFromRequirements
                || CanImportExcel
                || CanImportFromProject
                || CanImportFromBugTracker);
        public bool HasImportActions =>
            !IsTestCase
            && (CanImportExcel || CanImportFromProject || CanImportFromBugTracker);
        public bool CanExport { get; set; }
        public bool CanSyncBugTrackerTestCases { get; set; }
        /// <summary>
        /// True if either export or bug tracker sync is allowed; unlike the create and import
        /// groups, this group does not depend on IsTestCase.
        /// </summary>
        public bool HasExportActions =>
            CanExport || CanSyncBugTrackerTestCases;
        public bool CanCreateCoverageReport { get; set; }
        /// <summary>
        /// All three conditions must hold. For example, a case with CanCreateCoverageReport true
        /// but SelectedVariantId 0 gives false.
        /// </summary>
        public bool CanCreateSelectedVariantCoverageReport =>
            IsTestCase && SelectedVariantId > 0 && CanCreateCoverageReport;
        public bool CanCreateReviewReport { get; set; }
        public bool CanCreateDependencyReport { get; set; }
        public bool CanCreateBugTrackerReport { get; set; }
        public bool CanCreateRequirementLinkReport { get; set; }
        public bool CanCreateAttachmentReport { get; set; }
        /// <summary>
        /// Each of these three members is true when either the item-level list or the
        /// selected-variant list is non-empty.
        /// </summary>
        public bool HasHtmlTemplateReports =>
            HtmlTemplateReports.Count > 0 || SelectedVariantHtmlTemplateReports.Count > 0;
        public bool HasRuntimeReports =>
            RuntimeReports.Count > 0 || SelectedVariantRuntimeReports.Count > 0;
        public bool HasLocalBridgeReportActions =>
            LocalBridgeReportActions.Count > 0 || SelectedVariantLocalBridgeReportActions.Count > 0;
        /// <summary>
        /// Combines every report permission and every report list, so the report group shows as
        /// soon as any single one of them is available.
        /// </summary>
        public bool HasReportActions =>
            CanCreateCoverageReport
            || CanCreateSelectedVariantCoverageReport
            || CanCreateReviewReport
            || CanCreateDependencyReport
            || CanCreateBugTrackerReport
            || CanCreateRequirementLinkReport
            || CanCreateAttachmentReport
            || HasHtmlTemplateReports
            || HasRuntimeReports
            || HasLocalBridgeReportActions;
        public bool HasTestPlanReferences { get; set; }
        public bool CanDeleteTestPlanReferencedItems { get; set; }
        public bool CanEditPrimaryVariant { get; set; }
        /// <summary>
        /// Goes through HasUnitDefaultsSection, so it is false for any test case even when
        /// CanEditBasics is true.
        /// </summary>
        public bool CanEditUnitDefaults => CanEditBasics && HasUnitDefaultsSection;
        public bool CanStartReview { get; set; }
        public bool CanPerformReview { get; set; }
        public bool CanShowLinkedItems { get; set; }
        public bool CanLinkRequirementChapter { get; set; }
        public bool CanEditPermissions { get; set; }
        public bool IsReviewEnabled { get; set; }
        public bool AllowPermissionEntail { get; set; }
        /// <summary>
        /// Permissions can be edited only on non-case items; for a case this is false whatever
        /// CanEditPermissions holds.
        /// </summary>
        public bool HasPermissionsSection => CanEditPermissions && !IsTestCase;
        public bool IsQuickTestCase { get; set; }
        /// <summary>
        /// Compares ItemKind against "case" with ordinal, case-sensitive equality. The empty
        /// default and a value like "Case" both give false, so the item counts as a non-case in all
        /// derived members.
        /// </summary>
        public bool IsTestCase => ItemKind == "case";
        public bool AllowAttachmentLinking { get; set; }
        public int SelectedVariantId { get; set; }
        public bool SelectedVariantIsPrimary { get; set; }
        public bool HasVariantInformationSection => VariantInformationItems.Count > 0;
        /// <summary>
        /// A variant selector appears only for a case with two or more options. With exactly one
        /// option the result is false.
        /// </summary>
        public bool HasVariantSelection => IsTestCase && VariantOptions.Count > 1;
        public bool HasCaseVariantSection => IsTestCase && ShowCaseVariantManagement;
        public bool ShowCaseVariantManagement { get; set; }
        public bool CanSetPrimaryVariant { get; set; }
        public bool CanApplyCaseVariantPreset { get; set; }
        public bool CanEditVariantDynamicAttributes { get; set; }
        public bool ShowEstimatedDurationEditor { get; set; }
        public int EstimatedDurationMinutes { get; set; }
        /// <summary>
        /// Applies only to cases and needs at least one of the two editors. Because ShowTagsEditor
        /// defaults to true, a case shows this section unless that flag is cleared.
        /// </summary>
        public bool HasTestCaseMetadataSection =>
            IsTestCase && (ShowTagsEditor || ShowEstimatedDurationEditor);
        public string VariantCountCaption { get; set; } = string.Empty;
        public string PrimaryVariantTitle { get; set; } = string.Empty;
        public List<TestLibrarySelectOptionViewModel> VariantOptions { get; set; } = new();
        public string SelectedVariantTitle { get; set; } = string.Empty;
        public List<TestLibraryInformationItemViewModel> VariantInformationItems { get; set; } = new();
        public bool ShowDescriptionEditor { get; set; } = true;
        public bool ShowTagsEditor { get; set; } = true;
        public string Tags { get; set; } = string.Empty;
        public bool ShowDependenciesSection { get; set; }
        public bool ShowAdditionalColumns { get; set; }
        /// <summary>
        /// Like CanEditUnitDefaults, CanEditExternalTool and CanEditObjectAttributes, editing needs
        /// CanEditBasics as well as the matching section being visible.
        /// </summary>
        public bool CanEditDependencies => CanEditBasics && ShowDependenciesSection;
        public int MaxDependencyCount { get; set; }
        public List<TestLibraryDependencyViewModel> Dependencies { get; set; } = new();
        public bool ShowBugTrackerSection { get; set; }
        public bool HasBugTrackerConfigurationSection { get; set; }
        /// <summary>
        /// Bug tracker items belong only to cases and need ShowBugTrackerSection.
        /// </summary>
        public bool HasBugTrackerItemsSection => IsTestCase && ShowBugTrackerSection;
        /// <summary>
        /// For a case, ShowBugTrackerSection alone is enough, because it also makes
        /// HasBugTrackerItemsSection true. For a non-case item, HasBugTrackerConfigurationSection
        /// must also be set, or the result is false.
        /// </summary>
        public bool HasBugTrackerSection => ShowBugTrackerSection && (HasBugTrackerConfigurationSection || HasBugTrackerItemsSection);
        public bool CanEditBugTrackerConfiguration { get; set; }
        public int BugTrackerProjectId { get; set; }
        public int BugTrackerEffectiveProjectId { get; set; }
        public string BugTrackerSummaryText { get; set; } = string.Empty;
        public bool CanRefreshBugTrackerStatus { get; set; }
        public bool CanCreateBugTrackerItem { get; set; }
        public bool CanUpdateBugTrackerItems { get; set; }
        public List<TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerAdvancedSettings { get; set; } = new();
        public List<TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerEffectiveAdvancedSettings { get; set; } = new();
        public List<string> BugTrackerSupportedAdvancedSettingNames { get; set; } = new();
        public string BugTrackerAdvancedSettingsHelpText { get; set; } = string.Empty;
        public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker.BugTrackerItemViewModel> BugTrackerEntryFields { get; set; } = new();
        public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker.BugTrackerItemViewModel> BugTrackerItems { get; set; } = new();
        public bool ShowExternalToolSection { get; set; }
        /// <summary>
        /// Quick test cases never get this section, even when ShowExternalToolSection is true.
        /// </summary>
        public bool HasExternalToolSection =>
            IsTestCase && !IsQuickTestCase && ShowExternalToolSection;
        public bool CanEditExternalTool =>
            CanEditBasics && HasExternalToolSection;
        public int ExternalToolCannedToolId { get; set; }
        public List<TestLibraryExternalToolCannedOptionViewModel> ExternalToolCannedOptions { get; set; } = new();
        public bool CanManageExternalToolTemplates { get; set; }
        public string ExternalToolTemplatesUrl { get; set; } = string.Empty;
        public string ExternalToolStartupCode { get; set; } = string.Empty;
        public string ExternalToolCodingGuidelinesUrl { get; set; } = string.Empty;
        public bool ExternalToolScriptIsCancellable { get; set; }
        public bool ExternalToolKillExternalProgramOnCancel { get; set; }
        public List<TestLibraryPermissionViewModel> Permissions { get; set; } = new();
        public List<TestLibrarySelectOptionViewModel> PermissionUserGroupOptions { get; set; } = new();
        public bool HasInformationSection => InformationItems.Count > 0;
        public List<TestLibraryInformationItemViewModel> InformationItems { get; set; } = new();
        public bool ShowTestVariantPresetDefaults { get; set; }
        public bool ShowQuickStyleDefaults { get; set; }
        public bool ShowAttributeStyleDefaults { get; set; }
        public int DefaultTestVariantPresetId { get; set; }
        public int EffectiveDefaultTestVariantPresetId { get; set; }
        public string EffectiveDefaultTestVariantPresetName { get; set; } = string.Empty;
        public List<TestLibrarySelectOptionViewModel> TestVariantPresetOptions { get; set; } = new();
        public bool EntailDefaultTestVariantPreset { get; set; }
        /// <summary>
        /// Needs editable unit defaults, a visible preset default, and at least one option with a
        /// positive Value. For example, options whose Values are all 0 give false, even when
        /// editing is allowed.
        /// </summary>
        public bool CanApplyTestVariantPreset =>
            CanEditUnitDefaults && ShowTestVariantPresetDefaults && TestVariantPresetOptions.Any(x => x.Value > 0);
        public int DefaultQuickStyleId { get; set; }
        public List<TestLibrarySelectOptionViewModel> QuickStyleOptions { get; set; } = new();
        public string EffectiveDefaultQuickStyleName { get; set; } = string.Empty;
        public int DefaultAttributeStyleId { get; set; }
        public List<TestLibrarySelectOptionViewModel> AttributeStyleOptions { get; set; } = new();
        public string EffectiveDefaultAttributeStyleName { get; set; } = string.Empty;
        /// <summary>
        /// Unit defaults exist only for non-case items and show when any one of the three default
        /// kinds is enabled.
        /// </summary>
        public bool HasUnitDefaultsSection =>
            !IsTestCase
            && (ShowTestVariantPresetDefaults || ShowQuickStyleDefaults || ShowAttributeStyleDefaults);
        public int ReviewCommentMinCharacters { get; set; }
        public bool CanEditReviewSettings { get; set; }
        public int ReviewUserGroupId { get; set; }
        public List<TestLibrarySelectOptionViewModel> ReviewUserGroupOptions { get; set; } = new();
        public string ReviewObjectTableName { get; set; } = string.Empty;
        public string ReviewState { get; set; } = string.Empty;
        public string ReviewMostRecentComment { get; set; } = string.Empty;
        public bool HasReviewHistory { get; set; }
        public string ReviewEffectiveUserGroupName { get; set; } = string.Empty;
        /// <summary>
        /// A case shows this section when ReviewState is non-blank or when any review permission or
        /// history flag is set. A ReviewState made only of spaces counts as blank.
        /// </summary>
        public bool HasReviewSection =>
            IsTestCase
            && (!string.IsNullOrWhiteSpace(ReviewState)
                || CanStartReview
                || CanPerformReview
                || CanEditReviewSettings
                || HasReviewHistory);
        public bool HasManagedTestSteps { get; set; }
        public bool HasManagedExpectedResults { get; set; }
        public int PrerequisitesEditorHeight { get; set; }
        public int TestStepsEditorHeight { get; set; }
        public int ExpectedResultsEditorHeight { get; set; }
        public bool ShowPrerequisitesEditor { get; set; }
        public bool ShowTestStepsEditor { get; set; }
        public bool ShowExpectedResultsEditor { get; set; }
        public string PrerequisitesHtml { get; set; } = string.Empty;
        public string TestStepsHtml { get; set; } = string.Empty;
        public string ExpectedResultsHtml { get; set; } = string.Empty;
        public IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun.HtmlEditorTextModuleViewModel> TextModules { get; set; } = Array.Empty<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun.HtmlEditorTextModuleViewModel>();
        public IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun.HtmlEditorTextModuleViewModel> GeneralTextModules { get; set; } = Array.Empty<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun.HtmlEditorTextModuleViewModel>();
        public IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun.HtmlEditorTextModuleViewModel> DynamicAttributeTextModules { get; set; } = Array.Empty<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun.HtmlEditorTextModuleViewModel>();
        /// <summary>
        /// Only ordinary cases get these editors; a quick test case gives false even with all three
        /// Show flags set.
        /// </summary>
        public bool HasPrimaryVariantEditors =>
            IsTestCase
            && !IsQuickTestCase
            && (ShowPrerequisitesEditor || ShowTestStepsEditor || ShowExpectedResultsEditor);
        public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute.AttributeViewModel> DynamicAttributes { get; set; } = new();
        public bool HasDynamicAttributes => DynamicAttributes.Count > 0;
        public bool HasObjectAttributesSection { get; set; }
        public bool CanEditObjectAttributes => CanEditBasics && HasObjectAttributesSection;
        public List<TestLibraryObjectAttributeViewModel> ObjectAttributes { get; set; } = new();
        public List<TestLibraryObjectAttributeStyleFieldViewModel> AvailableObjectAttributeStyleFields { get; set; } = new();
        public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute.AttributeViewModel> VariantDynamicAttributes { get; set; } = new();
        public bool HasVariantDynamicAttributes => VariantDynamicAttributes.Count > 0;
        /// <summary>
        /// True when either the item-level or the variant-level attribute list is non-empty;
        /// DynamicFieldsActionSectionId is then non-empty as well.
        /// </summary>
        public bool HasDynamicFieldsAction =>
            HasDynamicAttributes || HasVariantDynamicAttributes;
        /// <summary>
        /// Returns the id of the section the dynamic fields action targets. Item-level attributes
        /// win when both lists are filled, and the empty string is returned when neither is.
        /// </summary>
        public string DynamicFieldsActionSectionId =>
            HasDynamicAttributes
                ? "TestLibraryDynamicAttributesSection"
                : HasVariantDynamicAttributes
                    ? "TestLibraryVariantDynamicAttributesSection"
                    : string.Empty;
        /// <summary>
        /// Attachments are shown for every case and for no other item kind.
        /// </summary>
        public bool HasAttachmentSection => IsTestCase;
        public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment.AttachmentViewModel> Attachments { get; set; } = new();
        public SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase.QuickStyleViewModel QuickStyle { get; set; }
        public List<System.Collections.Generic.Dictionary<string, object>> QuickRowsDataAsDictionary { get; set; } = new();
        public bool CanEditQuickRows { get; set; }
        /// <summary>
        /// The null-conditional chain yields bool?, and comparing it with true turns null into
        /// false. For example, a quick case with a null QuickStyle or null Fields gives false, as
        /// does one with no field of main type Attachment.
        /// </summary>
        public bool HasQuickRowsGrid =>
            IsQuickTestCase && QuickStyle?.Fields?.Any(x =>
                x.FieldMainType == SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleFieldMainType.Attachment) == true;
    }
}
