#pragma warning disable 1591
namespace SybeNix.WebMvcApplication.Localization {

    /// <summary>
    ///   Provides string localization for workflow text.
    /// </summary>
    public partial class WorkflowText {
        /// <summary>
        /// When Culture is null, ResourceManager.GetString resolves against the calling thread's
        /// CurrentUICulture, so the language comes from whatever UI culture that thread carries at
        /// the time this getter runs, not when the class was first used.
        /// </summary>
        public static string ProjectAiChat_BlindSpotContext {
            get {
                // The lookup walks the culture fallback chain: for a specific culture such as
                // de-AT it tries de-AT, then de, then the neutral resources, and returns the first
                // entry whose name is exactly this key.
                return ResourceManager.GetString("ProjectAiChat_BlindSpotContext", Culture);
            }
        }

        /// <summary>
        /// If a resource set is found but holds no entry with this key, GetString returns null
        /// rather than an empty string, so a caller that calls string methods on the result would
        /// throw NullReferenceException.
        /// </summary>
        public static string ProjectAiChat_BlindSpotDataAsOf {
            get {
                // If no resource set can be located anywhere on the fallback chain, GetString
                // throws MissingManifestResourceException instead of returning null, and that
                // exception surfaces from this property getter.
                return ResourceManager.GetString("ProjectAiChat_BlindSpotDataAsOf", Culture);
            }
        }

        /// <summary>
        /// Fallback happens per key, not per resource file. A translation that defines this entry
        /// but not ProjectAiChat_BlindSpotDataAsOf makes the two neighbouring properties come back
        /// in different languages.
        /// </summary>
        public static string ProjectAiChat_BlindSpotDataQuality {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotDataQuality", Culture);
            }
        }

        /// <summary>
        /// The key is a plain string literal, so renaming the property leaves the lookup unchanged,
        /// while renaming the resource entry without editing this literal makes the getter return
        /// null.
        /// </summary>
        public static string ProjectAiChat_BlindSpotDefinitionVersion {
            get {
                // Key matching is case-sensitive unless the ResourceManager's IgnoreCase flag is
                // set, so an entry named ProjectAiChat_blindSpotDefinitionVersion would not be
                // found by this call.
                return ResourceManager.GetString("ProjectAiChat_BlindSpotDefinitionVersion", Culture);
            }
        }

