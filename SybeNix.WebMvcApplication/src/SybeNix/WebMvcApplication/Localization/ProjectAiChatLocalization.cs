/*
 * Supplies the project AI chat's user-visible strings as static read-only properties and a few
 * small methods, all reading generated WorkflowText resource accessors and holding no state of
 * their own. Most members are direct forwards. The exceptions either delegate enum captions to
 * ProjectChangeIntelligenceWebLocalization, ProjectReleaseContextWebLocalization or
 * AiProviderSetupLocalization, map enums to captions through switch expressions, format a number
 * into a message, or compose a multi-part target caption from values the caller passes in. No
 * member depends on another and no call order is required, so a member can be added or removed on
 * its own as long as the matching resource key exists. System.Globalization supplies the
 * CultureInfo used by the two members that format numbers.
 */
using System.Globalization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Read-only accessors for the project AI chat texts. Almost every member forwards to a
/// WorkflowText resource whose key is the member name prefixed with "ProjectAiChat_". Keeping that
/// naming lets views and scripts look texts up consistently. Each read goes back to the resource,
/// so the value follows the current UI culture rather than the culture active when the class was
/// first used. A renamed or removed resource key breaks the build here, not at runtime.
/// </summary>
public static class ProjectAiChatLocalization
{
    /// <summary>
    /// Texts for the access and availability state of chat actions. The "disabled" variants cover
    /// the global switch, the per-project switch and missing permissions separately, so the user
    /// can see which level blocks the actions.
    /// </summary>
    public static string ChatAccess => WorkflowText.ProjectAiChat_ChatAccess;
    public static string AiConnection => WorkflowText.ProjectAiChat_AiConnection;
    /// <summary>
    /// None of the three blocked states is chosen here, because these getters take no input. The
    /// view must pick between ActionsDisabledGlobally, ActionsDisabledForProject and
    /// ActionsUnavailableForPermissions itself, and it must also decide which one wins when more
    /// than one level blocks at the same time.
    /// </summary>
    public static string ActionsDisabledGlobally => WorkflowText.ProjectAiChat_ActionsDisabledGlobally;
    public static string ActionsDisabledForProject => WorkflowText.ProjectAiChat_ActionsDisabledForProject;
    public static string ActionsUnavailableForPermissions => WorkflowText.ProjectAiChat_ActionsUnavailableForPermissions;
    /// <summary>
    /// This is the only text in this section for the state where actions are allowed. It reads its
    /// own key, so it can be worded independently of the three blocked texts above it.
    /// </summary>
    public static string ActionsAvailableDescription => WorkflowText.ProjectAiChat_ActionsAvailableDescription;
    /// <summary>
    /// ConfigureGlobalActions and ConfigureProjectActions match the global and the per-project
    /// disabled texts, one link caption per switch level. The permissions case has no configure
    /// caption in this section.
    /// </summary>
    public static string ConfigureGlobalActions => WorkflowText.ProjectAiChat_ConfigureGlobalActions;
    public static string ConfigureProjectActions => WorkflowText.ProjectAiChat_ConfigureProjectActions;

