// Other names callers use for members of these enums. They are static members, not enum aliases:
// with duplicate values Enum.ToString()/GetName may return an alias instead of the member's own name.
// They are in the global namespace, so callers that name the enum fully qualified or through a using alias find them.
using AllowedObjectPermissions = SybeNix.Runtime.Code.BusinessLogic.Permissions.AllowedObjectPermissions;
using AttributeMaterialization = SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeMaterialization;
using AttributeStyleFieldType = SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleFieldType;
using AttributeStyleFor = SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleFor;
using ChildCheckMode = SybeNix.Runtime.Code.BusinessLogic.Permissions.ChildCheckMode;
using DashboardUsage = SybeNix.Runtime.Code.BusinessLogic.Projects.DashboardUsage;
using ExistingChapterHandling = SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.ExistingChapterHandling;
using HolderMode = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnitOrCaseOrVariantHolder.HolderMode;
using ItemGetMethod = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common.ItemGetMethod;
using LicenseCodes = SybeNix.Runtime.Code.Licensing.LicenseCodes;
using ProjectLoadMode = SybeNix.Runtime.Code.BusinessLogic.Projects.ProjectLoadMode;
using QuickStyleFieldMainType = SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleFieldMainType;
using QuickStyleFieldType = SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleFieldType;
using SanitizeAllows = SybeNix.Runtime.Code.Helper.Sanitization.SanitizeAllows;
using SearchForAllInWhat = SybeNix.Runtime.Code.BusinessLogic.Search.ForAll.SearchForAllInWhat;
using TestCaseSynchronizeKind = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing.TestCaseSynchronizeKind;
using TestResultMode = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResultMode;
using TestRunCloneMode = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunCloneMode;
using TestRunHandoverMailStatus = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunHandoverMailStatus;
using TestRunState = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunState;
using InMemoryQueueType = SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueType;
using RetestReason = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestReason;
using TextModuleCategory = SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.TextModuleCategory;
using TestContainerTypes = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainerTypes;
using TestRunContentFilter = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common.TestRunContentFilter;
using SearchIn = SybeNix.Runtime.Code.BusinessLogic.Search.SearchIn;
using ReviewItemState = SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItemState;
using HtmlExcerptOptions = SybeNix.Runtime.Code.Sys.HtmlExcerptOptions;
using HierarchyRootType = SybeNix.Runtime.Code.BusinessLogic.Hierarchy.HierarchyRootType;
using ThreadQueueWorkItemPriority = SybeNix.Runtime.Code.ThreadPooling.ThreadQueueWorkItemPriority;
using StartupBehaviour = SybeNix.Runtime.Code.AppHost.StartupBehaviour;
using ProjectPasswordMigrationStatus = SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility.ProjectPasswordMigrationStatus;

/// <summary>
/// Callers write AttributeMaterialization.All or AttributeMaterialization.Model as if they were
/// enum members, but each is a static property that returns an existing member. A stored or
/// compared value is therefore that member: AttributeMaterialization.Model ==
/// AttributeMaterialization.Leave is true.
/// </summary>
public static class AttributeMaterializationNames
{
    /// <summary>
    /// These names are properties, not constants, so none of them can appear in a switch case
    /// label, a const, an attribute argument or a default parameter value; those places need the
    /// target member itself. If the enum declares a member with the same name, ordinary member
    /// lookup finds that member before the extension property.
    /// </summary>
    extension(AttributeMaterialization)
    {
        // Every name in this block resolves to one of two members: All, RuntimeInstance,
        // Definitions, CopyValue, CreateObjects, KeySurrogate, Materialize and ReferencesAndChilds
        // give Expand, and the other five give Leave.
        public static AttributeMaterialization All => AttributeMaterialization.Expand;
        public static AttributeMaterialization DatabaseWillAndDoesNotChange => AttributeMaterialization.Leave;
        public static AttributeMaterialization RuntimeInstance => AttributeMaterialization.Expand;
        public static AttributeMaterialization Definitions => AttributeMaterialization.Expand;
        public static AttributeMaterialization WithoutAttributes => AttributeMaterialization.Leave;
        public static AttributeMaterialization CopyValue => AttributeMaterialization.Expand;
        public static AttributeMaterialization CreateObjects => AttributeMaterialization.Expand;
        public static AttributeMaterialization KeySurrogate => AttributeMaterialization.Expand;
        public static AttributeMaterialization Materialize => AttributeMaterialization.Expand;
        public static AttributeMaterialization Basic => AttributeMaterialization.Leave;
        public static AttributeMaterialization ReferencesAndChilds => AttributeMaterialization.Expand;
        public static AttributeMaterialization Model => AttributeMaterialization.Leave;
        // None gives Leave, so value == AttributeMaterialization.None is also true for a value set
        // as Basic, Model, WithoutAttributes or DatabaseWillAndDoesNotChange.
        public static AttributeMaterialization None => AttributeMaterialization.Leave;
    }
}

