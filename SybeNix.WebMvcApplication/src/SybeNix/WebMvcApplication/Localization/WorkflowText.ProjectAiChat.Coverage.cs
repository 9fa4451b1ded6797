/*
 * Exposes a block of chat-related interface text as static string properties on WorkflowText, each
 * a read-only getter that asks the class's ResourceManager for the entry whose name equals the
 * property name, passing Culture along. Nothing is stored: every read performs a fresh lookup, so
 * the text returned follows whatever Culture holds at the moment of that read, not when the class
 * was first used. The getters share no state beyond ResourceManager and Culture and need no call
 * order; any of them may be read at any time and in any sequence. Entries are kept in ordinal
 * order of their keys, grouped by prefix: answer passport, availability, memory settings, then the
 * general ProjectAiChat_ texts.
 */
namespace SybeNix.WebMvcApplication.Localization;

public partial class WorkflowText
{
    /// <summary>
    /// The string literal is the lookup key and has to match the resource entry name exactly. The
    /// compiler checks only that it is a string, so a mismatched key still builds and surfaces only
    /// at run time when the lookup finds nothing. For example, reading this property passes
    /// ProjectAiChatAnswerPassport_Limitation_DataQualityUnavailable with the current Culture and
    /// returns whatever that lookup yields, unchanged.
    /// </summary>
    public static string ProjectAiChatAnswerPassport_Limitation_DataQualityUnavailable
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation_DataQualityUnavailable", Culture);

    /// <summary>
    /// The Limitation_ members from here down to SourceDetailsTruncated are independent keys. No
    /// getter tests any condition, so deciding which limitation text applies to a given answer
    /// happens wherever these properties are read, never here.
    /// </summary>
    public static string ProjectAiChatAnswerPassport_Limitation_NoMatchingData
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation_NoMatchingData", Culture);

    public static string ProjectAiChatAnswerPassport_Limitation_NoStructuredQuery
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation_NoStructuredQuery", Culture);

    public static string ProjectAiChatAnswerPassport_Limitation_NoVisibleSources
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation_NoVisibleSources", Culture);

    public static string ProjectAiChatAnswerPassport_Limitation_ResultTruncated
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation_ResultTruncated", Culture);

    public static string ProjectAiChatAnswerPassport_Limitation_SourceDetailsTruncated
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation_SourceDetailsTruncated", Culture);

    /// <summary>
    /// Limitations is a different key from the Limitation_ entries above it, not a plural form
    /// chosen at run time. Ordinal sorting places it after them because, after the shared text
    /// Limitation, the character '_' (0x5F) is lower than 's' (0x73).
    /// </summary>
    public static string ProjectAiChatAnswerPassport_Limitations
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitations", Culture);

    public static string ProjectAiChatAnswerPassport_Limited
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Limited", Culture);

    /// <summary>
    /// No number or limit value is inserted here; the getter hands back the stored text as is, and
    /// anything shown alongside it has to be added by the code that reads this property.
    /// </summary>
    public static string ProjectAiChatAnswerPassport_MaximumResultLimit
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_MaximumResultLimit", Culture);

    public static string ProjectAiChatAnswerPassport_ModelInterpretationBadge
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_ModelInterpretationBadge", Culture);

    public static string ProjectAiChatAnswerPassport_NoLimitations
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_NoLimitations", Culture);

    /// <summary>
    /// The property name and the key literal are two separate copies of the same text. Renaming the
    /// property alone keeps the old literal, so the lookup still works; renaming only the literal
    /// points the getter at another entry, which compiles fine but returns different or no text.
    /// </summary>
    public static string ProjectAiChatAnswerPassport_NoQueryContract
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_NoQueryContract", Culture);

    public static string ProjectAiChatAnswerPassport_OldestSourceData
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_OldestSourceData", Culture);

    public static string ProjectAiChatAnswerPassport_OpenDetails
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_OpenDetails", Culture);

    public static string ProjectAiChatAnswerPassport_PlanFingerprint
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_PlanFingerprint", Culture);