    /// <summary>
    /// Action picker texts. The entries that follow are labels for the individual write actions the
    /// chat can prepare, grouped by the area they change.
    /// </summary>
    public static string ProjectActions => WorkflowText.ProjectAiChat_ProjectActions;
    public static string ProjectActionsDescription => WorkflowText.ProjectAiChat_ProjectActionsDescription;
    /// <summary>
    /// Returned as stored. No action name or other detail is inserted here, so any specifics shown
    /// next to it must be added by the caller.
    /// </summary>
    public static string ActionIntentPrepared => WorkflowText.ProjectAiChat_ActionIntentPrepared;
    /// <summary>
    /// Takes no argument and inserts no name, so whatever sample title it shows is exactly what the
    /// resource holds for the current culture.
    /// </summary>
    public static string ExampleTestCaseTitle => WorkflowText.ProjectAiChat_ExampleTestCaseTitle;
    public static string OpenProjectActions => WorkflowText.ProjectAiChat_OpenProjectActions;
    public static string ActionType => WorkflowText.ProjectAiChat_ActionType;
    /// <summary>
    /// Four group captions are declared here. Eight more (change intelligence, defect links,
    /// knowledge guidelines, object permissions, project settings, release contexts, reviews and
    /// administration) are declared later, each next to its own actions. Nothing in this class
    /// links an action label to its group, so the grouping shown in the picker comes entirely from
    /// how callers combine these captions.
    /// </summary>
    public static string ActionGroupTestLibraryStructure => WorkflowText.ProjectAiChat_ActionGroupTestLibraryStructure;
    public static string ActionGroupTestCaseDetails => WorkflowText.ProjectAiChat_ActionGroupTestCaseDetails;
    public static string ActionGroupRequirements => WorkflowText.ProjectAiChat_ActionGroupRequirements;
    public static string ActionGroupTestPlanning => WorkflowText.ProjectAiChat_ActionGroupTestPlanning;
    /// <summary>
    /// From here on, the action labels follow a verb-per-object scheme: Create, Rename or Update,
    /// Copy, Move, Reorder and Delete, with Archive and Restore added for containers and plans.
    /// Each verb and object pair reads its own key, so a language can word the same verb
    /// differently for different objects.
    /// </summary>
    public static string CreateTestUnit => WorkflowText.ProjectAiChat_CreateTestUnit;
    public static string CreateTestCase => WorkflowText.ProjectAiChat_CreateTestCase;
    /// <summary>
    /// Test units and test cases use Rename labels, while folders, documents, chapters, containers
    /// and plans use Update labels. A caller that builds member names from a verb and an object
    /// would find no RenameRequirementFolder or UpdateTestUnit here.
    /// </summary>
    public static string RenameTestUnit => WorkflowText.ProjectAiChat_RenameTestUnit;
    public static string RenameTestCase => WorkflowText.ProjectAiChat_RenameTestCase;
    public static string CopyTestUnit => WorkflowText.ProjectAiChat_CopyTestUnit;
    public static string MoveTestUnit => WorkflowText.ProjectAiChat_MoveTestUnit;
    /// <summary>
    /// The Reorder labels only name the action. The direction choices that go with them are the
    /// separate ReorderDirection and Direction captions further down.
    /// </summary>
    public static string ReorderTestUnit => WorkflowText.ProjectAiChat_ReorderTestUnit;
    public static string DeleteTestUnit => WorkflowText.ProjectAiChat_DeleteTestUnit;
    public static string CopyTestCase => WorkflowText.ProjectAiChat_CopyTestCase;
    public static string MoveTestCase => WorkflowText.ProjectAiChat_MoveTestCase;
    public static string ReorderTestCase => WorkflowText.ProjectAiChat_ReorderTestCase;
    public static string DeleteTestCase => WorkflowText.ProjectAiChat_DeleteTestCase;
    /// <summary>
    /// Variant and quick-row changes have separate Replace and Update labels with their own keys,
    /// so the two kinds of change stay distinguishable in every language the resource covers.
    /// </summary>
    public static string ReplaceTestCaseVariants => WorkflowText.ProjectAiChat_ReplaceTestCaseVariants;
    public static string UpdateTestCaseVariantTexts => WorkflowText.ProjectAiChat_UpdateTestCaseVariantTexts;
    public static string ReplaceTestCaseQuickRows => WorkflowText.ProjectAiChat_ReplaceTestCaseQuickRows;
    public static string UpdatePromotedAttributes => WorkflowText.ProjectAiChat_UpdatePromotedAttributes;
    public static string ApplyObjectAttributes => WorkflowText.ProjectAiChat_ApplyObjectAttributes;
    /// <summary>
    /// Link and Unlink are a matched pair for requirement chapters. Defect links get their own
    /// pair, LinkDefect and UnlinkDefect, in the defect section further down.
    /// </summary>
    public static string LinkRequirementChapter => WorkflowText.ProjectAiChat_LinkRequirementChapter;
    public static string UnlinkRequirementChapter => WorkflowText.ProjectAiChat_UnlinkRequirementChapter;
    /// <summary>
    /// Dependencies have create, reorder and delete labels but no update label. A new update action
    /// for dependencies would need a new property and resource key here.
    /// </summary>
    public static string CreateTestCaseDependency => WorkflowText.ProjectAiChat_CreateTestCaseDependency;
    public static string ReorderTestCaseDependency => WorkflowText.ProjectAiChat_ReorderTestCaseDependency;
    public static string DeleteTestCaseDependency => WorkflowText.ProjectAiChat_DeleteTestCaseDependency;
    /// <summary>
    /// The attachment actions repeat Upload, Update and Delete for four owners: test cases,
    /// requirements, test results and planning, which gives twelve labels, each with its own key. A
    /// fifth owner would need three new entries.
    /// </summary>
    public static string UploadTestCaseAttachment => WorkflowText.ProjectAiChat_UploadTestCaseAttachment;
    public static string UpdateTestCaseAttachment => WorkflowText.ProjectAiChat_UpdateTestCaseAttachment;
    public static string DeleteTestCaseAttachment => WorkflowText.ProjectAiChat_DeleteTestCaseAttachment;
    public static string UploadRequirementAttachment => WorkflowText.ProjectAiChat_UploadRequirementAttachment;
    public static string UpdateRequirementAttachment => WorkflowText.ProjectAiChat_UpdateRequirementAttachment;
    public static string DeleteRequirementAttachment => WorkflowText.ProjectAiChat_DeleteRequirementAttachment;
    public static string UploadTestResultAttachment => WorkflowText.ProjectAiChat_UploadTestResultAttachment;
    public static string UpdateTestResultAttachment => WorkflowText.ProjectAiChat_UpdateTestResultAttachment;
    public static string DeleteTestResultAttachment => WorkflowText.ProjectAiChat_DeleteTestResultAttachment;
    public static string UploadPlanningAttachment => WorkflowText.ProjectAiChat_UploadPlanningAttachment;
    public static string UpdatePlanningAttachment => WorkflowText.ProjectAiChat_UpdatePlanningAttachment;
    public static string DeletePlanningAttachment => WorkflowText.ProjectAiChat_DeletePlanningAttachment;
    /// <summary>
    /// Requirement folders, documents and chapters each get the same six verbs: Create, Update,
    /// Copy, Move, Reorder and Delete. A verb added for one of them is not picked up by the other
    /// two.
    /// </summary>
    public static string CreateRequirementFolder => WorkflowText.ProjectAiChat_CreateRequirementFolder;
    public static string UpdateRequirementFolder => WorkflowText.ProjectAiChat_UpdateRequirementFolder;
    public static string CopyRequirementFolder => WorkflowText.ProjectAiChat_CopyRequirementFolder;
    public static string MoveRequirementFolder => WorkflowText.ProjectAiChat_MoveRequirementFolder;
    public static string ReorderRequirementFolder => WorkflowText.ProjectAiChat_ReorderRequirementFolder;
    public static string DeleteRequirementFolder => WorkflowText.ProjectAiChat_DeleteRequirementFolder;
    public static string CreateRequirementDocument => WorkflowText.ProjectAiChat_CreateRequirementDocument;
    public static string UpdateRequirementDocument => WorkflowText.ProjectAiChat_UpdateRequirementDocument;
    public static string CopyRequirementDocument => WorkflowText.ProjectAiChat_CopyRequirementDocument;
    public static string MoveRequirementDocument => WorkflowText.ProjectAiChat_MoveRequirementDocument;
    public static string ReorderRequirementDocument => WorkflowText.ProjectAiChat_ReorderRequirementDocument;
    public static string DeleteRequirementDocument => WorkflowText.ProjectAiChat_DeleteRequirementDocument;
    public static string CreateRequirementChapter => WorkflowText.ProjectAiChat_CreateRequirementChapter;
    public static string UpdateRequirementChapter => WorkflowText.ProjectAiChat_UpdateRequirementChapter;
    public static string CopyRequirementChapter => WorkflowText.ProjectAiChat_CopyRequirementChapter;
    public static string MoveRequirementChapter => WorkflowText.ProjectAiChat_MoveRequirementChapter;
    public static string ReorderRequirementChapter => WorkflowText.ProjectAiChat_ReorderRequirementChapter;
    public static string DeleteRequirementChapter => WorkflowText.ProjectAiChat_DeleteRequirementChapter;
    /// <summary>
    /// Test containers and test plans each have eight labels: the six standard verbs plus Archive
    /// and Restore. They are the only objects in this list that have the Archive and Restore pair.
    /// </summary>
    public static string CreateTestContainer => WorkflowText.ProjectAiChat_CreateTestContainer;
    public static string UpdateTestContainer => WorkflowText.ProjectAiChat_UpdateTestContainer;
    public static string CopyTestContainer => WorkflowText.ProjectAiChat_CopyTestContainer;
    public static string MoveTestContainer => WorkflowText.ProjectAiChat_MoveTestContainer;
    public static string ReorderTestContainer => WorkflowText.ProjectAiChat_ReorderTestContainer;
    public static string DeleteTestContainer => WorkflowText.ProjectAiChat_DeleteTestContainer;
    public static string ArchiveTestContainer => WorkflowText.ProjectAiChat_ArchiveTestContainer;
    public static string RestoreTestContainer => WorkflowText.ProjectAiChat_RestoreTestContainer;
    public static string CreateTestPlan => WorkflowText.ProjectAiChat_CreateTestPlan;
    public static string UpdateTestPlan => WorkflowText.ProjectAiChat_UpdateTestPlan;
    public static string CopyTestPlan => WorkflowText.ProjectAiChat_CopyTestPlan;
    public static string MoveTestPlan => WorkflowText.ProjectAiChat_MoveTestPlan;
    public static string ReorderTestPlan => WorkflowText.ProjectAiChat_ReorderTestPlan;
    public static string DeleteTestPlan => WorkflowText.ProjectAiChat_DeleteTestPlan;
    public static string ArchiveTestPlan => WorkflowText.ProjectAiChat_ArchiveTestPlan;
    public static string RestoreTestPlan => WorkflowText.ProjectAiChat_RestoreTestPlan;
    /// <summary>
    /// Planned test units and planned test cases have no Create label in this block. The only
    /// caption for adding planned content is AddPlannedContentFromLibrary, further down.
    /// </summary>
    public static string UpdatePlannedTestUnit => WorkflowText.ProjectAiChat_UpdatePlannedTestUnit;
    public static string CopyPlannedTestUnit => WorkflowText.ProjectAiChat_CopyPlannedTestUnit;
    public static string MovePlannedTestUnit => WorkflowText.ProjectAiChat_MovePlannedTestUnit;
    public static string ReorderPlannedTestUnit => WorkflowText.ProjectAiChat_ReorderPlannedTestUnit;
    public static string DeletePlannedTestUnit => WorkflowText.ProjectAiChat_DeletePlannedTestUnit;
    public static string UpdatePlannedTestCase => WorkflowText.ProjectAiChat_UpdatePlannedTestCase;
    /// <summary>
    /// The planned-case variant labels mirror the library-case ones above (variant texts, quick
    /// rows, promoted attributes), but they read separate keys, so their wording can differ.
    /// </summary>
    public static string UpdatePlannedTestCaseVariantTexts => WorkflowText.ProjectAiChat_UpdatePlannedTestCaseVariantTexts;
    public static string ReplacePlannedTestCaseVariantQuickRows => WorkflowText.ProjectAiChat_ReplacePlannedTestCaseVariantQuickRows;
    public static string UpdatePlannedTestCaseVariantPromotedAttributes => WorkflowText.ProjectAiChat_UpdatePlannedTestCaseVariantPromotedAttributes;
    public static string CopyPlannedTestCase => WorkflowText.ProjectAiChat_CopyPlannedTestCase;
    public static string MovePlannedTestCase => WorkflowText.ProjectAiChat_MovePlannedTestCase;
    public static string ReorderPlannedTestCase => WorkflowText.ProjectAiChat_ReorderPlannedTestCase;
    public static string DeletePlannedTestCase => WorkflowText.ProjectAiChat_DeletePlannedTestCase;
    /// <summary>
    /// The planned-content destination has a field caption, a search prompt and a select prompt.
    /// TemplateContext and RunContext after them are two separate captions, and this class does not
    /// decide which one applies.
    /// </summary>
    public static string PlannedContentDestination => WorkflowText.ProjectAiChat_PlannedContentDestination;
    public static string SearchPlannedContentDestinations => WorkflowText.ProjectAiChat_SearchPlannedContentDestinations;
    public static string SelectPlannedContentDestination => WorkflowText.ProjectAiChat_SelectPlannedContentDestination;
    public static string PlannedContentTemplateContext => WorkflowText.ProjectAiChat_PlannedContentTemplateContext;
    public static string PlannedContentRunContext => WorkflowText.ProjectAiChat_PlannedContentRunContext;
    /// <summary>
    /// Predefined test environments have Create, Update, Reorder and Delete labels but no Copy or
    /// Move. UpdateTestEnvironment below is a separate label with its own key.
    /// </summary>
    public static string CreatePredefinedTestEnvironment => WorkflowText.ProjectAiChat_CreatePredefinedTestEnvironment;
    public static string UpdatePredefinedTestEnvironment => WorkflowText.ProjectAiChat_UpdatePredefinedTestEnvironment;
    public static string ReorderPredefinedTestEnvironment => WorkflowText.ProjectAiChat_ReorderPredefinedTestEnvironment;
    public static string DeletePredefinedTestEnvironment => WorkflowText.ProjectAiChat_DeletePredefinedTestEnvironment;
    public static string UpdateTestEnvironment => WorkflowText.ProjectAiChat_UpdateTestEnvironment;
    public static string EnvironmentName => WorkflowText.ProjectAiChat_EnvironmentName;
    public static string EnvironmentNamePlaceholder => WorkflowText.ProjectAiChat_EnvironmentNamePlaceholder;
    public static string EnvironmentDescription => WorkflowText.ProjectAiChat_EnvironmentDescription;
    public static string EnvironmentDescriptionHint => WorkflowText.ProjectAiChat_EnvironmentDescriptionHint;
    /// <summary>
    /// Unlike ReviewCommentTooLong, no maximum is formatted into these two messages. If the texts
    /// name a limit, that number is fixed in the resource and must be kept in step with the
    /// validation by hand.
    /// </summary>
    public static string EnvironmentNameTooLong => WorkflowText.ProjectAiChat_EnvironmentNameTooLong;
    public static string EnvironmentDescriptionTooLong => WorkflowText.ProjectAiChat_EnvironmentDescriptionTooLong;
    /// <summary>
    /// EnvironmentTemplateSource and TestEnvironmentSource are two field captions, and each has its
    /// own search prompt on the lines that follow.
    /// </summary>
    public static string EnvironmentTemplateSource => WorkflowText.ProjectAiChat_EnvironmentTemplateSource;
    public static string TestEnvironmentSource => WorkflowText.ProjectAiChat_TestEnvironmentSource;
    public static string SearchEnvironmentTemplates => WorkflowText.ProjectAiChat_SearchEnvironmentTemplates;
    public static string SearchTestEnvironments => WorkflowText.ProjectAiChat_SearchTestEnvironments;
    /// <summary>
    /// The AllowMcp captions exist once per write area: test planning here, and later change
    /// intelligence, knowledge guidelines, release contexts, reviews and project user group
    /// administration. Only the user group one has a matching Hint property, and a new area needs
    /// its own entry.
    /// </summary>
    public static string AllowMcpTestPlanningWrites => WorkflowText.ProjectAiChat_AllowMcpTestPlanningWrites;
    /// <summary>
    /// ActionTitle and its placeholder are separate keys, so the placeholder can show sample text
    /// that differs from the field label.
    /// </summary>
    public static string ActionTitle => WorkflowText.ProjectAiChat_ActionTitle;
    public static string ActionTitlePlaceholder => WorkflowText.ProjectAiChat_ActionTitlePlaceholder;
    public static string RequirementDescription => WorkflowText.ProjectAiChat_RequirementDescription;
    public static string RequirementDescriptionHint => WorkflowText.ProjectAiChat_RequirementDescriptionHint;
    /// <summary>
    /// These are field captions for the action editor. Several of them have matching Search and
    /// Select texts on the lines that follow.
    /// </summary>
    public static string TargetTestUnit => WorkflowText.ProjectAiChat_TargetTestUnit;
    public static string ActionSource => WorkflowText.ProjectAiChat_ActionSource;
    public static string RequirementParent => WorkflowText.ProjectAiChat_RequirementParent;
    public static string TestPlanningParent => WorkflowText.ProjectAiChat_TestPlanningParent;
    public static string PlanningAttachmentOwner => WorkflowText.ProjectAiChat_PlanningAttachmentOwner;
    public static string ActionDestination => WorkflowText.ProjectAiChat_ActionDestination;
    public static string RequirementChapterDestination => WorkflowText.ProjectAiChat_RequirementChapterDestination;
    public static string DependencyDestination => WorkflowText.ProjectAiChat_DependencyDestination;
    public static string RequiredTestCaseDestination => WorkflowText.ProjectAiChat_RequiredTestCaseDestination;
    public static string TestCaseSource => WorkflowText.ProjectAiChat_TestCaseSource;
    /// <summary>
    /// Most search prompts pair with a field caption above and a select prompt below. For example,
    /// RequirementParent goes with SearchRequirementParents and SelectRequirementParent. Not every
    /// field has all three: PlanningAttachmentOwner has a search prompt but no select prompt,
    /// TestCaseSource has neither, and TargetTestUnit and ActionSource have no select text of their
    /// own besides the generic SelectTarget.
    /// </summary>
    public static string SearchTargetTestUnits => WorkflowText.ProjectAiChat_SearchTargetTestUnits;
    public static string SearchActionSources => WorkflowText.ProjectAiChat_SearchActionSources;
    public static string SearchRequirementParents => WorkflowText.ProjectAiChat_SearchRequirementParents;
    public static string SearchTestPlanningParents => WorkflowText.ProjectAiChat_SearchTestPlanningParents;
    public static string SearchPlanningAttachmentOwners => WorkflowText.ProjectAiChat_SearchPlanningAttachmentOwners;
    public static string SearchActionDestinations => WorkflowText.ProjectAiChat_SearchActionDestinations;
    public static string SearchRequirementChapters => WorkflowText.ProjectAiChat_SearchRequirementChapters;
    public static string SearchDependencies => WorkflowText.ProjectAiChat_SearchDependencies;
    public static string SearchRequiredTestCases => WorkflowText.ProjectAiChat_SearchRequiredTestCases;
    /// <summary>
    /// This is separate from ProjectImportTopLevel further down, so the general pickers and the
    /// import picker can word the root level differently.
    /// </summary>
    public static string TopLevel => WorkflowText.ProjectAiChat_TopLevel;
    public static string SelectTarget => WorkflowText.ProjectAiChat_SelectTarget;
    public static string SelectRequirementParent => WorkflowText.ProjectAiChat_SelectRequirementParent;
    public static string SelectTestPlanningParent => WorkflowText.ProjectAiChat_SelectTestPlanningParent;
    public static string SelectDestination => WorkflowText.ProjectAiChat_SelectDestination;
    public static string SelectRequirementChapter => WorkflowText.ProjectAiChat_SelectRequirementChapter;
    public static string SelectDependency => WorkflowText.ProjectAiChat_SelectDependency;
    public static string SelectRequiredTestCase => WorkflowText.ProjectAiChat_SelectRequiredTestCase;
    /// <summary>
    /// The four direction captions are first, up, down and last. Any mapping from these captions to
    /// the value sent with a reorder action is done by the caller, not here.
    /// </summary>
    public static string ReorderDirection => WorkflowText.ProjectAiChat_ReorderDirection;
    public static string DirectionFirst => WorkflowText.ProjectAiChat_DirectionFirst;
    public static string DirectionUp => WorkflowText.ProjectAiChat_DirectionUp;
    public static string DirectionDown => WorkflowText.ProjectAiChat_DirectionDown;
    public static string DirectionLast => WorkflowText.ProjectAiChat_DirectionLast;
    /// <summary>
    /// VariantConfiguration and its hint are separate entries. Keeping them apart lets a view show
    /// the hint on its own, for example as help text.
    /// </summary>
    public static string VariantConfiguration => WorkflowText.ProjectAiChat_VariantConfiguration;
    public static string VariantConfigurationHint => WorkflowText.ProjectAiChat_VariantConfigurationHint;
    public static string AddVariant => WorkflowText.ProjectAiChat_AddVariant;
    public static string Variant => WorkflowText.ProjectAiChat_Variant;
    /// <summary>
    /// The primary variant has its own caption, separate from the generic Variant label above it.
    /// Which variant counts as primary is not decided in this class.
    /// </summary>
    public static string PrimaryVariant => WorkflowText.ProjectAiChat_PrimaryVariant;
    public static string RemoveVariant => WorkflowText.ProjectAiChat_RemoveVariant;
    /// <summary>
    /// The variant move captions are separate from MoveQuickRowUp and MoveQuickRowDown below, so
    /// the two lists can use different wording.
    /// </summary>
    public static string MoveVariantUp => WorkflowText.ProjectAiChat_MoveVariantUp;
    public static string MoveVariantDown => WorkflowText.ProjectAiChat_MoveVariantDown;
    /// <summary>
    /// This is a caption for a variant slot that has no value. It reads its own key and is not an
    /// empty string.
    /// </summary>
    public static string NoVariantValue => WorkflowText.ProjectAiChat_NoVariantValue;
    public static string VariantTexts => WorkflowText.ProjectAiChat_VariantTexts;
    public static string SelectVariant => WorkflowText.ProjectAiChat_SelectVariant;
    /// <summary>
    /// Prerequisites, TestSteps and ExpectedResults are text field captions. The presentation
    /// settings further down have their own toggles for the same three fields, and those read
    /// different keys.
    /// </summary>
    public static string Prerequisites => WorkflowText.ProjectAiChat_Prerequisites;
    public static string TestSteps => WorkflowText.ProjectAiChat_TestSteps;
    public static string ExpectedResults => WorkflowText.ProjectAiChat_ExpectedResults;
    /// <summary>
    /// QuickRows, its hint, and the add, remove and move captions form the quick-row editor's text
    /// set. None of them takes a row number.
    /// </summary>
    public static string QuickRows => WorkflowText.ProjectAiChat_QuickRows;
    public static string QuickRowsHint => WorkflowText.ProjectAiChat_QuickRowsHint;
    public static string AddQuickRow => WorkflowText.ProjectAiChat_AddQuickRow;
    public static string RemoveQuickRow => WorkflowText.ProjectAiChat_RemoveQuickRow;
    public static string MoveQuickRowUp => WorkflowText.ProjectAiChat_MoveQuickRowUp;
    public static string MoveQuickRowDown => WorkflowText.ProjectAiChat_MoveQuickRowDown;
    /// <summary>
    /// This is the generic loading and failure pair. Most workbenches further down have their own
    /// pair with the area in the key, such as KnowledgeGuidelineLoading and
    /// KnowledgeGuidelineLoadFailed, so changing this one does not change theirs.
    /// </summary>
    public static string ActionContextLoading => WorkflowText.ProjectAiChat_ActionContextLoading;
    public static string ActionContextFailed => WorkflowText.ProjectAiChat_ActionContextFailed;
    /// <summary>
    /// These two guard messages are plain texts. Whether a source has been selected is checked by
    /// the caller, and these entries only provide the wording.
    /// </summary>
    public static string SelectSourceFirst => WorkflowText.ProjectAiChat_SelectSourceFirst;
    public static string SelectAttributeSourceFirst => WorkflowText.ProjectAiChat_SelectAttributeSourceFirst;
    public static string NoVariantGroups => WorkflowText.ProjectAiChat_NoVariantGroups;
    /// <summary>
    /// This class only provides the message. Detecting a duplicate variant configuration happens
    /// wherever the caller validates the variants.
    /// </summary>
    public static string DuplicateVariantConfiguration => WorkflowText.ProjectAiChat_DuplicateVariantConfiguration;
    public static string NoQuickFields => WorkflowText.ProjectAiChat_NoQuickFields;
    /// <summary>
    /// Promoted attributes and object attributes each have a caption and a hint, and each has its
    /// own empty-state text further down (NoPromotedFields and NoObjectAttributes).
    /// </summary>
    public static string PromotedAttributes => WorkflowText.ProjectAiChat_PromotedAttributes;
    public static string PromotedAttributesHint => WorkflowText.ProjectAiChat_PromotedAttributesHint;
    public static string ObjectAttributes => WorkflowText.ProjectAiChat_ObjectAttributes;
    public static string ObjectAttributesHint => WorkflowText.ProjectAiChat_ObjectAttributesHint;
    public static string AddAttribute => WorkflowText.ProjectAiChat_AddAttribute;
    public static string AddCustomAttribute => WorkflowText.ProjectAiChat_AddCustomAttribute;
    public static string SelectAttributeTemplate => WorkflowText.ProjectAiChat_SelectAttributeTemplate;
    public static string AttributeName => WorkflowText.ProjectAiChat_AttributeName;
    public static string AttributeCategory => WorkflowText.ProjectAiChat_AttributeCategory;
    public static string AttributeValue => WorkflowText.ProjectAiChat_AttributeValue;
    /// <summary>
    /// AttributeEntail reads a different key from ObjectPermissionEntail in the permission section,
    /// so the same word can be translated differently in the two places.
    /// </summary>
    public static string AttributeEntail => WorkflowText.ProjectAiChat_AttributeEntail;
    /// <summary>
    /// The inherited and local captions label where an attribute comes from. This class does not
    /// decide which one applies.
    /// </summary>
    public static string AttributeInherited => WorkflowText.ProjectAiChat_AttributeInherited;
    public static string AttributeLocal => WorkflowText.ProjectAiChat_AttributeLocal;
    public static string RemoveAttribute => WorkflowText.ProjectAiChat_RemoveAttribute;
    public static string NoPromotedFields => WorkflowText.ProjectAiChat_NoPromotedFields;
    public static string NoObjectAttributes => WorkflowText.ProjectAiChat_NoObjectAttributes;
    /// <summary>
    /// RequiredField and PreviewField are marker captions. Neither one checks anything itself.
    /// </summary>
    public static string RequiredField => WorkflowText.ProjectAiChat_RequiredField;
    public static string PreviewField => WorkflowText.ProjectAiChat_PreviewField;
    /// <summary>
    /// These are nine change-summary captions: variants, quick rows and attributes, each with
    /// added, updated and removed. None of them takes a count here, so any number shown next to
    /// them is supplied by the caller.
    /// </summary>
    public static string VariantsAdded => WorkflowText.ProjectAiChat_VariantsAdded;
    public static string VariantsUpdated => WorkflowText.ProjectAiChat_VariantsUpdated;
    public static string VariantsRemoved => WorkflowText.ProjectAiChat_VariantsRemoved;
    public static string QuickRowsAdded => WorkflowText.ProjectAiChat_QuickRowsAdded;
    public static string QuickRowsUpdated => WorkflowText.ProjectAiChat_QuickRowsUpdated;
    public static string QuickRowsRemoved => WorkflowText.ProjectAiChat_QuickRowsRemoved;
    public static string AttributesAdded => WorkflowText.ProjectAiChat_AttributesAdded;
    public static string AttributesUpdated => WorkflowText.ProjectAiChat_AttributesUpdated;
    public static string AttributesRemoved => WorkflowText.ProjectAiChat_AttributesRemoved;
    /// <summary>
    /// RequirementLink, TestCaseDependency and DependencyOrderPosition label the link and
    /// dependency previews. The order position is a caption only, and no number is formatted in.
    /// </summary>
    public static string RequirementLink => WorkflowText.ProjectAiChat_RequirementLink;
    public static string TestCaseDependency => WorkflowText.ProjectAiChat_TestCaseDependency;
    public static string DependencyOrderPosition => WorkflowText.ProjectAiChat_DependencyOrderPosition;
    public static string Attachment => WorkflowText.ProjectAiChat_Attachment;
    public static string AttachmentDisplayName => WorkflowText.ProjectAiChat_AttachmentDisplayName;
    public static string AttachmentRemarks => WorkflowText.ProjectAiChat_AttachmentRemarks;
    public static string AttachmentFile => WorkflowText.ProjectAiChat_AttachmentFile;
    public static string ChooseAttachmentFile => WorkflowText.ProjectAiChat_ChooseAttachmentFile;
    public static string AttachmentDropHint => WorkflowText.ProjectAiChat_AttachmentDropHint;
    /// <summary>
    /// Staging and Staged are two separate states with their own keys. Which one shows while an
    /// upload is in progress is up to the caller.
    /// </summary>
    public static string AttachmentStaging => WorkflowText.ProjectAiChat_AttachmentStaging;
    public static string AttachmentStaged => WorkflowText.ProjectAiChat_AttachmentStaged;
    /// <summary>
    /// This is a message text only. The check that a file was chosen is done by the caller.
    /// </summary>
    public static string AttachmentFileRequired => WorkflowText.ProjectAiChat_AttachmentFileRequired;
    public static string SelectAttachment => WorkflowText.ProjectAiChat_SelectAttachment;
    public static string NoAttachments => WorkflowText.ProjectAiChat_NoAttachments;
    public static string AttachmentUpdateHint => WorkflowText.ProjectAiChat_AttachmentUpdateHint;
    public static string AttachmentDeleteHint => WorkflowText.ProjectAiChat_AttachmentDeleteHint;
    /// <summary>
    /// Name changes and remarks changes have separate summary captions, so a preview can report
    /// each one on its own.
    /// </summary>
    public static string AttachmentNameChanged => WorkflowText.ProjectAiChat_AttachmentNameChanged;
    public static string AttachmentRemarksChanged => WorkflowText.ProjectAiChat_AttachmentRemarksChanged;
    /// <summary>
    /// These empty-state texts are split by target kind: general, promoted attributes, planned
    /// variant promoted attributes, object attributes, requirement links and dependencies. The
    /// caller must pick the one that matches the picker.
    /// </summary>
    public static string NoActionTargets => WorkflowText.ProjectAiChat_NoActionTargets;
    public static string NoPromotedAttributeTargets => WorkflowText.ProjectAiChat_NoPromotedAttributeTargets;
    public static string NoPlannedVariantPromotedAttributeTargets => WorkflowText.ProjectAiChat_NoPlannedVariantPromotedAttributeTargets;
    public static string NoObjectAttributeTargets => WorkflowText.ProjectAiChat_NoObjectAttributeTargets;
    public static string NoRequirementLinkTargets => WorkflowText.ProjectAiChat_NoRequirementLinkTargets;
    public static string NoDependencyTargets => WorkflowText.ProjectAiChat_NoDependencyTargets;
    /// <summary>
    /// NoExistingDependencies reads a different key from NoDependencyTargets above it. They are two
    /// distinct empty states.
    /// </summary>
    public static string NoExistingDependencies => WorkflowText.ProjectAiChat_NoExistingDependencies;
    /// <summary>
    /// This is the overflow caption for the general target pickers. Other areas use their own
    /// overflow texts, such as PlannedLibraryMoreSources, MoreProjectImportSources and
    /// RequirementWordExportMoreTargets.
    /// </summary>
    public static string MoreActionTargets => WorkflowText.ProjectAiChat_MoreActionTargets;
    /// <summary>
    /// Before and after labels and the risk captions used in the action preview. The risk levels
    /// run from draft-only up to secret writes.
    /// </summary>
    public static string Before => WorkflowText.ProjectAiChat_Before;
    /// <summary>
    /// Before and After read independent keys. A preview that shows no prior state still uses its
    /// own text for the missing side.
    /// </summary>
    public static string After => WorkflowText.ProjectAiChat_After;
    public static string Risk => WorkflowText.ProjectAiChat_Risk;
    /// <summary>
    /// This caption takes no count, so any number of affected objects shown beside it comes from
    /// the caller.
    /// </summary>
    public static string AffectedObjects => WorkflowText.ProjectAiChat_AffectedObjects;
    public static string RiskDraftOnly => WorkflowText.ProjectAiChat_RiskDraftOnly;
    public static string RiskNonDestructiveWrite => WorkflowText.ProjectAiChat_RiskNonDestructiveWrite;
    public static string RiskStructuralWrite => WorkflowText.ProjectAiChat_RiskStructuralWrite;
    public static string RiskDestructiveWrite => WorkflowText.ProjectAiChat_RiskDestructiveWrite;
    public static string RiskAdministrativeWrite => WorkflowText.ProjectAiChat_RiskAdministrativeWrite;
    public static string RiskSecretWrite => WorkflowText.ProjectAiChat_RiskSecretWrite;
    /// <summary>
    /// OpenActionResult is a link caption. Where the link points is decided elsewhere.
    /// </summary>
    public static string OpenActionResult => WorkflowText.ProjectAiChat_OpenActionResult;
    /// <summary>
    /// CheckPreview, ActionPreview and CommitAction are separate captions. This class does not
    /// enforce any order between previewing and committing, so the chat flow must do that.
    /// </summary>
    public static string CheckPreview => WorkflowText.ProjectAiChat_CheckPreview;
    public static string ActionPreview => WorkflowText.ProjectAiChat_ActionPreview;
    public static string CommitAction => WorkflowText.ProjectAiChat_CommitAction;
    /// <summary>
    /// Completed, Failed and Working are three status captions. Choosing between them by the state
    /// of an action is left to the caller.
    /// </summary>
    public static string ActionCompleted => WorkflowText.ProjectAiChat_ActionCompleted;
    public static string ActionFailed => WorkflowText.ProjectAiChat_ActionFailed;
    public static string ActionWorking => WorkflowText.ProjectAiChat_ActionWorking;
    /// <summary>
    /// Change intelligence action group, covering manifests and path mappings.
    /// </summary>
    public static string ActionGroupChangeIntelligence => WorkflowText.ProjectAiChat_ActionGroupChangeIntelligence;
    /// <summary>
    /// The change intelligence actions are Create, Update and Delete for manifests and for
    /// mappings. Neither one has Copy, Move or Reorder labels.
    /// </summary>
    public static string CreateChangeManifest => WorkflowText.ProjectAiChat_CreateChangeManifest;
    public static string UpdateChangeManifest => WorkflowText.ProjectAiChat_UpdateChangeManifest;
    public static string DeleteChangeManifest => WorkflowText.ProjectAiChat_DeleteChangeManifest;
    public static string CreateChangeMapping => WorkflowText.ProjectAiChat_CreateChangeMapping;
    public static string UpdateChangeMapping => WorkflowText.ProjectAiChat_UpdateChangeMapping;
    public static string DeleteChangeMapping => WorkflowText.ProjectAiChat_DeleteChangeMapping;
    /// <summary>
    /// This is the change intelligence counterpart of the AllowMcp caption in the test planning
    /// section. It reads its own key.
    /// </summary>
    public static string AllowMcpChangeIntelligenceWrites => WorkflowText.ProjectAiChat_AllowMcpChangeIntelligenceWrites;
    public static string ChangeManifest => WorkflowText.ProjectAiChat_ChangeManifest;
    public static string ChangeMapping => WorkflowText.ProjectAiChat_ChangeMapping;
    /// <summary>
    /// Manifests and mappings have separate title captions, so the editor heading can differ
    /// between the two object types.
    /// </summary>
    public static string ChangeManifestTitle => WorkflowText.ProjectAiChat_ChangeManifestTitle;
    public static string ChangeMappingTitle => WorkflowText.ProjectAiChat_ChangeMappingTitle;
    public static string ChangeSourceSystem => WorkflowText.ProjectAiChat_ChangeSourceSystem;
    public static string ChangeExternalId => WorkflowText.ProjectAiChat_ChangeExternalId;
    public static string ChangeBuildReference => WorkflowText.ProjectAiChat_ChangeBuildReference;
    public static string ChangeBranch => WorkflowText.ProjectAiChat_ChangeBranch;
    public static string ChangeCommit => WorkflowText.ProjectAiChat_ChangeCommit;
    /// <summary>
    /// This is a label only. Any conversion of the shown time to or from UTC is done by whoever
    /// renders the value.
    /// </summary>
    public static string ChangeChangedUtc => WorkflowText.ProjectAiChat_ChangeChangedUtc;
    /// <summary>
    /// This caption labels the status field. The status values themselves come from
    /// ChangeManifestStatusText further down.
    /// </summary>
    public static string ChangeStatus => WorkflowText.ProjectAiChat_ChangeStatus;
    public static string ChangePaths => WorkflowText.ProjectAiChat_ChangePaths;
    /// <summary>
    /// The paths and links fields each have a hint (ChangePathsHint and ChangeLinksHint), while
    /// ChangePathPattern and ChangeComponent have none.
    /// </summary>
    public static string ChangePathsHint => WorkflowText.ProjectAiChat_ChangePathsHint;
    public static string ChangePathPattern => WorkflowText.ProjectAiChat_ChangePathPattern;
    public static string ChangeComponent => WorkflowText.ProjectAiChat_ChangeComponent;
    public static string ChangeRequirements => WorkflowText.ProjectAiChat_ChangeRequirements;
    public static string ChangeTestCases => WorkflowText.ProjectAiChat_ChangeTestCases;
    public static string ChangeLinks => WorkflowText.ProjectAiChat_ChangeLinks;
    public static string ChangeLinksHint => WorkflowText.ProjectAiChat_ChangeLinksHint;
    /// <summary>
    /// Search prompts and empty states come in matched pairs for manifests and mappings.
    /// </summary>
    public static string SearchChangeManifests => WorkflowText.ProjectAiChat_SearchChangeManifests;
    public static string SearchChangeMappings => WorkflowText.ProjectAiChat_SearchChangeMappings;
    public static string NoChangeManifests => WorkflowText.ProjectAiChat_NoChangeManifests;
    public static string NoChangeMappings => WorkflowText.ProjectAiChat_NoChangeMappings;
    /// <summary>
    /// The loading and load-failed pair is specific to this area and separate from
    /// ActionContextLoading and ActionContextFailed.
    /// </summary>
    public static string ChangeIntelligenceLoading => WorkflowText.ProjectAiChat_ChangeIntelligenceLoading;
    public static string ChangeIntelligenceLoadFailed => WorkflowText.ProjectAiChat_ChangeIntelligenceLoadFailed;
    /// <summary>
    /// This is a message text only. The check that at least one link is present is done by the
    /// caller.
    /// </summary>
    public static string ChangeLinksRequired => WorkflowText.ProjectAiChat_ChangeLinksRequired;
    /// <summary>
    /// Manifest status text is delegated to the change intelligence web localization, so the chat
    /// and the change intelligence pages show the same wording for each status.
    /// </summary>
    public static string ChangeManifestStatusText(ProjectChangeManifestStatus value) => ProjectChangeIntelligenceWebLocalization.Status(value);
    /// <summary>
    /// General chat page texts: history, composer, evidence panel, retry and edit of questions.
    /// </summary>
    public static string PageTitle => WorkflowText.ProjectAiChat_PageTitle;
    public static string ChatHistory => WorkflowText.ProjectAiChat_ChatHistory;
    /// <summary>
    /// Close, hide and show are three separate history captions. Which one appears depends on the
    /// panel state, and this class knows nothing about that state.
    /// </summary>
    public static string CloseChatHistory => WorkflowText.ProjectAiChat_CloseChatHistory;
    public static string HideChatHistory => WorkflowText.ProjectAiChat_HideChatHistory;
    public static string ShowChatHistory => WorkflowText.ProjectAiChat_ShowChatHistory;
    public static string ProjectChat => WorkflowText.ProjectAiChat_ProjectChat;
    public static string NewChat => WorkflowText.ProjectAiChat_NewChat;
    /// <summary>
    /// NewChat and NewProjectChat read different keys, so the two entry points can be worded
    /// differently.
    /// </summary>
    public static string NewProjectChat => WorkflowText.ProjectAiChat_NewProjectChat;
    public static string SearchChats => WorkflowText.ProjectAiChat_SearchChats;
    public static string PreviousChats => WorkflowText.ProjectAiChat_PreviousChats;
    /// <summary>
    /// There are two empty states here: one for no chats at all and one for a search with no
    /// matches. The caller picks the right one.
    /// </summary>
    public static string NoChats => WorkflowText.ProjectAiChat_NoChats;
    public static string NoMatchingChats => WorkflowText.ProjectAiChat_NoMatchingChats;
    public static string MoreExamples => WorkflowText.ProjectAiChat_MoreExamples;
    public static string Examples => WorkflowText.ProjectAiChat_Examples;
    /// <summary>
    /// ReadOnly and ReadAndActions are captions for two chat modes. The mode itself is decided by
    /// the access checks, not here.
    /// </summary>
    public static string ReadOnly => WorkflowText.ProjectAiChat_ReadOnly;
    public static string ReadAndActions => WorkflowText.ProjectAiChat_ReadAndActions;
    public static string AskAiAboutThis => WorkflowText.ProjectAiChat_AskAiAboutThis;
    public static string AskAiAboutSelection => WorkflowText.ProjectAiChat_AskAiAboutSelection;
    /// <summary>
    /// No number is passed into this text. The limit shown to the user is whatever the resource
    /// wording says, and if the enforced selection limit changes, both the resource text and this
    /// member name still refer to four.
    /// </summary>
    public static string SelectUpToFourForAi => WorkflowText.ProjectAiChat_SelectUpToFourForAi;
    public static string Context => WorkflowText.ProjectAiChat_Context;
    public static string RemoveContext => WorkflowText.ProjectAiChat_RemoveContext;
    /// <summary>
    /// Three context errors are kept apart: unsupported version, too large and unavailable. None of
    /// them formats a size or version into the text.
    /// </summary>
    public static string ContextVersionUnsupported => WorkflowText.ProjectAiChat_ContextVersionUnsupported;
    public static string ContextTooLarge => WorkflowText.ProjectAiChat_ContextTooLarge;
    public static string ContextUnavailable => WorkflowText.ProjectAiChat_ContextUnavailable;
    public static string RequestFailed => WorkflowText.ProjectAiChat_RequestFailed;
    public static string Subtitle => WorkflowText.ProjectAiChat_Subtitle;
    public static string RenameChat => WorkflowText.ProjectAiChat_RenameChat;
    /// <summary>
    /// Pin and Unpin are separate captions, like ShowEvidence and HideEvidence below. The caller
    /// chooses between them from the current state.
    /// </summary>
    public static string PinChat => WorkflowText.ProjectAiChat_PinChat;
    public static string UnpinChat => WorkflowText.ProjectAiChat_UnpinChat;
    public static string DeleteChat => WorkflowText.ProjectAiChat_DeleteChat;
    public static string ShowEvidence => WorkflowText.ProjectAiChat_ShowEvidence;
    public static string HideEvidence => WorkflowText.ProjectAiChat_HideEvidence;
    public static string FreeProjectChat => WorkflowText.ProjectAiChat_FreeProjectChat;
    public static string WelcomeHeading => WorkflowText.ProjectAiChat_WelcomeHeading;
    public static string WelcomeDescription => WorkflowText.ProjectAiChat_WelcomeDescription;
    public static string OpenCapabilities => WorkflowText.ProjectAiChat_OpenCapabilities;
    /// <summary>
    /// The capability panel uses an eyebrow, a title and a description, the same three-part heading
    /// that RequirementWordExportEyebrow and ReviewEditorEyebrow use later.
    /// </summary>
    public static string CapabilitiesEyebrow => WorkflowText.ProjectAiChat_CapabilitiesEyebrow;
    public static string CapabilitiesTitle => WorkflowText.ProjectAiChat_CapabilitiesTitle;
    public static string CapabilitiesDescription => WorkflowText.ProjectAiChat_CapabilitiesDescription;
    public static string CapabilityContractHint => WorkflowText.ProjectAiChat_CapabilityContractHint;
    /// <summary>
    /// The Ask, Search and Investigate cards have Title, Description and Example texts. The
    /// Briefings, Lenses and Actions cards have no Example text, so a view looping over all six
    /// cards must handle the missing example.
    /// </summary>
    public static string CapabilityAskTitle => WorkflowText.ProjectAiChat_CapabilityAskTitle;
    public static string CapabilityAskDescription => WorkflowText.ProjectAiChat_CapabilityAskDescription;
    public static string CapabilityAskExample => WorkflowText.ProjectAiChat_CapabilityAskExample;
    public static string CapabilitySearchTitle => WorkflowText.ProjectAiChat_CapabilitySearchTitle;
    public static string CapabilitySearchDescription => WorkflowText.ProjectAiChat_CapabilitySearchDescription;
    public static string CapabilitySearchExample => WorkflowText.ProjectAiChat_CapabilitySearchExample;
    public static string CapabilityInvestigateTitle => WorkflowText.ProjectAiChat_CapabilityInvestigateTitle;
    public static string CapabilityInvestigateDescription => WorkflowText.ProjectAiChat_CapabilityInvestigateDescription;
    public static string CapabilityInvestigateExample => WorkflowText.ProjectAiChat_CapabilityInvestigateExample;
    public static string CapabilityBriefingsTitle => WorkflowText.ProjectAiChat_CapabilityBriefingsTitle;
    public static string CapabilityBriefingsDescription => WorkflowText.ProjectAiChat_CapabilityBriefingsDescription;
    public static string CapabilityLensesTitle => WorkflowText.ProjectAiChat_CapabilityLensesTitle;
    public static string CapabilityLensesDescription => WorkflowText.ProjectAiChat_CapabilityLensesDescription;
    public static string CapabilityActionsTitle => WorkflowText.ProjectAiChat_CapabilityActionsTitle;
    public static string CapabilityActionsDescription => WorkflowText.ProjectAiChat_CapabilityActionsDescription;
    /// <summary>
    /// These are button captions for the capability cards. CapabilityRequirementWordExportTitle and
    /// CapabilityRequirementWordExportDescription are declared much further down, in the
    /// requirement export section, even though they belong to the same panel pattern.
    /// </summary>
    public static string CapabilityTryQuestion => WorkflowText.ProjectAiChat_CapabilityTryQuestion;
    public static string CapabilityPrepareInvestigation => WorkflowText.ProjectAiChat_CapabilityPrepareInvestigation;
    public static string CapabilityOpenBriefings => WorkflowText.ProjectAiChat_CapabilityOpenBriefings;
    public static string CapabilityOpenLenses => WorkflowText.ProjectAiChat_CapabilityOpenLenses;
    /// <summary>
    /// MessageLabel and MessagePlaceholder are separate keys, so the accessible label and the
    /// visible placeholder can carry different text.
    /// </summary>
    public static string MessageLabel => WorkflowText.ProjectAiChat_MessageLabel;
    public static string MessagePlaceholder => WorkflowText.ProjectAiChat_MessagePlaceholder;
    public static string SendMessage => WorkflowText.ProjectAiChat_SendMessage;
    public static string ComposerHint => WorkflowText.ProjectAiChat_ComposerHint;
    /// <summary>
    /// StopAnswer and CurrentAnswer are captions only. Cancelling an answer in progress is done by
    /// the chat script, not here.
    /// </summary>
    public static string StopAnswer => WorkflowText.ProjectAiChat_StopAnswer;
    public static string CurrentAnswer => WorkflowText.ProjectAiChat_CurrentAnswer;
    public static string DataAndSources => WorkflowText.ProjectAiChat_DataAndSources;
    public static string CloseEvidence => WorkflowText.ProjectAiChat_CloseEvidence;
    /// <summary>
    /// NoDataSelected and NoDataDescription form the empty state of the evidence panel, as a
    /// heading and a body text.
    /// </summary>
    public static string NoDataSelected => WorkflowText.ProjectAiChat_NoDataSelected;
    public static string NoDataDescription => WorkflowText.ProjectAiChat_NoDataDescription;
    public static string EvidenceSnapshot => WorkflowText.ProjectAiChat_EvidenceSnapshot;
    public static string UsedProjectData => WorkflowText.ProjectAiChat_UsedProjectData;
    /// <summary>
    /// Close, Retry, Save and Cancel are chat-specific copies of common words with their own keys,
    /// so changing a shared resource elsewhere does not change them.
    /// </summary>
    public static string Close => WorkflowText.ProjectAiChat_Close;
    public static string Retry => WorkflowText.ProjectAiChat_Retry;
    /// <summary>
    /// Edit and copy captions for questions and answers. CopyAnswerWithSources names a richer copy
    /// than CopyQuestion, but what gets copied is decided by the caller.
    /// </summary>
    public static string EditQuestion => WorkflowText.ProjectAiChat_EditQuestion;
    public static string CopyQuestion => WorkflowText.ProjectAiChat_CopyQuestion;
    public static string CopyAnswerWithSources => WorkflowText.ProjectAiChat_CopyAnswerWithSources;
    public static string Copied => WorkflowText.ProjectAiChat_Copied;
    /// <summary>
    /// EditingQuestion marks the edit state, and CancelEdit leaves it. Both are plain texts with no
    /// arguments.
    /// </summary>
    public static string EditingQuestion => WorkflowText.ProjectAiChat_EditingQuestion;
    public static string CancelEdit => WorkflowText.ProjectAiChat_CancelEdit;
    /// <summary>
    /// These entries are composite format strings, not plain labels. Callers fill in their
    /// placeholders, so translations must keep the same placeholders.
    /// </summary>
    public static string EditedTurnOriginFormat => WorkflowText.ProjectAiChat_EditedTurnOriginFormat;
    public static string RetryTurnOriginFormat => WorkflowText.ProjectAiChat_RetryTurnOriginFormat;
    /// <summary>
    /// SuggestedActions below is a plain caption, not a format string, even though it sits next to
    /// the format entries.
    /// </summary>
    public static string SuggestedTurnOriginFormat => WorkflowText.ProjectAiChat_SuggestedTurnOriginFormat;
    public static string SuggestedActions => WorkflowText.ProjectAiChat_SuggestedActions;
    /// <summary>
    /// These origin and suggestion texts are plain captions. The Unavailable variants are used when
    /// an origin, action or navigation target cannot be shown, and that choice is made by the
    /// caller.
    /// </summary>
    public static string NewAiRequest => WorkflowText.ProjectAiChat_NewAiRequest;
    public static string TurnOriginUnavailable => WorkflowText.ProjectAiChat_TurnOriginUnavailable;
    public static string SuggestedActionUnavailable => WorkflowText.ProjectAiChat_SuggestedActionUnavailable;
    public static string SuggestedNavigationUnavailable => WorkflowText.ProjectAiChat_SuggestedNavigationUnavailable;
    public static string Save => WorkflowText.ProjectAiChat_Save;
    public static string Cancel => WorkflowText.ProjectAiChat_Cancel;
    /// <summary>
    /// ConnectionInterrupted takes no argument. A wait time is only shown through
    /// RetryAfterSecondsFormat, which the caller must format.
    /// </summary>
    public static string ConnectionInterrupted => WorkflowText.ProjectAiChat_ConnectionInterrupted;
    /// <summary>
    /// Composite format string; the caller inserts the number of seconds to wait.
    /// </summary>
    public static string RetryAfterSecondsFormat => WorkflowText.ProjectAiChat_RetryAfterSecondsFormat;
    public static string UnavailableTitle => WorkflowText.ProjectAiChat_UnavailableTitle;
    public static string TitleRequired => WorkflowText.ProjectAiChat_TitleRequired;
    /// <summary>
    /// DeleteConfirmTitle and DeleteConfirmText are the title and body of the chat delete prompt.
    /// They do not insert the chat's name.
    /// </summary>
    public static string DeleteConfirmTitle => WorkflowText.ProjectAiChat_DeleteConfirmTitle;
    public static string DeleteConfirmText => WorkflowText.ProjectAiChat_DeleteConfirmText;
    public static string ProjectData => WorkflowText.ProjectAiChat_ProjectData;
    /// <summary>
    /// This caption only marks truncation. The class does not know the row limit or whether
    /// truncation happened.
    /// </summary>
    public static string PreviewTruncated => WorkflowText.ProjectAiChat_PreviewTruncated;
    public static string CurrentProjectData => WorkflowText.ProjectAiChat_CurrentProjectData;
    public static string ExcelDownloadTitle => WorkflowText.ProjectAiChat_ExcelDownloadTitle;
    /// <summary>
    /// This is a format string returned unformatted. The caller must fill its placeholders.
    /// CsvDownloadTitle has no matching aria format entry here.
    /// </summary>
    public static string ExcelDownloadAriaFormat => WorkflowText.ProjectAiChat_ExcelDownloadAriaFormat;
    public static string CsvDownloadTitle => WorkflowText.ProjectAiChat_CsvDownloadTitle;
    public static string NoMatchingRecords => WorkflowText.ProjectAiChat_NoMatchingRecords;
    /// <summary>
    /// Pinned and RecentChats are section headings for the history list, each with its own key.
    /// </summary>
    public static string Pinned => WorkflowText.ProjectAiChat_Pinned;
    public static string RecentChats => WorkflowText.ProjectAiChat_RecentChats;
    public static string DataPreview => WorkflowText.ProjectAiChat_DataPreview;
    /// <summary>
    /// Composite format string for the facts and sources counter.
    /// </summary>
    public static string FactsAndSourcesFormat => WorkflowText.ProjectAiChat_FactsAndSourcesFormat;
    /// <summary>
    /// NoFacts is the empty counterpart of FactsAndSourcesFormat above. The caller must use it when
    /// there is nothing to count, because the format string alone has no zero case.
    /// </summary>
    public static string NoFacts => WorkflowText.ProjectAiChat_NoFacts;
    public static string OpenSide => WorkflowText.ProjectAiChat_OpenSide;
    public static string Details => WorkflowText.ProjectAiChat_Details;
    /// <summary>
    /// UserLabel and ProjectAssistant label the two speakers in the transcript.
    /// </summary>
    public static string UserLabel => WorkflowText.ProjectAiChat_UserLabel;
    public static string ProjectAssistant => WorkflowText.ProjectAiChat_ProjectAssistant;
    /// <summary>
    /// RequestQueued, CollectingProjectContext, GeneratingAnswer and Thinking are separate progress
    /// captions. This class does not order them, so which one shows when is decided by the caller.
    /// </summary>
    public static string RequestQueued => WorkflowText.ProjectAiChat_RequestQueued;
    public static string CollectingProjectContext => WorkflowText.ProjectAiChat_CollectingProjectContext;
    public static string GeneratingAnswer => WorkflowText.ProjectAiChat_GeneratingAnswer;
    public static string Thinking => WorkflowText.ProjectAiChat_Thinking;
    /// <summary>
    /// AnswerFailed is distinct from RequestFailed further up and from AnswerChallengeFailed below,
    /// so each failure point can have its own wording.
    /// </summary>
    public static string AnswerFailed => WorkflowText.ProjectAiChat_AnswerFailed;
    /// <summary>
    /// ChallengeAnswer is the button caption and ChallengeAnswerDescription its explanation. The
    /// two Unavailable and Failed entries cover the cases where a challenge cannot start or does
    /// not finish.
    /// </summary>
    public static string ChallengeAnswer => WorkflowText.ProjectAiChat_ChallengeAnswer;
    public static string ChallengeAnswerDescription => WorkflowText.ProjectAiChat_ChallengeAnswerDescription;
    public static string AnswerChallengeUnavailable => WorkflowText.ProjectAiChat_AnswerChallengeUnavailable;
    public static string AnswerChallengeFailed => WorkflowText.ProjectAiChat_AnswerChallengeFailed;
    /// <summary>
    /// Like the turn-origin entries further up, this is a format string returned unformatted. Its
    /// placeholders must be filled by the caller and kept in every translation.
    /// </summary>
    public static string ChallengeTurnOriginFormat => WorkflowText.ProjectAiChat_ChallengeTurnOriginFormat;
    /// <summary>
    /// Texts for the answer challenge, which re-checks an earlier answer against current data. The
    /// outcomes shown are confirmed, weakened, contradicted or not assessable.
    /// </summary>
    public static string AnswerChallengeTitle => WorkflowText.ProjectAiChat_AnswerChallengeTitle;
    public static string AnswerChallengeDescription => WorkflowText.ProjectAiChat_AnswerChallengeDescription;
    public static string AnswerChallengeDisclaimer => WorkflowText.ProjectAiChat_AnswerChallengeDisclaimer;
    /// <summary>
    /// There are four outcome captions. Mapping a challenge result to one of them is done by the
    /// caller, and a new outcome would need a new entry here.
    /// </summary>
    public static string AnswerChallengeConfirmed => WorkflowText.ProjectAiChat_AnswerChallengeConfirmed;
    public static string AnswerChallengeWeakened => WorkflowText.ProjectAiChat_AnswerChallengeWeakened;
    public static string AnswerChallengeContradicted => WorkflowText.ProjectAiChat_AnswerChallengeContradicted;
    public static string AnswerChallengeNotAssessable => WorkflowText.ProjectAiChat_AnswerChallengeNotAssessable;
    /// <summary>
    /// CurrentSnapshot, CurrentCount and CurrentRows are labels only. The count and the rows
    /// themselves are not formatted here.
    /// </summary>
    public static string AnswerChallengeCurrentSnapshot => WorkflowText.ProjectAiChat_AnswerChallengeCurrentSnapshot;
    public static string AnswerChallengeCurrentCount => WorkflowText.ProjectAiChat_AnswerChallengeCurrentCount;
    public static string AnswerChallengeCurrentRows => WorkflowText.ProjectAiChat_AnswerChallengeCurrentRows;
    /// <summary>
    /// AnswerChallengeStrategy is the heading for the four strategy captions that follow: snapshot,
    /// completeness, sources and model boundary.
    /// </summary>
    public static string AnswerChallengeStrategy => WorkflowText.ProjectAiChat_AnswerChallengeStrategy;
    public static string AnswerChallengeStrategySnapshot => WorkflowText.ProjectAiChat_AnswerChallengeStrategySnapshot;
    public static string AnswerChallengeStrategyCompleteness => WorkflowText.ProjectAiChat_AnswerChallengeStrategyCompleteness;
    public static string AnswerChallengeStrategySources => WorkflowText.ProjectAiChat_AnswerChallengeStrategySources;
    public static string AnswerChallengeStrategyModelBoundary => WorkflowText.ProjectAiChat_AnswerChallengeStrategyModelBoundary;
    /// <summary>
    /// CheckedAt and OriginalAt label two timestamps. The dates are formatted by the caller.
    /// </summary>
    public static string AnswerChallengeCheckedAt => WorkflowText.ProjectAiChat_AnswerChallengeCheckedAt;
    public static string AnswerChallengeOriginalAt => WorkflowText.ProjectAiChat_AnswerChallengeOriginalAt;
    public static string AnswerChallengeLimitations => WorkflowText.ProjectAiChat_AnswerChallengeLimitations;
    public static string AnswerChallengeCurrentSource => WorkflowText.ProjectAiChat_AnswerChallengeCurrentSource;
    /// <summary>
    /// CurrentSource and NoCurrentSource are the two cases for the source line. The caller picks
    /// one depending on whether a source exists.
    /// </summary>
    public static string AnswerChallengeNoCurrentSource => WorkflowText.ProjectAiChat_AnswerChallengeNoCurrentSource;
    public static string AnswerChallengeShowConfirmed => WorkflowText.ProjectAiChat_AnswerChallengeShowConfirmed;
    /// <summary>
    /// Preview and Details for the answer challenge read different keys from BlindSpotPreview and
    /// BlindSpotDetails further down.
    /// </summary>
    public static string AnswerChallengePreview => WorkflowText.ProjectAiChat_AnswerChallengePreview;
    public static string AnswerChallengeDetails => WorkflowText.ProjectAiChat_AnswerChallengeDetails;
    /// <summary>
    /// These are generic section captions for the answer view. StructuredResults, DetectedFacts and
    /// StatementLimits each read their own key.
    /// </summary>
    public static string Facts => WorkflowText.ProjectAiChat_Facts;
    public static string Sources => WorkflowText.ProjectAiChat_Sources;
    public static string StructuredResults => WorkflowText.ProjectAiChat_StructuredResults;
    public static string DetectedFacts => WorkflowText.ProjectAiChat_DetectedFacts;
    public static string StatementLimits => WorkflowText.ProjectAiChat_StatementLimits;
    public static string Source => WorkflowText.ProjectAiChat_Source;
    public static string OpenNewTab => WorkflowText.ProjectAiChat_OpenNewTab;
    /// <summary>
    /// This is a suffix fragment returned on its own. The caller appends it to a link text, so a
    /// translation should read well after any link text it is joined to.
    /// </summary>
    public static string OpenNewTabSuffix => WorkflowText.ProjectAiChat_OpenNewTabSuffix;
    /// <summary>
    /// Yes and No are separate from BooleanTrue and BooleanFalse in the quick test section, so the
    /// same value can be worded differently in the two places.
    /// </summary>
    public static string Yes => WorkflowText.ProjectAiChat_Yes;
    public static string No => WorkflowText.ProjectAiChat_No;
    /// <summary>
    /// Failure investigation texts.
    /// </summary>
    public static string FailureInvestigationRoom => WorkflowText.ProjectAiChat_FailureInvestigationRoom;
    public static string FailureInvestigation => WorkflowText.ProjectAiChat_FailureInvestigation;
    public static string FailureInvestigations => WorkflowText.ProjectAiChat_FailureInvestigations;
    /// <summary>
    /// The failure investigation section has separate singular and plural captions (occurrence and
    /// occurrences, run and runs, and so on). Choosing between them by count is left to the caller,
    /// unlike ProjectUserGroupTargetPath, which makes that choice itself.
    /// </summary>
    public static string FailureOccurrence => WorkflowText.ProjectAiChat_FailureOccurrence;
    public static string FailureOccurrences => WorkflowText.ProjectAiChat_FailureOccurrences;
    public static string FailureRun => WorkflowText.ProjectAiChat_FailureRun;
    public static string FailureRuns => WorkflowText.ProjectAiChat_FailureRuns;
    public static string FailureTestCase => WorkflowText.ProjectAiChat_FailureTestCase;
    public static string FailureTestCases => WorkflowText.ProjectAiChat_FailureTestCases;
    public static string FailureEnvironment => WorkflowText.ProjectAiChat_FailureEnvironment;
    public static string FailureEnvironments => WorkflowText.ProjectAiChat_FailureEnvironments;
    /// <summary>
    /// VerifiedFacts and ExactIndicator label the confirmed part of an investigation. The
    /// hypothesis text further down is kept separate from them.
    /// </summary>
    public static string FailureVerifiedFacts => WorkflowText.ProjectAiChat_FailureVerifiedFacts;
    public static string FailureExactIndicator => WorkflowText.ProjectAiChat_FailureExactIndicator;
    public static string FailureTimeline => WorkflowText.ProjectAiChat_FailureTimeline;
    /// <summary>
    /// First and last occurrence are labels only. The timestamps are formatted by the caller.
    /// </summary>
    public static string FailureFirstOccurrence => WorkflowText.ProjectAiChat_FailureFirstOccurrence;
    public static string FailureLastOccurrence => WorkflowText.ProjectAiChat_FailureLastOccurrence;
    /// <summary>
    /// This caption keeps a hypothesis apart from a cause. It is a fixed text and is never attached
    /// to the verified facts automatically.
    /// </summary>
    public static string FailureHypothesisNotCause => WorkflowText.ProjectAiChat_FailureHypothesisNotCause;
    public static string FailureNextCheck => WorkflowText.ProjectAiChat_FailureNextCheck;
    public static string FailureOpenSource => WorkflowText.ProjectAiChat_FailureOpenSource;
    /// <summary>
    /// FailureMoreOccurrences and FailureMoreInvestigations are overflow captions with no count
    /// argument.
    /// </summary>
    public static string FailureMoreOccurrences => WorkflowText.ProjectAiChat_FailureMoreOccurrences;
    public static string FailureMoreInvestigations => WorkflowText.ProjectAiChat_FailureMoreInvestigations;
    public static string FailureNoEvidence => WorkflowText.ProjectAiChat_FailureNoEvidence;
    /// <summary>
    /// Counterfactual lab texts. Several entries state explicitly that there is no prediction,
    /// score or decision.
    /// </summary>
    public static string CounterfactualLab => WorkflowText.ProjectAiChat_CounterfactualLab;
    /// <summary>
    /// This disclaimer reads its own key, as do CounterfactualNoScore and CounterfactualNoDecision
    /// below. A view can show all three or any subset, because they are not combined here.
    /// </summary>
    public static string CounterfactualNotPrediction => WorkflowText.ProjectAiChat_CounterfactualNotPrediction;
    /// <summary>
    /// Baseline and Assumed are the two sides of the comparison. FocusRun and BaselineRun further
    /// down label the runs used for each side.
    /// </summary>
    public static string CounterfactualBaseline => WorkflowText.ProjectAiChat_CounterfactualBaseline;
    public static string CounterfactualAssumed => WorkflowText.ProjectAiChat_CounterfactualAssumed;
    public static string CounterfactualVisibleObjects => WorkflowText.ProjectAiChat_CounterfactualVisibleObjects;
    public static string CounterfactualChangedSignals => WorkflowText.ProjectAiChat_CounterfactualChangedSignals;
    public static string CounterfactualUnchangedRisks => WorkflowText.ProjectAiChat_CounterfactualUnchangedRisks;
    /// <summary>
    /// DataGaps reads its own key, separate from the blind spot DataQuality caption.
    /// </summary>
    public static string CounterfactualDataGaps => WorkflowText.ProjectAiChat_CounterfactualDataGaps;
    public static string CounterfactualNoScore => WorkflowText.ProjectAiChat_CounterfactualNoScore;
    public static string CounterfactualNoDecision => WorkflowText.ProjectAiChat_CounterfactualNoDecision;
    public static string CounterfactualFocusRun => WorkflowText.ProjectAiChat_CounterfactualFocusRun;
    public static string CounterfactualBaselineRun => WorkflowText.ProjectAiChat_CounterfactualBaselineRun;
    /// <summary>
    /// DataAsOf takes no date argument, so the caller must supply the date next to it. The same
    /// applies to BlindSpotDataAsOf.
    /// </summary>
    public static string CounterfactualDataAsOf => WorkflowText.ProjectAiChat_CounterfactualDataAsOf;
    public static string CounterfactualSource => WorkflowText.ProjectAiChat_CounterfactualSource;
    /// <summary>
    /// NoAfter and NoChanges are two different empty states: no after-side at all, and an
    /// after-side with no differences.
    /// </summary>
    public static string CounterfactualNoAfter => WorkflowText.ProjectAiChat_CounterfactualNoAfter;
    public static string CounterfactualNoChanges => WorkflowText.ProjectAiChat_CounterfactualNoChanges;
    /// <summary>
    /// Blind spot radar texts. These include explicit "no score" wording.
    /// </summary>
    public static string BlindSpotRadar => WorkflowText.ProjectAiChat_BlindSpotRadar;
    public static string BlindSpotRadarDescription => WorkflowText.ProjectAiChat_BlindSpotRadarDescription;
    /// <summary>
    /// BlindSpotNoScore is the short caption and BlindSpotNoScoreExplanation the longer text. Both
    /// are plain strings.
    /// </summary>
    public static string BlindSpotNoScore => WorkflowText.ProjectAiChat_BlindSpotNoScore;
    public static string BlindSpotNoScoreExplanation => WorkflowText.ProjectAiChat_BlindSpotNoScoreExplanation;
    public static string BlindSpotContext => WorkflowText.ProjectAiChat_BlindSpotContext;
    public static string BlindSpotNoContext => WorkflowText.ProjectAiChat_BlindSpotNoContext;
    /// <summary>
    /// Raised, Clear and NotAssessable are three status captions. Mapping a result to one of them
    /// is done by the caller.
    /// </summary>
    public static string BlindSpotRaised => WorkflowText.ProjectAiChat_BlindSpotRaised;
    public static string BlindSpotClear => WorkflowText.ProjectAiChat_BlindSpotClear;
    public static string BlindSpotNotAssessable => WorkflowText.ProjectAiChat_BlindSpotNotAssessable;
    public static string BlindSpotSignals => WorkflowText.ProjectAiChat_BlindSpotSignals;
    /// <summary>
    /// Priority, Observed and Threshold label values that the caller formats. This class inserts no
    /// number.
    /// </summary>
    public static string BlindSpotPriority => WorkflowText.ProjectAiChat_BlindSpotPriority;
    public static string BlindSpotObserved => WorkflowText.ProjectAiChat_BlindSpotObserved;
    public static string BlindSpotThreshold => WorkflowText.ProjectAiChat_BlindSpotThreshold;
    public static string BlindSpotDataQuality => WorkflowText.ProjectAiChat_BlindSpotDataQuality;
    public static string BlindSpotLimitation => WorkflowText.ProjectAiChat_BlindSpotLimitation;
    public static string BlindSpotNextCheck => WorkflowText.ProjectAiChat_BlindSpotNextCheck;
    /// <summary>
    /// Drivers, OpenDriver and MoreDrivers cover the driver list. MoreDrivers carries no count.
    /// </summary>
    public static string BlindSpotDrivers => WorkflowText.ProjectAiChat_BlindSpotDrivers;
    public static string BlindSpotOpenDriver => WorkflowText.ProjectAiChat_BlindSpotOpenDriver;
    public static string BlindSpotOpenSource => WorkflowText.ProjectAiChat_BlindSpotOpenSource;
    public static string BlindSpotMoreDrivers => WorkflowText.ProjectAiChat_BlindSpotMoreDrivers;
    /// <summary>
    /// Truncated only marks that a list was cut. The limit is not known here.
    /// </summary>
    public static string BlindSpotTruncated => WorkflowText.ProjectAiChat_BlindSpotTruncated;
    public static string BlindSpotClearSection => WorkflowText.ProjectAiChat_BlindSpotClearSection;
    /// <summary>
    /// This labels a definition version. The version value itself is supplied by the caller.
    /// </summary>
    public static string BlindSpotDefinitionVersion => WorkflowText.ProjectAiChat_BlindSpotDefinitionVersion;
    public static string BlindSpotDataAsOf => WorkflowText.ProjectAiChat_BlindSpotDataAsOf;
    public static string BlindSpotPreview => WorkflowText.ProjectAiChat_BlindSpotPreview;
    public static string BlindSpotDetails => WorkflowText.ProjectAiChat_BlindSpotDetails;
    /// <summary>
    /// QuestionRequired is a validation message only. The empty-question check is done by the
    /// caller.
    /// </summary>
    public static string QuestionRequired => WorkflowText.ProjectAiChat_QuestionRequired;
    /// <summary>
    /// ExecutionNoResult and ExecutionNoAnswer are two distinct empty outcomes. AnalysisCancelled
    /// covers a run that was stopped.
    /// </summary>
    public static string ExecutionNoResult => WorkflowText.ProjectAiChat_ExecutionNoResult;
    public static string ExecutionNoAnswer => WorkflowText.ProjectAiChat_ExecutionNoAnswer;
    public static string AnalysisCancelled => WorkflowText.ProjectAiChat_AnalysisCancelled;
    /// <summary>
    /// Error captions for chat failures, one per failure category, with an unknown fallback.
    /// </summary>
    public static string ErrorDisabled => WorkflowText.ProjectAiChat_ErrorDisabled;
    /// <summary>
    /// ErrorExternalEgressDisabled is separate from ErrorDisabled, so a block on sending data out
    /// can be told apart from the feature being switched off.
    /// </summary>
    public static string ErrorExternalEgressDisabled => WorkflowText.ProjectAiChat_ErrorExternalEgressDisabled;
    public static string ErrorProfileNotAllowed => WorkflowText.ProjectAiChat_ErrorProfileNotAllowed;
    /// <summary>
    /// There are two rate-limit captions. The caller chooses the retryable one when a wait time is
    /// known, and RetryAfterSecondsFormat further up is a separate string that is not merged into
    /// either caption.
    /// </summary>
    public static string ErrorRateLimitedRetryable => WorkflowText.ProjectAiChat_ErrorRateLimitedRetryable;
    public static string ErrorRateLimited => WorkflowText.ProjectAiChat_ErrorRateLimited;
    /// <summary>
    /// ErrorProviderUnavailable, ErrorContentBlocked and ErrorUnauthorized read independent keys.
    /// Nothing here maps a failure category to them.
    /// </summary>
    public static string ErrorProviderUnavailable => WorkflowText.ProjectAiChat_ErrorProviderUnavailable;
    public static string ErrorContentBlocked => WorkflowText.ProjectAiChat_ErrorContentBlocked;
    public static string ErrorUnauthorized => WorkflowText.ProjectAiChat_ErrorUnauthorized;
    /// <summary>
    /// This class has no mapping from failure categories to these captions, so the fallback only
    /// applies where the caller chooses it.
    /// </summary>
    public static string ErrorUnknown => WorkflowText.ProjectAiChat_ErrorUnknown;
    /// <summary>
    /// Maps a provider kind to its display caption. Public provider names are fixed literals and
    /// are not localized, because they are brand names. Only the generic compatible entry and the
    /// deterministic preview entry come from localized resources. Any kind not listed, including
    /// values added to the enum later or cast from integers, yields an empty string instead of
    /// throwing. Callers must therefore be prepared for an empty caption.
    /// </summary>
    public static string ProviderCaption(AiProviderKind kind) => kind switch
    {
        AiProviderKind.OpenAi => "OpenAI",
        AiProviderKind.OpenAiCompatible => AiProviderSetupLocalization.OpenAiCompatibleName,
        AiProviderKind.OpenRouter => "OpenRouter",
        AiProviderKind.AzureOpenAi => "Azure OpenAI",
        AiProviderKind.Anthropic => "Anthropic",
        AiProviderKind.Gemini => "Google Gemini",
        AiProviderKind.DeterministicPreview => WorkflowText.ProjectAiChat_ProviderCaption_Deterministic,
        _ => string.Empty
    };
    /// <summary>
    /// Maps a data zone to its display caption. "On-Premises" is a fixed literal, while the two
    /// external zones are localized. Any unlisted or out-of-range zone value yields an empty string
    /// instead of throwing, so a new zone added to the enum shows no caption until it is added
    /// here.
    /// </summary>
    public static string DataZoneCaption(AiDataZone zone) => zone switch
    {
        AiDataZone.OnPremises => "On-Premises",
        AiDataZone.ExternalEuropeanUnion => WorkflowText.ProjectAiChat_DataZoneCaption_ExternalEU,
        AiDataZone.ExternalOutsideEuropeanUnion => WorkflowText.ProjectAiChat_DataZoneCaption_ExternalOther,
        _ => string.Empty
    };
    /// <summary>
    /// Defect link and external defect action texts.
    /// </summary>
    public static string ActionGroupDefectLinks => WorkflowText.ProjectAiChat_ActionGroupDefectLinks;
    /// <summary>
    /// LinkDefect and UnlinkDefect reuse the Link and Unlink verb pattern of the requirement
    /// chapter labels, but they read their own keys.
    /// </summary>
    public static string LinkDefect => WorkflowText.ProjectAiChat_LinkDefect;
    public static string UnlinkDefect => WorkflowText.ProjectAiChat_UnlinkDefect;
    public static string DefectLinkOwner => WorkflowText.ProjectAiChat_DefectLinkOwner;
    public static string SearchDefectLinkOwners => WorkflowText.ProjectAiChat_SearchDefectLinkOwners;
    /// <summary>
    /// IssueReference has a caption, a placeholder and a hint. None of them validates the reference
    /// format.
    /// </summary>
    public static string IssueReference => WorkflowText.ProjectAiChat_IssueReference;
    public static string IssueReferencePlaceholder => WorkflowText.ProjectAiChat_IssueReferencePlaceholder;
    public static string IssueReferenceHint => WorkflowText.ProjectAiChat_IssueReferenceHint;
    /// <summary>
    /// CurrentDefectLinks, NoDefectLinks and SelectDefectLink cover listing and choosing an
    /// existing link, and DefectUnlinkHint explains removing one.
    /// </summary>
    public static string CurrentDefectLinks => WorkflowText.ProjectAiChat_CurrentDefectLinks;
    public static string NoDefectLinks => WorkflowText.ProjectAiChat_NoDefectLinks;
    public static string SelectDefectLink => WorkflowText.ProjectAiChat_SelectDefectLink;
    public static string DefectUnlinkHint => WorkflowText.ProjectAiChat_DefectUnlinkHint;
    /// <summary>
    /// DefectLinkUnavailable is a general message, while NoDefectLinkTargets is the empty state of
    /// the owner picker.
    /// </summary>
    public static string DefectLinkUnavailable => WorkflowText.ProjectAiChat_DefectLinkUnavailable;
    public static string NoDefectLinkTargets => WorkflowText.ProjectAiChat_NoDefectLinkTargets;
    public static string DefectLink => WorkflowText.ProjectAiChat_DefectLink;
    /// <summary>
    /// CreateDefect, AddDefectComment and RefreshDefectStatus are three action captions. Each one
    /// has a matching hint in the three entries that follow.
    /// </summary>
    public static string CreateDefect => WorkflowText.ProjectAiChat_CreateDefect;
    public static string AddDefectComment => WorkflowText.ProjectAiChat_AddDefectComment;
    public static string RefreshDefectStatus => WorkflowText.ProjectAiChat_RefreshDefectStatus;
    public static string DefectCreateHint => WorkflowText.ProjectAiChat_DefectCreateHint;
    public static string DefectCommentHint => WorkflowText.ProjectAiChat_DefectCommentHint;
    public static string DefectStatusHint => WorkflowText.ProjectAiChat_DefectStatusHint;
    /// <summary>
    /// ConfiguredDefectFields and DefectReadOnlyField label fields shown in the defect form. Which
    /// fields are read-only is decided elsewhere.
    /// </summary>
    public static string ConfiguredDefectFields => WorkflowText.ProjectAiChat_ConfiguredDefectFields;
    /// <summary>
    /// LocalAttachments and NoLocalAttachments are a caption and its empty state.
    /// </summary>
    public static string LocalAttachments => WorkflowText.ProjectAiChat_LocalAttachments;
    public static string NoLocalAttachments => WorkflowText.ProjectAiChat_NoLocalAttachments;
    public static string DefectComment => WorkflowText.ProjectAiChat_DefectComment;
    public static string DefectCommentPlaceholder => WorkflowText.ProjectAiChat_DefectCommentPlaceholder;
    public static string DefectReadOnlyField => WorkflowText.ProjectAiChat_DefectReadOnlyField;
    /// <summary>
    /// DefectCreateUnavailable is a message only. The condition that makes creation unavailable is
    /// checked by the caller.
    /// </summary>
    public static string DefectCreateUnavailable => WorkflowText.ProjectAiChat_DefectCreateUnavailable;
    /// <summary>
    /// SharedProjectDemoNotice, DemoProjectUnavailable, SharedDemoAccessNotice and SharedDemoNotice
    /// have similar names but read independent keys. Check the exact key before reusing one of them
    /// in another place.
    /// </summary>
    public static string SharedProjectDemoNotice => WorkflowText.ProjectAiChat_SharedProjectDemoNotice;
    public static string DemoProjectUnavailable => WorkflowText.ProjectAiChat_DemoProjectUnavailable;
    public static string SharedDemoAccessNotice => WorkflowText.ProjectAiChat_SharedDemoAccessNotice;
    public static string SharedDemoNotice => WorkflowText.ProjectAiChat_SharedDemoNotice;
    /// <summary>
    /// Test environment policy and allowed-environment texts. The mode offers inherit, all or a
    /// selected set.
    /// </summary>
    public static string UpdateTestEnvironmentPolicy => WorkflowText.ProjectAiChat_UpdateTestEnvironmentPolicy;
    public static string UpdateAllowedTestEnvironments => WorkflowText.ProjectAiChat_UpdateAllowedTestEnvironments;
    public static string AllowedEnvironmentTarget => WorkflowText.ProjectAiChat_AllowedEnvironmentTarget;
    public static string SearchAllowedEnvironmentTargets => WorkflowText.ProjectAiChat_SearchAllowedEnvironmentTargets;
    public static string EnvironmentPolicyTitle => WorkflowText.ProjectAiChat_EnvironmentPolicyTitle;
    /// <summary>
    /// Each policy switch has a caption and a hint, read from two keys. The hint never falls back
    /// to the caption.
    /// </summary>
    public static string AllowOnlyOneActiveRunPerEnvironment => WorkflowText.ProjectAiChat_AllowOnlyOneActiveRunPerEnvironment;
    public static string AllowOnlyOneActiveRunPerEnvironmentHint => WorkflowText.ProjectAiChat_AllowOnlyOneActiveRunPerEnvironmentHint;
    public static string AllowEnvironmentRestrictions => WorkflowText.ProjectAiChat_AllowEnvironmentRestrictions;
    public static string AllowEnvironmentRestrictionsHint => WorkflowText.ProjectAiChat_AllowEnvironmentRestrictionsHint;
    /// <summary>
    /// EnvironmentPolicyImpact and EnvironmentAssignmentImpact describe effects. Neither one takes
    /// a count, so any number shown is added by the caller.
    /// </summary>
    public static string EnvironmentPolicyImpact => WorkflowText.ProjectAiChat_EnvironmentPolicyImpact;
    public static string AllowedEnvironmentMode => WorkflowText.ProjectAiChat_AllowedEnvironmentMode;
    /// <summary>
    /// The inherit, all and selected captions must stay in step with whatever mode values the
    /// editor sends, because this class does not link them to those values.
    /// </summary>
    public static string AllowedEnvironmentModeInherit => WorkflowText.ProjectAiChat_AllowedEnvironmentModeInherit;
    public static string AllowedEnvironmentModeAll => WorkflowText.ProjectAiChat_AllowedEnvironmentModeAll;
    public static string AllowedEnvironmentModeSelected => WorkflowText.ProjectAiChat_AllowedEnvironmentModeSelected;
    public static string AllowedEnvironmentSelection => WorkflowText.ProjectAiChat_AllowedEnvironmentSelection;
    /// <summary>
    /// Reset has a caption and a hint. The reset itself is done by the action, not by these texts.
    /// </summary>
    public static string ResetDescendantEnvironmentAssignments => WorkflowText.ProjectAiChat_ResetDescendantEnvironmentAssignments;
    public static string ResetDescendantEnvironmentAssignmentsHint => WorkflowText.ProjectAiChat_ResetDescendantEnvironmentAssignmentsHint;
    public static string EnvironmentAssignmentImpact => WorkflowText.ProjectAiChat_EnvironmentAssignmentImpact;
    /// <summary>
    /// This is a message only. Whether at least one environment is selected is checked by the
    /// caller.
    /// </summary>
    public static string SelectAtLeastOneEnvironment => WorkflowText.ProjectAiChat_SelectAtLeastOneEnvironment;
    /// <summary>
    /// Knowledge guideline action texts.
    /// </summary>
    public static string ActionGroupKnowledgeGuidelines => WorkflowText.ProjectAiChat_ActionGroupKnowledgeGuidelines;
    /// <summary>
    /// Knowledge guidelines have Create, Update and Delete labels only.
    /// </summary>
    public static string CreateKnowledgeGuideline => WorkflowText.ProjectAiChat_CreateKnowledgeGuideline;
    public static string UpdateKnowledgeGuideline => WorkflowText.ProjectAiChat_UpdateKnowledgeGuideline;
    public static string DeleteKnowledgeGuideline => WorkflowText.ProjectAiChat_DeleteKnowledgeGuideline;
    public static string KnowledgeGuideline => WorkflowText.ProjectAiChat_KnowledgeGuideline;
    public static string SearchKnowledgeGuidelines => WorkflowText.ProjectAiChat_SearchKnowledgeGuidelines;
    public static string NoKnowledgeGuidelines => WorkflowText.ProjectAiChat_NoKnowledgeGuidelines;
    public static string KnowledgeGuidelineLoading => WorkflowText.ProjectAiChat_KnowledgeGuidelineLoading;
    public static string KnowledgeGuidelineLoadFailed => WorkflowText.ProjectAiChat_KnowledgeGuidelineLoadFailed;
    public static string KnowledgeGuidelineTitle => WorkflowText.ProjectAiChat_KnowledgeGuidelineTitle;
    public static string KnowledgeGuidelineContent => WorkflowText.ProjectAiChat_KnowledgeGuidelineContent;
    /// <summary>
    /// Priority, Active and ProviderScope are field captions. Their values and allowed ranges are
    /// not defined here.
    /// </summary>
    public static string KnowledgeGuidelinePriority => WorkflowText.ProjectAiChat_KnowledgeGuidelinePriority;
    public static string KnowledgeGuidelineActive => WorkflowText.ProjectAiChat_KnowledgeGuidelineActive;
    public static string KnowledgeGuidelineProviderScope => WorkflowText.ProjectAiChat_KnowledgeGuidelineProviderScope;
    /// <summary>
    /// ValidFrom and ValidUntil label the date range, and KnowledgeGuidelineDateInvalid below is
    /// the matching error text. Checking the order or format of the dates is done by the caller.
    /// </summary>
    public static string KnowledgeGuidelineValidFrom => WorkflowText.ProjectAiChat_KnowledgeGuidelineValidFrom;
    public static string KnowledgeGuidelineValidUntil => WorkflowText.ProjectAiChat_KnowledgeGuidelineValidUntil;
    public static string KnowledgeGuidelineScenarios => WorkflowText.ProjectAiChat_KnowledgeGuidelineScenarios;
    /// <summary>
    /// This is a message only. Whether a scenario is present is checked by the caller.
    /// </summary>
    public static string KnowledgeGuidelineScenarioRequired => WorkflowText.ProjectAiChat_KnowledgeGuidelineScenarioRequired;
    public static string KnowledgeGuidelineDateInvalid => WorkflowText.ProjectAiChat_KnowledgeGuidelineDateInvalid;
    public static string AllowMcpKnowledgeGuidelineWrites => WorkflowText.ProjectAiChat_AllowMcpKnowledgeGuidelineWrites;
    /// <summary>
    /// Object permission action texts, including direct versus inherited assignments.
    /// </summary>
    public static string ActionGroupObjectPermissions => WorkflowText.ProjectAiChat_ActionGroupObjectPermissions;
    /// <summary>
    /// Object permissions have Create, Update and Delete labels only.
    /// </summary>
    public static string CreateObjectPermission => WorkflowText.ProjectAiChat_CreateObjectPermission;
    public static string UpdateObjectPermission => WorkflowText.ProjectAiChat_UpdateObjectPermission;
    public static string DeleteObjectPermission => WorkflowText.ProjectAiChat_DeleteObjectPermission;
    public static string ObjectPermissionTarget => WorkflowText.ProjectAiChat_ObjectPermissionTarget;
    public static string SearchObjectPermissionTargets => WorkflowText.ProjectAiChat_SearchObjectPermissionTargets;
    public static string NoObjectPermissionTargets => WorkflowText.ProjectAiChat_NoObjectPermissionTargets;
    /// <summary>
    /// Group, Assignment and Rights are field captions. Their Required messages come in the same
    /// order further down.
    /// </summary>
    public static string ObjectPermissionGroup => WorkflowText.ProjectAiChat_ObjectPermissionGroup;
    public static string ObjectPermissionAssignment => WorkflowText.ProjectAiChat_ObjectPermissionAssignment;
    public static string ObjectPermissionRights => WorkflowText.ProjectAiChat_ObjectPermissionRights;
    /// <summary>
    /// Read, FullAccess and Entail are captions for the rights choices. They read different keys
    /// from the attribute captions that use similar words.
    /// </summary>
    public static string ObjectPermissionRead => WorkflowText.ProjectAiChat_ObjectPermissionRead;
    public static string ObjectPermissionFullAccess => WorkflowText.ProjectAiChat_ObjectPermissionFullAccess;
    public static string ObjectPermissionEntail => WorkflowText.ProjectAiChat_ObjectPermissionEntail;
    public static string ObjectPermissionLoading => WorkflowText.ProjectAiChat_ObjectPermissionLoading;
    public static string ObjectPermissionLoadFailed => WorkflowText.ProjectAiChat_ObjectPermissionLoadFailed;
    public static string ObjectPermissionGroupRequired => WorkflowText.ProjectAiChat_ObjectPermissionGroupRequired;
    public static string ObjectPermissionAssignmentRequired => WorkflowText.ProjectAiChat_ObjectPermissionAssignmentRequired;
    public static string ObjectPermissionValueRequired => WorkflowText.ProjectAiChat_ObjectPermissionValueRequired;
    /// <summary>
    /// CreateHint and InheritedOverrideHint are explanatory texts. The inherited case is labelled
    /// with ObjectPermissionInheritedFrom below, which takes no argument, so the source object is
    /// shown by the caller.
    /// </summary>
    public static string ObjectPermissionCreateHint => WorkflowText.ProjectAiChat_ObjectPermissionCreateHint;
    public static string ObjectPermissionInheritedOverrideHint => WorkflowText.ProjectAiChat_ObjectPermissionInheritedOverrideHint;
    /// <summary>
    /// Direct and InheritedFrom tell where an assignment comes from. The caller decides which one
    /// applies to each row.
    /// </summary>
    public static string ObjectPermissionDirect => WorkflowText.ProjectAiChat_ObjectPermissionDirect;
    public static string ObjectPermissionInheritedFrom => WorkflowText.ProjectAiChat_ObjectPermissionInheritedFrom;
    /// <summary>
    /// Texts for adding planned content from the library and for synchronizing planned cases from
    /// it. These provide separate none, one and many selection captions.
    /// </summary>
    public static string AddPlannedContentFromLibrary => WorkflowText.ProjectAiChat_AddPlannedContentFromLibrary;
    public static string PlannedLibraryTarget => WorkflowText.ProjectAiChat_PlannedLibraryTarget;
    public static string SearchPlannedLibraryTargets => WorkflowText.ProjectAiChat_SearchPlannedLibraryTargets;
    /// <summary>
    /// Selection, Search and SelectionHint describe the library picker.
    /// </summary>
    public static string PlannedLibrarySelection => WorkflowText.ProjectAiChat_PlannedLibrarySelection;
    public static string PlannedLibrarySearch => WorkflowText.ProjectAiChat_PlannedLibrarySearch;
    public static string PlannedLibrarySelectionHint => WorkflowText.ProjectAiChat_PlannedLibrarySelectionHint;
    /// <summary>
    /// The none, one and many captions are separate keys. The caller must choose between them by
    /// count, because no count is passed in. The same pattern is repeated for planned
    /// synchronization and for project import.
    /// </summary>
    public static string PlannedLibraryNoSourceSelected => WorkflowText.ProjectAiChat_PlannedLibraryNoSourceSelected;
    public static string PlannedLibraryOneSourceSelected => WorkflowText.ProjectAiChat_PlannedLibraryOneSourceSelected;
    public static string PlannedLibraryManySourcesSelected => WorkflowText.ProjectAiChat_PlannedLibraryManySourcesSelected;
    /// <summary>
    /// NoSources is the empty picker, while NoSourceSelected above is an empty selection. They are
    /// two different states.
    /// </summary>
    public static string PlannedLibraryNoSources => WorkflowText.ProjectAiChat_PlannedLibraryNoSources;
    public static string PlannedLibraryMoreSources => WorkflowText.ProjectAiChat_PlannedLibraryMoreSources;
    /// <summary>
    /// SelectionMode heads the tree and list captions. KeepTreeStructure is a separate option
    /// caption.
    /// </summary>
    public static string PlannedLibrarySelectionMode => WorkflowText.ProjectAiChat_PlannedLibrarySelectionMode;
    public static string PlannedLibraryTreeMode => WorkflowText.ProjectAiChat_PlannedLibraryTreeMode;
    public static string PlannedLibraryListMode => WorkflowText.ProjectAiChat_PlannedLibraryListMode;
    public static string PlannedLibraryKeepTreeStructure => WorkflowText.ProjectAiChat_PlannedLibraryKeepTreeStructure;
    /// <summary>
    /// PlannedLibraryVariants and its hint are separate, and PlannedLibrarySelectVariant below is
    /// the picker prompt.
    /// </summary>
    public static string PlannedLibraryVariants => WorkflowText.ProjectAiChat_PlannedLibraryVariants;
    public static string PlannedLibraryVariantsHint => WorkflowText.ProjectAiChat_PlannedLibraryVariantsHint;
    public static string PlannedLibrarySelectSource => WorkflowText.ProjectAiChat_PlannedLibrarySelectSource;
    public static string PlannedLibrarySelectVariant => WorkflowText.ProjectAiChat_PlannedLibrarySelectVariant;
    public static string PlannedLibraryLoading => WorkflowText.ProjectAiChat_PlannedLibraryLoading;
    public static string PlannedLibraryLoadFailed => WorkflowText.ProjectAiChat_PlannedLibraryLoadFailed;
    /// <summary>
    /// Synchronization has its own target, search, selection and mode captions, separate from
    /// adding content from the library.
    /// </summary>
    public static string SynchronizePlannedCasesFromLibrary => WorkflowText.ProjectAiChat_SynchronizePlannedCasesFromLibrary;
    public static string PlannedSynchronizationTarget => WorkflowText.ProjectAiChat_PlannedSynchronizationTarget;
    public static string SearchPlannedSynchronizationTargets => WorkflowText.ProjectAiChat_SearchPlannedSynchronizationTargets;
    public static string PlannedSynchronizationSelection => WorkflowText.ProjectAiChat_PlannedSynchronizationSelection;
    public static string PlannedSynchronizationSearch => WorkflowText.ProjectAiChat_PlannedSynchronizationSearch;
    public static string PlannedSynchronizationSelectionHint => WorkflowText.ProjectAiChat_PlannedSynchronizationSelectionHint;
    public static string PlannedSynchronizationNoSelection => WorkflowText.ProjectAiChat_PlannedSynchronizationNoSelection;
    public static string PlannedSynchronizationOneSelection => WorkflowText.ProjectAiChat_PlannedSynchronizationOneSelection;
    public static string PlannedSynchronizationManySelections => WorkflowText.ProjectAiChat_PlannedSynchronizationManySelections;
    public static string PlannedSynchronizationMode => WorkflowText.ProjectAiChat_PlannedSynchronizationMode;
    /// <summary>
    /// SynchronizationWarning is a fixed text. When to show it is decided by the caller.
    /// </summary>
    public static string PlannedSynchronizationWarning => WorkflowText.ProjectAiChat_PlannedSynchronizationWarning;
    public static string PlannedSynchronizationLoading => WorkflowText.ProjectAiChat_PlannedSynchronizationLoading;
    public static string PlannedSynchronizationLoadFailed => WorkflowText.ProjectAiChat_PlannedSynchronizationLoadFailed;
    /// <summary>
    /// NoCandidates and SelectCase are the empty state and the prompt for the synchronization case
    /// list.
    /// </summary>
    public static string PlannedSynchronizationNoCandidates => WorkflowText.ProjectAiChat_PlannedSynchronizationNoCandidates;
    public static string PlannedSynchronizationSelectCase => WorkflowText.ProjectAiChat_PlannedSynchronizationSelectCase;
    /// <summary>
    /// Texts for importing a test library from another project, including the conflict handling
    /// choices import, skip and rename.
    /// </summary>
    public static string ImportTestLibraryFromProject => WorkflowText.ProjectAiChat_ImportTestLibraryFromProject;
    /// <summary>
    /// The import workbench caption and its hint read separate keys, like the other workbench
    /// texts.
    /// </summary>
    public static string ProjectImportWorkbench => WorkflowText.ProjectAiChat_ProjectImportWorkbench;
    public static string ProjectImportWorkbenchHint => WorkflowText.ProjectAiChat_ProjectImportWorkbenchHint;
    public static string ProjectImportSourceProject => WorkflowText.ProjectAiChat_ProjectImportSourceProject;
    public static string SearchProjectImportSources => WorkflowText.ProjectAiChat_SearchProjectImportSources;
    public static string SelectProjectImportSource => WorkflowText.ProjectAiChat_SelectProjectImportSource;
    /// <summary>
    /// NoProjectImportSources and MoreProjectImportSources are the empty and overflow captions for
    /// the source project picker.
    /// </summary>
    public static string NoProjectImportSources => WorkflowText.ProjectAiChat_NoProjectImportSources;
    public static string MoreProjectImportSources => WorkflowText.ProjectAiChat_MoreProjectImportSources;
    public static string ProjectImportDestination => WorkflowText.ProjectAiChat_ProjectImportDestination;
    /// <summary>
    /// This is separate from the general TopLevel caption, so the import destination can word the
    /// root level differently.
    /// </summary>
    public static string ProjectImportTopLevel => WorkflowText.ProjectAiChat_ProjectImportTopLevel;
    public static string ProjectImportSourceItems => WorkflowText.ProjectAiChat_ProjectImportSourceItems;
    public static string ProjectImportSourceItemsHint => WorkflowText.ProjectAiChat_ProjectImportSourceItemsHint;
    public static string ProjectImportNoItems => WorkflowText.ProjectAiChat_ProjectImportNoItems;
    /// <summary>
    /// These are none, one and many captions with no count argument. SelectionLimit below states a
    /// limit that is only as current as its resource text.
    /// </summary>
    public static string ProjectImportNoSelection => WorkflowText.ProjectAiChat_ProjectImportNoSelection;
    public static string ProjectImportOneSelection => WorkflowText.ProjectAiChat_ProjectImportOneSelection;
    public static string ProjectImportManySelections => WorkflowText.ProjectAiChat_ProjectImportManySelections;
    public static string ProjectImportSelectionLimit => WorkflowText.ProjectAiChat_ProjectImportSelectionLimit;
    /// <summary>
    /// TargetIncompatible is a message only. The compatibility check is done by the caller.
    /// </summary>
    public static string ProjectImportTargetIncompatible => WorkflowText.ProjectAiChat_ProjectImportTargetIncompatible;
    /// <summary>
    /// Units and cases each have a prefix and a suffix exposed as separate fragments rather than
    /// one format string. Joining them around the name is up to the caller, so a translation that
    /// moves words around must still fit that split.
    /// </summary>
    public static string ProjectImportUnitPrefix => WorkflowText.ProjectAiChat_ProjectImportUnitPrefix;
    public static string ProjectImportUnitSuffix => WorkflowText.ProjectAiChat_ProjectImportUnitSuffix;
    public static string ProjectImportCasePrefix => WorkflowText.ProjectAiChat_ProjectImportCasePrefix;
    public static string ProjectImportCaseSuffix => WorkflowText.ProjectAiChat_ProjectImportCaseSuffix;
    /// <summary>
    /// The conflict heading is followed by its three choices: import, skip and rename. A new choice
    /// would need a new entry here and matching handling wherever the choice is sent.
    /// </summary>
    public static string ProjectImportConflictHandling => WorkflowText.ProjectAiChat_ProjectImportConflictHandling;
    public static string ProjectImportConflictImport => WorkflowText.ProjectAiChat_ProjectImportConflictImport;
    public static string ProjectImportConflictSkip => WorkflowText.ProjectAiChat_ProjectImportConflictSkip;
    public static string ProjectImportConflictRename => WorkflowText.ProjectAiChat_ProjectImportConflictRename;
    public static string ProjectImportLoading => WorkflowText.ProjectAiChat_ProjectImportLoading;
    public static string ProjectImportLoadFailed => WorkflowText.ProjectAiChat_ProjectImportLoadFailed;
    /// <summary>
    /// TestUnits, TestCases, Variants, VariantValues and NameConflicts are summary captions. The
    /// counts shown next to them come from the caller.
    /// </summary>
    public static string ProjectImportTestUnits => WorkflowText.ProjectAiChat_ProjectImportTestUnits;
    public static string ProjectImportTestCases => WorkflowText.ProjectAiChat_ProjectImportTestCases;
    public static string ProjectImportVariants => WorkflowText.ProjectAiChat_ProjectImportVariants;
    public static string ProjectImportVariantValues => WorkflowText.ProjectAiChat_ProjectImportVariantValues;
    public static string ProjectImportNameConflicts => WorkflowText.ProjectAiChat_ProjectImportNameConflicts;
    /// <summary>
    /// Project presentation settings texts.
    /// </summary>
    public static string ActionGroupProjectSettings => WorkflowText.ProjectAiChat_ActionGroupProjectSettings;
    /// <summary>
    /// UpdateProjectPresentationSettings is the only action label in the project settings group.
    /// </summary>
    public static string UpdateProjectPresentationSettings => WorkflowText.ProjectAiChat_UpdateProjectPresentationSettings;
    public static string ProjectPresentationSettingsTitle => WorkflowText.ProjectAiChat_ProjectPresentationSettingsTitle;
    public static string ProjectPresentationSettingsHint => WorkflowText.ProjectAiChat_ProjectPresentationSettingsHint;
    public static string ProjectPresentationSettingsLoading => WorkflowText.ProjectAiChat_ProjectPresentationSettingsLoading;
    public static string ProjectPresentationSettingsLoadFailed => WorkflowText.ProjectAiChat_ProjectPresentationSettingsLoadFailed;
    public static string ProjectPresentationExperience => WorkflowText.ProjectAiChat_ProjectPresentationExperience;
    /// <summary>
    /// Full and Focused are captions for the two experience choices. The choice itself is stored
    /// elsewhere.
    /// </summary>
    public static string ProjectPresentationExperienceFull => WorkflowText.ProjectAiChat_ProjectPresentationExperienceFull;
    public static string ProjectPresentationExperienceFocused => WorkflowText.ProjectAiChat_ProjectPresentationExperienceFocused;
    /// <summary>
    /// TreeLabels heads the three root label captions that follow, one each for test plans, test
    /// units and requirements.
    /// </summary>
    public static string ProjectPresentationTreeLabels => WorkflowText.ProjectAiChat_ProjectPresentationTreeLabels;
    public static string ProjectPresentationTestPlanRoot => WorkflowText.ProjectAiChat_ProjectPresentationTestPlanRoot;
    public static string ProjectPresentationTestUnitRoot => WorkflowText.ProjectAiChat_ProjectPresentationTestUnitRoot;
    public static string ProjectPresentationRequirementRoot => WorkflowText.ProjectAiChat_ProjectPresentationRequirementRoot;
    public static string ProjectPresentationWorkbook => WorkflowText.ProjectAiChat_ProjectPresentationWorkbook;
    public static string ProjectPresentationEditor => WorkflowText.ProjectAiChat_ProjectPresentationEditor;
    /// <summary>
    /// Rich and Markdown are the two editor captions.
    /// </summary>
    public static string ProjectPresentationEditorRich => WorkflowText.ProjectAiChat_ProjectPresentationEditorRich;
    public static string ProjectPresentationEditorMarkdown => WorkflowText.ProjectAiChat_ProjectPresentationEditorMarkdown;
    public static string ProjectPresentationStructure => WorkflowText.ProjectAiChat_ProjectPresentationStructure;
    public static string ProjectPresentationDashboard => WorkflowText.ProjectAiChat_ProjectPresentationDashboard;
    /// <summary>
    /// DashboardUsage heads four choices: default, none, full and simple. Any mapping to stored
    /// values is done by the caller.
    /// </summary>
    public static string ProjectPresentationDashboardUsage => WorkflowText.ProjectAiChat_ProjectPresentationDashboardUsage;
    public static string ProjectPresentationDashboardDefault => WorkflowText.ProjectAiChat_ProjectPresentationDashboardDefault;
    public static string ProjectPresentationDashboardNone => WorkflowText.ProjectAiChat_ProjectPresentationDashboardNone;
    public static string ProjectPresentationDashboardFull => WorkflowText.ProjectAiChat_ProjectPresentationDashboardFull;
    public static string ProjectPresentationDashboardSimple => WorkflowText.ProjectAiChat_ProjectPresentationDashboardSimple;
    /// <summary>
    /// These captions name the areas of the settings page. Each one reads its own key.
    /// </summary>
    public static string ProjectPresentationProject => WorkflowText.ProjectAiChat_ProjectPresentationProject;
    public static string ProjectPresentationTestContainers => WorkflowText.ProjectAiChat_ProjectPresentationTestContainers;
    public static string ProjectPresentationTestEnvironments => WorkflowText.ProjectAiChat_ProjectPresentationTestEnvironments;
    public static string ProjectPresentationTestPlans => WorkflowText.ProjectAiChat_ProjectPresentationTestPlans;
    public static string ProjectPresentationTestRuns => WorkflowText.ProjectAiChat_ProjectPresentationTestRuns;
    /// <summary>
    /// The Presentation toggles from here on are plain captions with no hint entries. If a toggle
    /// needs an explanation, a new key has to be added.
    /// </summary>
    public static string PresentationShowNumbersInTree => WorkflowText.ProjectAiChat_PresentationShowNumbersInTree;
    public static string PresentationPrefixCopyText => WorkflowText.ProjectAiChat_PresentationPrefixCopyText;
    public static string PresentationShowTestCaseIds => WorkflowText.ProjectAiChat_PresentationShowTestCaseIds;
    public static string PresentationTestContainersEnabled => WorkflowText.ProjectAiChat_PresentationTestContainersEnabled;
    public static string PresentationRequirementsEnabled => WorkflowText.ProjectAiChat_PresentationRequirementsEnabled;
    public static string PresentationRequirementFoldersEnabled => WorkflowText.ProjectAiChat_PresentationRequirementFoldersEnabled;
    public static string PresentationShowAdditionalColumns => WorkflowText.ProjectAiChat_PresentationShowAdditionalColumns;
    public static string PresentationEnableDependencies => WorkflowText.ProjectAiChat_PresentationEnableDependencies;
    public static string PresentationShowChainedItems => WorkflowText.ProjectAiChat_PresentationShowChainedItems;
    public static string PresentationShowDetailTabs => WorkflowText.ProjectAiChat_PresentationShowDetailTabs;
    public static string PresentationShowAdvancedFields => WorkflowText.ProjectAiChat_PresentationShowAdvancedFields;
    /// <summary>
    /// These three toggles match the Prerequisites, TestSteps and ExpectedResults field captions
    /// further up, but they read separate keys.
    /// </summary>
    public static string PresentationShowPrerequisites => WorkflowText.ProjectAiChat_PresentationShowPrerequisites;
    public static string PresentationShowSteps => WorkflowText.ProjectAiChat_PresentationShowSteps;
    public static string PresentationShowExpectedResults => WorkflowText.ProjectAiChat_PresentationShowExpectedResults;
    public static string PresentationUseSpellchecking => WorkflowText.ProjectAiChat_PresentationUseSpellchecking;
    public static string PresentationToolbarVisible => WorkflowText.ProjectAiChat_PresentationToolbarVisible;
    public static string PresentationAllowFontChange => WorkflowText.ProjectAiChat_PresentationAllowFontChange;
    public static string PresentationShowDashboard => WorkflowText.ProjectAiChat_PresentationShowDashboard;
    /// <summary>
    /// This sits at the end of the presentation block, but its key has no Presentation part, and
    /// nothing in the code ties it to the settings above it.
    /// </summary>
    public static string ActiveQueryScope => WorkflowText.ProjectAiChat_ActiveQueryScope;
    /// <summary>
    /// Release context action texts.
    /// </summary>
    public static string ActionGroupReleaseContexts => WorkflowText.ProjectAiChat_ActionGroupReleaseContexts;
    /// <summary>
    /// Release contexts have Create, Update and Delete labels only.
    /// </summary>
    public static string CreateReleaseContext => WorkflowText.ProjectAiChat_CreateReleaseContext;
    public static string UpdateReleaseContext => WorkflowText.ProjectAiChat_UpdateReleaseContext;
    public static string DeleteReleaseContext => WorkflowText.ProjectAiChat_DeleteReleaseContext;
    public static string AllowMcpReleaseContextWrites => WorkflowText.ProjectAiChat_AllowMcpReleaseContextWrites;
    public static string ReleaseContextTitle => WorkflowText.ProjectAiChat_ReleaseContextTitle;
    /// <summary>
    /// Kind and Status label the fields. The value captions come from ReleaseContextKindText and
    /// ReleaseContextStatusText further down.
    /// </summary>
    public static string ReleaseContextKind => WorkflowText.ProjectAiChat_ReleaseContextKind;
    public static string ReleaseContextStatus => WorkflowText.ProjectAiChat_ReleaseContextStatus;
    /// <summary>
    /// StartDate and EndDate label the range, and ReleaseContextDateInvalid below is the matching
    /// error. Checking the dates is done by the caller.
    /// </summary>
    public static string ReleaseContextStartDate => WorkflowText.ProjectAiChat_ReleaseContextStartDate;
    public static string ReleaseContextEndDate => WorkflowText.ProjectAiChat_ReleaseContextEndDate;
    public static string ReleaseContextExternalReference => WorkflowText.ProjectAiChat_ReleaseContextExternalReference;
    /// <summary>
    /// Test plans, test runs and requirements are the three link captions, followed by
    /// ReleaseContextLinks and its hint.
    /// </summary>
    public static string ReleaseContextTestPlans => WorkflowText.ProjectAiChat_ReleaseContextTestPlans;
    public static string ReleaseContextTestRuns => WorkflowText.ProjectAiChat_ReleaseContextTestRuns;
    public static string ReleaseContextRequirements => WorkflowText.ProjectAiChat_ReleaseContextRequirements;
    public static string ReleaseContextLinks => WorkflowText.ProjectAiChat_ReleaseContextLinks;
    public static string ReleaseContextLinksHint => WorkflowText.ProjectAiChat_ReleaseContextLinksHint;
    /// <summary>
    /// Select, Search and No are the prompt, search and empty-state set for the release context
    /// picker.
    /// </summary>
    public static string SelectReleaseContext => WorkflowText.ProjectAiChat_SelectReleaseContext;
    public static string SearchReleaseContexts => WorkflowText.ProjectAiChat_SearchReleaseContexts;
    public static string NoReleaseContexts => WorkflowText.ProjectAiChat_NoReleaseContexts;
    public static string ReleaseContextLoading => WorkflowText.ProjectAiChat_ReleaseContextLoading;
    public static string ReleaseContextLoadFailed => WorkflowText.ProjectAiChat_ReleaseContextLoadFailed;
    public static string ReleaseContextDateInvalid => WorkflowText.ProjectAiChat_ReleaseContextDateInvalid;
    /// <summary>
    /// Release context kind text is delegated to the release context web localization to keep the
    /// chat wording identical to the release context pages.
    /// </summary>
    public static string ReleaseContextKindText(ProjectReleaseContextKind value) => ProjectReleaseContextWebLocalization.Kind(value);
    /// <summary>
    /// Release context status text is delegated in the same way, for the same reason.
    /// </summary>
    public static string ReleaseContextStatusText(ProjectReleaseContextStatus value) => ProjectReleaseContextWebLocalization.Status(value);
    /// <summary>
    /// Requirement export texts, including one caption per output format.
    /// </summary>
    public static string CapabilityRequirementWordExportTitle => WorkflowText.ProjectAiChat_CapabilityRequirementWordExportTitle;
    /// <summary>
    /// The capability card texts for the export use the same Title and Description pattern as the
    /// capability cards in the page section.
    /// </summary>
    public static string CapabilityRequirementWordExportDescription => WorkflowText.ProjectAiChat_CapabilityRequirementWordExportDescription;
    public static string OpenRequirementWordExport => WorkflowText.ProjectAiChat_OpenRequirementWordExport;
    public static string RequirementWordExportEyebrow => WorkflowText.ProjectAiChat_RequirementWordExportEyebrow;
    public static string RequirementWordExportTitle => WorkflowText.ProjectAiChat_RequirementWordExportTitle;
    public static string RequirementWordExportHint => WorkflowText.ProjectAiChat_RequirementWordExportHint;
    /// <summary>
    /// PrivacyNote is a fixed text. When it is shown is decided by the caller.
    /// </summary>
    public static string RequirementWordExportPrivacyNote => WorkflowText.ProjectAiChat_RequirementWordExportPrivacyNote;
    public static string RequirementWordExportSearch => WorkflowText.ProjectAiChat_RequirementWordExportSearch;
    public static string RequirementWordExportTarget => WorkflowText.ProjectAiChat_RequirementWordExportTarget;
    public static string RequirementWordExportSelectTarget => WorkflowText.ProjectAiChat_RequirementWordExportSelectTarget;
    /// <summary>
    /// This heads the six format captions below. UnsupportedFormat is the message for a format that
    /// is not offered.
    /// </summary>
    public static string RequirementWordExportFormat => WorkflowText.ProjectAiChat_RequirementWordExportFormat;
    public static string RequirementWordExportGenerate => WorkflowText.ProjectAiChat_RequirementWordExportGenerate;
    public static string RequirementWordExportLoading => WorkflowText.ProjectAiChat_RequirementWordExportLoading;
    public static string RequirementWordExportGenerating => WorkflowText.ProjectAiChat_RequirementWordExportGenerating;
    public static string RequirementWordExportReady => WorkflowText.ProjectAiChat_RequirementWordExportReady;
    public static string RequirementWordExportNoTargets => WorkflowText.ProjectAiChat_RequirementWordExportNoTargets;
    public static string RequirementWordExportMoreTargets => WorkflowText.ProjectAiChat_RequirementWordExportMoreTargets;
    /// <summary>
    /// ChapterCount takes no argument here, so the number shown with it is supplied by the caller.
    /// </summary>
    public static string RequirementWordExportChapterCount => WorkflowText.ProjectAiChat_RequirementWordExportChapterCount;
    /// <summary>
    /// InvalidRequest, UnsupportedFormat, Unavailable, TooLarge and Failed are five distinct export
    /// errors. Mapping an export result to one of them is done by the caller.
    /// </summary>
    public static string RequirementWordExportInvalidRequest => WorkflowText.ProjectAiChat_RequirementWordExportInvalidRequest;
    public static string RequirementWordExportUnsupportedFormat => WorkflowText.ProjectAiChat_RequirementWordExportUnsupportedFormat;
    public static string RequirementWordExportUnavailable => WorkflowText.ProjectAiChat_RequirementWordExportUnavailable;
    /// <summary>
    /// No size limit is formatted into this message. If the text names a limit, that number is
    /// fixed in the resource.
    /// </summary>
    public static string RequirementWordExportTooLarge => WorkflowText.ProjectAiChat_RequirementWordExportTooLarge;
    public static string RequirementWordExportFailed => WorkflowText.ProjectAiChat_RequirementWordExportFailed;
    /// <summary>
    /// There are six format captions: DOCX, PDF, RTF, ODT, HTML and plain text. A format offered
    /// without a caption here would need a new entry.
    /// </summary>
    public static string RequirementWordExportDocx => WorkflowText.ProjectAiChat_RequirementWordExportDocx;
    public static string RequirementWordExportPdf => WorkflowText.ProjectAiChat_RequirementWordExportPdf;
    public static string RequirementWordExportRtf => WorkflowText.ProjectAiChat_RequirementWordExportRtf;
    public static string RequirementWordExportOdt => WorkflowText.ProjectAiChat_RequirementWordExportOdt;
    public static string RequirementWordExportHtml => WorkflowText.ProjectAiChat_RequirementWordExportHtml;
    public static string RequirementWordExportText => WorkflowText.ProjectAiChat_RequirementWordExportText;
    /// <summary>
    /// Texts for importing requirements from a Word document. For chapters that already exist, the
    /// choices are ignore, skip or overwrite.
    /// </summary>
    public static string ImportRequirementsFromWord => WorkflowText.ProjectAiChat_ImportRequirementsFromWord;
    /// <summary>
    /// The import workbench caption and its hint are followed by the destination caption and its
    /// search prompt.
    /// </summary>
    public static string RequirementWordImportWorkbench => WorkflowText.ProjectAiChat_RequirementWordImportWorkbench;
    public static string RequirementWordImportHint => WorkflowText.ProjectAiChat_RequirementWordImportHint;
    public static string RequirementWordImportDestination => WorkflowText.ProjectAiChat_RequirementWordImportDestination;
    public static string SearchRequirementWordImportDestinations => WorkflowText.ProjectAiChat_SearchRequirementWordImportDestinations;
    /// <summary>
    /// File, FileHint and FileRequired cover the file field. FileRequired is only a message, and
    /// the check is done by the caller.
    /// </summary>
    public static string RequirementWordImportFile => WorkflowText.ProjectAiChat_RequirementWordImportFile;
    public static string RequirementWordImportFileHint => WorkflowText.ProjectAiChat_RequirementWordImportFileHint;
    public static string RequirementWordImportFileRequired => WorkflowText.ProjectAiChat_RequirementWordImportFileRequired;
    /// <summary>
    /// Staging, Loading, Loaded and LoadFailed are four states of the file step. The caller picks
    /// the one that matches the current state.
    /// </summary>
    public static string RequirementWordImportStaging => WorkflowText.ProjectAiChat_RequirementWordImportStaging;
    public static string RequirementWordImportLoading => WorkflowText.ProjectAiChat_RequirementWordImportLoading;
    public static string RequirementWordImportLoaded => WorkflowText.ProjectAiChat_RequirementWordImportLoaded;
    public static string RequirementWordImportLoadFailed => WorkflowText.ProjectAiChat_RequirementWordImportLoadFailed;
    public static string RequirementWordImportHeadings => WorkflowText.ProjectAiChat_RequirementWordImportHeadings;
    /// <summary>
    /// SelectAll and SelectNone are button captions. NoSelection and SelectionCount report the
    /// result, and SelectionCount takes no argument.
    /// </summary>
    public static string RequirementWordImportSelectAll => WorkflowText.ProjectAiChat_RequirementWordImportSelectAll;
    public static string RequirementWordImportSelectNone => WorkflowText.ProjectAiChat_RequirementWordImportSelectNone;
    public static string RequirementWordImportNoSelection => WorkflowText.ProjectAiChat_RequirementWordImportNoSelection;
    public static string RequirementWordImportSelectionCount => WorkflowText.ProjectAiChat_RequirementWordImportSelectionCount;
    /// <summary>
    /// The chapter prefix and suffix are separate fragments, like the project import ones. Joining
    /// them around the chapter name is up to the caller.
    /// </summary>
    public static string RequirementWordImportChapterPrefix => WorkflowText.ProjectAiChat_RequirementWordImportChapterPrefix;
    public static string RequirementWordImportChapterSuffix => WorkflowText.ProjectAiChat_RequirementWordImportChapterSuffix;
    /// <summary>
    /// ExistingHandling heads the ignore, skip and overwrite choices. Mapping them to what the
    /// import actually does is done outside this class.
    /// </summary>
    public static string RequirementWordImportExistingHandling => WorkflowText.ProjectAiChat_RequirementWordImportExistingHandling;
    public static string RequirementWordImportIgnoreExisting => WorkflowText.ProjectAiChat_RequirementWordImportIgnoreExisting;
    public static string RequirementWordImportSkipExisting => WorkflowText.ProjectAiChat_RequirementWordImportSkipExisting;
    public static string RequirementWordImportOverwriteExisting => WorkflowText.ProjectAiChat_RequirementWordImportOverwriteExisting;
    /// <summary>
    /// ChangeReviewState, ReviewState and ReviewUnavailable cover setting the review state of
    /// imported chapters. ReviewUnavailable is shown when that is not possible.
    /// </summary>
    public static string RequirementWordImportChangeReviewState => WorkflowText.ProjectAiChat_RequirementWordImportChangeReviewState;
    public static string RequirementWordImportReviewState => WorkflowText.ProjectAiChat_RequirementWordImportReviewState;
    public static string RequirementWordImportReviewUnavailable => WorkflowText.ProjectAiChat_RequirementWordImportReviewUnavailable;
    /// <summary>
    /// Documents, CreatedChapters, OverwrittenChapters, SkippedChapters, Attachments and
    /// ReviewChanges are result captions. The counts next to them are supplied by the caller.
    /// </summary>
    public static string RequirementWordImportDocuments => WorkflowText.ProjectAiChat_RequirementWordImportDocuments;
    public static string RequirementWordImportCreatedChapters => WorkflowText.ProjectAiChat_RequirementWordImportCreatedChapters;
    public static string RequirementWordImportOverwrittenChapters => WorkflowText.ProjectAiChat_RequirementWordImportOverwrittenChapters;
    public static string RequirementWordImportSkippedChapters => WorkflowText.ProjectAiChat_RequirementWordImportSkippedChapters;
    public static string RequirementWordImportAttachments => WorkflowText.ProjectAiChat_RequirementWordImportAttachments;
    public static string RequirementWordImportReviewChanges => WorkflowText.ProjectAiChat_RequirementWordImportReviewChanges;
    /// <summary>
    /// Review action texts. Separate captions exist for the current state and for the decision that
    /// can be chosen.
    /// </summary>
    public static string ActionGroupReviews => WorkflowText.ProjectAiChat_ActionGroupReviews;
    /// <summary>
    /// StartReview and PerformReview are the two action labels of the review group.
    /// </summary>
    public static string StartReview => WorkflowText.ProjectAiChat_StartReview;
    public static string PerformReview => WorkflowText.ProjectAiChat_PerformReview;
    public static string ReviewTarget => WorkflowText.ProjectAiChat_ReviewTarget;
    public static string SearchReviewTargets => WorkflowText.ProjectAiChat_SearchReviewTargets;
    public static string ReviewEditorTitle => WorkflowText.ProjectAiChat_ReviewEditorTitle;
    public static string ReviewEditorEyebrow => WorkflowText.ProjectAiChat_ReviewEditorEyebrow;
    public static string ReviewEditorLoading => WorkflowText.ProjectAiChat_ReviewEditorLoading;
    public static string ReviewEditorFailed => WorkflowText.ProjectAiChat_ReviewEditorFailed;
    public static string NoReviewTargets => WorkflowText.ProjectAiChat_NoReviewTargets;
    public static string ReviewCurrentState => WorkflowText.ProjectAiChat_ReviewCurrentState;
    /// <summary>
    /// There are four state captions. Mapping a stored review state to one of them is done by the
    /// caller.
    /// </summary>
    public static string ReviewStateEditing => WorkflowText.ProjectAiChat_ReviewStateEditing;
    public static string ReviewStateForReview => WorkflowText.ProjectAiChat_ReviewStateForReview;
    public static string ReviewStateReadyToTest => WorkflowText.ProjectAiChat_ReviewStateReadyToTest;
    public static string ReviewStateArchived => WorkflowText.ProjectAiChat_ReviewStateArchived;
    /// <summary>
    /// ReviewGroup, SelectReviewGroup and NoReviewGroups are the caption, prompt and empty state of
    /// the group picker.
    /// </summary>
    public static string ReviewGroup => WorkflowText.ProjectAiChat_ReviewGroup;
    public static string SelectReviewGroup => WorkflowText.ProjectAiChat_SelectReviewGroup;
    public static string NoReviewGroups => WorkflowText.ProjectAiChat_NoReviewGroups;
    public static string ReviewDecision => WorkflowText.ProjectAiChat_ReviewDecision;
    public static string SelectReviewDecision => WorkflowText.ProjectAiChat_SelectReviewDecision;
    /// <summary>
    /// The decisions offer three of the four state captions. There is no ReviewDecisionArchived, so
    /// archiving cannot be offered as a decision without a new entry.
    /// </summary>
    public static string ReviewDecisionEditing => WorkflowText.ProjectAiChat_ReviewDecisionEditing;
    public static string ReviewDecisionReadyToTest => WorkflowText.ProjectAiChat_ReviewDecisionReadyToTest;
    public static string ReviewDecisionForReview => WorkflowText.ProjectAiChat_ReviewDecisionForReview;
    public static string ReviewComment => WorkflowText.ProjectAiChat_ReviewComment;
    public static string ReviewCommentHint => WorkflowText.ProjectAiChat_ReviewCommentHint;
    /// <summary>
    /// Unlike ReviewCommentTooLong below, no minimum is formatted in. If the text names a number,
    /// it is fixed in the resource and must be kept in step with the validation by hand.
    /// </summary>
    public static string ReviewCommentMinimum => WorkflowText.ProjectAiChat_ReviewCommentMinimum;
    /// <summary>
    /// No count is passed in, so the current length shown with this caption must be supplied by the
    /// caller.
    /// </summary>
    public static string ReviewCommentCount => WorkflowText.ProjectAiChat_ReviewCommentCount;
    /// <summary>
    /// The limit is formatted into the message with the "N0" pattern in the current culture, so the
    /// number shows group separators and no decimals. For example, 10000 becomes "10,000" under
    /// en-US and "10.000" under de-DE. The property is re-evaluated on every read, so it follows
    /// the culture of the current request. If the 10000 here is changed, the limit that actually
    /// validates review comments must be changed with it, or the message will state a number nobody
    /// enforces.
    /// </summary>
    public static string ReviewCommentTooLong => string.Format(CultureInfo.CurrentCulture, WorkflowText.ProjectAiChat_ReviewCommentTooLong, 10000.ToString("N0", CultureInfo.CurrentCulture));
    /// <summary>
    /// ReviewContextHint is a fixed explanatory text. AllowMcpReviewWrites is the review area's
    /// AllowMcp caption.
    /// </summary>
    public static string ReviewContextHint => WorkflowText.ProjectAiChat_ReviewContextHint;
    public static string AllowMcpReviewWrites => WorkflowText.ProjectAiChat_AllowMcpReviewWrites;
    /// <summary>
    /// Test run texts: creation, editing, cloning, finishing, reopening and deletion.
    /// </summary>
    public static string CreateTestRun => WorkflowText.ProjectAiChat_CreateTestRun;
    /// <summary>
    /// Test runs have Create, Update, Clone, Finish, Reopen and Delete labels, a set that differs
    /// from the copy and move verbs used for library objects.
    /// </summary>
    public static string UpdateTestRun => WorkflowText.ProjectAiChat_UpdateTestRun;
    public static string CloneTestRun => WorkflowText.ProjectAiChat_CloneTestRun;
    public static string FinishTestRun => WorkflowText.ProjectAiChat_FinishTestRun;
    public static string ReopenTestRun => WorkflowText.ProjectAiChat_ReopenTestRun;
    public static string DeleteTestRun => WorkflowText.ProjectAiChat_DeleteTestRun;
    /// <summary>
    /// TestRunSource and TestPlanSource are the two source captions, each with its own search
    /// prompt.
    /// </summary>
    public static string TestRunSource => WorkflowText.ProjectAiChat_TestRunSource;
    public static string SearchTestRuns => WorkflowText.ProjectAiChat_SearchTestRuns;
    public static string TestPlanSource => WorkflowText.ProjectAiChat_TestPlanSource;
    public static string SearchTestRunPlans => WorkflowText.ProjectAiChat_SearchTestRunPlans;
    /// <summary>
    /// The creation workbench has its own commit caption, separate from the general CommitAction.
    /// </summary>
    public static string TestRunCreationWorkbench => WorkflowText.ProjectAiChat_TestRunCreationWorkbench;
    public static string TestRunCreationCommit => WorkflowText.ProjectAiChat_TestRunCreationCommit;
    public static string TestRunCreationHint => WorkflowText.ProjectAiChat_TestRunCreationHint;
    public static string TestRunExecutionMode => WorkflowText.ProjectAiChat_TestRunExecutionMode;
    /// <summary>
    /// CreateOnly and OpenForExecution are the two execution mode captions under
    /// TestRunExecutionMode.
    /// </summary>
    public static string TestRunCreateOnly => WorkflowText.ProjectAiChat_TestRunCreateOnly;
    public static string TestRunOpenForExecution => WorkflowText.ProjectAiChat_TestRunOpenForExecution;
    public static string TestRunCreationCases => WorkflowText.ProjectAiChat_TestRunCreationCases;
    public static string TestRunCreationVariants => WorkflowText.ProjectAiChat_TestRunCreationVariants;
    /// <summary>
    /// All and Selected are two selection captions. When Selected is used, TestRunSelectedCount and
    /// TestRunSelectionLimit are shown without any number formatted in here.
    /// </summary>
    public static string TestRunSelectionAll => WorkflowText.ProjectAiChat_TestRunSelectionAll;
    public static string TestRunSelectionSelected => WorkflowText.ProjectAiChat_TestRunSelectionSelected;
    public static string TestRunSearchCases => WorkflowText.ProjectAiChat_TestRunSearchCases;
    public static string TestRunLoadMoreCases => WorkflowText.ProjectAiChat_TestRunLoadMoreCases;
    /// <summary>
    /// NoCases and NoVariants are the empty states of the case and variant lists.
    /// </summary>
    public static string TestRunNoCases => WorkflowText.ProjectAiChat_TestRunNoCases;
    public static string TestRunNoVariants => WorkflowText.ProjectAiChat_TestRunNoVariants;
    public static string TestRunSelectedCount => WorkflowText.ProjectAiChat_TestRunSelectedCount;
    public static string TestRunSelectionLimit => WorkflowText.ProjectAiChat_TestRunSelectionLimit;
    public static string TestRunCreationStateHint => WorkflowText.ProjectAiChat_TestRunCreationStateHint;
    /// <summary>
    /// This block holds the creation validation messages. TitleTooLong and EnvironmentTooLong take
    /// no argument, unlike ReviewCommentTooLong, so any limit they name is fixed in the resource
    /// text.
    /// </summary>
    public static string TestRunCreationTitleRequired => WorkflowText.ProjectAiChat_TestRunCreationTitleRequired;
    public static string TestRunCreationTitleTooLong => WorkflowText.ProjectAiChat_TestRunCreationTitleTooLong;
    public static string TestRunCreationEnvironmentTooLong => WorkflowText.ProjectAiChat_TestRunCreationEnvironmentTooLong;
    public static string TestRunCreationCasesRequired => WorkflowText.ProjectAiChat_TestRunCreationCasesRequired;
    public static string TestRunCreationCaseSelectionLimit => WorkflowText.ProjectAiChat_TestRunCreationCaseSelectionLimit;
    public static string TestRunCreationCaseUnavailable => WorkflowText.ProjectAiChat_TestRunCreationCaseUnavailable;
    /// <summary>
    /// The effective-case messages cover the limit and the empty result after the selection is
    /// applied. Computing the effective cases is done elsewhere.
    /// </summary>
    public static string TestRunCreationEffectiveCaseLimit => WorkflowText.ProjectAiChat_TestRunCreationEffectiveCaseLimit;
    public static string TestRunCreationNoEffectiveCases => WorkflowText.ProjectAiChat_TestRunCreationNoEffectiveCases;
    public static string TestRunCreationVariantSelectionLimit => WorkflowText.ProjectAiChat_TestRunCreationVariantSelectionLimit;
    public static string TestRunCreationVariantUnavailable => WorkflowText.ProjectAiChat_TestRunCreationVariantUnavailable;
    /// <summary>
    /// InvalidSelection is the catch-all creation message. The checks that lead to it are done by
    /// the caller.
    /// </summary>
    public static string TestRunCreationInvalidSelection => WorkflowText.ProjectAiChat_TestRunCreationInvalidSelection;
    public static string TestRunEditorLoading => WorkflowText.ProjectAiChat_TestRunEditorLoading;
    public static string TestRunEditorFailed => WorkflowText.ProjectAiChat_TestRunEditorFailed;
    public static string TestRunTitle => WorkflowText.ProjectAiChat_TestRunTitle;
    public static string TestRunEnvironment => WorkflowText.ProjectAiChat_TestRunEnvironment;
    /// <summary>
    /// Started and Finished label the run dates, and ValidFrom and ValidTo a separate range. All
    /// four are plain labels.
    /// </summary>
    public static string TestRunDateStarted => WorkflowText.ProjectAiChat_TestRunDateStarted;
    public static string TestRunDateFinished => WorkflowText.ProjectAiChat_TestRunDateFinished;
    public static string TestRunValidFrom => WorkflowText.ProjectAiChat_TestRunValidFrom;
    public static string TestRunValidTo => WorkflowText.ProjectAiChat_TestRunValidTo;
    public static string TestRunCloneMode => WorkflowText.ProjectAiChat_TestRunCloneMode;
    /// <summary>
    /// CloneAll is the only clone mode choice declared here. CloneFailed and CloneFeedback report
    /// the outcome.
    /// </summary>
    public static string TestRunCloneAll => WorkflowText.ProjectAiChat_TestRunCloneAll;
    public static string TestRunCloneFailed => WorkflowText.ProjectAiChat_TestRunCloneFailed;
    public static string TestRunCloneFeedback => WorkflowText.ProjectAiChat_TestRunCloneFeedback;
    /// <summary>
    /// TestRunStateHint is a separate key from TestRunCreationStateHint, so the editor and the
    /// creation workbench can explain state differently.
    /// </summary>
    public static string TestRunStateHint => WorkflowText.ProjectAiChat_TestRunStateHint;
    /// <summary>
    /// Texts for updating test results and quick test results.
    /// </summary>
    public static string UpdateTestResult => WorkflowText.ProjectAiChat_UpdateTestResult;
    public static string UpdateQuickTestResult => WorkflowText.ProjectAiChat_UpdateQuickTestResult;
    /// <summary>
    /// TestResultSource and its search prompt pick the result being edited. Quick test results have
    /// their own pair further down.
    /// </summary>
    public static string TestResultSource => WorkflowText.ProjectAiChat_TestResultSource;
    public static string SearchTestResults => WorkflowText.ProjectAiChat_SearchTestResults;
    public static string TestResultWorkbench => WorkflowText.ProjectAiChat_TestResultWorkbench;
    public static string TestResultWorkbenchHint => WorkflowText.ProjectAiChat_TestResultWorkbenchHint;
    /// <summary>
    /// Definition labels the result choice, and NotTested is a separate caption for the case where
    /// no result has been set.
    /// </summary>
    public static string TestResultDefinition => WorkflowText.ProjectAiChat_TestResultDefinition;
    public static string TestResultNotTested => WorkflowText.ProjectAiChat_TestResultNotTested;
    public static string TestResultDescription => WorkflowText.ProjectAiChat_TestResultDescription;
    /// <summary>
    /// The unit is part of the caption. A value entered here is expected in minutes, and
    /// TestResultDurationInvalid reports a value the caller rejects.
    /// </summary>
    public static string TestResultDurationMinutes => WorkflowText.ProjectAiChat_TestResultDurationMinutes;
    /// <summary>
    /// This is a format string returned unformatted, like the turn-origin entries. Its placeholders
    /// must be filled by the caller and kept in every translation.
    /// </summary>
    public static string TestResultDescriptionFormat => WorkflowText.ProjectAiChat_TestResultDescriptionFormat;
    public static string TestResultAttributes => WorkflowText.ProjectAiChat_TestResultAttributes;
    public static string TestResultNoAttributes => WorkflowText.ProjectAiChat_TestResultNoAttributes;
    public static string TestResultEditorLoading => WorkflowText.ProjectAiChat_TestResultEditorLoading;
    public static string TestResultEditorFailed => WorkflowText.ProjectAiChat_TestResultEditorFailed;
    /// <summary>
    /// UpdateInvalid, DescriptionTooLong, DurationInvalid and AttributesInvalid are validation
    /// messages only. None of them formats a limit.
    /// </summary>
    public static string TestResultUpdateInvalid => WorkflowText.ProjectAiChat_TestResultUpdateInvalid;
    public static string TestResultDescriptionTooLong => WorkflowText.ProjectAiChat_TestResultDescriptionTooLong;
    public static string TestResultDurationInvalid => WorkflowText.ProjectAiChat_TestResultDurationInvalid;
    public static string TestResultAttributesInvalid => WorkflowText.ProjectAiChat_TestResultAttributesInvalid;
    public static string QuickTestResultSource => WorkflowText.ProjectAiChat_QuickTestResultSource;
    public static string SearchQuickTestResults => WorkflowText.ProjectAiChat_SearchQuickTestResults;
    public static string QuickTestResultWorkbench => WorkflowText.ProjectAiChat_QuickTestResultWorkbench;
    public static string QuickTestResultWorkbenchHint => WorkflowText.ProjectAiChat_QuickTestResultWorkbenchHint;
    /// <summary>
    /// QuickTestRows and QuickTestRow are a plural and a singular caption. The caller chooses
    /// between them.
    /// </summary>
    public static string QuickTestRows => WorkflowText.ProjectAiChat_QuickTestRows;
    public static string QuickTestRow => WorkflowText.ProjectAiChat_QuickTestRow;
    /// <summary>
    /// Inputs and Outputs head the two halves of a quick test row.
    /// </summary>
    public static string QuickTestInputs => WorkflowText.ProjectAiChat_QuickTestInputs;
    public static string QuickTestOutputs => WorkflowText.ProjectAiChat_QuickTestOutputs;
    public static string QuickTestNoRows => WorkflowText.ProjectAiChat_QuickTestNoRows;
    /// <summary>
    /// OptionalValue marks a field that may be left empty. This class does not enforce that.
    /// </summary>
    public static string QuickTestOptionalValue => WorkflowText.ProjectAiChat_QuickTestOptionalValue;
    /// <summary>
    /// These are display texts for true and false values, separate from Yes and No in the answer
    /// section.
    /// </summary>
    public static string BooleanTrue => WorkflowText.ProjectAiChat_BooleanTrue;
    public static string BooleanFalse => WorkflowText.ProjectAiChat_BooleanFalse;
    /// <summary>
    /// Administration texts for project user groups and project users.
    /// </summary>
    public static string ActionGroupAdministration => WorkflowText.ProjectAiChat_ActionGroupAdministration;
    /// <summary>
    /// User group actions are Create, Update, Delete, AddMembers and RemoveMembers. Each action
    /// reads its own key.
    /// </summary>
    public static string CreateProjectUserGroup => WorkflowText.ProjectAiChat_CreateProjectUserGroup;
    public static string UpdateProjectUserGroup => WorkflowText.ProjectAiChat_UpdateProjectUserGroup;
    public static string DeleteProjectUserGroup => WorkflowText.ProjectAiChat_DeleteProjectUserGroup;
    public static string AddProjectUserGroupMembers => WorkflowText.ProjectAiChat_AddProjectUserGroupMembers;
    public static string RemoveProjectUserGroupMembers => WorkflowText.ProjectAiChat_RemoveProjectUserGroupMembers;
    public static string ProjectUserGroup => WorkflowText.ProjectAiChat_ProjectUserGroup;
    public static string SearchProjectUserGroups => WorkflowText.ProjectAiChat_SearchProjectUserGroups;
    public static string NoProjectUserGroups => WorkflowText.ProjectAiChat_NoProjectUserGroups;
    /// <summary>
    /// Name, Category, Role, Active and Members are the group field captions. Category is the only
    /// one ProjectUserGroupTargetPath below treats as optional.
    /// </summary>
    public static string ProjectUserGroupName => WorkflowText.ProjectAiChat_ProjectUserGroupName;
    public static string ProjectUserGroupCategory => WorkflowText.ProjectAiChat_ProjectUserGroupCategory;
    public static string ProjectUserGroupRole => WorkflowText.ProjectAiChat_ProjectUserGroupRole;
    public static string ProjectUserGroupActive => WorkflowText.ProjectAiChat_ProjectUserGroupActive;
    public static string ProjectUserGroupMembers => WorkflowText.ProjectAiChat_ProjectUserGroupMembers;
    public static string ProjectUserGroupMembersHint => WorkflowText.ProjectAiChat_ProjectUserGroupMembersHint;
    public static string ProjectUserGroupLoading => WorkflowText.ProjectAiChat_ProjectUserGroupLoading;
    public static string ProjectUserGroupLoadFailed => WorkflowText.ProjectAiChat_ProjectUserGroupLoadFailed;
    /// <summary>
    /// NameRequired and MembersRequired are messages only. The checks are done by the caller.
    /// </summary>
    public static string ProjectUserGroupNameRequired => WorkflowText.ProjectAiChat_ProjectUserGroupNameRequired;
    public static string ProjectUserGroupMembersRequired => WorkflowText.ProjectAiChat_ProjectUserGroupMembersRequired;
    /// <summary>
    /// This is the only AllowMcp caption with a matching hint, which is read from its own key.
    /// </summary>
    public static string AllowMcpProjectUserGroupAdministration => WorkflowText.ProjectAiChat_AllowMcpProjectUserGroupAdministration;
    public static string AllowMcpProjectUserGroupAdministrationHint => WorkflowText.ProjectAiChat_AllowMcpProjectUserGroupAdministrationHint;
    /// <summary>
    /// Builds the one-line caption that identifies a project user group as a chat action target.
    /// Parts are joined by " · " in this order: name, optional category, role, member text. For
    /// example, ("QA", "", "Tester", 3) gives "QA · Tester · " followed by the plural member text
    /// formatted with 3.
    /// </summary>
    public static string ProjectUserGroupTargetPath(string name, string category, string role, int memberCount)
    {
        // Exactly one member uses the singular resource as it stands, with no number inserted.
        // Every other count, including 0 and negative values, goes through the plural resource
        // with the count as argument {0}. The plural text must therefore keep a {0} placeholder,
        // or string.Format will throw or silently drop the count.
        var memberText = memberCount == 1
            ? WorkflowText.ProjectAiChat_ProjectUserGroupTargetPath
            : string.Format(CultureInfo.CurrentCulture, WorkflowText.ProjectAiChat_ProjectUserGroupTargetPath_2, memberCount);
        // A null, empty or whitespace-only category is left out together with its separator, so
        // the caption never shows an empty " ·  · " segment. Name and role are inserted as given,
        // with no null or whitespace check. A null name or role therefore appears as an empty
        // segment rather than throwing.
        return string.IsNullOrWhiteSpace(category) ? $"{name} · {role} · {memberText}" : $"{name} · {category} · {role} · {memberText}";
    }
    /// <summary>
    /// Messages shown when a user cannot be found, or when an externally managed user or group
    /// cannot be edited.
    /// </summary>
    public static string ProjectUserNotFound => WorkflowText.ProjectAiChat_ProjectUserNotFound;
    /// <summary>
    /// ExternalUserGroupReadOnly and ExternalProjectUserReadOnly are separate texts for groups and
    /// users. Whether an entry is external is decided elsewhere.
    /// </summary>
    public static string ExternalUserGroupReadOnly => WorkflowText.ProjectAiChat_ExternalUserGroupReadOnly;
    public static string ExternalProjectUserReadOnly => WorkflowText.ProjectAiChat_ExternalProjectUserReadOnly;
    /// <summary>
    /// Project users have Create, Update and Delete labels only. Membership changes are labelled in
    /// the group section.
    /// </summary>
    public static string CreateProjectUser => WorkflowText.ProjectAiChat_CreateProjectUser;
    public static string UpdateProjectUser => WorkflowText.ProjectAiChat_UpdateProjectUser;
    public static string DeleteProjectUser => WorkflowText.ProjectAiChat_DeleteProjectUser;
    public static string ProjectUser => WorkflowText.ProjectAiChat_ProjectUser;
    public static string SearchProjectUsers => WorkflowText.ProjectAiChat_SearchProjectUsers;
    public static string NoProjectUsers => WorkflowText.ProjectAiChat_NoProjectUsers;
    /// <summary>
    /// LoginName, DisplayName, Email, Category and Active are field captions. Category is the only
    /// one ProjectUserTargetPath below treats as optional.
    /// </summary>
    public static string ProjectUserLoginName => WorkflowText.ProjectAiChat_ProjectUserLoginName;
    public static string ProjectUserDisplayName => WorkflowText.ProjectAiChat_ProjectUserDisplayName;
    public static string ProjectUserEmail => WorkflowText.ProjectAiChat_ProjectUserEmail;
    public static string ProjectUserCategory => WorkflowText.ProjectAiChat_ProjectUserCategory;
    public static string ProjectUserActive => WorkflowText.ProjectAiChat_ProjectUserActive;
    /// <summary>
    /// This labels a login option. Whether it applies to a user is decided outside this class.
    /// </summary>
    public static string ProjectUserImplicitWindowsLogin => WorkflowText.ProjectAiChat_ProjectUserImplicitWindowsLogin;
    public static string ProjectUserLoading => WorkflowText.ProjectAiChat_ProjectUserLoading;
    public static string ProjectUserLoadFailed => WorkflowText.ProjectAiChat_ProjectUserLoadFailed;
    /// <summary>
    /// This is a message only. The check that a name was entered is done by the caller.
    /// </summary>
    public static string ProjectUserNameRequired => WorkflowText.ProjectAiChat_ProjectUserNameRequired;
    /// <summary>
    /// This is a fixed hint shown for user creation. It carries no user-specific detail.
    /// </summary>
    public static string ProjectUserCreateSafetyHint => WorkflowText.ProjectAiChat_ProjectUserCreateSafetyHint;
    /// <summary>
    /// Builds the one-line caption that identifies a project user as a chat action target. Parts
    /// are joined by " · " in this order: name, samName, optional category, state. For example,
    /// ("Jane", "jdoe", null, true) gives "Jane · jdoe · " followed by the active-state text.
    /// </summary>
    public static string ProjectUserTargetPath(string name, string samName, string? category, bool active)
    {
        // The resource without a suffix is used when active is true and the "_2" resource when it
        // is false. Swapping the two keys inverts the state shown for every user.
        var state = active ? WorkflowText.ProjectAiChat_ProjectUserTargetPath : WorkflowText.ProjectAiChat_ProjectUserTargetPath_2;
        // The separator is put in front of the category here rather than in the final template. A
        // missing or whitespace-only category therefore adds nothing, and samName is followed
        // directly by the state separator.
        var categortText = string.IsNullOrWhiteSpace(category) ? string.Empty : " · " + category;
        // Name and samName are always present in the output, even when empty, so the caption
        // always has at least three segments.
        return $"{name} · {samName}{categortText} · {state}";
    }
}