/// <summary>
/// The multiline names TextMultiline and FreeText both give TextBoxMultiLine, and List gives
/// DropDownList.
/// </summary>
public static class AttributeStyleFieldTypeNames
{
    extension(AttributeStyleFieldType)
    {
        public static AttributeStyleFieldType TextMultiline => AttributeStyleFieldType.TextBoxMultiLine;
        public static AttributeStyleFieldType List => AttributeStyleFieldType.DropDownList;
        // Double and Double3Digits both give Number, so the digit count in the name is not kept in
        // the value; code that reads the field type back cannot tell them apart.
        public static AttributeStyleFieldType Double => AttributeStyleFieldType.Number;
        public static AttributeStyleFieldType Double3Digits => AttributeStyleFieldType.Number;
        // The import's default type for new attributes, a free text, and the XML of an import's information.
        public static AttributeStyleFieldType RegEx => AttributeStyleFieldType.TextBoxSingleLine;
        public static AttributeStyleFieldType FreeText => AttributeStyleFieldType.TextBoxMultiLine;
        public static AttributeStyleFieldType Xml => AttributeStyleFieldType.Markup;
    }
}

/// <summary>
/// Singular and short names resolve to the plural members: TestResult and PlannedTestCaseResultItem
/// both give PlannedTestCaseResultItems, while Case and TestCase both give TestCases.
/// </summary>
public static class AttributeStyleForNames
{
    extension(AttributeStyleFor)
    {
        public static AttributeStyleFor PlannedTestCaseResultItem => AttributeStyleFor.PlannedTestCaseResultItems;
        // MasterTestPlanRunWebView resolves to PlannedTestCases, so it is equal to any style
        // target set to planned test cases.
        public static AttributeStyleFor MasterTestPlanRunWebView => AttributeStyleFor.PlannedTestCases;
        public static AttributeStyleFor TestResult => AttributeStyleFor.PlannedTestCaseResultItems;
        public static AttributeStyleFor Case => AttributeStyleFor.TestCases;
        public static AttributeStyleFor TestCase => AttributeStyleFor.TestCases;
        public static AttributeStyleFor TestRun => AttributeStyleFor.TestRuns;
        public static AttributeStyleFor ReqChapter => AttributeStyleFor.ReqChapters;
    }
}

/// <summary>
/// Permission names collapse onto two members: Write, Edit, DoEdit, ReadAndEdit and Use_Write give
/// FullAccess, while Execute and DoView give Read.
/// </summary>
public static class AllowedObjectPermissionsNames
{
    extension(AllowedObjectPermissions)
    {
        public static AllowedObjectPermissions Write => AllowedObjectPermissions.FullAccess;
        // Execute gives Read, so a permission check written against
        // AllowedObjectPermissions.Execute compares against Read and passes or fails exactly as a
        // Read check would.
        public static AllowedObjectPermissions Execute => AllowedObjectPermissions.Read;
        public static AllowedObjectPermissions Edit => AllowedObjectPermissions.FullAccess;
        public static AllowedObjectPermissions DoEdit => AllowedObjectPermissions.FullAccess;
        public static AllowedObjectPermissions DoView => AllowedObjectPermissions.Read;
        public static AllowedObjectPermissions ReadAndEdit => AllowedObjectPermissions.FullAccess;
        public static AllowedObjectPermissions Use_Write => AllowedObjectPermissions.FullAccess;
    }
}