    public static string ProjectAiChatAnswerPassport_QueryContract
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_QueryContract", Culture);

    public static string ProjectAiChatAnswerPassport_Summary
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Summary", Culture);

    /// <summary>
    /// Title occurs under several prefixes in this file (AnswerPassport, Availability, Memory). The
    /// prefix is part of both the key and the member name, which keeps each a separate entry and
    /// keeps the C# names unique; two members of the same name anywhere in the partial class would
    /// be a compile error.
    /// </summary>
    public static string ProjectAiChatAnswerPassport_Title
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_Title", Culture);

    public static string ProjectAiChatAnswerPassport_VisibleSources
        => ResourceManager.GetString("ProjectAiChatAnswerPassport_VisibleSources", Culture);

    /// <summary>
    /// The Availability keys start here. Each is looked up on its own, so reading Heading does not
    /// load or cache Explanation or any other sibling entry.
    /// </summary>
    public static string ProjectAiChatAvailability_Explanation
        => ResourceManager.GetString("ProjectAiChatAvailability_Explanation", Culture);

    public static string ProjectAiChatAvailability_Heading
        => ResourceManager.GetString("ProjectAiChatAvailability_Heading", Culture);

    public static string ProjectAiChatAvailability_ManageAccess
        => ResourceManager.GetString("ProjectAiChatAvailability_ManageAccess", Culture);

    public static string ProjectAiChatAvailability_ManageAi
        => ResourceManager.GetString("ProjectAiChatAvailability_ManageAi", Culture);

    public static string ProjectAiChatAvailability_PermissionReady
        => ResourceManager.GetString("ProjectAiChatAvailability_PermissionReady", Culture);

    public static string ProjectAiChatAvailability_Retry
        => ResourceManager.GetString("ProjectAiChatAvailability_Retry", Culture);

    /// <summary>
    /// RuntimeMissing and RuntimeMissingDetail are two entries fetched by two reads; showing both
    /// costs two lookups, and a translation may supply one without the other.
    /// </summary>
    public static string ProjectAiChatAvailability_RuntimeMissing
        => ResourceManager.GetString("ProjectAiChatAvailability_RuntimeMissing", Culture);

    public static string ProjectAiChatAvailability_RuntimeMissingDetail
        => ResourceManager.GetString("ProjectAiChatAvailability_RuntimeMissingDetail", Culture);

    public static string ProjectAiChatAvailability_RuntimeReady
        => ResourceManager.GetString("ProjectAiChatAvailability_RuntimeReady", Culture);

    public static string ProjectAiChatAvailability_Title
        => ResourceManager.GetString("ProjectAiChatAvailability_Title", Culture);

    /// <summary>
    /// Most memory modes appear as a Description and Title pair (Automatic, Compact, Custom,
    /// Extended, Standard). Ordinal order keeps each pair adjacent, with Description first because
    /// 'D' (0x44) sorts before 'T' (0x54).
    /// </summary>
    public static string ProjectAiChatMemory_AutomaticDescription
        => ResourceManager.GetString("ProjectAiChatMemory_AutomaticDescription", Culture);

    public static string ProjectAiChatMemory_AutomaticTitle
        => ResourceManager.GetString("ProjectAiChatMemory_AutomaticTitle", Culture);

    public static string ProjectAiChatMemory_BackToAi
        => ResourceManager.GetString("ProjectAiChatMemory_BackToAi", Culture);

    public static string ProjectAiChatMemory_CardDescription
        => ResourceManager.GetString("ProjectAiChatMemory_CardDescription", Culture);

    /// <summary>
    /// Returned unformatted: no string.Format or interpolation happens in this getter, so any
    /// placeholder in the stored text reaches the caller intact and must be filled there with as
    /// many values as the text expects.
    /// </summary>
    public static string ProjectAiChatMemory_CharacterLimitsTemplate
        => ResourceManager.GetString("ProjectAiChatMemory_CharacterLimitsTemplate", Culture);

    public static string ProjectAiChatMemory_CompactDescription
        => ResourceManager.GetString("ProjectAiChatMemory_CompactDescription", Culture);