        /// <summary>
        /// Each read costs a call into ResourceManager. The manager keeps loaded resource sets
        /// itself, so repeated reads of the same key for the same culture return the same text
        /// without this class keeping any copy.
        /// </summary>
        public static string ProjectAiChat_BlindSpotDetails {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotDetails", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotDrivers {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotDrivers", Culture);
            }
        }

        /// <summary>
        /// The property has only a getter, so callers cannot replace the text at run time. Changing
        /// it means editing the resource entry for every culture that defines it.
        /// </summary>
        public static string ProjectAiChat_BlindSpotLimitation {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotLimitation", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotMoreDrivers {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotMoreDrivers", Culture);
            }
        }

        /// <summary>
        /// Storing this value in a static readonly field elsewhere would freeze the language of
        /// whichever request read it first, because the getter itself is the only place where
        /// Culture is consulted.
        /// </summary>
        public static string ProjectAiChat_BlindSpotNextCheck {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotNextCheck", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_BlindSpotNoContext and ProjectAiChat_BlindSpotContext share a prefix but
        /// are unrelated lookups; nothing here derives one text from the other, so each needs its
        /// own entry in every culture.
        /// </summary>
        public static string ProjectAiChat_BlindSpotNoContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotNoContext", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_BlindSpotNoScore sorts before ProjectAiChat_BlindSpotNoScoreExplanation
        /// because a key that is a prefix of another comes first in ordinal order.
        /// </summary>
        public static string ProjectAiChat_BlindSpotNoScore {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotNoScore", Culture);
            }
        }

        /// <summary>
        /// A caller that shows both the short text and this explanation performs two lookups, each
        /// with its own fallback, so the pair can resolve to different cultures when only one is
        /// translated.
        /// </summary>
        public static string ProjectAiChat_BlindSpotNoScoreExplanation {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotNoScoreExplanation", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_BlindSpotNotAssessable follows ProjectAiChat_BlindSpotNoScoreExplanation
        /// because ordinal comparison of 'S' (0x53) and 't' (0x74) puts the uppercase letter first.
        /// </summary>
        public static string ProjectAiChat_BlindSpotNotAssessable {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotNotAssessable", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotObserved {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotObserved", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotOpenDriver {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotOpenDriver", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotOpenSource {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotOpenSource", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_BlindSpotPreview precedes ProjectAiChat_BlindSpotPriority: the keys first
        /// differ at "Pre" against "Pri", and 'e' sorts before 'i'.
        /// </summary>
        public static string ProjectAiChat_BlindSpotPreview {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotPreview", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotPriority {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotPriority", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotRadar {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotRadar", Culture);
            }
        }

        /// <summary>
        /// The returned string is used as stored; no HTML encoding or trimming happens here, so how
        /// markup in the resource text is treated depends entirely on how the caller writes the
        /// value out.
        /// </summary>
        public static string ProjectAiChat_BlindSpotRadarDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotRadarDescription", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_BlindSpotRaised comes after ProjectAiChat_BlindSpotRadarDescription since
        /// "Rad" sorts before "Rai" ('d' before 'i').
        /// </summary>
        public static string ProjectAiChat_BlindSpotRaised {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotRaised", Culture);
            }
        }

        public static string ProjectAiChat_BlindSpotSignals {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotSignals", Culture);
            }
        }

        /// <summary>
        /// This getter returns label text only; any threshold value shown beside it has to be
        /// produced and formatted by the caller, since nothing here receives or formats numbers.
        /// </summary>
        public static string ProjectAiChat_BlindSpotThreshold {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotThreshold", Culture);
            }
        }

        /// <summary>
        /// Worked example: with Culture null, a thread UI culture of fr-FR and only a neutral entry
        /// for this key, the lookup finds nothing under fr-FR or fr and returns the neutral text.
        /// </summary>
        public static string ProjectAiChat_BlindSpotTruncated {
            get {
                return ResourceManager.GetString("ProjectAiChat_BlindSpotTruncated", Culture);
            }
        }

        /// <summary>
        /// Only the text for the false case is returned. Nothing in this class maps a bool to text,
        /// so choosing between this and ProjectAiChat_BooleanTrue is left to the caller.
        /// </summary>
        public static string ProjectAiChat_BooleanFalse {
            get {
                return ResourceManager.GetString("ProjectAiChat_BooleanFalse", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_BooleanTrue is a separate entry from ProjectAiChat_BooleanFalse; a culture
        /// that translates only one of them will show the other from the fallback resources.
        /// </summary>
        public static string ProjectAiChat_BooleanTrue {
            get {
                return ResourceManager.GetString("ProjectAiChat_BooleanTrue", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_Cancel and ProjectAiChat_CancelEdit are distinct keys, so changing the
        /// wording of one has no effect on the other.
        /// </summary>
        public static string ProjectAiChat_Cancel {
            get {
                return ResourceManager.GetString("ProjectAiChat_Cancel", Culture);
            }
        }

        public static string ProjectAiChat_CancelEdit {
            get {
                return ResourceManager.GetString("ProjectAiChat_CancelEdit", Culture);
            }
        }

        /// <summary>
        /// "Capabilities" sorts before "Capability" because the keys first differ at 'i' against
        /// 'y', which is why this group precedes the ProjectAiChat_Capability entries.
        /// </summary>
        public static string ProjectAiChat_CapabilitiesDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilitiesDescription", Culture);
            }
        }

        public static string ProjectAiChat_CapabilitiesEyebrow {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilitiesEyebrow", Culture);
            }
        }

        /// <summary>
        /// Title, eyebrow and description texts are read independently; a view that shows all three
        /// performs three lookups against the same culture.
        /// </summary>
        public static string ProjectAiChat_CapabilitiesTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilitiesTitle", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityActionsDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityActionsDescription", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityActionsTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityActionsTitle", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityAskDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityAskDescription", Culture);
            }
        }

        /// <summary>
        /// Whatever example wording the resource holds is returned verbatim; the getter neither
        /// inserts nor validates anything in it.
        /// </summary>
        public static string ProjectAiChat_CapabilityAskExample {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityAskExample", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityAskTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityAskTitle", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityBriefingsDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityBriefingsDescription", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityBriefingsTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityBriefingsTitle", Culture);
            }
        }

        /// <summary>
        /// The string returned is immutable, so a caller that alters it with Replace or string
        /// concatenation gets a new string and leaves the resource text untouched for later reads.
        /// </summary>
        public static string ProjectAiChat_CapabilityContractHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityContractHint", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityInvestigateDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityInvestigateDescription", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityInvestigateExample {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityInvestigateExample", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityInvestigateTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityInvestigateTitle", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityLensesDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityLensesDescription", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityLensesTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityLensesTitle", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CapabilityOpenBriefings and ProjectAiChat_CapabilityBriefingsTitle are
        /// separate keys even though they share a word; renaming one entry does not rename the
        /// other.
        /// </summary>
        public static string ProjectAiChat_CapabilityOpenBriefings {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityOpenBriefings", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityOpenLenses {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityOpenLenses", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityPrepareInvestigation {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityPrepareInvestigation", Culture);
            }
        }

        /// <summary>
        /// Long keys are matched character for character like short ones; a single typo in either
        /// this literal or the resource name yields null.
        /// </summary>
        public static string ProjectAiChat_CapabilityRequirementWordExportDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityRequirementWordExportDescription", Culture);
            }
        }

        public static string ProjectAiChat_CapabilityRequirementWordExportTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityRequirementWordExportTitle", Culture);
            }
        }

        public static string ProjectAiChat_CapabilitySearchDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilitySearchDescription", Culture);
            }
        }

        public static string ProjectAiChat_CapabilitySearchExample {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilitySearchExample", Culture);
            }
        }

        public static string ProjectAiChat_CapabilitySearchTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilitySearchTitle", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CapabilityTryQuestion is the last of the ProjectAiChat_Capability keys
        /// because 'T' sorts after 'S' in ProjectAiChat_CapabilitySearchTitle.
        /// </summary>
        public static string ProjectAiChat_CapabilityTryQuestion {
            get {
                return ResourceManager.GetString("ProjectAiChat_CapabilityTryQuestion", Culture);
            }
        }

        public static string ProjectAiChat_ChallengeAnswer {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChallengeAnswer", Culture);
            }
        }

        public static string ProjectAiChat_ChallengeAnswerDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChallengeAnswerDescription", Culture);
            }
        }

        /// <summary>
        /// The text comes back exactly as stored, with no arguments substituted here; any
        /// placeholders it contains are left for the caller to fill.
        /// </summary>
        public static string ProjectAiChat_ChallengeTurnOriginFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChallengeTurnOriginFormat", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ChallengeTurnOriginFormat precedes this key because "Chal" sorts before
        /// "Chan" ('l' before 'n').
        /// </summary>
        public static string ProjectAiChat_ChangeBranch {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeBranch", Culture);
            }
        }

        public static string ProjectAiChat_ChangeBuildReference {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeBuildReference", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ChangeChangedUtc returns only label text; no date or time value is read or
        /// converted in this getter.
        /// </summary>
        public static string ProjectAiChat_ChangeChangedUtc {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeChangedUtc", Culture);
            }
        }

        public static string ProjectAiChat_ChangeCommit {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeCommit", Culture);
            }
        }

        public static string ProjectAiChat_ChangeComponent {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeComponent", Culture);
            }
        }

        public static string ProjectAiChat_ChangeExternalId {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeExternalId", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ChangeIntelligenceLoadFailed sorts before
        /// ProjectAiChat_ChangeIntelligenceLoading because ordinal comparison puts uppercase 'F'
        /// (0x46) ahead of lowercase 'i' (0x69); a new member belongs at the position its key takes
        /// under that rule.
        /// </summary>
        public static string ProjectAiChat_ChangeIntelligenceLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeIntelligenceLoadFailed", Culture);
            }
        }

        public static string ProjectAiChat_ChangeIntelligenceLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeIntelligenceLoading", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ChangeLinks, ProjectAiChat_ChangeLinksHint and
        /// ProjectAiChat_ChangeLinksRequired form a prefix chain, and the shortest key comes first.
        /// </summary>
        public static string ProjectAiChat_ChangeLinks {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeLinks", Culture);
            }
        }

        public static string ProjectAiChat_ChangeLinksHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeLinksHint", Culture);
            }
        }

        /// <summary>
        /// The getter does not enforce anything; it only supplies the text for
        /// ProjectAiChat_ChangeLinksRequired, and any check that decides when to show it lies with
        /// the caller.
        /// </summary>
        public static string ProjectAiChat_ChangeLinksRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeLinksRequired", Culture);
            }
        }

        public static string ProjectAiChat_ChangeManifest {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeManifest", Culture);
            }
        }

        public static string ProjectAiChat_ChangeManifestTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeManifestTitle", Culture);
            }
        }

        public static string ProjectAiChat_ChangeMapping {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeMapping", Culture);
            }
        }

        public static string ProjectAiChat_ChangeMappingTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeMappingTitle", Culture);
            }
        }

        public static string ProjectAiChat_ChangePathPattern {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangePathPattern", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ChangePathPattern comes before ProjectAiChat_ChangePaths since at the
        /// fifth letter of "Path" the uppercase 'P' (0x50) precedes lowercase 's' (0x73).
        /// </summary>
        public static string ProjectAiChat_ChangePaths {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangePaths", Culture);
            }
        }

        public static string ProjectAiChat_ChangePathsHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangePathsHint", Culture);
            }
        }

        public static string ProjectAiChat_ChangeRequirements {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeRequirements", Culture);
            }
        }

        public static string ProjectAiChat_ChangeSourceSystem {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeSourceSystem", Culture);
            }
        }

        public static string ProjectAiChat_ChangeStatus {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeStatus", Culture);
            }
        }

        /// <summary>
        /// Because Culture is passed on every call, a per-request culture change takes effect at
        /// the next read of this property with no restart or cache reset in this class.
        /// </summary>
        public static string ProjectAiChat_ChangeTestCases {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChangeTestCases", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ChatAccess follows ProjectAiChat_ChangeTestCases since "Chan" sorts before
        /// "Chat" ('n' before 't').
        /// </summary>
        public static string ProjectAiChat_ChatAccess {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChatAccess", Culture);
            }
        }

        public static string ProjectAiChat_ChatHistory {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChatHistory", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CheckPreview sits between the "Chat" and "Choose" keys because 'e' falls
        /// between 'a' and 'o'.
        /// </summary>
        public static string ProjectAiChat_CheckPreview {
            get {
                return ResourceManager.GetString("ProjectAiChat_CheckPreview", Culture);
            }
        }

        public static string ProjectAiChat_ChooseAttachmentFile {
            get {
                return ResourceManager.GetString("ProjectAiChat_ChooseAttachmentFile", Culture);
            }
        }

        public static string ProjectAiChat_CloneTestRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_CloneTestRun", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_Close, ProjectAiChat_CloseChatHistory and ProjectAiChat_CloseEvidence are
        /// three entries; translating the short one does not fill the longer ones.
        /// </summary>
        public static string ProjectAiChat_Close {
            get {
                return ResourceManager.GetString("ProjectAiChat_Close", Culture);
            }
        }

        public static string ProjectAiChat_CloseChatHistory {
            get {
                return ResourceManager.GetString("ProjectAiChat_CloseChatHistory", Culture);
            }
        }

        public static string ProjectAiChat_CloseEvidence {
            get {
                return ResourceManager.GetString("ProjectAiChat_CloseEvidence", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CollectingProjectContext follows the "Clo" keys because 'o' after "C"
        /// sorts after 'l'.
        /// </summary>
        public static string ProjectAiChat_CollectingProjectContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_CollectingProjectContext", Culture);
            }
        }

        public static string ProjectAiChat_CommitAction {
            get {
                return ResourceManager.GetString("ProjectAiChat_CommitAction", Culture);
            }
        }

        public static string ProjectAiChat_ComposerHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ComposerHint", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ConfigureGlobalActions precedes ProjectAiChat_ConfiguredDefectFields: the
        /// keys first differ at 'G' (0x47) against 'd' (0x64), and the uppercase letter sorts
        /// lower.
        /// </summary>
        public static string ProjectAiChat_ConfigureGlobalActions {
            get {
                return ResourceManager.GetString("ProjectAiChat_ConfigureGlobalActions", Culture);
            }
        }

        public static string ProjectAiChat_ConfigureProjectActions {
            get {
                return ResourceManager.GetString("ProjectAiChat_ConfigureProjectActions", Culture);
            }
        }

        public static string ProjectAiChat_ConfiguredDefectFields {
            get {
                return ResourceManager.GetString("ProjectAiChat_ConfiguredDefectFields", Culture);
            }
        }

        /// <summary>
        /// If the entry holds an empty string, GetString returns that empty string, not null, so
        /// callers that test only for null will show blank text.
        /// </summary>
        public static string ProjectAiChat_ConnectionInterrupted {
            get {
                return ResourceManager.GetString("ProjectAiChat_ConnectionInterrupted", Culture);
            }
        }

        public static string ProjectAiChat_Context {
            get {
                return ResourceManager.GetString("ProjectAiChat_Context", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_ContextTooLarge, ProjectAiChat_ContextUnavailable and
        /// ProjectAiChat_ContextVersionUnsupported are ordered by their first differing letters
        /// 'T', 'U' and 'V'.
        /// </summary>
        public static string ProjectAiChat_ContextTooLarge {
            get {
                return ResourceManager.GetString("ProjectAiChat_ContextTooLarge", Culture);
            }
        }

        public static string ProjectAiChat_ContextUnavailable {
            get {
                return ResourceManager.GetString("ProjectAiChat_ContextUnavailable", Culture);
            }
        }

        public static string ProjectAiChat_ContextVersionUnsupported {
            get {
                return ResourceManager.GetString("ProjectAiChat_ContextVersionUnsupported", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_Copied sorts before ProjectAiChat_CopyAnswerWithSources because "Copi"
        /// precedes "Copy" ('i' before 'y').
        /// </summary>
        public static string ProjectAiChat_Copied {
            get {
                return ResourceManager.GetString("ProjectAiChat_Copied", Culture);
            }
        }

        public static string ProjectAiChat_CopyAnswerWithSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyAnswerWithSources", Culture);
            }
        }

        /// <summary>
        /// The ProjectAiChat_Copy entries each name their own key; adding a new copy label means
        /// adding both a resource entry and a getter whose literal matches it.
        /// </summary>
        public static string ProjectAiChat_CopyPlannedTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyPlannedTestCase", Culture);
            }
        }

        public static string ProjectAiChat_CopyPlannedTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyPlannedTestUnit", Culture);
            }
        }

        public static string ProjectAiChat_CopyQuestion {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyQuestion", Culture);
            }
        }

        public static string ProjectAiChat_CopyRequirementChapter {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyRequirementChapter", Culture);
            }
        }

        public static string ProjectAiChat_CopyRequirementDocument {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyRequirementDocument", Culture);
            }
        }

        public static string ProjectAiChat_CopyRequirementFolder {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyRequirementFolder", Culture);
            }
        }

        public static string ProjectAiChat_CopyTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyTestCase", Culture);
            }
        }

        public static string ProjectAiChat_CopyTestContainer {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyTestContainer", Culture);
            }
        }

        public static string ProjectAiChat_CopyTestPlan {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyTestPlan", Culture);
            }
        }

        public static string ProjectAiChat_CopyTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_CopyTestUnit", Culture);
            }
        }

        /// <summary>
        /// The ProjectAiChat_Counterfactual keys are resolved one at a time; a panel that uses many
        /// of them makes one ResourceManager call per label.
        /// </summary>
        public static string ProjectAiChat_CounterfactualAssumed {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualAssumed", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualBaseline {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualBaseline", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualBaselineRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualBaselineRun", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualChangedSignals {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualChangedSignals", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualDataAsOf {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualDataAsOf", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualDataGaps {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualDataGaps", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualFocusRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualFocusRun", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualLab {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualLab", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualNoAfter {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualNoAfter", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualNoChanges {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualNoChanges", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualNoDecision {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualNoDecision", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualNoScore {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualNoScore", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CounterfactualNotPrediction follows ProjectAiChat_CounterfactualNoScore
        /// because 'S' (0x53) sorts before 't' (0x74).
        /// </summary>
        public static string ProjectAiChat_CounterfactualNotPrediction {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualNotPrediction", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualSource {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualSource", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualUnchangedRisks {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualUnchangedRisks", Culture);
            }
        }

        public static string ProjectAiChat_CounterfactualVisibleObjects {
            get {
                return ResourceManager.GetString("ProjectAiChat_CounterfactualVisibleObjects", Culture);
            }
        }

        /// <summary>
        /// Each ProjectAiChat_Create getter returns text only; no object is created or checked in
        /// this class.
        /// </summary>
        public static string ProjectAiChat_CreateChangeManifest {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateChangeManifest", Culture);
            }
        }

        public static string ProjectAiChat_CreateChangeMapping {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateChangeMapping", Culture);
            }
        }

        public static string ProjectAiChat_CreateDefect {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateDefect", Culture);
            }
        }

        public static string ProjectAiChat_CreateKnowledgeGuideline {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateKnowledgeGuideline", Culture);
            }
        }

        public static string ProjectAiChat_CreateObjectPermission {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateObjectPermission", Culture);
            }
        }

        public static string ProjectAiChat_CreatePredefinedTestEnvironment {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreatePredefinedTestEnvironment", Culture);
            }
        }

        public static string ProjectAiChat_CreateProjectUser {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateProjectUser", Culture);
            }
        }

        public static string ProjectAiChat_CreateProjectUserGroup {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateProjectUserGroup", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CreateReleaseContext precedes ProjectAiChat_CreateRequirementChapter since
        /// "Rel" sorts before "Req" ('l' before 'q').
        /// </summary>
        public static string ProjectAiChat_CreateReleaseContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateReleaseContext", Culture);
            }
        }

        public static string ProjectAiChat_CreateRequirementChapter {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateRequirementChapter", Culture);
            }
        }

        public static string ProjectAiChat_CreateRequirementDocument {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateRequirementDocument", Culture);
            }
        }

        public static string ProjectAiChat_CreateRequirementFolder {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateRequirementFolder", Culture);
            }
        }

        public static string ProjectAiChat_CreateTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateTestCase", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CreateTestCaseDependency follows ProjectAiChat_CreateTestCase, whose key
        /// is its prefix, and precedes ProjectAiChat_CreateTestContainer because "TestCa" sorts
        /// before "TestCo".
        /// </summary>
        public static string ProjectAiChat_CreateTestCaseDependency {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateTestCaseDependency", Culture);
            }
        }

        public static string ProjectAiChat_CreateTestContainer {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateTestContainer", Culture);
            }
        }

        public static string ProjectAiChat_CreateTestPlan {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateTestPlan", Culture);
            }
        }

        public static string ProjectAiChat_CreateTestRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateTestRun", Culture);
            }
        }

        public static string ProjectAiChat_CreateTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_CreateTestUnit", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_CsvDownloadTitle follows all ProjectAiChat_Create keys because "Cs" sorts
        /// after "Cr".
        /// </summary>
        public static string ProjectAiChat_CsvDownloadTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_CsvDownloadTitle", Culture);
            }
        }

        public static string ProjectAiChat_CurrentAnswer {
            get {
                return ResourceManager.GetString("ProjectAiChat_CurrentAnswer", Culture);
            }
        }

        public static string ProjectAiChat_CurrentDefectLinks {
            get {
                return ResourceManager.GetString("ProjectAiChat_CurrentDefectLinks", Culture);
            }
        }

        public static string ProjectAiChat_CurrentProjectData {
            get {
                return ResourceManager.GetString("ProjectAiChat_CurrentProjectData", Culture);
            }
        }

        public static string ProjectAiChat_DataAndSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_DataAndSources", Culture);
            }
        }

        public static string ProjectAiChat_DataPreview {
            get {
                return ResourceManager.GetString("ProjectAiChat_DataPreview", Culture);
            }
        }

        /// <summary>
        /// The underscore inside ProjectAiChat_DataZoneCaption_ExternalEU is an ordinary character
        /// of the key; GetString does no splitting on it, so the whole literal must match the
        /// resource name.
        /// </summary>
        public static string ProjectAiChat_DataZoneCaption_ExternalEU {
            get {
                return ResourceManager.GetString("ProjectAiChat_DataZoneCaption_ExternalEU", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DataZoneCaption_ExternalEU comes first since "ExternalE" sorts before
        /// "ExternalO".
        /// </summary>
        public static string ProjectAiChat_DataZoneCaption_ExternalOther {
            get {
                return ResourceManager.GetString("ProjectAiChat_DataZoneCaption_ExternalOther", Culture);
            }
        }

        public static string ProjectAiChat_DefectComment {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectComment", Culture);
            }
        }

        public static string ProjectAiChat_DefectCommentHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectCommentHint", Culture);
            }
        }

        public static string ProjectAiChat_DefectCommentPlaceholder {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectCommentPlaceholder", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DefectCreateHint follows the ProjectAiChat_DefectComment keys because
        /// "Com" sorts before "Cre" ('o' before 'r').
        /// </summary>
        public static string ProjectAiChat_DefectCreateHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectCreateHint", Culture);
            }
        }

        public static string ProjectAiChat_DefectCreateUnavailable {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectCreateUnavailable", Culture);
            }
        }

        public static string ProjectAiChat_DefectLink {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectLink", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DefectLink, ProjectAiChat_DefectLinkOwner and
        /// ProjectAiChat_DefectLinkUnavailable are three separate entries; a culture that defines
        /// only the first falls back for the others.
        /// </summary>
        public static string ProjectAiChat_DefectLinkOwner {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectLinkOwner", Culture);
            }
        }

        public static string ProjectAiChat_DefectLinkUnavailable {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectLinkUnavailable", Culture);
            }
        }

        public static string ProjectAiChat_DefectReadOnlyField {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectReadOnlyField", Culture);
            }
        }

        public static string ProjectAiChat_DefectStatusHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectStatusHint", Culture);
            }
        }

        public static string ProjectAiChat_DefectUnlinkHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_DefectUnlinkHint", Culture);
            }
        }

        public static string ProjectAiChat_DeleteChangeManifest {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteChangeManifest", Culture);
            }
        }

        public static string ProjectAiChat_DeleteChangeMapping {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteChangeMapping", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DeleteChat follows ProjectAiChat_DeleteChangeMapping because "Chan" sorts
        /// before "Chat".
        /// </summary>
        public static string ProjectAiChat_DeleteChat {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteChat", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DeleteConfirmText and ProjectAiChat_DeleteConfirmTitle are read
        /// separately; a confirmation view that shows both makes two lookups that can resolve to
        /// different cultures.
        /// </summary>
        public static string ProjectAiChat_DeleteConfirmText {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteConfirmText", Culture);
            }
        }

        public static string ProjectAiChat_DeleteConfirmTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteConfirmTitle", Culture);
            }
        }

        public static string ProjectAiChat_DeleteKnowledgeGuideline {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteKnowledgeGuideline", Culture);
            }
        }

        public static string ProjectAiChat_DeleteObjectPermission {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteObjectPermission", Culture);
            }
        }

        public static string ProjectAiChat_DeletePlannedTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeletePlannedTestCase", Culture);
            }
        }

        public static string ProjectAiChat_DeletePlannedTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeletePlannedTestUnit", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DeletePlanningAttachment follows ProjectAiChat_DeletePlannedTestUnit
        /// because "Planne" sorts before "Planni" ('e' before 'i').
        /// </summary>
        public static string ProjectAiChat_DeletePlanningAttachment {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeletePlanningAttachment", Culture);
            }
        }

        public static string ProjectAiChat_DeletePredefinedTestEnvironment {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeletePredefinedTestEnvironment", Culture);
            }
        }

        public static string ProjectAiChat_DeleteProjectUser {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteProjectUser", Culture);
            }
        }

        public static string ProjectAiChat_DeleteProjectUserGroup {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteProjectUserGroup", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DeleteReleaseContext precedes the ProjectAiChat_DeleteRequirement keys
        /// since 'l' sorts before 'q'.
        /// </summary>
        public static string ProjectAiChat_DeleteReleaseContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteReleaseContext", Culture);
            }
        }

        public static string ProjectAiChat_DeleteRequirementAttachment {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteRequirementAttachment", Culture);
            }
        }

        public static string ProjectAiChat_DeleteRequirementChapter {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteRequirementChapter", Culture);
            }
        }

        public static string ProjectAiChat_DeleteRequirementDocument {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteRequirementDocument", Culture);
            }
        }

        public static string ProjectAiChat_DeleteRequirementFolder {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteRequirementFolder", Culture);
            }
        }

        public static string ProjectAiChat_DeleteTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestCase", Culture);
            }
        }

        /// <summary>
        /// ProjectAiChat_DeleteTestCaseAttachment follows ProjectAiChat_DeleteTestCase, its prefix,
        /// and like every getter here returns null when the entry is absent from the resolved
        /// resource sets.
        /// </summary>
        public static string ProjectAiChat_DeleteTestCaseAttachment {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestCaseAttachment", Culture);
            }
        }
    }
}