/// <summary>
/// Every name here resolves to Shallow or Deep: eight names give Shallow and seven give Deep. Only
/// this table fixes which one a name gets, so the target member on each line is what callers
/// actually pass.
/// </summary>
public static class ChildCheckModeNames
{
    extension(ChildCheckMode)
    {
        // IncludeChildren gives Shallow, so it is the same value as Check, Ignore, SemanticChild
        // and the other Shallow names wherever ChildCheckMode is read.
        public static ChildCheckMode IncludeChildren => ChildCheckMode.Shallow;
        public static ChildCheckMode RestrictionsCauseNoAccess => ChildCheckMode.Deep;
        public static ChildCheckMode ChildSameOrHigher => ChildCheckMode.Shallow;
        public static ChildCheckMode Check => ChildCheckMode.Shallow;
        public static ChildCheckMode CheckChildObjectsIfChildPermissionIsSet => ChildCheckMode.Shallow;
        public static ChildCheckMode CheckChildren => ChildCheckMode.Deep;
        public static ChildCheckMode DontCheckChildObjects => ChildCheckMode.Shallow;
        public static ChildCheckMode OwningChildren => ChildCheckMode.Shallow;
        // SelfOnly, Current, CheckChildren and CheckFullTree all give Deep and cannot be told
        // apart once assigned.
        public static ChildCheckMode SelfOnly => ChildCheckMode.Deep;
        public static ChildCheckMode Current => ChildCheckMode.Deep;
        public static ChildCheckMode CheckOnlyDisallowedPermissions => ChildCheckMode.Deep;
        public static ChildCheckMode CheckFullTree => ChildCheckMode.Deep;
        public static ChildCheckMode DeniedByParent => ChildCheckMode.Deep;
        public static ChildCheckMode SemanticChild => ChildCheckMode.Shallow;
        public static ChildCheckMode Ignore => ChildCheckMode.Shallow;
    }
}

/// <summary>
/// Dashboard names resolve to four members. NotSet, Invalid, Undefined and Unknown give Default;
/// NoDashboard, DisableDashboard, Off, HideDashboard and DontShow give ShowNoDashboard; only
/// CumulatedAndPerformedPlans gives ShowSimpleDashboard; the rest give ShowFullDashboard.
/// </summary>
public static class DashboardUsageNames
{
    extension(DashboardUsage)
    {
        public static DashboardUsage NotSet => DashboardUsage.Default;
        public static DashboardUsage NoDashboard => DashboardUsage.ShowNoDashboard;
        public static DashboardUsage DisableDashboard => DashboardUsage.ShowNoDashboard;
        public static DashboardUsage CumulatedAndAllPlans => DashboardUsage.ShowFullDashboard;
        // CumulatedAndPerformedPlans is the only name here that gives ShowSimpleDashboard;
        // CumulatedAndAllPlans, one word different, gives ShowFullDashboard.
        public static DashboardUsage CumulatedAndPerformedPlans => DashboardUsage.ShowSimpleDashboard;
        public static DashboardUsage Off => DashboardUsage.ShowNoDashboard;
        public static DashboardUsage HideDashboard => DashboardUsage.ShowNoDashboard;
        public static DashboardUsage DontShow => DashboardUsage.ShowNoDashboard;
        // Invalid gives Default, so a value assigned as Invalid is the same as one assigned as
        // NotSet or Unknown, and any test for Invalid also matches Default.
        public static DashboardUsage Invalid => DashboardUsage.Default;
        public static DashboardUsage Undefined => DashboardUsage.Default;
        public static DashboardUsage Unknown => DashboardUsage.Default;
        public static DashboardUsage All => DashboardUsage.ShowFullDashboard;
        public static DashboardUsage Show => DashboardUsage.ShowFullDashboard;
        public static DashboardUsage Summary => DashboardUsage.ShowFullDashboard;
        public static DashboardUsage DashboardAndHtml => DashboardUsage.ShowFullDashboard;
        public static DashboardUsage FillAndConfigureWorkbook => DashboardUsage.ShowFullDashboard;
    }
}