    public static string ProjectAiChatMemory_CompactTitle
        => ResourceManager.GetString("ProjectAiChatMemory_CompactTitle", Culture);

    public static string ProjectAiChatMemory_ConservativeFallback
        => ResourceManager.GetString("ProjectAiChatMemory_ConservativeFallback", Culture);

    public static string ProjectAiChatMemory_CustomDescription
        => ResourceManager.GetString("ProjectAiChatMemory_CustomDescription", Culture);

    public static string ProjectAiChatMemory_CustomTitle
        => ResourceManager.GetString("ProjectAiChatMemory_CustomTitle", Culture);

    public static string ProjectAiChatMemory_EffectiveForAssignedModel
        => ResourceManager.GetString("ProjectAiChatMemory_EffectiveForAssignedModel", Culture);

    public static string ProjectAiChatMemory_EffectiveSettings
        => ResourceManager.GetString("ProjectAiChatMemory_EffectiveSettings", Culture);

    public static string ProjectAiChatMemory_ExpertValues
        => ResourceManager.GetString("ProjectAiChatMemory_ExpertValues", Culture);

    public static string ProjectAiChatMemory_ExpertValuesHint
        => ResourceManager.GetString("ProjectAiChatMemory_ExpertValuesHint", Culture);

    public static string ProjectAiChatMemory_ExtendedDescription
        => ResourceManager.GetString("ProjectAiChatMemory_ExtendedDescription", Culture);

    public static string ProjectAiChatMemory_ExtendedTitle
        => ResourceManager.GetString("ProjectAiChatMemory_ExtendedTitle", Culture);

    public static string ProjectAiChatMemory_Intro
        => ResourceManager.GetString("ProjectAiChatMemory_Intro", Culture);

    public static string ProjectAiChatMemory_Invalid
        => ResourceManager.GetString("ProjectAiChatMemory_Invalid", Culture);

    public static string ProjectAiChatMemory_MaximumAnswerCharacters
        => ResourceManager.GetString("ProjectAiChatMemory_MaximumAnswerCharacters", Culture);

    public static string ProjectAiChatMemory_MaximumHistoryTokens
        => ResourceManager.GetString("ProjectAiChatMemory_MaximumHistoryTokens", Culture);

    public static string ProjectAiChatMemory_MaximumHistoryTurns
        => ResourceManager.GetString("ProjectAiChatMemory_MaximumHistoryTurns", Culture);

    public static string ProjectAiChatMemory_MaximumQuestionCharacters
        => ResourceManager.GetString("ProjectAiChatMemory_MaximumQuestionCharacters", Culture);

    public static string ProjectAiChatMemory_Mode
        => ResourceManager.GetString("ProjectAiChatMemory_Mode", Culture);

    public static string ProjectAiChatMemory_NewestFirstHint
        => ResourceManager.GetString("ProjectAiChatMemory_NewestFirstHint", Culture);

    public static string ProjectAiChatMemory_ProviderAware
        => ResourceManager.GetString("ProjectAiChatMemory_ProviderAware", Culture);

    public static string ProjectAiChatMemory_Recommended
        => ResourceManager.GetString("ProjectAiChatMemory_Recommended", Culture);

    /// <summary>
    /// Save and Saved differ by one letter but are distinct keys and distinct properties. Reading
    /// the wrong one still compiles and silently returns the other text.
    /// </summary>
    public static string ProjectAiChatMemory_Save
        => ResourceManager.GetString("ProjectAiChatMemory_Save", Culture);

    public static string ProjectAiChatMemory_Saved
        => ResourceManager.GetString("ProjectAiChatMemory_Saved", Culture);

    public static string ProjectAiChatMemory_ShortTitle
        => ResourceManager.GetString("ProjectAiChatMemory_ShortTitle", Culture);

    public static string ProjectAiChatMemory_StandardDescription
        => ResourceManager.GetString("ProjectAiChatMemory_StandardDescription", Culture);

    public static string ProjectAiChatMemory_StandardTitle
        => ResourceManager.GetString("ProjectAiChatMemory_StandardTitle", Culture);

