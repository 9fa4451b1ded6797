namespace SybeNix.WebMvcApplication.Localization
{
  public partial class WorkflowText
  {
    /// <summary>Resource for ProjectAiChat_SelectRequirementParent.</summary>
    public static string ProjectAiChat_SelectRequirementParent
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectRequirementParent), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SelectReviewDecision.</summary>
    public static string ProjectAiChat_SelectReviewDecision
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectReviewDecision), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SelectReviewGroup.</summary>
    public static string ProjectAiChat_SelectReviewGroup
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectReviewGroup), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SelectSourceFirst.</summary>
    public static string ProjectAiChat_SelectSourceFirst
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectSourceFirst), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SelectTarget.</summary>
    public static string ProjectAiChat_SelectTarget
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectTarget), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SelectTestPlanningParent.</summary>
    public static string ProjectAiChat_SelectTestPlanningParent
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectTestPlanningParent), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SelectUpToFourForAi.</summary>
    public static string ProjectAiChat_SelectUpToFourForAi
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectUpToFourForAi), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SelectVariant.</summary>
    public static string ProjectAiChat_SelectVariant
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SelectVariant), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SendMessage.</summary>
    public static string ProjectAiChat_SendMessage
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SendMessage), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SharedDemoAccessNotice.</summary>
    public static string ProjectAiChat_SharedDemoAccessNotice
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SharedDemoAccessNotice), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SharedDemoNotice.</summary>
    public static string ProjectAiChat_SharedDemoNotice
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SharedDemoNotice), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SharedProjectDemoNotice.</summary>
    public static string ProjectAiChat_SharedProjectDemoNotice
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SharedProjectDemoNotice), Culture);
    }

    /// <summary>Resource for ProjectAiChat_ShowChatHistory.</summary>
    public static string ProjectAiChat_ShowChatHistory
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_ShowChatHistory), Culture);
    }

    /// <summary>Resource for ProjectAiChat_ShowEvidence.</summary>
    public static string ProjectAiChat_ShowEvidence
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_ShowEvidence), Culture);
    }

    /// <summary>Resource for ProjectAiChat_Source.</summary>
    public static string ProjectAiChat_Source
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_Source), Culture);
    }

    /// <summary>Resource for ProjectAiChat_Sources.</summary>
    public static string ProjectAiChat_Sources
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_Sources), Culture);
    }

    /// <summary>Resource for ProjectAiChat_StartReview.</summary>
    public static string ProjectAiChat_StartReview
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_StartReview), Culture);
    }

    /// <summary>Resource for ProjectAiChat_StatementLimits.</summary>
    public static string ProjectAiChat_StatementLimits
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_StatementLimits), Culture);
    }

    /// <summary>Resource for ProjectAiChat_StopAnswer.</summary>
    public static string ProjectAiChat_StopAnswer
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_StopAnswer), Culture);
    }

    /// <summary>Resource for ProjectAiChat_StructuredResults.</summary>
    public static string ProjectAiChat_StructuredResults
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_StructuredResults), Culture);
    }

    /// <summary>Resource for ProjectAiChat_Subtitle.</summary>
    public static string ProjectAiChat_Subtitle
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_Subtitle), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SuggestedActionUnavailable.</summary>
    public static string ProjectAiChat_SuggestedActionUnavailable
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SuggestedActionUnavailable), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SuggestedActions.</summary>
    public static string ProjectAiChat_SuggestedActions
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SuggestedActions), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SuggestedNavigationUnavailable.</summary>
    public static string ProjectAiChat_SuggestedNavigationUnavailable
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SuggestedNavigationUnavailable), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SuggestedTurnOriginFormat.</summary>
    public static string ProjectAiChat_SuggestedTurnOriginFormat
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SuggestedTurnOriginFormat), Culture);
    }

    /// <summary>Resource for ProjectAiChat_SynchronizePlannedCasesFromLibrary.</summary>
    public static string ProjectAiChat_SynchronizePlannedCasesFromLibrary
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_SynchronizePlannedCasesFromLibrary), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TargetTestUnit.</summary>
    public static string ProjectAiChat_TargetTestUnit
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TargetTestUnit), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestCaseDependency.</summary>
    public static string ProjectAiChat_TestCaseDependency
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestCaseDependency), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestCaseSource.</summary>
    public static string ProjectAiChat_TestCaseSource
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestCaseSource), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestEnvironmentSource.</summary>
    public static string ProjectAiChat_TestEnvironmentSource
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestEnvironmentSource), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestPlanSource.</summary>
    public static string ProjectAiChat_TestPlanSource
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestPlanSource), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestPlanningParent.</summary>
    public static string ProjectAiChat_TestPlanningParent
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestPlanningParent), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultAttributes.</summary>
    public static string ProjectAiChat_TestResultAttributes
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultAttributes), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultAttributesInvalid.</summary>
    public static string ProjectAiChat_TestResultAttributesInvalid
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultAttributesInvalid), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultDefinition.</summary>
    public static string ProjectAiChat_TestResultDefinition
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultDefinition), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultDescription.</summary>
    public static string ProjectAiChat_TestResultDescription
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultDescription), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultDescriptionFormat.</summary>
    public static string ProjectAiChat_TestResultDescriptionFormat
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultDescriptionFormat), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultDescriptionTooLong.</summary>
    public static string ProjectAiChat_TestResultDescriptionTooLong
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultDescriptionTooLong), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultDurationInvalid.</summary>
    public static string ProjectAiChat_TestResultDurationInvalid
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultDurationInvalid), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultDurationMinutes.</summary>
    public static string ProjectAiChat_TestResultDurationMinutes
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultDurationMinutes), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultEditorFailed.</summary>
    public static string ProjectAiChat_TestResultEditorFailed
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultEditorFailed), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultEditorLoading.</summary>
    public static string ProjectAiChat_TestResultEditorLoading
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultEditorLoading), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultNoAttributes.</summary>
    public static string ProjectAiChat_TestResultNoAttributes
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultNoAttributes), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultNotTested.</summary>
    public static string ProjectAiChat_TestResultNotTested
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultNotTested), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultSource.</summary>
    public static string ProjectAiChat_TestResultSource
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultSource), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultUpdateInvalid.</summary>
    public static string ProjectAiChat_TestResultUpdateInvalid
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultUpdateInvalid), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultWorkbench.</summary>
    public static string ProjectAiChat_TestResultWorkbench
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultWorkbench), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestResultWorkbenchHint.</summary>
    public static string ProjectAiChat_TestResultWorkbenchHint
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestResultWorkbenchHint), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCloneAll.</summary>
    public static string ProjectAiChat_TestRunCloneAll
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCloneAll), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCloneFailed.</summary>
    public static string ProjectAiChat_TestRunCloneFailed
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCloneFailed), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCloneFeedback.</summary>
    public static string ProjectAiChat_TestRunCloneFeedback
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCloneFeedback), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCloneMode.</summary>
    public static string ProjectAiChat_TestRunCloneMode
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCloneMode), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreateOnly.</summary>
    public static string ProjectAiChat_TestRunCreateOnly
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreateOnly), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationCaseSelectionLimit.</summary>
    public static string ProjectAiChat_TestRunCreationCaseSelectionLimit
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationCaseSelectionLimit), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationCaseUnavailable.</summary>
    public static string ProjectAiChat_TestRunCreationCaseUnavailable
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationCaseUnavailable), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationCases.</summary>
    public static string ProjectAiChat_TestRunCreationCases
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationCases), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationCasesRequired.</summary>
    public static string ProjectAiChat_TestRunCreationCasesRequired
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationCasesRequired), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationCommit.</summary>
    public static string ProjectAiChat_TestRunCreationCommit
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationCommit), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationEffectiveCaseLimit.</summary>
    public static string ProjectAiChat_TestRunCreationEffectiveCaseLimit
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationEffectiveCaseLimit), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationEnvironmentTooLong.</summary>
    public static string ProjectAiChat_TestRunCreationEnvironmentTooLong
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationEnvironmentTooLong), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationHint.</summary>
    public static string ProjectAiChat_TestRunCreationHint
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationHint), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationInvalidSelection.</summary>
    public static string ProjectAiChat_TestRunCreationInvalidSelection
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationInvalidSelection), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationNoEffectiveCases.</summary>
    public static string ProjectAiChat_TestRunCreationNoEffectiveCases
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationNoEffectiveCases), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationStateHint.</summary>
    public static string ProjectAiChat_TestRunCreationStateHint
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationStateHint), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationTitleRequired.</summary>
    public static string ProjectAiChat_TestRunCreationTitleRequired
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationTitleRequired), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationTitleTooLong.</summary>
    public static string ProjectAiChat_TestRunCreationTitleTooLong
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationTitleTooLong), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationVariantSelectionLimit.</summary>
    public static string ProjectAiChat_TestRunCreationVariantSelectionLimit
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationVariantSelectionLimit), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationVariantUnavailable.</summary>
    public static string ProjectAiChat_TestRunCreationVariantUnavailable
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationVariantUnavailable), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationVariants.</summary>
    public static string ProjectAiChat_TestRunCreationVariants
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationVariants), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunCreationWorkbench.</summary>
    public static string ProjectAiChat_TestRunCreationWorkbench
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunCreationWorkbench), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunDateFinished.</summary>
    public static string ProjectAiChat_TestRunDateFinished
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunDateFinished), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunDateStarted.</summary>
    public static string ProjectAiChat_TestRunDateStarted
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunDateStarted), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunEditorFailed.</summary>
    public static string ProjectAiChat_TestRunEditorFailed
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunEditorFailed), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunEditorLoading.</summary>
    public static string ProjectAiChat_TestRunEditorLoading
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunEditorLoading), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunEnvironment.</summary>
    public static string ProjectAiChat_TestRunEnvironment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunEnvironment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunExecutionMode.</summary>
    public static string ProjectAiChat_TestRunExecutionMode
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunExecutionMode), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunLoadMoreCases.</summary>
    public static string ProjectAiChat_TestRunLoadMoreCases
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunLoadMoreCases), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunNoCases.</summary>
    public static string ProjectAiChat_TestRunNoCases
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunNoCases), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunNoVariants.</summary>
    public static string ProjectAiChat_TestRunNoVariants
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunNoVariants), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunOpenForExecution.</summary>
    public static string ProjectAiChat_TestRunOpenForExecution
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunOpenForExecution), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunSearchCases.</summary>
    public static string ProjectAiChat_TestRunSearchCases
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunSearchCases), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunSelectedCount.</summary>
    public static string ProjectAiChat_TestRunSelectedCount
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunSelectedCount), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunSelectionAll.</summary>
    public static string ProjectAiChat_TestRunSelectionAll
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunSelectionAll), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunSelectionLimit.</summary>
    public static string ProjectAiChat_TestRunSelectionLimit
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunSelectionLimit), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunSelectionSelected.</summary>
    public static string ProjectAiChat_TestRunSelectionSelected
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunSelectionSelected), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunSource.</summary>
    public static string ProjectAiChat_TestRunSource
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunSource), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunStateHint.</summary>
    public static string ProjectAiChat_TestRunStateHint
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunStateHint), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunTitle.</summary>
    public static string ProjectAiChat_TestRunTitle
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunTitle), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunValidFrom.</summary>
    public static string ProjectAiChat_TestRunValidFrom
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunValidFrom), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestRunValidTo.</summary>
    public static string ProjectAiChat_TestRunValidTo
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestRunValidTo), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TestSteps.</summary>
    public static string ProjectAiChat_TestSteps
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TestSteps), Culture);
    }

    /// <summary>Resource for ProjectAiChat_Thinking.</summary>
    public static string ProjectAiChat_Thinking
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_Thinking), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TitleRequired.</summary>
    public static string ProjectAiChat_TitleRequired
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TitleRequired), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TopLevel.</summary>
    public static string ProjectAiChat_TopLevel
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TopLevel), Culture);
    }

    /// <summary>Resource for ProjectAiChat_TurnOriginUnavailable.</summary>
    public static string ProjectAiChat_TurnOriginUnavailable
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_TurnOriginUnavailable), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UnavailableTitle.</summary>
    public static string ProjectAiChat_UnavailableTitle
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UnavailableTitle), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UnlinkDefect.</summary>
    public static string ProjectAiChat_UnlinkDefect
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UnlinkDefect), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UnlinkRequirementChapter.</summary>
    public static string ProjectAiChat_UnlinkRequirementChapter
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UnlinkRequirementChapter), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UnpinChat.</summary>
    public static string ProjectAiChat_UnpinChat
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UnpinChat), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateAllowedTestEnvironments.</summary>
    public static string ProjectAiChat_UpdateAllowedTestEnvironments
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateAllowedTestEnvironments), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateChangeManifest.</summary>
    public static string ProjectAiChat_UpdateChangeManifest
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateChangeManifest), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateChangeMapping.</summary>
    public static string ProjectAiChat_UpdateChangeMapping
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateChangeMapping), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateKnowledgeGuideline.</summary>
    public static string ProjectAiChat_UpdateKnowledgeGuideline
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateKnowledgeGuideline), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateObjectPermission.</summary>
    public static string ProjectAiChat_UpdateObjectPermission
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateObjectPermission), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdatePlannedTestCase.</summary>
    public static string ProjectAiChat_UpdatePlannedTestCase
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdatePlannedTestCase), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdatePlannedTestCaseVariantPromotedAttributes.</summary>
    public static string ProjectAiChat_UpdatePlannedTestCaseVariantPromotedAttributes
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdatePlannedTestCaseVariantPromotedAttributes), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdatePlannedTestCaseVariantTexts.</summary>
    public static string ProjectAiChat_UpdatePlannedTestCaseVariantTexts
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdatePlannedTestCaseVariantTexts), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdatePlannedTestUnit.</summary>
    public static string ProjectAiChat_UpdatePlannedTestUnit
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdatePlannedTestUnit), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdatePlanningAttachment.</summary>
    public static string ProjectAiChat_UpdatePlanningAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdatePlanningAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdatePredefinedTestEnvironment.</summary>
    public static string ProjectAiChat_UpdatePredefinedTestEnvironment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdatePredefinedTestEnvironment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateProjectPresentationSettings.</summary>
    public static string ProjectAiChat_UpdateProjectPresentationSettings
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateProjectPresentationSettings), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateProjectUser.</summary>
    public static string ProjectAiChat_UpdateProjectUser
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateProjectUser), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateProjectUserGroup.</summary>
    public static string ProjectAiChat_UpdateProjectUserGroup
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateProjectUserGroup), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdatePromotedAttributes.</summary>
    public static string ProjectAiChat_UpdatePromotedAttributes
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdatePromotedAttributes), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateQuickTestResult.</summary>
    public static string ProjectAiChat_UpdateQuickTestResult
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateQuickTestResult), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateReleaseContext.</summary>
    public static string ProjectAiChat_UpdateReleaseContext
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateReleaseContext), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateRequirementAttachment.</summary>
    public static string ProjectAiChat_UpdateRequirementAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateRequirementAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateRequirementChapter.</summary>
    public static string ProjectAiChat_UpdateRequirementChapter
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateRequirementChapter), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateRequirementDocument.</summary>
    public static string ProjectAiChat_UpdateRequirementDocument
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateRequirementDocument), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateRequirementFolder.</summary>
    public static string ProjectAiChat_UpdateRequirementFolder
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateRequirementFolder), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestCaseAttachment.</summary>
    public static string ProjectAiChat_UpdateTestCaseAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestCaseAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestCaseVariantTexts.</summary>
    public static string ProjectAiChat_UpdateTestCaseVariantTexts
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestCaseVariantTexts), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestContainer.</summary>
    public static string ProjectAiChat_UpdateTestContainer
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestContainer), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestEnvironment.</summary>
    public static string ProjectAiChat_UpdateTestEnvironment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestEnvironment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestEnvironmentPolicy.</summary>
    public static string ProjectAiChat_UpdateTestEnvironmentPolicy
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestEnvironmentPolicy), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestPlan.</summary>
    public static string ProjectAiChat_UpdateTestPlan
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestPlan), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestResult.</summary>
    public static string ProjectAiChat_UpdateTestResult
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestResult), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestResultAttachment.</summary>
    public static string ProjectAiChat_UpdateTestResultAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestResultAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UpdateTestRun.</summary>
    public static string ProjectAiChat_UpdateTestRun
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UpdateTestRun), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UploadPlanningAttachment.</summary>
    public static string ProjectAiChat_UploadPlanningAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UploadPlanningAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UploadRequirementAttachment.</summary>
    public static string ProjectAiChat_UploadRequirementAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UploadRequirementAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UploadTestCaseAttachment.</summary>
    public static string ProjectAiChat_UploadTestCaseAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UploadTestCaseAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UploadTestResultAttachment.</summary>
    public static string ProjectAiChat_UploadTestResultAttachment
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UploadTestResultAttachment), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UsedProjectData.</summary>
    public static string ProjectAiChat_UsedProjectData
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UsedProjectData), Culture);
    }

    /// <summary>Resource for ProjectAiChat_UserLabel.</summary>
    public static string ProjectAiChat_UserLabel
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_UserLabel), Culture);
    }

    /// <summary>Resource for ProjectAiChat_Variant.</summary>
    public static string ProjectAiChat_Variant
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_Variant), Culture);
    }

    /// <summary>Resource for ProjectAiChat_VariantConfiguration.</summary>
    public static string ProjectAiChat_VariantConfiguration
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_VariantConfiguration), Culture);
    }

    /// <summary>Resource for ProjectAiChat_VariantConfigurationHint.</summary>
    public static string ProjectAiChat_VariantConfigurationHint
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_VariantConfigurationHint), Culture);
    }

    /// <summary>Resource for ProjectAiChat_VariantTexts.</summary>
    public static string ProjectAiChat_VariantTexts
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_VariantTexts), Culture);
    }

    /// <summary>Resource for ProjectAiChat_VariantsAdded.</summary>
    public static string ProjectAiChat_VariantsAdded
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_VariantsAdded), Culture);
    }

    /// <summary>Resource for ProjectAiChat_VariantsRemoved.</summary>
    public static string ProjectAiChat_VariantsRemoved
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_VariantsRemoved), Culture);
    }

    /// <summary>Resource for ProjectAiChat_VariantsUpdated.</summary>
    public static string ProjectAiChat_VariantsUpdated
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_VariantsUpdated), Culture);
    }

    /// <summary>Resource for ProjectAiChat_WelcomeDescription.</summary>
    public static string ProjectAiChat_WelcomeDescription
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_WelcomeDescription), Culture);
    }

    /// <summary>Resource for ProjectAiChat_WelcomeHeading.</summary>
    public static string ProjectAiChat_WelcomeHeading
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_WelcomeHeading), Culture);
    }

    /// <summary>Resource for ProjectAiChat_Yes.</summary>
    public static string ProjectAiChat_Yes
    {
      get => ResourceManager.GetString(nameof(ProjectAiChat_Yes), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_AuthorizedScope.</summary>
    public static string ProjectAiInvestigation_AuthorizedScope
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_AuthorizedScope), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_BackToChat.</summary>
    public static string ProjectAiInvestigation_BackToChat
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_BackToChat), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_BudgetFormat.</summary>
    public static string ProjectAiInvestigation_BudgetFormat
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_BudgetFormat), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Busy.</summary>
    public static string ProjectAiInvestigation_Busy
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Busy), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Cancel.</summary>
    public static string ProjectAiInvestigation_Cancel
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Cancel), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_CancelConfirmText.</summary>
    public static string ProjectAiInvestigation_CancelConfirmText
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_CancelConfirmText), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_CancelConfirmTitle.</summary>
    public static string ProjectAiInvestigation_CancelConfirmTitle
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_CancelConfirmTitle), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Cancelled.</summary>
    public static string ProjectAiInvestigation_Cancelled
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Cancelled), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Draft.</summary>
    public static string ProjectAiInvestigation_Draft
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Draft), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Eyebrow.</summary>
    public static string ProjectAiInvestigation_Eyebrow
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Eyebrow), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Facts.</summary>
    public static string ProjectAiInvestigation_Facts
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Facts), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Failed.</summary>
    public static string ProjectAiInvestigation_Failed
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Failed), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Fields.</summary>
    public static string ProjectAiInvestigation_Fields
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Fields), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Filters.</summary>
    public static string ProjectAiInvestigation_Filters
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Filters), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Hypotheses.</summary>
    public static string ProjectAiInvestigation_Hypotheses
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Hypotheses), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_IdempotencyConflict.</summary>
    public static string ProjectAiInvestigation_IdempotencyConflict
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_IdempotencyConflict), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_InternalProjectData.</summary>
    public static string ProjectAiInvestigation_InternalProjectData
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_InternalProjectData), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Interpretations.</summary>
    public static string ProjectAiInvestigation_Interpretations
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Interpretations), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Intro.</summary>
    public static string ProjectAiInvestigation_Intro
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Intro), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_InvalidRequest.</summary>
    public static string ProjectAiInvestigation_InvalidRequest
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_InvalidRequest), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Investigate.</summary>
    public static string ProjectAiInvestigation_Investigate
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Investigate), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_InvestigateQuestion.</summary>
    public static string ProjectAiInvestigation_InvestigateQuestion
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_InvestigateQuestion), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_KeepRunning.</summary>
    public static string ProjectAiInvestigation_KeepRunning
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_KeepRunning), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Limitations.</summary>
    public static string ProjectAiInvestigation_Limitations
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Limitations), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Metrics.</summary>
    public static string ProjectAiInvestigation_Metrics
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Metrics), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_NextChecks.</summary>
    public static string ProjectAiInvestigation_NextChecks
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_NextChecks), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_NoFacts.</summary>
    public static string ProjectAiInvestigation_NoFacts
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_NoFacts), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_NoFilters.</summary>
    public static string ProjectAiInvestigation_NoFilters
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_NoFilters), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_NoInvestigations.</summary>
    public static string ProjectAiInvestigation_NoInvestigations
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_NoInvestigations), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_NotMapped.</summary>
    public static string ProjectAiInvestigation_NotMapped
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_NotMapped), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_OpenInvestigation.</summary>
    public static string ProjectAiInvestigation_OpenInvestigation
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_OpenInvestigation), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_OpenSource.</summary>
    public static string ProjectAiInvestigation_OpenSource
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_OpenSource), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Operation_Count.</summary>
    public static string ProjectAiInvestigation_Operation_Count
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Operation_Count), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Operation_Group.</summary>
    public static string ProjectAiInvestigation_Operation_Group
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Operation_Group), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Operation_List.</summary>
    public static string ProjectAiInvestigation_Operation_List
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Operation_List), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Operation_Search.</summary>
    public static string ProjectAiInvestigation_Operation_Search
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Operation_Search), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_PageTitle.</summary>
    public static string ProjectAiInvestigation_PageTitle
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_PageTitle), Culture);
    }

    /// <summary>Resource for ProjectAiInvestigation_Plan.</summary>
    public static string ProjectAiInvestigation_Plan
    {
      get => ResourceManager.GetString(nameof(ProjectAiInvestigation_Plan), Culture);
    }
  }
}