/// <summary>
/// Load mode names go to Normal (Default, All, EmptyIfNonExisting) or to Quick (CheckOnly,
/// DoNotModifyBlankStationaryData, Headers, ValidateOnly).
/// </summary>
public static class ProjectLoadModeNames
{
    extension(ProjectLoadMode)
    {
        // Default is a property returning Normal, not the enum's zero value, so
        // default(ProjectLoadMode) and ProjectLoadMode.Default can differ unless Normal is zero.
        public static ProjectLoadMode Default => ProjectLoadMode.Normal;
        public static ProjectLoadMode All => ProjectLoadMode.Normal;
        public static ProjectLoadMode CheckOnly => ProjectLoadMode.Quick;
        public static ProjectLoadMode EmptyIfNonExisting => ProjectLoadMode.Normal;
        public static ProjectLoadMode DoNotModifyBlankStationaryData => ProjectLoadMode.Quick;
        public static ProjectLoadMode Headers => ProjectLoadMode.Quick;
        public static ProjectLoadMode ValidateOnly => ProjectLoadMode.Quick;
    }
}

/// <summary>
/// Label, Column, StyleColumn, Search and Custom give InputGeneric; ResultOnly and EditorGrid give
/// ResultGeneric; CheckBox gives ResultAsCheckBox; ModuleResultAddOn gives ResultAsDropDownList.
/// </summary>
public static class QuickStyleFieldMainTypeNames
{
    extension(QuickStyleFieldMainType)
    {
        public static QuickStyleFieldMainType CheckBox => QuickStyleFieldMainType.ResultAsCheckBox;
        public static QuickStyleFieldMainType ResultOnly => QuickStyleFieldMainType.ResultGeneric;
        public static QuickStyleFieldMainType EditorGrid => QuickStyleFieldMainType.ResultGeneric;
        public static QuickStyleFieldMainType Label => QuickStyleFieldMainType.InputGeneric;
        // The test case quick grid's columns are its input fields; the result add-on holds a test result.
        public static QuickStyleFieldMainType Column => QuickStyleFieldMainType.InputGeneric;
        public static QuickStyleFieldMainType StyleColumn => QuickStyleFieldMainType.InputGeneric;
        public static QuickStyleFieldMainType ModuleResultAddOn => QuickStyleFieldMainType.ResultAsDropDownList;
        // The quick fields an import fills, and the columns it creates, are input fields.
        public static QuickStyleFieldMainType Search => QuickStyleFieldMainType.InputGeneric;
        public static QuickStyleFieldMainType Custom => QuickStyleFieldMainType.InputGeneric;
    }
}

public static class QuickStyleFieldTypeNames
{
    extension(QuickStyleFieldType)
    {
        // QuickStyleFieldType.Boolean is a property of this enum type that returns CheckBox; it
        // only shares its name with System.Boolean.
        public static QuickStyleFieldType Boolean => QuickStyleFieldType.CheckBox;
        public static QuickStyleFieldType TextListView => QuickStyleFieldType.DropDownList;
    }
}

/// <summary>
/// Chapter handling names go to three members: Overwrite to OverwriteExisting, Skip to
/// SkipExisting, and RequestedNumbering, Rename and Ignore all to IgnoreExisting.
/// </summary>
public static class ExistingChapterHandlingNames
{
    extension(ExistingChapterHandling)
    {
        public static ExistingChapterHandling Overwrite => ExistingChapterHandling.OverwriteExisting;
        // RequestedNumbering and Rename have no value of their own: code receiving either one sees
        // IgnoreExisting and takes that branch.
        public static ExistingChapterHandling RequestedNumbering => ExistingChapterHandling.IgnoreExisting;
        public static ExistingChapterHandling Rename => ExistingChapterHandling.IgnoreExisting;
        public static ExistingChapterHandling Skip => ExistingChapterHandling.SkipExisting;
        public static ExistingChapterHandling Ignore => ExistingChapterHandling.IgnoreExisting;
    }
}