    public static string ProjectAiChatMemory_Title
        => ResourceManager.GetString("ProjectAiChatMemory_Title", Culture);

    /// <summary>
    /// Because the getter passes no arguments, a caller that formats this text with fewer values
    /// than it references fails at formatting time, after the lookup here has already succeeded.
    /// </summary>
    public static string ProjectAiChatMemory_TokenBudgetTemplate
        => ResourceManager.GetString("ProjectAiChatMemory_TokenBudgetTemplate", Culture);

    public static string ProjectAiChatMemory_TurnsTemplate
        => ResourceManager.GetString("ProjectAiChatMemory_TurnsTemplate", Culture);

    /// <summary>
    /// From here on keys use the ProjectAiChat_ prefix, with an underscore directly after Chat.
    /// They sort after every AnswerPassport, Availability and Memory key because '_' (0x5F) is
    /// above every uppercase letter, so 'A' (0x41) and 'M' (0x4D) come first.
    /// </summary>
    public static string ProjectAiChat_ActionCompleted
        => ResourceManager.GetString("ProjectAiChat_ActionCompleted", Culture);

    public static string ProjectAiChat_ActionContextFailed
        => ResourceManager.GetString("ProjectAiChat_ActionContextFailed", Culture);

    public static string ProjectAiChat_ActionContextLoading
        => ResourceManager.GetString("ProjectAiChat_ActionContextLoading", Culture);

    public static string ProjectAiChat_ActionDestination
        => ResourceManager.GetString("ProjectAiChat_ActionDestination", Culture);

    public static string ProjectAiChat_ActionFailed
        => ResourceManager.GetString("ProjectAiChat_ActionFailed", Culture);

    /// <summary>
    /// The twelve ActionGroup properties in this file run from Administration to TestPlanning. Each
    /// reads its own entry; there is no list or enumeration tying them together, so adding a group
    /// means adding another property with a matching key.
    /// </summary>
    public static string ProjectAiChat_ActionGroupAdministration
        => ResourceManager.GetString("ProjectAiChat_ActionGroupAdministration", Culture);

    public static string ProjectAiChat_ActionGroupChangeIntelligence
        => ResourceManager.GetString("ProjectAiChat_ActionGroupChangeIntelligence", Culture);

    public static string ProjectAiChat_ActionGroupDefectLinks
        => ResourceManager.GetString("ProjectAiChat_ActionGroupDefectLinks", Culture);

    public static string ProjectAiChat_ActionGroupKnowledgeGuidelines
        => ResourceManager.GetString("ProjectAiChat_ActionGroupKnowledgeGuidelines", Culture);

    public static string ProjectAiChat_ActionGroupObjectPermissions
        => ResourceManager.GetString("ProjectAiChat_ActionGroupObjectPermissions", Culture);

    public static string ProjectAiChat_ActionGroupProjectSettings
        => ResourceManager.GetString("ProjectAiChat_ActionGroupProjectSettings", Culture);

    public static string ProjectAiChat_ActionGroupReleaseContexts
        => ResourceManager.GetString("ProjectAiChat_ActionGroupReleaseContexts", Culture);

    public static string ProjectAiChat_ActionGroupRequirements
        => ResourceManager.GetString("ProjectAiChat_ActionGroupRequirements", Culture);

    public static string ProjectAiChat_ActionGroupReviews
        => ResourceManager.GetString("ProjectAiChat_ActionGroupReviews", Culture);

    public static string ProjectAiChat_ActionGroupTestCaseDetails
        => ResourceManager.GetString("ProjectAiChat_ActionGroupTestCaseDetails", Culture);

    public static string ProjectAiChat_ActionGroupTestLibraryStructure
        => ResourceManager.GetString("ProjectAiChat_ActionGroupTestLibraryStructure", Culture);

    public static string ProjectAiChat_ActionGroupTestPlanning
        => ResourceManager.GetString("ProjectAiChat_ActionGroupTestPlanning", Culture);

    public static string ProjectAiChat_ActionIntentPrepared
        => ResourceManager.GetString("ProjectAiChat_ActionIntentPrepared", Culture);

