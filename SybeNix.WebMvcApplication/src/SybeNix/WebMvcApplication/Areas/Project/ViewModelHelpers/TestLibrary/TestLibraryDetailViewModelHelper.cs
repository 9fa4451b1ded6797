/*
 * Builds the detail-pane view models for a test library node, either a test case or a test unit,
 * from project settings, user rights and business objects. One helper is created per project and
 * user. The constructor fixes both, plus a tree controller for visibility checks and the area
 * title. CreateCaseModel and CreateUnitModel first compute shared values: write rights, bug
 * tracker usability, export rights and move capabilities. Each then fills one large object
 * initializer through the private builders for options, attributes, permissions, reports and
 * information items. Finally, editor height preferences and the bug tracker configuration are
 * applied onto the finished model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reviews;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary
{
    using Attachment = SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment.AttachmentViewModel;
    using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
    using TestCase = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase;

    /// <summary>
    /// This view model helper creates all data needed for the detail view of a test unit/case node
    /// </summary>
    public sealed class TestLibraryDetailViewModelHelper
    {
        /// <summary>
        /// Project that every lookup in this helper runs against. It is set once in the constructor
        /// and read by nearly all builders, both for settings and for its managers.
        /// </summary>
        private SybeNix.Runtime.Code.BusinessLogic.Projects.Project _project;
        /// <summary>
        /// User whose roles, object permissions and personal project settings decide the rights
        /// flags and which sections get filled.
        /// </summary>
        private SybeNix.Runtime.Code.BusinessLogic.UserManagement.User _user;
        /// <summary>
        /// Created once per helper from the project and user. CreateDependencyModels uses it to
        /// drop dependency targets this user cannot view.
        /// </summary>
        private readonly TestCaseTreeController _caseTreeController;
        /// <summary>
        /// Project-specific name of the test library area. It is resolved once from the project's
        /// terminology and copied into both the case and the unit model.
        /// </summary>
        private readonly string _areaTitle;

        /// <summary>
        /// Creates list of attachments
        /// </summary>
        public static List<Attachment> CreateAttachmentModels(IEnumerable<SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment> attachments)
        {
            // Sorts attachments by their display name: the user-readable name when set, otherwise
            // the file name. The same value becomes FileName, while the stored name stays
            // available as OriginalFileName. The method is static and needs no helper instance, so
            // any caller with a sequence of attachments can use it.
            return attachments
                .OrderBy(x => x.UserReadableName ?? x.FileName)
                .Select(x =>
                {
                    // PreviewKind and CanPreview follow one rule. A dynamically linked attachment,
                    // or one whose file does not exist, gets a null kind and false. Any other
                    // attachment gets "document" and true. FileChangeDateSortValue carries the raw
                    // ticks, so sorting can follow real time instead of the formatted date text.
                    return new Attachment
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
                        PreviewKind = x.IsDynamicallyLinked || !x.FileExists
                            ? null
                            : "document",
                        CanPreview = !x.IsDynamicallyLinked && x.FileExists
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Creates the bug tracker item models.
        /// </summary>
        public List<BugTrackerItemViewModel> CreateBugTrackerItemModels(TestCase testCase)
        {
            // The module comes from the project's host context and may be null; IsBugTrackerUsable
            // handles that case.
            BugTrackerModuleBase bugTrackerModule = _project.Context.Host.BugTrackerModule;
            // An unusable tracker yields an empty list rather than null. CreateCaseModel then
            // binds it directly and passes a count of zero to CanCreateBugTrackerItem.
            if(!IsBugTrackerUsable(bugTrackerModule, testCase))
            {
                return new List<BugTrackerItemViewModel>();
            }

            // Items are ordered by their alternative issue ID text, with the numeric ID as
            // tie-breaker for equal texts. Each item is converted by
            // BugTrackerItemViewModelHelper.ToViewModel with this helper's project and user.
            return bugTrackerModule.BugTrackerItemManager.GetBugTrackerItemsForObject(testCase)
                .OrderBy(x => x.AlternativeIssueIDIntelligent)
                .ThenBy(x => x.ID)
                .Select(x => BugTrackerItemViewModelHelper.ToViewModel(x, _project, _user))
                .ToList();
        }

        /// <summary>
        /// Decides whether the create-bug form is offered. The checks run in this order: write
        /// rights, tracker usability for this test case, then the single-bug rule. Example: a
        /// writable case with a usable tracker that forbids multiple bugs gives false with one
        /// existing item and true with none.
        /// </summary>
        private bool CanCreateBugTrackerItem(TestCase testCase, bool canWrite, int currentBugTrackerItemCount)
        {
            // Write rights are checked first, so a read-only user never reaches the module lookup
            // or the configurability check.
            if(!canWrite)
            {
                return false;
            }

            BugTrackerModuleBase bugTrackerModule = _project.Context.Host.BugTrackerModule;
            if(!IsBugTrackerUsable(bugTrackerModule, testCase))
            {
                return false;
            }

            // IsBugTrackerUsable already returns false for a null module, so this check never
            // decides the result here.
            if(bugTrackerModule == null)
            {
                return false;
            }

            // When only one bug per test case is allowed, an existing linked item blocks creating
            // another. The count comes from the items the caller already loaded.
            if(!bugTrackerModule.AllowMultipleBugsPerTestCase && currentBugTrackerItemCount > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the input fields of the create-bug form; CreateCaseModel calls it only when item
        /// creation is allowed. A fresh BugTrackerModule is created over the project, with the user
        /// supplied through a delegate. The test case then provides the property grid provider that
        /// lists the entry fields.
        /// </summary>
        private List<BugTrackerItemViewModel> CreateBugTrackerEntryFieldModels(TestCase testCase)
        {
            BugTrackerModule module = new BugTrackerModule(_project, () => _user);
            BugTrackerPropertyGridProviderBase provider = testCase.CreatePropertyGridProvider(module);
            // Title and description are taken from the test case before any field is built. This
            // lets both the fixed fallback fields and the provider's own fields use them as
            // defaults; the third output is discarded.
            module.ExtractInformation(testCase, out string bugTitle, out string bugDescription, out _);
            // Attachment fields are dropped when the test case has no attachments, so the form
            // offers no empty attachment picker.
            var dynamicFields = provider.LookupBugEnteringFieldInfos()
                .Select(x => BugTrackerItemViewModelHelper.ToViewModel(x, testCase))
                .Where(x =>
                    x.FieldType != FieldType.Attachments ||
                    testCase.Attachments != null && testCase.Attachments.Count > 0)
                .ToList();
            // When the provider defines no entry fields at all (or only an attachment field that
            // was dropped), a fixed title and description pair is offered instead, with the title
            // required.
            if(dynamicFields.Count == 0)
            {
                return new List<BugTrackerItemViewModel>
                {
                    new BugTrackerItemViewModel
                    {
                        // In this fallback pair only the title is marked as required; the
                        // description may be left empty.
                        FieldType = FieldType.Text,
                        Name = WebUiRes.UiSummary_399379A3,
                        NameForCode = "BugTitle",
                        DefaultValue = bugTitle,
                        InputRequired = true
                    },
                    new BugTrackerItemViewModel
                    {
                        FieldType = FieldType.MultilineText,
                        Name = WebUiRes.UiDescription_076F651B,
                        NameForCode = "BugDescription",
                        DefaultValue = bugDescription
                    }
                };
            }

            // Every text field gets the extracted bug title and every multiline field the
            // description; other field types keep the default set by the view model conversion.
            foreach(BugTrackerItemViewModel field in dynamicFields)
            {
                switch(field.FieldType)
                {
                    case FieldType.Text:
                        field.DefaultValue = bugTitle;
                        break;
                    case FieldType.MultilineText:
                        field.DefaultValue = bugDescription;
                        break;
                }
            }

            return dynamicFields;
        }

        /// <summary>
        /// Gate used by the item list, the create check and the sync, report and refresh flags of
        /// both models. All three conditions must hold: the module exists and is enabled, a given
        /// scope element is accepted by the module, and a project-level provider, if present,
        /// reports usable. The scope element defaults to null, as passed for test units.
        /// </summary>
        private bool IsBugTrackerUsable(BugTrackerModuleBase bugTrackerModule, object scopeElement = null)
        {
            // A null or disabled module ends the check before any interface test or provider
            // lookup.
            if(bugTrackerModule == null || !bugTrackerModule.IsEnabled)
            {
                return false;
            }

            // With a scope element the module must also implement IBugTrackerModule and accept
            // that element; without one, this check is skipped, as for test units.
            if(scopeElement != null &&
               (!(bugTrackerModule is IBugTrackerModule siblingTrackerModule) ||
                !siblingTrackerModule.IsConfigurable(scopeElement)))
            {
                return false;
            }

            // A provider that is not a ProjectPropertyGridProvider counts as usable; only a
            // project-level provider can veto through IsUsable.
            return !(bugTrackerModule.GetPropertyGridProvider(_project) is ProjectPropertyGridProvider bugTrackerProvider) ||
                   bugTrackerProvider.IsUsable;
        }

        /// <summary>
        /// Fills the bug tracker configuration section of an already built model. The node itself
        /// is passed as the settings object. This method requires the module to implement
        /// IBugTrackerModule, but it does not consult the project-level IsUsable flag. The section
        /// can therefore appear while IsBugTrackerUsable is false.
        /// </summary>
        private void PopulateBugTrackerConfiguration(
            TestLibraryDetailViewModel model,
            SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.IDynamicSettingsProvider settings,
            bool canWrite)
        {
            BugTrackerModuleBase bugTrackerModule = _project.Context.Host.BugTrackerModule;
            // Returning here leaves the section flags and texts at the values the model's
            // initializer gave them.
            if(!(bugTrackerModule is IBugTrackerModule siblingTrackerModule) || !bugTrackerModule.IsEnabled)
            {
                return;
            }

            // Only settings objects the module declares configurable get a bug tracker section;
            // otherwise the model keeps its defaults and the section stays hidden.
            bool providerSupports = siblingTrackerModule.IsConfigurable(settings);
            if(!providerSupports)
            {
                return;
            }

            // The provider is resolved for this settings object, so the summary and the looked-up
            // values below belong to this node.
            BugTrackerPropertyGridProviderBase provider = siblingTrackerModule.GetPropertyGridProvider(settings);
            // Both show flags are set together; a later early return cannot leave only one of them
            // set.
            model.ShowBugTrackerSection = true;
            model.HasBugTrackerConfigurationSection = true;
            // providerSupports is always true at this point, so edit rights depend only on
            // canWrite.
            model.CanEditBugTrackerConfiguration = canWrite && providerSupports;
            model.BugTrackerSummaryText = CreateBugTrackerSummaryText(provider);
            // Each setting is stored twice: the value read from the settings object through
            // TestLibraryBugTrackerSettingsHelper, and the value the provider looks up. Both pairs
            // reach the model, so they can be shown side by side.
            model.BugTrackerProjectId = TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(settings);
            model.BugTrackerEffectiveProjectId = provider.LookupBugTrackerProjectID();
            model.BugTrackerAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(settings);
            model.BugTrackerEffectiveAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(provider);

            // Reading advanced settings may throw for some trackers; any failure leaves an empty
            // name list and help text instead of breaking the detail page.
            try
            {
                // This read sits inside the try. A provider that throws here keeps every field
                // already set above and only falls back for the two fields in the catch.
                AdvancedSettingsInformation advancedSettingsInformation = provider.BugTrackerAdvancedSettings;
                // Names are cleaned of blanks and case-insensitive duplicates, then sorted for
                // display in the current culture.
                model.BugTrackerSupportedAdvancedSettingNames = (advancedSettingsInformation.SupportedAdvancedSettingNames ?? Array.Empty<string>())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
                // The help text comes from the project-level property grid provider, not from the
                // per-node provider; a null text becomes empty.
                model.BugTrackerAdvancedSettingsHelpText =
                    provider.GetProjectPropertyGridProvider().BugTrackerInformation.Text ?? string.Empty;
            }
            catch
            {
                model.BugTrackerSupportedAdvancedSettingNames = new List<string>();
                model.BugTrackerAdvancedSettingsHelpText = string.Empty;
            }
        }

        /// <summary>
        /// Builds the multi-line summary for the configuration section. The first line is always
        /// the active-tracker hint. A second line shows the label and the ID when the looked-up ID
        /// is positive. Example: ID 17 gives the hint line, then the label followed by ": 17".
        /// </summary>
        internal static string CreateBugTrackerSummaryText(BugTrackerPropertyGridProviderBase provider)
        {
            List<string> lines = new List<string>
            {
                WebUiRes.UiProjectBugTrackerIsActiveHint_Manual
            };

            int bugTrackerProjectID = provider.LookupBugTrackerProjectID();
            // The project ID line is shown only for positive IDs; zero or negative means none is
            // set.
            if(bugTrackerProjectID > 0)
            {
                lines.Add($"{WebUiRes.UiBugTrackerProjectId_57881746}: {bugTrackerProjectID}");
            }

            // The lines are joined with the server's Environment.NewLine, so the result shows on
            // separate lines only where line breaks are preserved.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Creates the test case model.
        /// </summary>
        public TestLibraryDetailViewModel CreateCaseModel(TestCase testCase, int selectedVariantId = 0)
        {
            // The review fields further down all read through this cast, so they rely on test
            // cases implementing IReviewable.
            IReviewable reviewable = testCase as IReviewable;
            TestCaseVariant primaryVariant = testCase.PrimaryVariant;
            // hasPrimaryVariant gates primary-variant editing and the quick row grid further down.
            bool hasPrimaryVariant = !DBObjectBase.IsNullOrEmpty(primaryVariant);
            // Variants are sorted by their own comparison so the option list and the fallback
            // selection stay in a stable order.
            List<TestCaseVariant> variants = testCase.Variants.OrderBy(x => x).ToList();
            // A requested variant ID not belonging to this test case falls back to the primary
            // variant, then to the first variant, and stays null when there are none.
            TestCaseVariant selectedVariant = selectedVariantId > 0
                ? variants.FirstOrDefault(x => x.ID == selectedVariantId)
                : null;
            // Example: variants 5 (primary) and 8. A requested ID of 8 selects 8. An ID of 9 finds
            // nothing and falls back to 5. An ID of 0 skips the lookup and also yields 5.
            if(selectedVariant == null)
            {
                selectedVariant = primaryVariant ?? variants.FirstOrDefault();
            }
            // Computed once and reused by the edit flags, the text modules, the quick rows and the
            // bug tracker checks.
            bool canWrite = CanWrite(testCase);
            // This is the user's own setting, not the project's. Simple-dialog users get neither
            // the description editor nor the tags editor.
            bool showDescriptionAndTags = !_user.ProjectSettings.UseSimpleDialogsWhereApplicable;
            // Built once and used twice. CanApplyCaseVariantPreset looks for any option above 0,
            // the inherit entry being 0, and the same list goes into the model.
            List<TestLibrarySelectOptionViewModel> testVariantPresetOptions = CreateTestVariantPresetOptions();
            // The call is loaded only when the project enables external tools and the case is not
            // quick. Otherwise it is null, and the External fields fall back to 0, empty text or
            // false.
            ExternalToolCall externalToolCall = _project.Settings.EnableExternalToolCallingDuringTestRuns && !testCase.IsQuick
                ? new ExternalToolCallManager(_project).GetExternalToolCallByTestCase(testCase)
                : null;
            // Items are loaded before the create check, so that check can reuse their count
            // instead of querying again.
            List<BugTrackerItemViewModel> bugTrackerItems = CreateBugTrackerItemModels(testCase);
            // The existing item count is passed so the one-bug-per-case rule can be checked
            // without a second query.
            bool canCreateBugTrackerItem = CanCreateBugTrackerItem(testCase, canWrite, bugTrackerItems.Count);
            // One controller instance serves the copy, cut, delete, export, linked-item and move
            // checks for this case.
            TestCaseUserActionsController testCaseActions = new TestCaseUserActionsController(_project, _user);
            bool canExportTestCase = testCaseActions.CanExportTestCasesToExcel(testCase);
            // Usability for this specific case feeds the sync, bug tracker report and status
            // refresh flags.
            bool isBugTrackerUsable = IsBugTrackerUsable(_project.Context.Host.BugTrackerModule, testCase);
            bool canShowLinkedItems = testCaseActions.CanShowLinkedItems(testCase);
            // A test case without a parent unit has no siblings and cannot move, so both flags are
            // forced false before the position check.
            MoveCapabilities moveCapabilities = CreateMoveCapabilities(
                DBObjectBase.IsNullOrEmpty(testCase.TestUnit)
                    ? Enumerable.Empty<TestCase>()
                    : testCase.TestUnit.ChildTestCases.Cast<TestCase>(),
                testCase,
                !DBObjectBase.IsNullOrEmpty(testCase.TestUnit) && testCaseActions.CanMoveItemUp(testCase),
                !DBObjectBase.IsNullOrEmpty(testCase.TestUnit) && testCaseActions.CanMoveItemDown(testCase));

            // Many sections are built only when their project feature is on and the user may
            // export or write; disabled sections get empty lists rather than null so the view can
            // bind directly.
            TestLibraryDetailViewModel model = new TestLibraryDetailViewModel
            {
                ReusableTestStepsEnabled = _project.Settings.ReusableTestStepsEnabled,
                ReferenceBaselinesEnabled = _project.Settings.ReferenceBaselinesEnabled,
                ProjectName = _project.Name,
                ProjectUniqueId = _project.UniqueIDAsString,
                AreaTitle = _areaTitle,
                ItemId = testCase.ID,
                ItemKind = "case",
                GenerationReview = RequirementTestGenerationProvenance.Read(_project, _user, testCase),
                HasStandardOrigin = _project.Settings.ReferenceBaselinesEnabled
                    && SybeNix.Runtime.Code.BusinessLogic.StandardsImport.ProjectStandardImportService
                        .GetLocalOrigin(_project, _user, testCase.ID)
                        .HasOrigin,
                ExploratoryFindingOrigin = _project.Settings.ExploratoryTestingEnabled
                    ? new SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting.ExploratoryTestingService(_project, _user)
                        .GetFindingConversionOrigin(testCase.ID)
                    : null,
                TypeCaption = testCase.IsQuick
                    ? TestLibraryTreeViewModelHelper.GetQuickCaseCaption()
                    : TestLibraryTreeViewModelHelper.GetCaseCaption(),
                Title = testCase.Title ?? string.Empty,
                BasicsEditFingerprint = testCase.BasicsEditFingerprint,
                CurrentRevisionID = testCase.IsQuick
                    ? ""
                    : TestCaseVersionService.Head(_project, _user, testCase.ID),
                VisualPath = testCase.VisualPath,
                ParentPath = testCase.VisualParentPath,
                DescriptionHtml = testCase.DescriptionRaw,
                EffectiveDescriptionHtml = testCase.EffectiveInheritedDescription,
                CanEditBasics = canWrite,
                CanCopy = testCaseActions.CanCopyTestCase(testCase),
                CanCut = testCaseActions.CanCutTestCase(testCase),
                CanDelete = testCaseActions.CanDeleteTestCase(testCase),
                CanDuplicate = CanDuplicateCase(testCase),
                CanMoveUp = moveCapabilities.CanMoveUp,
                CanMoveDown = moveCapabilities.CanMoveDown,
                CanMoveFirst = moveCapabilities.CanMoveFirst,
                CanMoveLast = moveCapabilities.CanMoveLast,
                CanExport = canExportTestCase,
                CanSyncBugTrackerTestCases = isBugTrackerUsable &&
                                             testCaseActions.CanImportExport(testCase) &&
                                             testCaseActions.CanUpdateTestCasesFromBugTracker(testCase),
                CanCreateCoverageReport = canExportTestCase,
                CanCreateReviewReport = _project.Settings.ReviewSettings.EnableReview && canExportTestCase,
                CanCreateDependencyReport = _project.Settings.EnableTestCaseDependencies && canExportTestCase,
                CanCreateBugTrackerReport = isBugTrackerUsable && canExportTestCase,
                CanCreateRequirementLinkReport = _project.Settings.RequirementsEnabled && canExportTestCase && canShowLinkedItems,
                CanCreateAttachmentReport = canExportTestCase,
                HtmlTemplateReports = canExportTestCase
                    ? CreateHtmlTemplateReports("testcase")
                    : Array.Empty<TestLibraryHtmlTemplateReportViewModel>(),
                SelectedVariantHtmlTemplateReports = canExportTestCase && selectedVariant != null
                    ? CreateHtmlTemplateReports("testcasevariant")
                    : Array.Empty<TestLibraryHtmlTemplateReportViewModel>(),
                RuntimeReports = CreateRuntimeReports(
                    "TestCase",
                    testCase),
                LocalBridgeReportActions = CreateLocalBridgeReportActions(
                    "TestCase",
                    testCase),
                SelectedVariantRuntimeReports = selectedVariant != null
                    ? CreateRuntimeReports(
                        "TestCaseVariant",
                        selectedVariant)
                    : Array.Empty<ReportsRuntimeReportViewModel>(),
                SelectedVariantLocalBridgeReportActions = selectedVariant != null
                    ? CreateLocalBridgeReportActions(
                        "TestCaseVariant",
                        _project)
                    : Array.Empty<LocalBridgeReportActionViewModel>(),
                HasTestPlanReferences = _project.TestCaseManager.HasElementOrChildrenTestPlanReferences(testCase),
                CanDeleteTestPlanReferencedItems = _project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences,
                CanEditPermissions = CanEditPermissions(testCase),
                IsReviewEnabled = _project.Settings.ReviewSettings.EnableReview,
                AllowPermissionEntail = (testCase as IPermittableObject)?.AllowEntail == true,
                CanEditPrimaryVariant = !testCase.IsQuick && hasPrimaryVariant && canWrite,
                CanShowLinkedItems = canShowLinkedItems,
                CanLinkRequirementChapter = _project.Settings.RequirementsEnabled && canShowLinkedItems,
                CanStartReview = _project.Settings.ReviewSettings.EnableReview && canWrite && reviewable.ReviewState != ReviewItemState.PendingReview,
                CanPerformReview = CanPerformReview(reviewable),
                IsQuickTestCase = testCase.IsQuick,
                ShowDescriptionEditor = showDescriptionAndTags,
                ShowTagsEditor = showDescriptionAndTags,
                ReviewObjectTableName = reviewable.ReviewItemTableName,
                ReviewState = _project.Settings.ReviewSettings.EnableReview ? reviewable.UserReadableReviewItemEditState : string.Empty,
                ReviewMostRecentComment = _project.Settings.ReviewSettings.EnableReview
                    ? ReviewListViewModelHelper.CreatePlainTextComment(reviewable.ReviewMostRecentComment)
                    : string.Empty,
                HasReviewHistory = HasReviewHistory(reviewable),
                ReviewCommentMinCharacters = _project.Settings.ReviewSettings.ReviewCommentMinCharacters,
                CanEditReviewSettings = _project.Settings.ReviewSettings.EnableReview && canWrite,
                ReviewUserGroupId = reviewable.ReviewUserGroupID,
                ReviewEffectiveUserGroupName = _project.Settings.ReviewSettings.EnableReview
                    ? CreateReviewEffectiveUserGroupName(reviewable)
                    : string.Empty,
                ReviewUserGroupOptions = _project.Settings.ReviewSettings.EnableReview
                    ? CreateReviewUserGroupOptions()
                    : new List<TestLibrarySelectOptionViewModel>(),
                VariantOptions = CreateVariantOptions(variants),
                SelectedVariantId = selectedVariant?.ID ?? 0,
                SelectedVariantTitle = selectedVariant?.TitleIntelligent ?? string.Empty,
                SelectedVariantIsPrimary = selectedVariant?.IsPrimary ?? false,
                VariantInformationItems = CreateVariantInformationItems(selectedVariant),
                ShowCaseVariantManagement = _project.Settings.UseTestVariants,
                CanSetPrimaryVariant = _project.Settings.UseTestVariants && variants.Count > 1 && canWrite,
                CanApplyCaseVariantPreset = _project.Settings.UseTestVariants &&
                                            canWrite &&
                                            testVariantPresetOptions.Any(x => x.Value > 0),
                CanEditVariantDynamicAttributes = _project.Settings.UseTestVariants && canWrite,
                TestVariantPresetOptions = testVariantPresetOptions,
                ShowEstimatedDurationEditor = _project.Settings.UseTestingTimer &&
                                              _project.Settings.ShowTestCaseAdvancedFields,
                EstimatedDurationMinutes = (int)Math.Round(
                    testCase.EstimatedDuration.TotalMinutes,
                    MidpointRounding.AwayFromZero),
                Tags = testCase.Tags.GetUserReadable(),
                ShowDependenciesSection = _project.Settings.EnableTestCaseDependencies,
                ShowAdditionalColumns = _project.Settings.ShowAdditionalColumns,
                MaxDependencyCount = GetMaxDependencies(),
                Dependencies = CreateDependencyModels(testCase),
                CanRefreshBugTrackerStatus = isBugTrackerUsable && testCaseActions.CanUpdateTestCasesFromBugTracker(testCase),
                CanCreateBugTrackerItem = canCreateBugTrackerItem,
                CanUpdateBugTrackerItems = canWrite &&
                                           IsBugTrackerUsable(_project.Context.Host.BugTrackerModule, testCase),
                BugTrackerEntryFields = canCreateBugTrackerItem
                    ? CreateBugTrackerEntryFieldModels(testCase)
                    : new List<BugTrackerItemViewModel>(),
                BugTrackerItems = bugTrackerItems,
                ShowExternalToolSection = _project.Settings.EnableExternalToolCallingDuringTestRuns && !testCase.IsQuick,
                ExternalToolCannedOptions = CreateExternalToolCannedOptions(),
                ExternalToolCannedToolId = externalToolCall?.CannedExternalToolCallID ?? 0,
                ExternalToolStartupCode = externalToolCall?.StartupCode ?? string.Empty,
                ExternalToolScriptIsCancellable = externalToolCall?.ScriptIsCancellable ?? false,
                ExternalToolKillExternalProgramOnCancel = externalToolCall?.KillExternalProgramOnCancel ?? false,
                VariantCountCaption = _project.Settings.UseTestVariants
                    ? testCase.Variants.Count.ToString(CultureInfo.CurrentUICulture)
                    : string.Empty,
                PrimaryVariantTitle = selectedVariant?.TitleIntelligent ?? string.Empty,
                HasManagedTestSteps = selectedVariant?.HasManagedTestSteps ?? false,
                HasManagedExpectedResults = selectedVariant?.HasManagedExpectedResults ?? false,
                PrerequisitesHtml = _project.Settings.TextEditorMode != TextEditorMode.HtmlCode
                    ? selectedVariant?.EffectivePrerequisitesDescription ?? string.Empty
                    : selectedVariant?.EffectivePrerequisitesDescriptionRaw ?? string.Empty,
                TestStepsHtml = _project.Settings.TextEditorMode != TextEditorMode.HtmlCode
                    ? selectedVariant?.EffectiveTestStepsDescription ?? string.Empty
                    : selectedVariant?.EffectiveTestStepsDescriptionRaw ?? string.Empty,
                ExpectedResultsHtml = _project.Settings.TextEditorMode != TextEditorMode.HtmlCode
                    ? selectedVariant?.EffectiveExpectedResultsDescription ?? string.Empty
                    : selectedVariant?.EffectiveExpectedResultsDescriptionRaw ?? string.Empty,
                TextModules = testCase.IsQuick || !canWrite
                    ? Array.Empty<ViewModels.TestRun.HtmlEditorTextModuleViewModel>()
                    : CreateTestCaseTextModules(),
                GeneralTextModules = canWrite
                    ? CreateGeneralTextModules()
                    : Array.Empty<ViewModels.TestRun.HtmlEditorTextModuleViewModel>(),
                DynamicAttributeTextModules = canWrite
                    ? CreateGeneralTextModules()
                    : Array.Empty<ViewModels.TestRun.HtmlEditorTextModuleViewModel>(),
                ShowPrerequisitesEditor = _project.Settings.ShowTestCasePrerequisitesInputBox,
                ShowTestStepsEditor = _project.Settings.ShowTestCaseStepsInputBox,
                ShowExpectedResultsEditor = _project.Settings.ShowTestCaseExpectedResultsInputBox,
                DynamicAttributes = AttributeViewModelHelper.CreatePromotedAttributes(_project, testCase),
                ObjectAttributes = CreateObjectAttributeModels(testCase),
                AvailableObjectAttributeStyleFields = CreateAvailableObjectAttributeStyleFieldModels(testCase, true),
                HasObjectAttributesSection = HasObjectAttributesSection(),
                VariantDynamicAttributes = _project.Settings.UseTestVariants && selectedVariant != null
                    ? AttributeViewModelHelper.CreatePromotedAttributes(_project, selectedVariant)
                    : new List<ViewModels.Attribute.AttributeViewModel>(),
                Permissions = CreatePermissionModels(testCase),
                PermissionUserGroupOptions = CreateUserGroupOptions(),
                InformationItems = CreateInformationItems(testCase),
                AllowAttachmentLinking = _project.Settings.AllowAttachmentLinking,
                Attachments = CreateAttachmentModels(testCase.Attachments)
            };

            // The quick row grid needs a style and a primary variant; without both the quick
            // fields stay unset.
            if(testCase.IsQuick && testCase.QuickStyle != null && hasPrimaryVariant)
            {
                // Runs only for quick cases that have a style and a primary variant; the quick
                // fields of other cases stay at their defaults.
                model.QuickStyle = QuickStyleViewModelHelper.ToViewModel(testCase.QuickStyle);
                // Rows are built from the selected variant, which differs from the primary one
                // when an existing variant ID was requested.
                model.QuickRowsDataAsDictionary = TestLibraryQuickRowsViewModelHelper.CreateRows(testCase, selectedVariant);
                model.CanEditQuickRows = canWrite;
            }

            // Editor heights and bug tracker configuration are applied after the model is built
            // because they write onto the finished model.
            TestLibraryEditorHeightPreferences.Apply(_project, _user, model);
            // The test case is passed as the settings object, and canWrite decides whether its bug
            // tracker configuration can be edited.
            PopulateBugTrackerConfiguration(model, testCase, canWrite);

            return model;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestLibraryDetailViewModelHelper"/> class.
        /// </summary>
        public TestLibraryDetailViewModelHelper(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            // The constructor does all setup. The tree controller and the terminology lookup below
            // use the project at once, so both arguments must be ready when the helper is created.
            _project = project;
            _user = user;
            // One tree controller serves all calls on this helper instance.
            _caseTreeController = new TestCaseTreeController(_project, _user);
            // Resolved once per helper and copied into every model it builds.
            _areaTitle = ProjectTerminology.Create(_project).TestLibrary;
        }

        /// <summary>
        /// Creates the test unit model.
        /// </summary>
        public TestLibraryDetailViewModel CreateUnitModel(TestUnit unit)
        {
            // Two interface views of the same unit: one for attributes and permission entail, one
            // for the quick style defaults. Assigning without a cast means TestUnit implements
            // both.
            IAttributeAware attributeAware = unit;
            IQuickStyleDefaultAware quickStyleAware = unit;
            TestUnitUserActionsController unitActions = new TestUnitUserActionsController(_project, _user);
            // For units, this import/export right also gates the reports, export, Excel and
            // project import, and bug tracker sync.
            bool canExportTestUnit = unitActions.CanImportExport(unit);
            // No scope element is passed, so for units usability depends only on the module and
            // the project-level provider.
            bool isBugTrackerUsable = IsBugTrackerUsable(_project.Context.Host.BugTrackerModule);
            // Root units have no parent, so their siblings are the project's root test units.
            MoveCapabilities moveCapabilities = CreateMoveCapabilities(
                DBObjectBase.IsNullOrEmpty(unit.Parent)
                    ? _project.TestUnitManager.GetRootTestUnits().Cast<TestUnit>()
                    : unit.Parent.ChildTestUnits.Cast<TestUnit>(),
                unit,
                unitActions.CanMoveItemUp(unit),
                unitActions.CanMoveItemDown(unit));
            // A null value means the unit sets no style itself. DefaultAttributeStyleId then
            // becomes 0, matching the inherit option of the style list.
            AttributeStyle ownAttributeStyle = attributeAware.DefaultAttributeStyleForChildElements;
            // When the unit sets no style of its own, the project default for child elements is
            // shown as the effective style.
            AttributeStyle effectiveAttributeStyle = ownAttributeStyle ??
                                                     _project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.ChildElements);

            // Unlike the case model, this one sets no variant, dependency, external tool, bug item
            // or quick-row fields. What it adds are the add, paste and import rights and the
            // inheritable defaults for variant preset, quick style and attribute style, each with
            // its effective value.
            TestLibraryDetailViewModel model = new TestLibraryDetailViewModel
            {
                ReusableTestStepsEnabled = _project.Settings.ReusableTestStepsEnabled,
                ReferenceBaselinesEnabled = _project.Settings.ReferenceBaselinesEnabled,
                ProjectName = _project.Name,
                ProjectUniqueId = _project.UniqueIDAsString,
                AreaTitle = _areaTitle,
                ItemId = unit.ID,
                ItemKind = "unit",
                TypeCaption = TestLibraryTreeViewModelHelper.GetUnitCaption(),
                Title = unit.Title ?? string.Empty,
                IsArchive = unit.IsArchive,
                BasicsEditFingerprint = unit.BasicsEditFingerprint,
                VisualPath = unit.VisualPath,
                ParentPath = unit.VisualParentPath,
                DescriptionHtml = unit.DescriptionRaw,
                EffectiveDescriptionHtml = unit.EffectiveInheritedDescription,
                CanEditBasics = CanWrite(unit),
                CanCopy = unitActions.CanCopyTestUnit(unit),
                CanCut = unitActions.CanCutTestUnit(unit),
                CanDelete = unitActions.CanDeleteTestUnit(unit),
                CanDuplicate = CanDuplicateUnit(unit),
                CanMoveUp = moveCapabilities.CanMoveUp,
                CanMoveDown = moveCapabilities.CanMoveDown,
                CanMoveFirst = moveCapabilities.CanMoveFirst,
                CanMoveLast = moveCapabilities.CanMoveLast,
                CanPasteTestCaseInto = unitActions.CanPasteToTestUnit(unit),
                CanPasteTestUnitInto = unitActions.CanPasteToTestUnit(unit),
                CanAddTestUnit = unitActions.CanAddTestUnit(unit),
                CanAddTestCase = unitActions.CanAddTestCase(unit),
                CanAddQuickTestCase = unitActions.CanAddQuickTestCase(unit),
                CanCreateTestCasesFromRequirements = _project.Settings.RequirementsEnabled &&
                                                     unitActions.CanAddTestCase(unit),
                CanImportExcel = canExportTestUnit && unitActions.CanAddTestCase(unit),
                CanImportFromProject = canExportTestUnit && (unitActions.CanAddTestUnit(unit) || unitActions.CanAddTestCase(unit)),
                CanImportFromBugTracker = isBugTrackerUsable &&
                                          unitActions.CanAddTestCase(unit) &&
                                          unitActions.CanImportTestCasesFromBugTracker(unit),
                CanExport = canExportTestUnit,
                CanSyncBugTrackerTestCases = isBugTrackerUsable &&
                                             canExportTestUnit &&
                                             unitActions.CanUpdateTestCasesFromBugTracker(unit),
                CanCreateCoverageReport = canExportTestUnit,
                CanCreateReviewReport = _project.Settings.ReviewSettings.EnableReview && canExportTestUnit,
                CanCreateDependencyReport = _project.Settings.EnableTestCaseDependencies && canExportTestUnit,
                CanCreateBugTrackerReport = isBugTrackerUsable && canExportTestUnit,
                CanCreateRequirementLinkReport = _project.Settings.RequirementsEnabled && canExportTestUnit,
                CanCreateAttachmentReport = canExportTestUnit,
                HtmlTemplateReports = canExportTestUnit
                    ? CreateHtmlTemplateReports("testunit")
                    : Array.Empty<TestLibraryHtmlTemplateReportViewModel>(),
                RuntimeReports = CreateRuntimeReports(
                    "TestUnit",
                    unit),
                LocalBridgeReportActions = CreateLocalBridgeReportActions(
                    "TestUnit",
                    unit),
                HasTestPlanReferences = _project.TestUnitManager.HasElementOrChildrenTestPlanReferences(unit),
                CanDeleteTestPlanReferencedItems = _project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences,
                CanEditPermissions = CanEditPermissions(unit),
                IsReviewEnabled = _project.Settings.ReviewSettings.EnableReview,
                AllowPermissionEntail = (attributeAware as IPermittableObject)?.AllowEntail == true,
                VariantCountCaption = string.Empty,
                GeneralTextModules = CanWrite(unit)
                    ? CreateGeneralTextModules()
                    : Array.Empty<ViewModels.TestRun.HtmlEditorTextModuleViewModel>(),
                DynamicAttributes = AttributeViewModelHelper.CreatePromotedAttributes(_project, attributeAware),
                ObjectAttributes = CreateObjectAttributeModels(attributeAware),
                AvailableObjectAttributeStyleFields = CreateAvailableObjectAttributeStyleFieldModels(attributeAware, false),
                HasObjectAttributesSection = HasObjectAttributesSection(),
                DynamicAttributeTextModules = CanWrite(unit)
                    ? CreateGeneralTextModules()
                    : Array.Empty<ViewModels.TestRun.HtmlEditorTextModuleViewModel>(),
                Permissions = CreatePermissionModels(unit),
                PermissionUserGroupOptions = CreateUserGroupOptions(),
                InformationItems = CreateInformationItems(unit),
                ShowTestVariantPresetDefaults = _project.Settings.UseTestVariants,
                TestVariantPresetOptions = CreateTestVariantPresetOptions(),
                DefaultTestVariantPresetId = unit.DefaultTestVariantPreset?.ID ?? 0,
                EffectiveDefaultTestVariantPresetId = unit.EffectiveDefaultTestVariantPreset?.ID ?? 0,
                EntailDefaultTestVariantPreset = unit.EntailDefaultTestVariantPreset,
                EffectiveDefaultTestVariantPresetName = unit.EffectiveDefaultTestVariantPreset?.Name ?? string.Empty,
                ShowQuickStyleDefaults = _project.Settings.SettingsQuickStyles.AllowQuickTestCases,
                QuickStyleOptions = CreateQuickStyleOptions(),
                DefaultQuickStyleId = quickStyleAware.DefaultQuickStyleForNewTestCases?.ID ?? 0,
                EffectiveDefaultQuickStyleName = quickStyleAware.EffectiveDefaultQuickStyleForNewTestCases?.Name ?? string.Empty,
                ShowAttributeStyleDefaults = _project.Settings.SettingsAttributeStyles.AttributesEnabled,
                AttributeStyleOptions = CreateAttributeStyleOptions(),
                DefaultAttributeStyleId = ownAttributeStyle?.ID ?? 0,
                EffectiveDefaultAttributeStyleName = effectiveAttributeStyle?.Name ?? string.Empty
            };

            // Same finishing order as for test cases: editor heights first, then the bug tracker
            // section.
            TestLibraryEditorHeightPreferences.Apply(_project, _user, model);
            // Write rights on the unit decide whether its bug tracker configuration section is
            // editable.
            PopulateBugTrackerConfiguration(model, unit, CanWrite(unit));
            return model;
        }

        /// <summary>
        /// Creates the dependency models for a test case
        /// </summary>
        public List<TestLibraryDependencyViewModel> CreateDependencyModels(TestCase testCase)
        {
            // Dependencies whose target is missing or not visible to the user are left out, so the
            // list never exposes hidden test cases.
            return _project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(testCase)
                .Select(x => new { Dependency = x, x.DependsOnTestCase })
                .Where(x => x.DependsOnTestCase != null && _caseTreeController.CanViewTestCase(x.DependsOnTestCase))
                .Select(x => new TestLibraryDependencyViewModel
                {
                    DependencyId = x.Dependency.ID,
                    Rule = (int)x.Dependency.Rule,
                    RuleText = TestPrerequisiteEvaluator.GetRuleDisplayName(x.Dependency.Rule),
                    TestCaseId = x.DependsOnTestCase.ID,
                    Title = x.DependsOnTestCase.TitleIntelligent ?? string.Empty,
                    Path = x.DependsOnTestCase.VisualParentPath ?? string.Empty,
                    DateModifiedText = x.DependsOnTestCase.DateModified.ToString("g", CultureInfo.CurrentUICulture)
                })
                .ToList();
        }

        /// <summary>
        /// Reads the limit from application settings on every call. NumberStyles.Integer accepts
        /// surrounding whitespace and a sign. A value of " 25 " therefore gives 25, while "-3"
        /// parses but fails the positive check and gives 10.
        /// </summary>
        private static int GetMaxDependencies()
        {
            // A missing, non-numeric, zero or negative "MaxDependencies" setting falls back to 10.
            string configuredValue = FlexibleConfigurationManager.AppSettings["MaxDependencies"];
            if(!int.TryParse(configuredValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out int maxDependencies) ||
               maxDependencies <= 0)
            {
                return 10;
            }

            return maxDependencies;
        }

        /// <summary>
        /// The kinds used in this helper are "testcase", "testcasevariant" and "testunit". The
        /// result is materialized as an array, so the model holds no deferred query.
        /// </summary>
        private IReadOnlyList<TestLibraryHtmlTemplateReportViewModel> CreateHtmlTemplateReports(string reportKind)
        {
            // The report kind is passed twice, serving as two separate arguments of the file
            // lookup.
            return HtmlTemplateReportFileProvider.GetFiles(_project, reportKind, reportKind)
                .Select(report => new TestLibraryHtmlTemplateReportViewModel
                {
                    TemplateFileName = report.TemplateFileName,
                    Title = report.Title
                })
                .ToArray();
        }

        /// <summary>
        /// Creates the informationItems items for the currently selected variant.
        /// </summary>
        public List<TestLibraryInformationItemViewModel> CreateVariantInformationItems(
            TestCaseVariant variant)
        {
            // A null or empty variant returns an empty list, so AddToPropertyGrid is never called
            // on it.
            return DBObjectBase.IsNullOrEmpty(variant)
                ? new List<TestLibraryInformationItemViewModel>()
                : CreateInformationItems(variant);
        }

        /// <summary>
        /// Fills a fresh property table through the provider, then pairs each property spec with
        /// its value, looked up by name in the table's value dictionary.
        /// </summary>
        private List<TestLibraryInformationItemViewModel> CreateInformationItems(
            SybeNix.Runtime.Code.BusinessLogic.IPropertyGridInformationProvider infoProvider)
        {
            // Users who hide information tab pages get an empty list, so the property grid is
            // never built for them.
            if(!_user.ProjectSettings.ShowInformationTabPages)
            {
                return new List<TestLibraryInformationItemViewModel>();
            }

            ExtendedPropertyTable table = new ExtendedPropertyTable();
            infoProvider.AddToPropertyGrid(table);
            // Properties without a name are skipped because the name is the key for looking up the
            // value.
            return ((IEnumerable)table.Properties).Cast<PropertySpec>()
                .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                .Select(x =>
                {
                    // The fallback to empty is defensive, since blank names were already filtered.
                    // When no value is stored under the key, TryGetValue leaves it null, and
                    // FormatInformationValue turns that into empty text.
                    string key = x.Name ?? string.Empty;
                    table.PropValues.TryGetValue(key, out object value);
                    // Properties with a blank category are grouped under the standard resource
                    // caption. The final filter repeats the name check on the finished Key.
                    return new TestLibraryInformationItemViewModel
                    {
                        Group = string.IsNullOrWhiteSpace(x.Category)
                            ? WebUiRes.UiStandard_9B297F1A
                            : x.Category ?? string.Empty,
                        Key = key,
                        Value = FormatInformationValue(value),
                        ToolTip = x.Description ?? string.Empty
                    };
                })
                .Where(x => !string.IsNullOrWhiteSpace(x.Key))
                .ToList();
        }

        /// <summary>
        /// Formats a property value in the UI culture. Null gives empty text. DateTime.MinValue and
        /// MaxValue also give empty text, and other dates use the short "g" pattern. Numbers and
        /// other IFormattable values use the UI culture; anything else uses ToString.
        /// </summary>
        private static string FormatInformationValue(object value)
        {
            if(value == null)
            {
                return string.Empty;
            }

            // The order of the arms matters. DateTime implements IFormattable, so if the
            // IFormattable arm came first, boundary dates would be printed instead of blanked.
            return value switch
            {
                DateTime dateTime when dateTime > DateTime.MinValue && dateTime < DateTime.MaxValue =>
                    dateTime.ToString("g", CultureInfo.CurrentUICulture),
                DateTime => string.Empty,
                IFormattable formattable => formattable.ToString(null, CultureInfo.CurrentUICulture) ?? string.Empty,
                _ => value.ToString() ?? string.Empty
            };
        }

        /// <summary>
        /// The object attribute section requires both attributes and attribute tabs to be enabled
        /// in the project.
        /// </summary>
        private bool HasObjectAttributesSection()
        {
            return _project.Settings.SettingsAttributeStyles.AttributesEnabled &&
                   _project.Settings.SettingsAttributeStyles.AttributeTabsEnabled;
        }

        /// <summary>
        /// Uses the cumulated effective attributes, so inherited attributes appear next to direct
        /// ones. Each is marked through ToObjectAttributeModel. The method is internal and static,
        /// needing only the attribute-aware object.
        /// </summary>
        internal static List<TestLibraryObjectAttributeViewModel> CreateObjectAttributeModels(IAttributeAware attributeAware)
        {
            // Sorted by category, then name in the current culture, then ID so equal names keep a
            // fixed order.
            return attributeAware.CumulatedEffectiveAttributes.Cast<Attribute>()
                .OrderBy(attribute => attribute.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(attribute => attribute.Name, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(attribute => attribute.ID)
                .Select(attribute => ToObjectAttributeModel(attributeAware, attribute))
                .ToList();
        }

        /// <summary>
        /// ClientKey and Id both take the attribute ID. The source caption uses the same direct and
        /// inherited resource strings as the permission rows.
        /// </summary>
        private static TestLibraryObjectAttributeViewModel ToObjectAttributeModel(IAttributeAware attributeAware, Attribute attribute)
        {
            bool isDirect = IsDirectObjectAttribute(attributeAware, attribute);
            return new TestLibraryObjectAttributeViewModel
            {
                ProvenanceDescription = AttributeProvenanceViewHelper.Describe(attributeAware, attribute),
                ClientKey = attribute.ID,
                Id = attribute.ID,
                AttributeStyleFieldId = (int)attribute.AttributeStyleFieldID,
                CategoryName = attribute.UICategoryName,
                Name = attribute.Name ?? string.Empty,
                Value = attribute.Value ?? string.Empty,
                ValueFormatted = attribute.ValueFormatted,
                Entail = attribute.Entail,
                IsDirect = isDirect,
                SourceCaption = isDirect ? WebUiRes.UiDirect_7FD39342 : WebUiRes.UiInherited_D4104297
            };
        }

        /// <summary>
        /// Lists the style fields that can still be added as new attributes. The fields come from
        /// the effective default attribute style of this element; no style, or a style without
        /// fields, gives an empty list. Test cases pass true here and test units pass false.
        /// </summary>
        internal static List<TestLibraryObjectAttributeStyleFieldViewModel> CreateAvailableObjectAttributeStyleFieldModels(
            IAttributeAware attributeAware,
            bool formSupportsPromotedAttributes)
        {
            AttributeStyle attributeStyle = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
            AttributeStyleFieldCollection fields = attributeStyle?.Fields;
            if(fields == null || fields.Count <= 0)
            {
                return new List<TestLibraryObjectAttributeStyleFieldViewModel>();
            }

            return fields.Cast<AttributeStyleField>()
                .Where(field => IsObjectAttributeStyleFieldAvailable(attributeAware, field, formSupportsPromotedAttributes))
                .Select(field => new TestLibraryObjectAttributeStyleFieldViewModel
                {
                    Id = field.ID,
                    Caption = CreateObjectAttributeStyleFieldCaption(field),
                    Name = CreateObjectAttributeName(field),
                    DefaultValue = field.FieldInfo.DefaultValueExpanded ?? string.Empty,
                    AllowMultipleInstances = field.FieldInfo.AllowMultipleInstances
                })
                .ToList();
        }

        /// <summary>
        /// Example: a single-instance field 12 on an element that inherits an attribute for field
        /// 12 is not offered. A multiple-instance field is offered regardless, unless it is
        /// promoted and the form shows promoted fields.
        /// </summary>
        internal static bool IsObjectAttributeStyleFieldAvailable(
            IAttributeAware attributeAware,
            AttributeStyleField field,
            bool formSupportsPromotedAttributes)
        {
            // On forms that already show promoted attributes as their own fields, those fields are
            // not offered again here.
            if(formSupportsPromotedAttributes && field.FieldInfo.IsPromoted)
            {
                return false;
            }

            // A field that allows several instances is always available; otherwise it is offered
            // only while no effective attribute uses it yet.
            if(field.FieldInfo.AllowMultipleInstances)
            {
                return true;
            }

            // Inherited attributes count too, so a single-instance field filled by a parent is not
            // offered again.
            return !attributeAware.CumulatedEffectiveAttributes.Cast<Attribute>()
                .Any(attribute => attribute.AttributeStyleFieldID == field.ID);
        }

        /// <summary>
        /// A null attribute returns false. Example: an attribute with object ID 7 counts as
        /// inherited on a different kind of object that also has ID 7, because the types differ.
        /// </summary>
        internal static bool IsDirectObjectAttribute(IAttributeAware attributeAware, Attribute attribute)
        {
            // An attribute is direct only when it belongs to this exact object; the type is
            // compared case-sensitively.
            return attribute != null &&
                   attribute.ObjectID == attributeAware.ID &&
                   string.Equals(attribute.ObjectType, attributeAware.Type, StringComparison.Ordinal);
        }

        /// <summary>
        /// The attribute name comes from the field's promotion label, passed through
        /// CheckRemoveColon.
        /// </summary>
        private static string CreateObjectAttributeName(AttributeStyleField field)
        {
            return SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos.AttributeStyleFieldTypeInfoBase.CheckRemoveColon(
                field.FieldInfo.PromotionTextLabelIntelli);
        }

        private static string CreateObjectAttributeStyleFieldCaption(AttributeStyleField field)
        {
            string fieldName = field.Name ?? string.Empty;
            // Only the style name is trimmed. The equality check ignores case in the current
            // culture, so style "level" with field "Level" gives just "Level".
            string styleName = field.AttributeStyle?.Name?.Trim() ?? string.Empty;
            // The style name is prefixed only when it differs from the field name, e.g. style
            // "Safety", field "Level" gives "Safety - Level".
            return string.IsNullOrWhiteSpace(styleName) ||
                   string.Equals(fieldName, styleName, StringComparison.CurrentCultureIgnoreCase)
                ? fieldName
                : styleName + " - " + fieldName;
        }

        private List<TestLibrarySelectOptionViewModel> CreateTestVariantPresetOptions()
        {
            // The option with value 0 means inherit the default; real entries use their database
            // IDs.
            List<TestLibrarySelectOptionViewModel> options = new List<TestLibrarySelectOptionViewModel>
            {
                CreateInheritOption()
            };

            // Presets are ordered by name with the default string comparer, after the inherit
            // entry; a null name shows as empty text.
            options.AddRange(_project.TestVariantManager.GetAllTestVariantPresets()
                .OrderBy(x => x.Name)
                .Select(x => new TestLibrarySelectOptionViewModel
                {
                    Value = x.ID,
                    Text = x.Name ?? string.Empty
                }));
            return options;
        }

        /// <summary>
        /// Same layout as the preset list: the inherit entry at 0, then all quick styles by name. A
        /// unit without its own quick style reports 0, which selects the inherit entry.
        /// </summary>
        private List<TestLibrarySelectOptionViewModel> CreateQuickStyleOptions()
        {
            List<TestLibrarySelectOptionViewModel> options = new List<TestLibrarySelectOptionViewModel>
            {
                CreateInheritOption()
            };

            options.AddRange(_project.QuickManager.GetAllQuickStyles()
                .OrderBy(x => x.Name)
                .Select(x => new TestLibrarySelectOptionViewModel
                {
                    Value = x.ID,
                    Text = x.Name ?? string.Empty
                }));
            return options;
        }

        /// <summary>
        /// Same layout again for attribute styles. The 0 entry matches DefaultAttributeStyleId when
        /// the unit sets no style of its own.
        /// </summary>
        private List<TestLibrarySelectOptionViewModel> CreateAttributeStyleOptions()
        {
            List<TestLibrarySelectOptionViewModel> options = new List<TestLibrarySelectOptionViewModel>
            {
                CreateInheritOption()
            };

            options.AddRange(_project.AttributeManager.GetAllAttributeStyles()
                .OrderBy(x => x.Name)
                .Select(x => new TestLibrarySelectOptionViewModel
                {
                    Value = x.ID,
                    Text = x.Name ?? string.Empty
                }));
            return options;
        }

        /// <summary>
        /// Text snippets for the case editors. During conversion, each module's HTML has its
        /// placeholders expanded through the project settings.
        /// </summary>
        private IReadOnlyList<ViewModels.TestRun.HtmlEditorTextModuleViewModel> CreateTestCaseTextModules()
        {
            var controller = new HtmlEditorTextModuleController(_project);
            SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.HtmlEditorTextModuleCollection textModules = controller.GetHtmlEditorTextModulesByCategory(
                SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.TextModuleCategory.TestCasePlusGeneral);
            // When there are no test case text modules, the general ones are offered instead.
            if(textModules.Count <= 0)
            {
                textModules = controller.GetHtmlEditorTextModulesByCategory(
                    SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.TextModuleCategory.General);
            }

            return HtmlEditorTextModuleViewModelHelper.ToTextModuleViewModels(
                textModules,
                html => _project.Settings.ExpandTinyPlaceholders(html));
        }

        /// <summary>
        /// General-category snippets only, with the same placeholder expansion. They are used for
        /// unit editors and for the dynamic attribute editors of both node kinds.
        /// </summary>
        private IReadOnlyList<ViewModels.TestRun.HtmlEditorTextModuleViewModel> CreateGeneralTextModules()
        {
            var controller = new HtmlEditorTextModuleController(_project);
            SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.HtmlEditorTextModuleCollection textModules = controller.GetHtmlEditorTextModulesByCategory(
                SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.TextModuleCategory.General);
            return HtmlEditorTextModuleViewModelHelper.ToTextModuleViewModels(
                textModules,
                html => _project.Settings.ExpandTinyPlaceholders(html));
        }

        /// <summary>
        /// Options for canned external tool calls. Besides its name, each option carries the canned
        /// call's startup code and both cancel flags.
        /// </summary>
        private List<TestLibraryExternalToolCannedOptionViewModel> CreateExternalToolCannedOptions()
        {
            List<TestLibraryExternalToolCannedOptionViewModel> options = new List<TestLibraryExternalToolCannedOptionViewModel>
            {
                new TestLibraryExternalToolCannedOptionViewModel
                {
                    // ID 0 stands for no template, matching the 0 used when a test case has no
                    // canned tool call.
                    Id = 0,
                    Name = WebUiRes.UiNoTemplate_4B8EEF6E
                }
            };

            options.AddRange(new ExternalToolCallManager(_project).GetAllCannedExternalToolCalls()
                .OrderBy(x => x.Name)
                .Select(x => new TestLibraryExternalToolCannedOptionViewModel
                {
                    Id = x.ID,
                    Name = x.Name ?? string.Empty,
                    StartupCode = x.StartupCode ?? string.Empty,
                    ScriptIsCancellable = x.ScriptIsCancellable,
                    KillExternalProgramOnCancel = x.KillExternalProgramOnCancel
                }));
            return options;
        }

        /// <summary>
        /// Keeps the input order; CreateCaseModel passes the already sorted variant list. A variant
        /// with a blank title is labelled with the primary-variant resource text.
        /// </summary>
        private static List<TestLibrarySelectOptionViewModel> CreateVariantOptions(IEnumerable<TestCaseVariant> variants)
        {
            return variants.Select(x => new TestLibrarySelectOptionViewModel
                {
                    Value = x.ID,
                    Text = string.IsNullOrWhiteSpace(x.TitleIntelligent)
                        ? WebUiRes.UiPrimaryVariant_03B49377
                        : x.TitleIntelligent
                })
                .ToList();
        }

        /// <summary>
        /// Shared first entry of the preset, quick style and attribute style lists. Value 0 lines
        /// up with the 0 reported for a node without its own default.
        /// </summary>
        private static TestLibrarySelectOptionViewModel CreateInheritOption()
        {
            return new TestLibrarySelectOptionViewModel
            {
                Value = 0,
                Text = WebUiRes.UiInheritDefault_B9677D94
            };
        }

        /// <summary>
        /// Example: with user management enabled, a user who is neither administrator nor editor
        /// and has no Modify permission on the item gets false. With user management disabled,
        /// everyone gets true.
        /// </summary>
        private bool CanWrite(DBObjectBase item)
        {
            // Write access is granted when user management is off, for administrators and editors,
            // or through an explicit modify permission on the object.
            return _project.Settings.IsUserManagementDisabled ||
                   _user.HasRole(UserRole.Administrator, UserRole.Editor) ||
                   _project.ObjectPermissionManager.HasUserPermissionOnObject(
                       _user,
                       item,
                       AllowedObjectPermissions.Modify);
        }

        /// <summary>
        /// A new PermissionUserActionsController is created on every call; the result is not
        /// cached.
        /// </summary>
        private bool CanEditPermissions(IPermittableObject item)
        {
            return new PermissionUserActionsController(_project, _user).CanEditPermissions(item);
        }

        /// <summary>
        /// Creates the permission models.
        /// </summary>
        public List<TestLibraryPermissionViewModel> CreatePermissionModels(IPermittableObject item)
        {
            bool canEditPermissions = CanEditPermissions(item);
            // A null permission collection is treated as empty. Rows are sorted by group category,
            // then group name.
            ObjectPermissionCollection permissions = item.CumulatedEffectivePermissions ?? new ObjectPermissionCollection();
            return permissions.OrderBy(x => x.UserGroupUICategoryName)
                .ThenBy(x => x.UserGroupName)
                .Select(x => CreatePermissionModel(item, x, canEditPermissions))
                .ToList();
        }

        private static TestLibraryPermissionViewModel CreatePermissionModel(
            IPermittableObject item,
            ObjectPermission permission,
            bool canEditPermissions)
        {
            // Permission types compare case-insensitively here, unlike attribute types; only
            // direct permissions can be deleted, while inherited ones stay editable through their
            // source.
            bool isDirect = permission.ObjectID == item.ID &&
                            string.Equals(permission.ObjectType, item.Type, StringComparison.OrdinalIgnoreCase);
            return new TestLibraryPermissionViewModel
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
                CanEdit = canEditPermissions,
                CanDelete = canEditPermissions && isDirect
            };
        }

        /// <summary>
        /// Labels read "category / name" when the group has a category, for example a group
        /// "Testers" in category "QA" gives "QA / Testers"; otherwise just the name.
        /// </summary>
        private List<TestLibrarySelectOptionViewModel> CreateUserGroupOptions()
        {
            return _project.UserManager.GetAllUserGroups()
                .OrderBy(x => x.UICategoryName)
                .ThenBy(x => x.Name)
                .Select(x => new TestLibrarySelectOptionViewModel
                {
                    Value = x.ID,
                    Text = !string.IsNullOrWhiteSpace(x.UICategoryName)
                        ? x.UICategoryName + " / " + x.Name
                        : x.Name ?? string.Empty
                })
                .ToList();
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so the user's review queue is queried only when
        /// review is on and the item is pending.
        /// </summary>
        private bool CanPerformReview(IReviewable reviewable)
        {
            // Review can be performed only on pending items that appear in this user's review
            // queue for the same table.
            return _project.Settings.ReviewSettings.EnableReview &&
                   reviewable.ReviewState == ReviewItemState.PendingReview &&
                   _project.ReviewManager.GetItemsToReviewForUser(_user, reviewable.ReviewItemTableName)
                       .Any(x => x.ReviewItemID == reviewable.ReviewItemID &&
                                 string.Equals(x.ReviewItemTableName, reviewable.ReviewItemTableName,
                                     StringComparison.Ordinal));
        }

        /// <summary>
        /// The 0 entry comes first, followed by the same category-and-name list that
        /// CreatePermissionModels' group options use.
        /// </summary>
        private List<TestLibrarySelectOptionViewModel> CreateReviewUserGroupOptions()
        {
            List<TestLibrarySelectOptionViewModel> options = new List<TestLibrarySelectOptionViewModel>
            {
                new TestLibrarySelectOptionViewModel
                {
                    // Value 0 selects the project default review group, whose name is shown in the
                    // option text when configured.
                    Value = 0,
                    Text = CreateReviewDefaultUserGroupOptionText()
                }
            };

            options.AddRange(_project.UserManager.GetAllUserGroups()
                .OrderBy(x => x.UICategoryName)
                .ThenBy(x => x.Name)
                .Select(x => new TestLibrarySelectOptionViewModel
                {
                    Value = x.ID,
                    Text = !string.IsNullOrWhiteSpace(x.UICategoryName)
                        ? x.UICategoryName + " / " + x.Name
                        : x.Name ?? string.Empty
                }));
            return options;
        }

        /// <summary>
        /// With review disabled, the review items are not queried at all.
        /// </summary>
        private bool HasReviewHistory(IReviewable reviewable)
        {
            return _project.Settings.ReviewSettings.EnableReview &&
                   _project.ReviewManager.GetReviewItems(reviewable).Count > 0;
        }

        /// <summary>
        /// A default group that resolves to a name is formatted into the resource pattern. A
        /// missing setting, or an ID with no matching group, gives the not-configured text.
        /// </summary>
        private string CreateReviewDefaultUserGroupOptionText()
        {
            string defaultUserGroupName = GetReviewUserGroupName(GetDefaultReviewUserGroupId(_project));
            return !string.IsNullOrWhiteSpace(defaultUserGroupName)
                ? string.Format(
                    CultureInfo.CurrentUICulture,
                    WebUiRes.UiProjectDefault0_C27A6120,
                    defaultUserGroupName)
                : WebUiRes.UiProjectDefaultNotConfigured_3401739E;
        }

        private string CreateReviewEffectiveUserGroupName(IReviewable reviewable)
        {
            // An item without its own review group shows the project default group; both empty
            // give an empty name.
            string userGroupName = GetReviewUserGroupName(reviewable.ReviewUserGroupID);
            if(!string.IsNullOrWhiteSpace(userGroupName))
            {
                return userGroupName;
            }

            return GetReviewUserGroupName(GetDefaultReviewUserGroupId(_project));
        }

        private string GetReviewUserGroupName(int userGroupId)
        {
            // IDs of zero or below mean no group and skip the lookup.
            if(userGroupId <= 0)
            {
                return string.Empty;
            }

            // A group ID with no matching group gives empty text; otherwise the label uses the
            // same category-and-name form as the option lists.
            UserGroup userGroup = _project.UserManager.GetUserGroupByID(userGroupId);
            return userGroup != null
                ? !string.IsNullOrWhiteSpace(userGroup.UICategoryName)
                    ? userGroup.UICategoryName + " / " + userGroup.Name
                    : userGroup.Name ?? string.Empty
                : string.Empty;
        }

        private static int GetDefaultReviewUserGroupId(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            string defaultUserGroup = project.Settings.ReviewSettings.DefaultReviewUserGroup;
            if(string.IsNullOrWhiteSpace(defaultUserGroup))
            {
                return 0;
            }

            // Extracts the numeric ID that follows "ID=" (case-insensitive) in the stored setting,
            // e.g. "Group ID=42;Name=x" yields 42. Only the contiguous digits right after the
            // marker are read.
            int idStart = defaultUserGroup.IndexOf("ID=", StringComparison.OrdinalIgnoreCase);
            if(idStart < 0)
            {
                return 0;
            }

            // 3 is the length of "ID=". Example: "ID=42;x" gives idStart 0 and numberStart 3; the
            // loop stops at index 5, leaving "42".
            int numberStart = idStart + 3;
            int numberEnd = numberStart;
            while(numberEnd < defaultUserGroup.Length && char.IsDigit(defaultUserGroup[numberEnd]))
            {
                numberEnd++;
            }

            // When the marker is followed by no digit the substring is empty and TryParse fails,
            // so 0 comes back, the same as "no default configured". A digit run too long for an
            // int also fails the parse and yields 0.
            return int.TryParse(
                defaultUserGroup.Substring(numberStart, numberEnd - numberStart),
                NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out int userGroupId)
                    ? userGroupId
                    : 0;
        }

        /// <summary>
        /// Lists the designer reports that can run for this category and scope object, querying
        /// with the helper's project and user. Each entry keeps its token, display name, category
        /// and project-report flag.
        /// </summary>
        private IReadOnlyList<ReportsRuntimeReportViewModel> CreateRuntimeReports(
            string category,
            SybeNix.Runtime.Code.BusinessLogic.Permissions.IPermittableObject scopeObject)
        {
            return ProjectReportDesignerStorage.GetRunnableObjectItems(_project, _user, category, scopeObject)
                .Select(x => new ReportsRuntimeReportViewModel
                {
                    Token = x.Token,
                    Title = x.DisplayName,
                    Category = x.Category,
                    IsProjectReport = x.IsProjectReport
                })
                .ToArray();
        }

        /// <summary>
        /// Thin wrapper that passes the helper's project and user on to
        /// LocalBridgeReportActionViewModelHelper.
        /// </summary>
        private IReadOnlyList<LocalBridgeReportActionViewModel> CreateLocalBridgeReportActions(
            string category,
            SybeNix.Runtime.Code.BusinessLogic.Reporting.IReportingResultContainerAware scopeObject)
        {
            return LocalBridgeReportActionViewModelHelper.Create(_project, _user, category, scopeObject);
        }

        /// <summary>
        /// Duplicating needs the copy right on the unit and the paste right at the destination. The
        /// destination is the parent unit, or the root level when the unit has no parent.
        /// </summary>
        private bool CanDuplicateUnit(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit)
        {
            TestUnitUserActionsController unitActions = new TestUnitUserActionsController(_project, _user);
            if(!unitActions.CanCopyTestUnit(unit))
            {
                return false;
            }

            TestUnit parent = unit.Parent;
            return DBObjectBase.IsNullOrEmpty(parent)
                ? new TestUnitRootUserActionsController(_project, _user).CanPaste()
                : unitActions.CanPasteToTestUnit(parent);
        }

        /// <summary>
        /// A case without a parent unit cannot be duplicated. The &amp;&amp; chain creates the
        /// action controllers only when the earlier checks pass.
        /// </summary>
        private bool CanDuplicateCase(TestCase testCase)
        {
            TestUnit parent = testCase.TestUnit;
            return !DBObjectBase.IsNullOrEmpty(parent) &&
                   new TestCaseUserActionsController(_project, _user).CanCopyTestCase(testCase) &&
                   new TestUnitUserActionsController(_project, _user).CanPasteToTestUnit(parent);
        }

        private static MoveCapabilities CreateMoveCapabilities<T>(
            IEnumerable<T> siblings,
            T item,
            bool canMoveUp,
            bool canMoveDown) where T : DBObjectBase
        {
            // When the controller allows neither direction, the sibling list is never enumerated,
            // which spares loading siblings for read-only users.
            if(!canMoveUp && !canMoveDown)
            {
                return new MoveCapabilities();
            }

            // Siblings are materialized once, and their collection order is taken as the display
            // order for the position checks.
            List<T> orderedSiblings = siblings.ToList();
            // The item is matched by ID, not by reference, so a separately loaded instance of the
            // same record is still found.
            int index = orderedSiblings.FindIndex(x => x.ID == item.ID);
            // An item not found among its siblings, or one with no siblings, gets no move actions
            // even if the controller allowed them.
            if(index < 0 || orderedSiblings.Count <= 1)
            {
                return new MoveCapabilities();
            }

            // The controller flags are narrowed by position: the first sibling cannot move up and
            // the last cannot move down. With three siblings and index 2, up stays as allowed and
            // down becomes false.
            canMoveUp = canMoveUp && index > 0;
            canMoveDown = canMoveDown && index < orderedSiblings.Count - 1;
            // First and last mirror up and down, since moving to an end is possible exactly when
            // one step in that direction is.
            return new MoveCapabilities
            {
                CanMoveUp = canMoveUp,
                CanMoveDown = canMoveDown,
                CanMoveFirst = canMoveUp,
                CanMoveLast = canMoveDown
            };
        }

        /// <summary>
        /// Holds the four move flags with init-only setters. A default instance has all four false,
        /// as returned when no move is possible.
        /// </summary>
        private sealed class MoveCapabilities
        {
            public bool CanMoveUp { get; init; }
            public bool CanMoveDown { get; init; }
            public bool CanMoveFirst { get; init; }
            public bool CanMoveLast { get; init; }
        }
    }
}