/// <summary>
/// There is one name only: CurrentlySelectedObjectInTree resolves to CurrentTreeNodeAndChildNodes.
/// </summary>
public static class SearchForAllInWhatNames
{
    extension(SearchForAllInWhat)
    {
        public static SearchForAllInWhat CurrentlySelectedObjectInTree => SearchForAllInWhat.CurrentTreeNodeAndChildNodes;
    }
}

/// <summary>
/// Only DbCache gives Precalculated. Normal, OnlyGetTestCaseFolderContent, LazyReload and
/// AdHocFilter all give Native and are one and the same value to any code that reads ItemGetMethod.
/// </summary>
public static class ItemGetMethodNames
{
    extension(ItemGetMethod)
    {
        public static ItemGetMethod Normal => ItemGetMethod.Native;
        public static ItemGetMethod DbCache => ItemGetMethod.Precalculated;
        public static ItemGetMethod OnlyGetTestCaseFolderContent => ItemGetMethod.Native;
        public static ItemGetMethod LazyReload => ItemGetMethod.Native;
        public static ItemGetMethod AdHocFilter => ItemGetMethod.Native;
    }
}

/// <summary>
/// PerformedTests gives All, while OnlyManualTestCaseChanges and UpdateTestCases both give
/// OnlyTemplate.
/// </summary>
public static class TestCaseSynchronizeKindNames
{
    extension(TestCaseSynchronizeKind)
    {
        public static TestCaseSynchronizeKind PerformedTests => TestCaseSynchronizeKind.All;
        public static TestCaseSynchronizeKind OnlyManualTestCaseChanges => TestCaseSynchronizeKind.OnlyTemplate;
        public static TestCaseSynchronizeKind UpdateTestCases => TestCaseSynchronizeKind.OnlyTemplate;
    }
}

/// <summary>
/// The single name HoldsTestUnitOrCase resolves to Unit.
/// </summary>
public static class HolderModeNames
{
    extension(HolderMode)
    {
        public static HolderMode HoldsTestUnitOrCase => HolderMode.Unit;
    }
}

/// <summary>
/// Unknown, NotDefined and Open all give None, so mode == TestResultMode.Open is true exactly when
/// mode == TestResultMode.None.
/// </summary>
public static class TestResultModeNames
{
    extension(TestResultMode)
    {
        public static TestResultMode Unknown => TestResultMode.None;
        public static TestResultMode NotDefined => TestResultMode.None;
        public static TestResultMode Open => TestResultMode.None;
    }
}