    public static string ProjectAiChat_ActionPreview
        => ResourceManager.GetString("ProjectAiChat_ActionPreview", Culture);

    public static string ProjectAiChat_ActionSource
        => ResourceManager.GetString("ProjectAiChat_ActionSource", Culture);

    public static string ProjectAiChat_ActionTitle
        => ResourceManager.GetString("ProjectAiChat_ActionTitle", Culture);

    public static string ProjectAiChat_ActionTitlePlaceholder
        => ResourceManager.GetString("ProjectAiChat_ActionTitlePlaceholder", Culture);

    public static string ProjectAiChat_ActionType
        => ResourceManager.GetString("ProjectAiChat_ActionType", Culture);

    /// <summary>
    /// ActionWorking precedes ActionsAvailableDescription because ordinal comparison puts uppercase
    /// 'W' (0x57) before lowercase 's' (0x73). A case-insensitive, culture-aware sort would put
    /// them the other way round, so new keys should be placed by the same ordinal rule to stay
    /// findable.
    /// </summary>
    public static string ProjectAiChat_ActionWorking
        => ResourceManager.GetString("ProjectAiChat_ActionWorking", Culture);

    public static string ProjectAiChat_ActionsAvailableDescription
        => ResourceManager.GetString("ProjectAiChat_ActionsAvailableDescription", Culture);

    /// <summary>
    /// These getters keep no fields of their own, so concurrent reads from several threads or
    /// requests change nothing held by this code.
    /// </summary>
    public static string ProjectAiChat_ActionsDisabledForProject
        => ResourceManager.GetString("ProjectAiChat_ActionsDisabledForProject", Culture);

    public static string ProjectAiChat_ActionsDisabledGlobally
        => ResourceManager.GetString("ProjectAiChat_ActionsDisabledGlobally", Culture);

    public static string ProjectAiChat_ActionsUnavailableForPermissions
        => ResourceManager.GetString("ProjectAiChat_ActionsUnavailableForPermissions", Culture);

    public static string ProjectAiChat_ActiveQueryScope
        => ResourceManager.GetString("ProjectAiChat_ActiveQueryScope", Culture);

    public static string ProjectAiChat_AddAttribute
        => ResourceManager.GetString("ProjectAiChat_AddAttribute", Culture);

    public static string ProjectAiChat_AddCustomAttribute
        => ResourceManager.GetString("ProjectAiChat_AddCustomAttribute", Culture);

    public static string ProjectAiChat_AddDefectComment
        => ResourceManager.GetString("ProjectAiChat_AddDefectComment", Culture);

    public static string ProjectAiChat_AddPlannedContentFromLibrary
        => ResourceManager.GetString("ProjectAiChat_AddPlannedContentFromLibrary", Culture);

    public static string ProjectAiChat_AddProjectUserGroupMembers
        => ResourceManager.GetString("ProjectAiChat_AddProjectUserGroupMembers", Culture);

    public static string ProjectAiChat_AddQuickRow
        => ResourceManager.GetString("ProjectAiChat_AddQuickRow", Culture);

    public static string ProjectAiChat_AddVariant
        => ResourceManager.GetString("ProjectAiChat_AddVariant", Culture);

    public static string ProjectAiChat_AffectedObjects
        => ResourceManager.GetString("ProjectAiChat_AffectedObjects", Culture);

    public static string ProjectAiChat_After
        => ResourceManager.GetString("ProjectAiChat_After", Culture);

    public static string ProjectAiChat_AiConnection
        => ResourceManager.GetString("ProjectAiChat_AiConnection", Culture);

    /// <summary>
    /// A setting text and its Hint companion are two lookups with two keys; the Hint key is the
    /// base key with Hint appended, which by the prefix rule places it immediately after the base
    /// entry.
    /// </summary>
    public static string ProjectAiChat_AllowEnvironmentRestrictions
        => ResourceManager.GetString("ProjectAiChat_AllowEnvironmentRestrictions", Culture);

    public static string ProjectAiChat_AllowEnvironmentRestrictionsHint
        => ResourceManager.GetString("ProjectAiChat_AllowEnvironmentRestrictionsHint", Culture);

    /// <summary>
    /// Each AllowMcp key has its own property. Among them, only ProjectUserGroupAdministration has
    /// a Hint companion in this file, so the others offer no hint text to read.
    /// </summary>
    public static string ProjectAiChat_AllowMcpChangeIntelligenceWrites
        => ResourceManager.GetString("ProjectAiChat_AllowMcpChangeIntelligenceWrites", Culture);

    public static string ProjectAiChat_AllowMcpKnowledgeGuidelineWrites
        => ResourceManager.GetString("ProjectAiChat_AllowMcpKnowledgeGuidelineWrites", Culture);

    public static string ProjectAiChat_AllowMcpProjectUserGroupAdministration
        => ResourceManager.GetString("ProjectAiChat_AllowMcpProjectUserGroupAdministration", Culture);

    public static string ProjectAiChat_AllowMcpProjectUserGroupAdministrationHint
        => ResourceManager.GetString("ProjectAiChat_AllowMcpProjectUserGroupAdministrationHint", Culture);

    public static string ProjectAiChat_AllowMcpReleaseContextWrites
        => ResourceManager.GetString("ProjectAiChat_AllowMcpReleaseContextWrites", Culture);

    public static string ProjectAiChat_AllowMcpReviewWrites
        => ResourceManager.GetString("ProjectAiChat_AllowMcpReviewWrites", Culture);

    public static string ProjectAiChat_AllowMcpTestPlanningWrites
        => ResourceManager.GetString("ProjectAiChat_AllowMcpTestPlanningWrites", Culture);

    public static string ProjectAiChat_AllowOnlyOneActiveRunPerEnvironment
        => ResourceManager.GetString("ProjectAiChat_AllowOnlyOneActiveRunPerEnvironment", Culture);

    public static string ProjectAiChat_AllowOnlyOneActiveRunPerEnvironmentHint
        => ResourceManager.GetString("ProjectAiChat_AllowOnlyOneActiveRunPerEnvironmentHint", Culture);

    /// <summary>
    /// The base key AllowedEnvironmentMode sorts before its All, Inherit and Selected variants,
    /// since a string always precedes any longer string that begins with it. The variants are
    /// separate entries, not values derived from the base.
    /// </summary>
    public static string ProjectAiChat_AllowedEnvironmentMode
        => ResourceManager.GetString("ProjectAiChat_AllowedEnvironmentMode", Culture);

    public static string ProjectAiChat_AllowedEnvironmentModeAll
        => ResourceManager.GetString("ProjectAiChat_AllowedEnvironmentModeAll", Culture);

    public static string ProjectAiChat_AllowedEnvironmentModeInherit
        => ResourceManager.GetString("ProjectAiChat_AllowedEnvironmentModeInherit", Culture);

    public static string ProjectAiChat_AllowedEnvironmentModeSelected
        => ResourceManager.GetString("ProjectAiChat_AllowedEnvironmentModeSelected", Culture);

    public static string ProjectAiChat_AllowedEnvironmentSelection
        => ResourceManager.GetString("ProjectAiChat_AllowedEnvironmentSelection", Culture);

    public static string ProjectAiChat_AllowedEnvironmentTarget
        => ResourceManager.GetString("ProjectAiChat_AllowedEnvironmentTarget", Culture);

    public static string ProjectAiChat_AnalysisCancelled
        => ResourceManager.GetString("ProjectAiChat_AnalysisCancelled", Culture);

    /// <summary>
    /// CheckedAt and, further down, OriginalAt return only their stored text; any time value
    /// displayed with them is supplied by the caller, and the getter does no date formatting for
    /// Culture.
    /// </summary>
    public static string ProjectAiChat_AnswerChallengeCheckedAt
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeCheckedAt", Culture);

    public static string ProjectAiChat_AnswerChallengeConfirmed
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeConfirmed", Culture);

    public static string ProjectAiChat_AnswerChallengeContradicted
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeContradicted", Culture);