/// <summary>
/// Clone mode names fall into four targets. CloneNothing and DoNotCopy give CloneNoTestCases. Six
/// names give CloneAllTestCases. CreateWithPartialHistory and the three failed-names give
/// CloneOnlyFailedTestCases. DefectReportsOnly, CreateWithHistoryOnTestStepsAndComments and
/// CopyOnlyTestCasesWithBugTrackerFeedback give CloneOnlyTestCasesWithBugTrackerFeedback.
/// </summary>
public static class TestRunCloneModeNames
{
    extension(TestRunCloneMode)
    {
        public static TestRunCloneMode CloneNothing => TestRunCloneMode.CloneNoTestCases;
        public static TestRunCloneMode AllowChangedPlan => TestRunCloneMode.CloneAllTestCases;
        public static TestRunCloneMode DefectReportsOnly => TestRunCloneMode.CloneOnlyTestCasesWithBugTrackerFeedback;
        public static TestRunCloneMode ResetState => TestRunCloneMode.CloneAllTestCases;
        // CreateWithHistoryOnTestSteps and CreateWithHistoryOnTestStepsAndComments differ by one
        // word but give different members: CloneAllTestCases and
        // CloneOnlyTestCasesWithBugTrackerFeedback.
        public static TestRunCloneMode CreateWithHistoryOnTestSteps => TestRunCloneMode.CloneAllTestCases;
        public static TestRunCloneMode CreateWithPartialHistory => TestRunCloneMode.CloneOnlyFailedTestCases;
        public static TestRunCloneMode CreateWithHistoryOnTestStepsAndComments => TestRunCloneMode.CloneOnlyTestCasesWithBugTrackerFeedback;
        public static TestRunCloneMode CopyOnlyTestCasesWithBugTrackerFeedback => TestRunCloneMode.CloneOnlyTestCasesWithBugTrackerFeedback;
        public static TestRunCloneMode DoNotCopy => TestRunCloneMode.CloneNoTestCases;
        public static TestRunCloneMode CopyAllTestCases => TestRunCloneMode.CloneAllTestCases;
        public static TestRunCloneMode AllTestCases => TestRunCloneMode.CloneAllTestCases;
        public static TestRunCloneMode CopyAllTestCasesAndSteps => TestRunCloneMode.CloneAllTestCases;
        public static TestRunCloneMode CopyOnlyFailedTestCases => TestRunCloneMode.CloneOnlyFailedTestCases;
        public static TestRunCloneMode OnlyFailedTestCases => TestRunCloneMode.CloneOnlyFailedTestCases;
        // CopyOnlyFailedSteps has the same value as CopyOnlyFailedTestCases and
        // OnlyFailedTestCases, namely CloneOnlyFailedTestCases.
        public static TestRunCloneMode CopyOnlyFailedSteps => TestRunCloneMode.CloneOnlyFailedTestCases;
    }
}

/// <summary>
/// Each of the three older status names maps to exactly one current member, so none of them adds a
/// status of its own.
/// </summary>
public static class TestRunHandoverMailStatusNames
{
    extension(TestRunHandoverMailStatus)
    {
        public static TestRunHandoverMailStatus MissingRecipientAddress => TestRunHandoverMailStatus.MissingAddress;
        // GlobalDisabled gives NotConfigured, so a status set as GlobalDisabled is reported and
        // compared as NotConfigured.
        public static TestRunHandoverMailStatus GlobalDisabled => TestRunHandoverMailStatus.NotConfigured;
        public static TestRunHandoverMailStatus MissingFrontendLink => TestRunHandoverMailStatus.MissingLink;
    }
}

/// <summary>
/// Run state names go to three members: NotYetStarted, Pending, Free and NotFinished give
/// Unstarted; UnderTest and OnGoing give Running; Done, Completed, Released and Closed give
/// Finished.
/// </summary>
public static class TestRunStateNames
{
    extension(TestRunState)
    {
        public static TestRunState NotYetStarted => TestRunState.Unstarted;
        public static TestRunState Pending => TestRunState.Unstarted;
        public static TestRunState Free => TestRunState.Unstarted;
        // NotFinished gives Unstarted, so a run assigned NotFinished is equal to
        // TestRunState.Unstarted and not to Running.
        public static TestRunState NotFinished => TestRunState.Unstarted;
        public static TestRunState Done => TestRunState.Finished;
        public static TestRunState Completed => TestRunState.Finished;
        public static TestRunState Released => TestRunState.Finished;
        public static TestRunState UnderTest => TestRunState.Running;
        public static TestRunState Closed => TestRunState.Finished;
        public static TestRunState OnGoing => TestRunState.Running;
    }
}

/// <summary>
/// SanitizeAllows.Basic is exactly Anchors, so a sanitizer given Basic receives the same value as
/// one given Anchors.
/// </summary>
public static class SanitizeAllowsNames
{
    extension(SanitizeAllows)
    {
        public static SanitizeAllows Basic => SanitizeAllows.Anchors;
    }
}