    public static string ProjectAiChat_AnswerChallengeCurrentCount
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeCurrentCount", Culture);

    public static string ProjectAiChat_AnswerChallengeCurrentRows
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeCurrentRows", Culture);

    public static string ProjectAiChat_AnswerChallengeCurrentSnapshot
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeCurrentSnapshot", Culture);

    public static string ProjectAiChat_AnswerChallengeCurrentSource
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeCurrentSource", Culture);

    public static string ProjectAiChat_AnswerChallengeDescription
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeDescription", Culture);

    public static string ProjectAiChat_AnswerChallengeDetails
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeDetails", Culture);

    public static string ProjectAiChat_AnswerChallengeDisclaimer
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeDisclaimer", Culture);

    public static string ProjectAiChat_AnswerChallengeFailed
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeFailed", Culture);

    public static string ProjectAiChat_AnswerChallengeLimitations
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeLimitations", Culture);

    public static string ProjectAiChat_AnswerChallengeNoCurrentSource
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeNoCurrentSource", Culture);

    public static string ProjectAiChat_AnswerChallengeNotAssessable
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeNotAssessable", Culture);

    public static string ProjectAiChat_AnswerChallengeOriginalAt
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeOriginalAt", Culture);

    public static string ProjectAiChat_AnswerChallengePreview
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengePreview", Culture);

    public static string ProjectAiChat_AnswerChallengeShowConfirmed
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeShowConfirmed", Culture);

    /// <summary>
    /// Strategy is the base key; StrategyCompleteness, StrategyModelBoundary, StrategySnapshot and
    /// StrategySources follow it by the prefix rule. Choosing which strategy text to show happens
    /// outside these getters.
    /// </summary>
    public static string ProjectAiChat_AnswerChallengeStrategy
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeStrategy", Culture);

    public static string ProjectAiChat_AnswerChallengeStrategyCompleteness
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeStrategyCompleteness", Culture);

    public static string ProjectAiChat_AnswerChallengeStrategyModelBoundary
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeStrategyModelBoundary", Culture);

    public static string ProjectAiChat_AnswerChallengeStrategySnapshot
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeStrategySnapshot", Culture);

    public static string ProjectAiChat_AnswerChallengeStrategySources
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeStrategySources", Culture);

    public static string ProjectAiChat_AnswerChallengeTitle
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeTitle", Culture);

    public static string ProjectAiChat_AnswerChallengeUnavailable
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeUnavailable", Culture);

    public static string ProjectAiChat_AnswerChallengeWeakened
        => ResourceManager.GetString("ProjectAiChat_AnswerChallengeWeakened", Culture);

    /// <summary>
    /// AnswerFailed is separate from AnswerChallengeFailed; it sorts after every AnswerChallenge
    /// key because 'F' (0x46) is above 'C' (0x43).
    /// </summary>
    public static string ProjectAiChat_AnswerFailed
        => ResourceManager.GetString("ProjectAiChat_AnswerFailed", Culture);

    public static string ProjectAiChat_ApplyObjectAttributes
        => ResourceManager.GetString("ProjectAiChat_ApplyObjectAttributes", Culture);

    public static string ProjectAiChat_ArchiveTestContainer
        => ResourceManager.GetString("ProjectAiChat_ArchiveTestContainer", Culture);

    public static string ProjectAiChat_ArchiveTestPlan
        => ResourceManager.GetString("ProjectAiChat_ArchiveTestPlan", Culture);

    public static string ProjectAiChat_AskAiAboutSelection
        => ResourceManager.GetString("ProjectAiChat_AskAiAboutSelection", Culture);

    public static string ProjectAiChat_AskAiAboutThis
        => ResourceManager.GetString("ProjectAiChat_AskAiAboutThis", Culture);

    /// <summary>
    /// The Attachment keys begin here with the bare Attachment entry, which sorts ahead of its
    /// longer variants such as AttachmentDeleteHint by the prefix rule.
    /// </summary>
    public static string ProjectAiChat_Attachment
        => ResourceManager.GetString("ProjectAiChat_Attachment", Culture);

    public static string ProjectAiChat_AttachmentDeleteHint
        => ResourceManager.GetString("ProjectAiChat_AttachmentDeleteHint", Culture);

    public static string ProjectAiChat_AttachmentDisplayName
        => ResourceManager.GetString("ProjectAiChat_AttachmentDisplayName", Culture);

    public static string ProjectAiChat_AttachmentDropHint
        => ResourceManager.GetString("ProjectAiChat_AttachmentDropHint", Culture);

    public static string ProjectAiChat_AttachmentFile
        => ResourceManager.GetString("ProjectAiChat_AttachmentFile", Culture);

    public static string ProjectAiChat_AttachmentFileRequired
        => ResourceManager.GetString("ProjectAiChat_AttachmentFileRequired", Culture);

    public static string ProjectAiChat_AttachmentNameChanged
        => ResourceManager.GetString("ProjectAiChat_AttachmentNameChanged", Culture);

    public static string ProjectAiChat_AttachmentRemarks
        => ResourceManager.GetString("ProjectAiChat_AttachmentRemarks", Culture);

    public static string ProjectAiChat_AttachmentRemarksChanged
        => ResourceManager.GetString("ProjectAiChat_AttachmentRemarksChanged", Culture);

    public static string ProjectAiChat_AttachmentStaged
        => ResourceManager.GetString("ProjectAiChat_AttachmentStaged", Culture);

    public static string ProjectAiChat_AttachmentStaging
        => ResourceManager.GetString("ProjectAiChat_AttachmentStaging", Culture);

    public static string ProjectAiChat_AttachmentUpdateHint
        => ResourceManager.GetString("ProjectAiChat_AttachmentUpdateHint", Culture);

    public static string ProjectAiChat_AttributeCategory
        => ResourceManager.GetString("ProjectAiChat_AttributeCategory", Culture);

    public static string ProjectAiChat_AttributeEntail
        => ResourceManager.GetString("ProjectAiChat_AttributeEntail", Culture);

    public static string ProjectAiChat_AttributeInherited
        => ResourceManager.GetString("ProjectAiChat_AttributeInherited", Culture);

    public static string ProjectAiChat_AttributeLocal
        => ResourceManager.GetString("ProjectAiChat_AttributeLocal", Culture);

    public static string ProjectAiChat_AttributeName
        => ResourceManager.GetString("ProjectAiChat_AttributeName", Culture);

    public static string ProjectAiChat_AttributeValue
        => ResourceManager.GetString("ProjectAiChat_AttributeValue", Culture);

    /// <summary>
    /// AttributesAdded, AttributesRemoved and AttributesUpdated sort after every Attribute-prefixed
    /// singular key because lowercase 's' (0x73) is above any uppercase letter that starts the
    /// singular suffixes.
    /// </summary>
    public static string ProjectAiChat_AttributesAdded
        => ResourceManager.GetString("ProjectAiChat_AttributesAdded", Culture);

    public static string ProjectAiChat_AttributesRemoved
        => ResourceManager.GetString("ProjectAiChat_AttributesRemoved", Culture);

    public static string ProjectAiChat_AttributesUpdated
        => ResourceManager.GetString("ProjectAiChat_AttributesUpdated", Culture);

    /// <summary>
    /// Before and After are independent keys. Nothing here pairs them, so showing a comparison
    /// means reading both properties.
    /// </summary>
    public static string ProjectAiChat_Before
        => ResourceManager.GetString("ProjectAiChat_Before", Culture);

    /// <summary>
    /// BlindSpotClearSection extends BlindSpotClear and follows it by the prefix rule. These are
    /// the last entries in this file, so a new key whose ordinal order falls after
    /// BlindSpotClearSection belongs below them.
    /// </summary>
    public static string ProjectAiChat_BlindSpotClear
        => ResourceManager.GetString("ProjectAiChat_BlindSpotClear", Culture);

    public static string ProjectAiChat_BlindSpotClearSection
        => ResourceManager.GetString("ProjectAiChat_BlindSpotClearSection", Culture);
}