/// <summary>
/// WebServer and WebUserPlugin both give WebAccess, so a licence check for either one tests the
/// WebAccess code.
/// </summary>
public static class LicenseCodesNames
{
    extension(LicenseCodes)
    {
        public static LicenseCodes WebServer => LicenseCodes.WebAccess;
        public static LicenseCodes WebUserPlugin => LicenseCodes.WebAccess;
    }
}

/// <summary>
/// Five names give Normal, and only AllowAll gives All.
/// </summary>
public static class TestContainerTypesNames
{
    extension(TestContainerTypes)
    {
        // Custom folders and the project's own folders are both normal containers.
        public static TestContainerTypes Custom => TestContainerTypes.Normal;
        public static TestContainerTypes Project => TestContainerTypes.Normal;
        public static TestContainerTypes TestContainer => TestContainerTypes.Normal;
        public static TestContainerTypes TestProject => TestContainerTypes.Normal;
        public static TestContainerTypes UseCase => TestContainerTypes.Normal;
        public static TestContainerTypes AllowAll => TestContainerTypes.All;
    }
}

/// <summary>
/// Code that picks a queue by InMemoryQueueType cannot tell Server from NodeLeftTree, because the
/// two are one value.
/// </summary>
public static class InMemoryQueueTypeNames
{
    extension(InMemoryQueueType)
    {
        // The test unit chooser takes the left tree's additional-column updates, which are queued as NodeLeftTree.
        public static InMemoryQueueType Server => InMemoryQueueType.NodeLeftTree;
    }
}

/// <summary>
/// TestCase gives TestCases and ResultDescriptions gives PlannedTestCaseResultItems.
/// </summary>
public static class TextModuleCategoryAliasNames
{
    extension(TextModuleCategory)
    {
        public static TextModuleCategory TestCase => TextModuleCategory.TestCases;
        public static TextModuleCategory ResultDescriptions => TextModuleCategory.PlannedTestCaseResultItems;
    }
}

/// <summary>
/// The single name Prerequisite resolves to RequiredPrerequisite.
/// </summary>
public static class RetestReasonNames
{
    extension(RetestReason)
    {
        public static RetestReason Prerequisite => RetestReason.RequiredPrerequisite;
    }
}

/// <summary>
/// Each long name gives the member with the short name: AllPlannedTestCaseVariants gives All, and
/// the Filled, Unfilled, Successful and Erroneous names give Filled, Unfilled, Successful and
/// Erroneous.
/// </summary>
public static class TestRunContentFilterNames
{
    extension(TestRunContentFilter)
    {
        public static TestRunContentFilter AllPlannedTestCaseVariants => TestRunContentFilter.All;
        public static TestRunContentFilter FilledPlannedTestCases => TestRunContentFilter.Filled;
        public static TestRunContentFilter UnfilledPlannedTestCases => TestRunContentFilter.Unfilled;
        public static TestRunContentFilter SuccessfulPlannedTestCases => TestRunContentFilter.Successful;
        public static TestRunContentFilter ErroneousPlannedTestCases => TestRunContentFilter.Erroneous;
    }
}

/// <summary>
/// SearchIn.All gives Globally, and Globally is the only value code reading SearchIn sees when a
/// caller asks for All.
/// </summary>
public static class SearchInNames
{
    extension(SearchIn)
    {
        public static SearchIn All => SearchIn.Globally;
    }
}

/// <summary>
/// IN_WORK gives Editing, IN_ACCEPTANCE and ReadyForEdit both give ForReview, and Approved gives
/// ReadyToTest.
/// </summary>
public static class ReviewItemStateNames
{
    extension(ReviewItemState)
    {
        public static ReviewItemState IN_WORK => ReviewItemState.Editing;
        public static ReviewItemState IN_ACCEPTANCE => ReviewItemState.ForReview;
        // ReadyForEdit gives ForReview, not Editing, so an item set to ReadyForEdit compares equal
        // to one set to IN_ACCEPTANCE.
        public static ReviewItemState ReadyForEdit => ReviewItemState.ForReview;
        public static ReviewItemState Approved => ReviewItemState.ReadyToTest;
    }
}

/// <summary>
/// Both names give ReplaceLineBreaks. Combining them with | therefore yields ReplaceLineBreaks
/// again, because x | x equals x.
/// </summary>
public static class HtmlExcerptOptionsNames
{
    extension(HtmlExcerptOptions)
    {
        public static HtmlExcerptOptions ConvertNewLinesToWhitespaceFirst => HtmlExcerptOptions.ReplaceLineBreaks;
        public static HtmlExcerptOptions CombineParagraphsWithWhiteSpace => HtmlExcerptOptions.ReplaceLineBreaks;
    }
}

/// <summary>
/// Hierarchy root names collapse onto two members: None, NonRootElement and AbsoluteRoot give
/// TestCaseLibrary, while Application, Project, ProjectFileTree, TestPlan and Plan give
/// TestPlanSection.
/// </summary>
public static class HierarchyRootTypeNames
{
    extension(HierarchyRootType)
    {
        // None gives TestCaseLibrary, so HierarchyRootType.None is a real root value and not an
        // empty or zero marker, unless TestCaseLibrary itself is zero.
        public static HierarchyRootType None => HierarchyRootType.TestCaseLibrary;
        public static HierarchyRootType Application => HierarchyRootType.TestPlanSection;
        public static HierarchyRootType Project => HierarchyRootType.TestPlanSection;
        public static HierarchyRootType ProjectFileTree => HierarchyRootType.TestPlanSection;
        public static HierarchyRootType TestPlan => HierarchyRootType.TestPlanSection;
        public static HierarchyRootType Plan => HierarchyRootType.TestPlanSection;
        public static HierarchyRootType NonRootElement => HierarchyRootType.TestCaseLibrary;
        public static HierarchyRootType AbsoluteRoot => HierarchyRootType.TestCaseLibrary;
    }
}

/// <summary>
/// Work queued with priority Low carries exactly the BelowNormal value.
/// </summary>
public static class ThreadQueueWorkItemPriorityNames
{
    extension(ThreadQueueWorkItemPriority)
    {
        public static ThreadQueueWorkItemPriority Low => ThreadQueueWorkItemPriority.BelowNormal;
    }
}

public static class StartupBehaviourNames
{
    extension(StartupBehaviour)
    {
        // OpenLastProject is the same value as LoadLastProject wherever the startup behaviour is
        // compared or stored.
        public static StartupBehaviour OpenLastProject => StartupBehaviour.LoadLastProject;
    }
}

/// <summary>
/// NoActionRequired gives Protected, so a status check for NoActionRequired succeeds for every
/// project whose status is Protected.
/// </summary>
public static class ProjectPasswordMigrationStatusNames
{
    extension(ProjectPasswordMigrationStatus)
    {
        public static ProjectPasswordMigrationStatus NoActionRequired => ProjectPasswordMigrationStatus.Protected;
    }
}

/// <summary>
/// This nested enum has no using alias above, so the extension receiver and each property type are
/// written fully qualified. All three names give Default.
/// </summary>
public static class TestVariantNameGetModeNames
{
    extension(SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode)
    {
        // A caller writing FromAttiributeOrDefaultName, WithParameters or WithLetters gets Default
        // each time, so the choice among them does not change the stored value.
        public static SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode FromAttiributeOrDefaultName =>
            SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode.Default;
        public static SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode WithParameters =>
            SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode.Default;
        public static SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode WithLetters =>
            SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode.Default;
    }
}

/// <summary>
/// This nested enum is also written fully qualified. None gives No, so a check against
/// RenameKind.None matches RenameKind.No.
/// </summary>
public static class InlineImageCopyRenameKindNames
{
    extension(SybeNix.Runtime.Code.BusinessLogic.Attachments.InlineImageCopyController.RenameKind)
    {
        public static SybeNix.Runtime.Code.BusinessLogic.Attachments.InlineImageCopyController.RenameKind None =>
            SybeNix.Runtime.Code.BusinessLogic.Attachments.InlineImageCopyController.RenameKind.No;
    }
}
