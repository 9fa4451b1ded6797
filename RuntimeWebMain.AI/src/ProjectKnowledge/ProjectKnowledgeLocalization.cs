/*
 * Supplies localized text for project knowledge answers. Each property or method turns a fixed
 * resource key into a string from Resources.ResourceManager for CultureInfo.CurrentUICulture, and
 * the private Get returns the key itself when no entry exists. Most members are plain labels. A
 * few methods build composite phrases by passing localized format strings to string.Format, and
 * several map stored, case-insensitive tokens onto one of a fixed set of labels with a catch-all
 * default. Nothing is cached, so every read does a fresh lookup against the calling thread's UI
 * culture at that moment, and the class needs no setup or call order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.ProjectKnowledge {
    /// <summary>
    /// Localizes strings produced by project-scoped AI knowledge responses.
    /// </summary>
    public static class ProjectKnowledgeLocalization {
        /// <summary>
        /// Blind-spot labels. Like every property in this class, the getter runs Get on each read
        /// instead of caching. Two reads can therefore return different text if the thread's
        /// CurrentUICulture changes between them, and copying a value into a static field would
        /// freeze whichever culture was active then. A key with no resource entry yields the key
        /// string itself. For example, a missing ProjectKnowledgeBlindSpotSignals entry shows up as
        /// that literal text rather than as null or an exception.
        /// </summary>
        public static string BlindSpotSignals => Get("ProjectKnowledgeBlindSpotSignals");
        public static string BlindSpotDefinitionVersion => Get("ProjectKnowledgeBlindSpotDefinitionVersion");
        /// <summary>
        /// Several labels come in pairs such as BlindSpotStatusCode and BlindSpotStatus. Each
        /// member of a pair reads its own resource key, so both entries must exist in every
        /// resource file for both to be localized.
        /// </summary>
        public static string BlindSpotStatusCode => Get("ProjectKnowledgeBlindSpotStatusCode");
        public static string BlindSpotStatus => Get("ProjectKnowledgeBlindSpotStatus");
        public static string BlindSpotPriorityCode => Get("ProjectKnowledgeBlindSpotPriorityCode");
        public static string BlindSpotPriority => Get("ProjectKnowledgeBlindSpotPriority");
        /// <summary>
        /// Threshold text is split over three keys, BlindSpotThreshold, BlindSpotThresholdCode and
        /// BlindSpotThresholdValue. None is derived from another, so changing the translation of
        /// one leaves the other two as they were.
        /// </summary>
        public static string BlindSpotThreshold => Get("ProjectKnowledgeBlindSpotThreshold");
        public static string BlindSpotThresholdCode => Get("ProjectKnowledgeBlindSpotThresholdCode");
        public static string BlindSpotThresholdValue => Get("ProjectKnowledgeBlindSpotThresholdValue");
        public static string BlindSpotLimitationCode => Get("ProjectKnowledgeBlindSpotLimitationCode");
        public static string BlindSpotNextCheck => Get("ProjectKnowledgeBlindSpotNextCheck");
        public static string BlindSpotNextCheckCode => Get("ProjectKnowledgeBlindSpotNextCheckCode");
        public static string BlindSpotDriverDetailCode => Get("ProjectKnowledgeBlindSpotDriverDetailCode");
        /// <summary>
        /// Boolean wording for constraint text. Nothing in this class chooses between the two; the
        /// caller decides which property to read.
        /// </summary>
        public static string ConstraintBooleanTrue => Get("ProjectKnowledgeConstraintBooleanTrue");
        public static string ConstraintBooleanFalse => Get("ProjectKnowledgeConstraintBooleanFalse");

        /// <summary>
        /// Fills ProjectKnowledgeFilterConstraintFormat with field as {0}, the operator text as {1}
        /// and value as {2}. The operator goes through FilterOperator, which appends the enum
        /// member's name to ProjectKnowledgeFilterOperator. Each operator therefore needs a
        /// resource key ending in its exact member name, and renaming a member changes the key it
        /// looks up. A value that names no member appends its number instead, which normally has no
        /// entry and so comes back as the key text.
        /// </summary>
        public static string FilterConstraint(string field, ProjectKnowledgeFilterOperator filterOperator, string value) =>
            string.Format(CultureInfo.CurrentUICulture, Get("ProjectKnowledgeFilterConstraintFormat"), field, FilterOperator(filterOperator), value);

        /// <summary>
        /// Only the resource text acts as a format, so braces inside value are copied literally
        /// rather than read as placeholders. If the format entry is missing, Get returns the bare
        /// key, which has no placeholders, and string.Format returns that key unchanged with the
        /// argument dropped. With a string argument the format provider does not alter the text, so
        /// the output depends only on the resource for the current UI culture and on value.
        /// </summary>
        public static string SearchConstraint(string value) =>
            string.Format(CultureInfo.CurrentUICulture, Get("ProjectKnowledgeSearchConstraintFormat"), value);

        /// <summary>
        /// Builds the phrase in two stages: choose and fill the relation format, then wrap it with
        /// the target filters when there are any. targetFilters must be non-null because its Count
        /// is read directly.
        /// </summary>
        public static string RelationConstraint(string targetEntity,
            ProjectKnowledgeRelationOperator relationOperator,
            IReadOnlyList<string> targetFilters) {
            // Only Exists selects the exists format. Every other value, including an integer cast
            // to the enum that names no member, selects the not-exists format. RelationTitle uses
            // the same two-way split for titles.
            string format = Get(relationOperator == ProjectKnowledgeRelationOperator.Exists
                ? "ProjectKnowledgeRelationExistsConstraintFormat"
                : "ProjectKnowledgeRelationNotExistsConstraintFormat");
            // The chosen format takes a single argument, the target entity, as {0}. A resource
            // text with a higher placeholder index would make string.Format throw FormatException.
            string relation = string.Format(CultureInfo.CurrentUICulture, format, targetEntity);
            // An empty list returns the relation phrase alone, with no extra lookup. Otherwise the
            // relation phrase becomes {0} and the filters joined by "; " become {1} of
            // ProjectKnowledgeRelationTargetFiltersFormat. Example: relation text R with filters
            // ["a = 1", "b = 2"] passes R and "a = 1; b = 2". A single filter is passed through
            // with no separator.
            return targetFilters.Count == 0 ? relation :
                string.Format(CultureInfo.CurrentUICulture, Get("ProjectKnowledgeRelationTargetFiltersFormat"),
                    relation, string.Join("; ", targetFilters));
        }

        /// <summary>
        /// Prefixes a fact with the constraints that scope it. With no constraints, fact is
        /// returned as is and no format is looked up. Otherwise the constraints joined by "; " fill
        /// {0} and the fact fills {1} of ProjectKnowledgeScopedFactFormat. Example: constraints [X,
        /// Y] and fact F pass "X; Y" and F. constraints must be non-null, and the separator matches
        /// the one RelationConstraint uses for target filters.
        /// </summary>
        public static string ScopedFact(IReadOnlyList<string> constraints, string fact) => constraints.Count == 0 ? fact :
            string.Format(CultureInfo.CurrentUICulture, Get("ProjectKnowledgeScopedFactFormat"),
                string.Join("; ", constraints), fact);

        /// <summary>
        /// Localizes a filter operator.
        /// </summary>
        private static string FilterOperator(ProjectKnowledgeFilterOperator filterOperator) =>
            Get("ProjectKnowledgeFilterOperator" + filterOperator);

        /// <summary>
        /// Counterfactual and simulation labels. The Before and After groups below use the same
        /// nine suffixes, RiskLevelCode through Limitation, in the same order, each with its own
        /// key. A field added to one side has no counterpart on the other until a matching property
        /// and resource entry are added.
        /// </summary>
        public static string ReleaseRiskCounterfactuals => Get("ProjectKnowledgeReleaseRiskCounterfactuals");
        public static string CounterfactualAssumptionCode => Get("ProjectKnowledgeCounterfactualAssumptionCode");
        public static string CounterfactualAssumption => Get("ProjectKnowledgeCounterfactualAssumption");
        /// <summary>
        /// Simulation status and reason each have a Code key and a plain key, and
        /// SimulationTargetCount is a single label. These properties return label text only; the
        /// field values are not produced here.
        /// </summary>
        public static string SimulationStatusCode => Get("ProjectKnowledgeSimulationStatusCode");
        public static string SimulationStatus => Get("ProjectKnowledgeSimulationStatus");
        public static string SimulationReasonCode => Get("ProjectKnowledgeSimulationReasonCode");
        public static string SimulationReason => Get("ProjectKnowledgeSimulationReason");
        public static string SimulationTargetCount => Get("ProjectKnowledgeSimulationTargetCount");
        public static string BeforeRiskLevelCode => Get("ProjectKnowledgeBeforeRiskLevelCode");
        public static string BeforeRiskLevel => Get("ProjectKnowledgeBeforeRiskLevel");
        public static string BeforeCanAssess => Get("ProjectKnowledgeBeforeCanAssess");
        public static string BeforeAffectedCount => Get("ProjectKnowledgeBeforeAffectedCount");
        public static string BeforeTotalCount => Get("ProjectKnowledgeBeforeTotalCount");
        public static string BeforeObservedValue => Get("ProjectKnowledgeBeforeObservedValue");
        public static string BeforeDataQualityCode => Get("ProjectKnowledgeBeforeDataQualityCode");
        public static string BeforeDataQuality => Get("ProjectKnowledgeBeforeDataQuality");
        public static string BeforeLimitation => Get("ProjectKnowledgeBeforeLimitation");
        public static string AfterRiskLevelCode => Get("ProjectKnowledgeAfterRiskLevelCode");
        public static string AfterRiskLevel => Get("ProjectKnowledgeAfterRiskLevel");
        public static string AfterCanAssess => Get("ProjectKnowledgeAfterCanAssess");
        public static string AfterAffectedCount => Get("ProjectKnowledgeAfterAffectedCount");
        public static string AfterTotalCount => Get("ProjectKnowledgeAfterTotalCount");
        public static string AfterObservedValue => Get("ProjectKnowledgeAfterObservedValue");
        public static string AfterDataQualityCode => Get("ProjectKnowledgeAfterDataQualityCode");
        public static string AfterDataQuality => Get("ProjectKnowledgeAfterDataQuality");
        public static string AfterLimitation => Get("ProjectKnowledgeAfterLimitation");
        public static string CounterfactualChangeCode => Get("ProjectKnowledgeCounterfactualChangeCode");
        public static string CounterfactualChange => Get("ProjectKnowledgeCounterfactualChange");
        public static string SimulationNotice => Get("ProjectKnowledgeSimulationNotice");

        /// <summary>
        /// Generic field and entity labels. Most properties read the key formed by prefixing
        /// ProjectKnowledge to the property name, so a resource entry can usually be found from its
        /// property name.
        /// </summary>
        public static string Id => Get("ProjectKnowledgeId");
        public static string Title => Get("ProjectKnowledgeTitle");
        public static string Description => Get("ProjectKnowledgeDescription");
        public static string Requirement => Get("ProjectKnowledgeRequirement");
        public static string VisibleRequirements => Get("ProjectKnowledgeVisibleRequirements");
        public static string LibraryTestCase => Get("ProjectKnowledgeLibraryTestCase");
        public static string VisibleLibraryTestCases => Get("ProjectKnowledgeVisibleLibraryTestCases");
        public static string Count => Get("ProjectKnowledgeCount");
        public static string TestResult => Get("ProjectKnowledgeTestResult");
        public static string Outcome => Get("ProjectKnowledgeOutcome");
        /// <summary>
        /// Breaks the naming pattern: this property reads ProjectKnowledgeOutcomeMode, not
        /// ProjectKnowledgeOutcomeModeField, so a search of the resources by property name will
        /// miss its entry.
        /// </summary>
        public static string OutcomeModeField => Get("ProjectKnowledgeOutcomeMode");
        public static string OutcomeModeCode => Get("ProjectKnowledgeOutcomeModeCode");
        public static string TestRunId => Get("ProjectKnowledgeTestRunId");
        public static string TestPlanId => Get("ProjectKnowledgeTestPlanId");
        public static string TestRunTitle => Get("ProjectKnowledgeTestRunTitle");
        public static string TestRunCompleted => Get("ProjectKnowledgeTestRunCompleted");
        public static string TestRunIsFinished => Get("ProjectKnowledgeTestRunIsFinished");
        public static string PlannedTestCaseId => Get("ProjectKnowledgePlannedTestCaseId");
        public static string TestCaseId => Get("ProjectKnowledgeTestCaseId");
        public static string TestCaseVariantId => Get("ProjectKnowledgeTestCaseVariantId");
        public static string RequirementFolder => Get("ProjectKnowledgeRequirementFolder");
        public static string RequirementDocument => Get("ProjectKnowledgeRequirementDocument");
        public static string TestContainer => Get("ProjectKnowledgeTestContainer");
        public static string TestEnvironment => Get("ProjectKnowledgeTestEnvironment");
        public static string PlannedTestUnit => Get("ProjectKnowledgePlannedTestUnit");
        public static string PlannedTestCaseVariant => Get("ProjectKnowledgePlannedTestCaseVariant");
        public static string TestResultDefinition => Get("ProjectKnowledgeTestResultDefinition");
        public static string ParentId => Get("ProjectKnowledgeParentId");
        public static string TestUnitId => Get("ProjectKnowledgeTestUnitId");
        public static string Active => Get("ProjectKnowledgeActive");
        public static string Archive => Get("ProjectKnowledgeArchive");
        public static string Package => Get("ProjectKnowledgePackage");
        public static string PrimaryVariant => Get("ProjectKnowledgePrimaryVariant");
        public static string ShortName => Get("ProjectKnowledgeShortName");
        public static string NumericValue => Get("ProjectKnowledgeNumericValue");
        public static string CumulationMinimum => Get("ProjectKnowledgeCumulationMinimum");
        public static string CumulationMaximum => Get("ProjectKnowledgeCumulationMaximum");
        public static string Selectable => Get("ProjectKnowledgeSelectable");
        /// <summary>
        /// Id labels for linked records repeat entity labels defined above with an Id suffix, for
        /// example TestContainer and TestContainerId. Each reads its own key, so translating one
        /// does not translate the other.
        /// </summary>
        public static string RequirementDocumentId => Get("ProjectKnowledgeRequirementDocumentId");
        public static string TestContainerId => Get("ProjectKnowledgeTestContainerId");
        public static string TestEnvironmentId => Get("ProjectKnowledgeTestEnvironmentId");
        public static string PlannedTestUnitId => Get("ProjectKnowledgePlannedTestUnitId");
        public static string PlannedTestCaseVariantId => Get("ProjectKnowledgePlannedTestCaseVariantId");
        public static string TestResultDefinitionId => Get("ProjectKnowledgeTestResultDefinitionId");
        public static string Started => Get("ProjectKnowledgeStarted");
        public static string Completed => Get("ProjectKnowledgeCompleted");
        public static string StartedBy => Get("ProjectKnowledgeStartedBy");
        public static string FinishedBy => Get("ProjectKnowledgeFinishedBy");
        public static string Tester => Get("ProjectKnowledgeTester");
        public static string DurationSeconds => Get("ProjectKnowledgeDurationSeconds");
        public static string ResultNotes => Get("ProjectKnowledgeResultNotes");
        public static string ResultsObtained => Get("ProjectKnowledgeResultsObtained");
        public static string TestResultDetail => Get("ProjectKnowledgeTestResultDetail");
        public static string Value => Get("ProjectKnowledgeValue");
        public static string CellValues => Get("ProjectKnowledgeCellValues");
        public static string TestResultId => Get("ProjectKnowledgeTestResultId");
        public static string QuickRowId => Get("ProjectKnowledgeQuickRowId");
        public static string CustomAttribute => Get("ProjectKnowledgeCustomAttribute");
        public static string FieldType => Get("ProjectKnowledgeFieldType");
        public static string Category => Get("ProjectKnowledgeCategory");
        public static string Inherited => Get("ProjectKnowledgeInherited");
        public static string ParentType => Get("ProjectKnowledgeParentType");
        public static string ParentTitle => Get("ProjectKnowledgeParentTitle");
        public static string QuickRow => Get("ProjectKnowledgeQuickRow");
        public static string Scope => Get("ProjectKnowledgeScope");
        public static string Review => Get("ProjectKnowledgeReview");
        public static string State => Get("ProjectKnowledgeState");
        public static string PreviousState => Get("ProjectKnowledgePreviousState");
        public static string Comment => Get("ProjectKnowledgeComment");
        public static string Reviewed => Get("ProjectKnowledgeReviewed");
        public static string Reviewer => Get("ProjectKnowledgeReviewer");
        public static string Dependency => Get("ProjectKnowledgeDependency");
        public static string DependencyRule => Get("ProjectKnowledgeDependencyRule");
        public static string LibraryTestCaseDependency => Get("ProjectKnowledgeLibraryTestCaseDependency");
        /// <summary>
        /// Dependency endpoints come in four Id and title pairs: source and target test cases, and
        /// source and target library test cases. That makes eight independent keys.
        /// </summary>
        public static string SourceTestCaseId => Get("ProjectKnowledgeSourceTestCaseId");
        public static string SourceTestCase => Get("ProjectKnowledgeSourceTestCase");
        public static string TargetTestCaseId => Get("ProjectKnowledgeTargetTestCaseId");
        public static string TargetTestCase => Get("ProjectKnowledgeTargetTestCase");
        public static string SourceLibraryTestCaseId => Get("ProjectKnowledgeSourceLibraryTestCaseId");
        public static string SourceLibraryTestCase => Get("ProjectKnowledgeSourceLibraryTestCase");
        public static string TargetLibraryTestCaseId => Get("ProjectKnowledgeTargetLibraryTestCaseId");
        public static string TargetLibraryTestCase => Get("ProjectKnowledgeTargetLibraryTestCase");
        public static string ChangeLog => Get("ProjectKnowledgeChangeLog");
        public static string Changed => Get("ProjectKnowledgeChanged");
        public static string ChangedBy => Get("ProjectKnowledgeChangedBy");
        public static string Operation => Get("ProjectKnowledgeOperation");
        public static string ProjectUser => Get("ProjectKnowledgeProjectUser");
        public static string ProjectUserGroup => Get("ProjectKnowledgeProjectUserGroup");
        public static string LastLogin => Get("ProjectKnowledgeLastLogin");
        public static string Groups => Get("ProjectKnowledgeGroups");
        public static string Role => Get("ProjectKnowledgeRole");
        public static string MemberCount => Get("ProjectKnowledgeMemberCount");
        public static string ProjectConfiguration => Get("ProjectKnowledgeProjectConfiguration");
        public static string EmailTemplate => Get("ProjectKnowledgeEmailTemplate");
        public static string Subject => Get("ProjectKnowledgeSubject");
        public static string Content => Get("ProjectKnowledgeContent");
        public static string UserManagementDisabled => Get("ProjectKnowledgeUserManagementDisabled");
        /// <summary>
        /// Settings flag labels. Each returns the label text only, never the flag's state, so the
        /// same string comes back whether a setting is on or off.
        /// </summary>
        public static string DependenciesEnabled => Get("ProjectKnowledgeDependenciesEnabled");
        public static string TestVariantsEnabled => Get("ProjectKnowledgeTestVariantsEnabled");
        public static string ChangeLogEnabled => Get("ProjectKnowledgeChangeLogEnabled");
        public static string TestTimerEnabled => Get("ProjectKnowledgeTestTimerEnabled");
        public static string AttachmentInheritanceEnabled => Get("ProjectKnowledgeAttachmentInheritanceEnabled");
        public static string FilteringDuringTestRunAllowed => Get("ProjectKnowledgeFilteringDuringTestRunAllowed");
        public static string EmptyTestResultsAllowed => Get("ProjectKnowledgeEmptyTestResultsAllowed");
        public static string DashboardVisible => Get("ProjectKnowledgeDashboardVisible");
        public static string ProjectObjectPermission => Get("ProjectKnowledgeProjectObjectPermission");
        public static string ObjectType => Get("ProjectKnowledgeObjectType");
        public static string ObjectTitle => Get("ProjectKnowledgeObjectTitle");
        public static string Permission => Get("ProjectKnowledgePermission");
        public static string Entail => Get("ProjectKnowledgeEntail");
        public static string VisualPath => Get("ProjectKnowledgeVisualPath");
        public static string RequirementsEnabled => Get("ProjectKnowledgeRequirementsEnabled");
        public static string ReviewsEnabled => Get("ProjectKnowledgeReviewsEnabled");
        public static string TestContainersEnabled => Get("ProjectKnowledgeTestContainersEnabled");
        public static string QuickTest => Get("ProjectKnowledgeQuickTest");
        public static string EstimatedDurationSeconds => Get("ProjectKnowledgeEstimatedDurationSeconds");
        public static string Prerequisites => Get("ProjectKnowledgePrerequisites");
        public static string TestSteps => Get("ProjectKnowledgeTestSteps");
        public static string ExpectedResults => Get("ProjectKnowledgeExpectedResults");
        public static string ProjectSearchResult => Get("ProjectKnowledgeProjectSearchResult");
        public static string Summary => Get("ProjectKnowledgeSummary");
        public static string AuthorizedScopeOnlyNote => Get("ProjectKnowledgeAuthorizedScopeOnlyNote");
        /// <summary>
        /// EmptyValue and UntitledValue are ordinary lookups like the rest. A missing entry still
        /// yields the key text, never null.
        /// </summary>
        public static string EmptyValue => Get("ProjectKnowledgeEmptyValue");
        public static string UntitledValue => Get("ProjectKnowledgeUntitledValue");
        public static string SearchText => Get("ProjectKnowledgeSearchText");
        public static string VisibleTestResults => Get("ProjectKnowledgeVisibleTestResults");
        /// <summary>
        /// Outcome labels. OutcomeModeValue lowercases a token and maps success, partially and
        /// failure onto the next three properties; anything else falls back to OutcomeNone. That
        /// method applies ?. before the switch, so a null token becomes a null switch value and
        /// also ends at OutcomeNone instead of throwing. Example: Failure becomes failure and
        /// selects OutcomeFailure, while Passed selects OutcomeNone.
        /// </summary>
        public static string OutcomeNone => Get("ProjectKnowledgeOutcomeNone");
        public static string OutcomeSuccess => Get("ProjectKnowledgeOutcomeSuccess");
        public static string OutcomePartially => Get("ProjectKnowledgeOutcomePartially");
        public static string OutcomeFailure => Get("ProjectKnowledgeOutcomeFailure");

        /// <summary>
        /// Free-question card text has three separate keys, title, description and caption, with no
        /// question key, unlike the example groups that follow.
        /// </summary>
        public static string FreeQuestionTitle => Get("ProjectKnowledgeFreeQuestionTitle");
        public static string FreeQuestionDescription => Get("ProjectKnowledgeFreeQuestionDescription");
        public static string FreeQuestionCaption => Get("ProjectKnowledgeFreeQuestionCaption");

        /// <summary>
        /// Each example group below (test run status, test result, traceability, history, failure
        /// cluster and release risk) has four parallel keys: Question, Title, Description and
        /// Caption. Each is looked up independently, so a missing entry affects only that one
        /// string, which then shows as its key.
        /// </summary>
        public static string TestRunStatusExampleQuestion => Get("ProjectKnowledgeTestRunStatusExampleQuestion");
        public static string TestRunStatusExampleTitle => Get("ProjectKnowledgeTestRunStatusExampleTitle");
        public static string TestRunStatusExampleDescription => Get("ProjectKnowledgeTestRunStatusExampleDescription");
        public static string TestRunStatusExampleCaption => Get("ProjectKnowledgeTestRunStatusExampleCaption");

        public static string TestResultExampleQuestion => Get("ProjectKnowledgeTestResultExampleQuestion");
        public static string TestResultExampleTitle => Get("ProjectKnowledgeTestResultExampleTitle");
        public static string TestResultExampleDescription => Get("ProjectKnowledgeTestResultExampleDescription");
        public static string TestResultExampleCaption => Get("ProjectKnowledgeTestResultExampleCaption");

        public static string TraceabilityExampleQuestion => Get("ProjectKnowledgeTraceabilityExampleQuestion");
        public static string TraceabilityExampleTitle => Get("ProjectKnowledgeTraceabilityExampleTitle");
        public static string TraceabilityExampleDescription => Get("ProjectKnowledgeTraceabilityExampleDescription");
        public static string TraceabilityExampleCaption => Get("ProjectKnowledgeTraceabilityExampleCaption");

        /// <summary>
        /// Run history labels. The counts, rates and completeness entries are text only; no
        /// arithmetic happens here.
        /// </summary>
        public static string TestRunHistory => Get("ProjectKnowledgeTestRunHistory");
        public static string HistoryPoint => Get("ProjectKnowledgeHistoryPoint");
        public static string TotalResults => Get("ProjectKnowledgeTotalResults");
        public static string SuccessfulResults => Get("ProjectKnowledgeSuccessfulResults");
        public static string PartiallySuccessfulResults => Get("ProjectKnowledgePartiallySuccessfulResults");
        public static string FailedResults => Get("ProjectKnowledgeFailedResults");
        public static string NotTestedResults => Get("ProjectKnowledgeNotTestedResults");
        public static string SuccessRate => Get("ProjectKnowledgeSuccessRate");
        public static string PartialRate => Get("ProjectKnowledgePartialRate");
        public static string FailureRate => Get("ProjectKnowledgeFailureRate");
        public static string DataCompleteness => Get("ProjectKnowledgeDataCompleteness");
        public static string HistoryNote => Get("ProjectKnowledgeHistoryNote");

        public static string HistoryExampleQuestion => Get("ProjectKnowledgeHistoryExampleQuestion");
        public static string HistoryExampleTitle => Get("ProjectKnowledgeHistoryExampleTitle");
        public static string HistoryExampleDescription => Get("ProjectKnowledgeHistoryExampleDescription");
        public static string HistoryExampleCaption => Get("ProjectKnowledgeHistoryExampleCaption");

        /// <summary>
        /// Per-test-case history labels. ContributingSources and SourcesTruncated are separate
        /// keys, and this class does not decide whether truncation applies.
        /// </summary>
        public static string TestCaseHistory => Get("ProjectKnowledgeTestCaseHistory");
        public static string ObservedRuns => Get("ProjectKnowledgeObservedRuns");
        public static string SuccessfulRuns => Get("ProjectKnowledgeSuccessfulRuns");
        public static string PartiallySuccessfulRuns => Get("ProjectKnowledgePartiallySuccessfulRuns");
        public static string FailedRuns => Get("ProjectKnowledgeFailedRuns");
        public static string NotTestedRuns => Get("ProjectKnowledgeNotTestedRuns");
        public static string ConclusiveRuns => Get("ProjectKnowledgeConclusiveRuns");
        public static string SuccessFailureTransitions => Get("ProjectKnowledgeSuccessFailureTransitions");
        public static string HasSuccessFailureTransition => Get("ProjectKnowledgeHasSuccessFailureTransition");
        public static string HasFailure => Get("ProjectKnowledgeHasFailure");
        public static string FirstObserved => Get("ProjectKnowledgeFirstObserved");
        public static string LastObserved => Get("ProjectKnowledgeLastObserved");
        public static string LatestOutcome => Get("ProjectKnowledgeLatestOutcome");
        public static string ContributingSources => Get("ProjectKnowledgeContributingSources");
        public static string SourcesTruncated => Get("ProjectKnowledgeSourcesTruncated");
        public static string TestCaseHistoryNote => Get("ProjectKnowledgeTestCaseHistoryNote");
        public static string TestCaseHistorySourceNote => Get("ProjectKnowledgeTestCaseHistorySourceNote");

        /// <summary>
        /// Failure-cluster labels. ClusterBasis and ClusterBasisCode, and GroupingStrength and
        /// GroupingStrengthCode, name fields. The localized values for those fields come from
        /// FailureClusterBasisValue and FailureClusterStrengthValue.
        /// </summary>
        public static string TestFailureClusters => Get("ProjectKnowledgeTestFailureClusters");
        public static string ClusterId => Get("ProjectKnowledgeClusterId");
        public static string ClusterBasis => Get("ProjectKnowledgeClusterBasis");
        public static string ClusterBasisCode => Get("ProjectKnowledgeClusterBasisCode");
        public static string GroupingStrength => Get("ProjectKnowledgeGroupingStrength");
        public static string GroupingStrengthCode => Get("ProjectKnowledgeGroupingStrengthCode");
        public static string ClusterSize => Get("ProjectKnowledgeClusterSize");
        public static string DistinctTestCases => Get("ProjectKnowledgeDistinctTestCases");
        public static string EvidenceSummary => Get("ProjectKnowledgeEvidenceSummary");
        public static string SharedDefectReferences => Get("ProjectKnowledgeSharedDefectReferences");
        public static string LatestFailedRun => Get("ProjectKnowledgeLatestFailedRun");
        public static string TestCaseTitle => Get("ProjectKnowledgeTestCaseTitle");
        public static string DefectReferences => Get("ProjectKnowledgeDefectReferences");
        public static string AttachmentCount => Get("ProjectKnowledgeAttachmentCount");
        public static string AttachmentExtensions => Get("ProjectKnowledgeAttachmentExtensions");
        /// <summary>
        /// Returned by FailureClusterBasisValue. After ToLowerInvariant, shareddefectreferences
        /// picks Defect, matchingevidencesignature picks Signature, and every other token picks
        /// Individual. That method calls ToLowerInvariant without a null check, so a null token
        /// throws NullReferenceException rather than reaching the default.
        /// </summary>
        public static string FailureClusterBasisDefect => Get("ProjectKnowledgeFailureClusterBasisDefect");
        public static string FailureClusterBasisSignature => Get("ProjectKnowledgeFailureClusterBasisSignature");
        public static string FailureClusterBasisIndividual => Get("ProjectKnowledgeFailureClusterBasisIndividual");
        /// <summary>
        /// Returned by FailureClusterStrengthValue. High and medium in any casing pick their own
        /// labels, and anything else, such as critical, picks Low. As with the basis mapping, a
        /// null token throws instead of falling back.
        /// </summary>
        public static string FailureClusterStrengthHigh => Get("ProjectKnowledgeFailureClusterStrengthHigh");
        public static string FailureClusterStrengthMedium => Get("ProjectKnowledgeFailureClusterStrengthMedium");
        public static string FailureClusterStrengthLow => Get("ProjectKnowledgeFailureClusterStrengthLow");
        public static string FailureClusterNote => Get("ProjectKnowledgeFailureClusterNote");
        public static string FailureClusterAttachmentNote => Get("ProjectKnowledgeFailureClusterAttachmentNote");
        public static string FailureClusterExampleQuestion => Get("ProjectKnowledgeFailureClusterExampleQuestion");
        public static string FailureClusterExampleTitle => Get("ProjectKnowledgeFailureClusterExampleTitle");
        public static string FailureClusterExampleDescription => Get("ProjectKnowledgeFailureClusterExampleDescription");
        public static string FailureClusterExampleCaption => Get("ProjectKnowledgeFailureClusterExampleCaption");

        /// <summary>
        /// Release-risk snapshot labels. The context, focus run, baseline run and driver each come
        /// as an Id label plus a title or name label, all with independent keys.
        /// </summary>
        public static string ReleaseRiskSnapshot => Get("ProjectKnowledgeReleaseRiskSnapshot");
        public static string ReleaseRiskContextId => Get("ProjectKnowledgeReleaseRiskContextId");
        public static string ReleaseRiskContextTitle => Get("ProjectKnowledgeReleaseRiskContextTitle");
        public static string ReleaseRiskHasExplicitContext => Get("ProjectKnowledgeReleaseRiskHasExplicitContext");
        public static string ReleaseRiskSignalId => Get("ProjectKnowledgeReleaseRiskSignalId");
        public static string ReleaseRiskSignalOrder => Get("ProjectKnowledgeReleaseRiskSignalOrder");
        public static string ReleaseRiskLevelCode => Get("ProjectKnowledgeReleaseRiskLevelCode");
        public static string ReleaseRiskLevel => Get("ProjectKnowledgeReleaseRiskLevel");
        public static string ReleaseRiskCanAssess => Get("ProjectKnowledgeReleaseRiskCanAssess");
        public static string ReleaseRiskAffectedCount => Get("ProjectKnowledgeReleaseRiskAffectedCount");
        public static string ReleaseRiskTotalCount => Get("ProjectKnowledgeReleaseRiskTotalCount");
        public static string ReleaseRiskObservedValue => Get("ProjectKnowledgeReleaseRiskObservedValue");
        public static string ReleaseRiskObservedPercent => Get("ProjectKnowledgeReleaseRiskObservedPercent");
        public static string ReleaseRiskDelta => Get("ProjectKnowledgeReleaseRiskDelta");
        public static string ReleaseRiskCalculation => Get("ProjectKnowledgeReleaseRiskCalculation");
        public static string ReleaseRiskThreshold => Get("ProjectKnowledgeReleaseRiskThreshold");
        public static string ReleaseRiskDataQualityCode => Get("ProjectKnowledgeReleaseRiskDataQualityCode");
        public static string ReleaseRiskDataQuality => Get("ProjectKnowledgeReleaseRiskDataQuality");
        public static string ReleaseRiskLimitation => Get("ProjectKnowledgeReleaseRiskLimitation");
        public static string ReleaseRiskDataAsOf => Get("ProjectKnowledgeReleaseRiskDataAsOf");
        public static string ReleaseRiskFocusRunId => Get("ProjectKnowledgeReleaseRiskFocusRunId");
        public static string ReleaseRiskFocusRun => Get("ProjectKnowledgeReleaseRiskFocusRun");
        public static string ReleaseRiskBaselineRunId => Get("ProjectKnowledgeReleaseRiskBaselineRunId");
        public static string ReleaseRiskBaselineRun => Get("ProjectKnowledgeReleaseRiskBaselineRun");
        public static string ReleaseRiskDriverType => Get("ProjectKnowledgeReleaseRiskDriverType");
        public static string ReleaseRiskDriverId => Get("ProjectKnowledgeReleaseRiskDriverId");
        public static string ReleaseRiskDriver => Get("ProjectKnowledgeReleaseRiskDriver");
        public static string ReleaseRiskDriverDetail => Get("ProjectKnowledgeReleaseRiskDriverDetail");
        public static string ReleaseRiskDriverUrl => Get("ProjectKnowledgeReleaseRiskDriverUrl");
        public static string ReleaseRiskDisplayedDrivers => Get("ProjectKnowledgeReleaseRiskDisplayedDrivers");
        public static string ReleaseRiskDriversTruncated => Get("ProjectKnowledgeReleaseRiskDriversTruncated");

        public static string ReleaseRiskExampleQuestion => Get("ProjectKnowledgeReleaseRiskExampleQuestion");
        public static string ReleaseRiskExampleTitle => Get("ProjectKnowledgeReleaseRiskExampleTitle");
        public static string ReleaseRiskExampleDescription => Get("ProjectKnowledgeReleaseRiskExampleDescription");
        public static string ReleaseRiskExampleCaption => Get("ProjectKnowledgeReleaseRiskExampleCaption");

        /// <summary>
        /// Release-context labels. Test plans, test runs and requirements each have a Count key and
        /// a separate list key.
        /// </summary>
        public static string ReleaseContext => Get("ProjectKnowledgeReleaseContext");
        public static string ReleaseContextKindCode => Get("ProjectKnowledgeReleaseContextKindCode");
        public static string ReleaseContextKind => Get("ProjectKnowledgeReleaseContextKind");
        public static string ReleaseContextStatusCode => Get("ProjectKnowledgeReleaseContextStatusCode");
        public static string ReleaseContextStatus => Get("ProjectKnowledgeReleaseContextStatus");
        public static string ReleaseContextStartDate => Get("ProjectKnowledgeReleaseContextStartDate");
        public static string ReleaseContextEndDate => Get("ProjectKnowledgeReleaseContextEndDate");
        public static string ReleaseContextExternalReference => Get("ProjectKnowledgeReleaseContextExternalReference");
        public static string ReleaseContextTestPlanCount => Get("ProjectKnowledgeReleaseContextTestPlanCount");
        public static string ReleaseContextTestPlans => Get("ProjectKnowledgeReleaseContextTestPlans");
        public static string ReleaseContextTestRunCount => Get("ProjectKnowledgeReleaseContextTestRunCount");
        public static string ReleaseContextTestRuns => Get("ProjectKnowledgeReleaseContextTestRuns");
        public static string ReleaseContextRequirementCount => Get("ProjectKnowledgeReleaseContextRequirementCount");
        public static string ReleaseContextRequirements => Get("ProjectKnowledgeReleaseContextRequirements");
        public static string ReleaseContextHasExplicitScope => Get("ProjectKnowledgeReleaseContextHasExplicitScope");
        public static string ReleaseContextDataQualityCode => Get("ProjectKnowledgeReleaseContextDataQualityCode");
        public static string ReleaseContextDataQuality => Get("ProjectKnowledgeReleaseContextDataQuality");

        /// <summary>
        /// Change-manifest labels. Path totals have three keys: ChangePathCount,
        /// ChangeMappedPathCount and ChangeUnmappedPathCount. They are text only, and nothing here
        /// checks that mapped plus unmapped equals the total.
        /// </summary>
        public static string ChangeManifest => Get("ProjectKnowledgeChangeManifest");
        public static string ChangeMapping => Get("ProjectKnowledgeChangeMapping");
        public static string ChangeImpact => Get("ProjectKnowledgeChangeImpact");
        public static string ChangeSourceSystem => Get("ProjectKnowledgeChangeSourceSystem");
        public static string ChangeExternalId => Get("ProjectKnowledgeChangeExternalId");
        public static string ChangeBuildReference => Get("ProjectKnowledgeChangeBuildReference");
        public static string ChangeBranch => Get("ProjectKnowledgeChangeBranch");
        public static string ChangeCommit => Get("ProjectKnowledgeChangeCommit");
        public static string ChangePathCount => Get("ProjectKnowledgeChangePathCount");
        public static string ChangeMappedPathCount => Get("ProjectKnowledgeChangeMappedPathCount");
        public static string ChangeUnmappedPathCount => Get("ProjectKnowledgeChangeUnmappedPathCount");
        public static string ChangePaths => Get("ProjectKnowledgeChangePaths");
        public static string ChangePathPattern => Get("ProjectKnowledgeChangePathPattern");
        public static string ChangeComponent => Get("ProjectKnowledgeChangeComponent");
        public static string ChangeVisibleTestCaseCount => Get("ProjectKnowledgeChangeVisibleTestCaseCount");
        public static string ChangeVisibleTestCases => Get("ProjectKnowledgeChangeVisibleTestCases");
        public static string ChangeManifestId => Get("ProjectKnowledgeChangeManifestId");
        public static string ChangeDirectMapping => Get("ProjectKnowledgeChangeDirectMapping");
        public static string ChangeRequirementMapping => Get("ProjectKnowledgeChangeRequirementMapping");
        public static string ChangeComponents => Get("ProjectKnowledgeChangeComponents");

        /// <summary>
        /// Returns the localized failure-cluster basis for a stored stable token.
        /// </summary>
        public static string FailureClusterBasisValue(string stableBasis) => stableBasis.ToLowerInvariant() switch {
            "shareddefectreferences" => FailureClusterBasisDefect,
            "matchingevidencesignature" => FailureClusterBasisSignature,
            _ => FailureClusterBasisIndividual
        };

        /// <summary>
        /// Returns the localized failure-cluster strength for a stored stable token.
        /// </summary>
        public static string FailureClusterStrengthValue(string stableStrength) => stableStrength.ToLowerInvariant() switch {
            "high" => FailureClusterStrengthHigh,
            "medium" => FailureClusterStrengthMedium,
            _ => FailureClusterStrengthLow
        };

        /// <summary>
        /// Returns the localized result mode for a stored stable token.
        /// </summary>
        public static string OutcomeModeValue(string stableMode) => stableMode?.ToLowerInvariant() switch {
            "success" => OutcomeSuccess,
            "partially" => OutcomePartially,
            "failure" => OutcomeFailure,
            _ => OutcomeNone
        };

        /// <summary>
        /// Builds a localized group title from a dataset and a grouping field.
        /// </summary>
        public static string GroupTitle(string dataSet, string field) =>
            string.Format(CultureInfo.CurrentUICulture, Get("ProjectKnowledgeGroupTitleFormat"), dataSet, field);

        /// <summary>
        /// Builds a localized dataset title for a relation operator.
        /// </summary>
        public static string RelationTitle(string sourceDataSet, string targetDataSet, ProjectKnowledgeRelationOperator relationOperator) =>
            string.Format(CultureInfo.CurrentUICulture, Get(relationOperator == ProjectKnowledgeRelationOperator.Exists
                ? "ProjectKnowledgeRelationExistsTitleFormat"
                : "ProjectKnowledgeRelationNotExistsTitleFormat"), sourceDataSet, targetDataSet);

        /// <summary>
        /// Resolves a localization key from the existing resource set in the active culture, falling back to the key itself.
        /// </summary>
        private static string Get(string name) =>
            Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;

        /// <summary>
        /// Test-environment policy labels. The two Allow properties name settings and return the
        /// same text whatever the setting's value.
        /// </summary>
        public static string TestEnvironmentPolicy => Get("ProjectKnowledgeTestEnvironmentPolicy");
        public static string PredefinedTestEnvironment => Get("ProjectKnowledgePredefinedTestEnvironment");
        public static string VisiblePredefinedTestEnvironments => Get("ProjectKnowledgeVisiblePredefinedTestEnvironments");
        public static string AllowOnlyOneActiveTestRunPerTestEnvironment => Get("ProjectKnowledgeAllowOnlyOneActiveTestRunPerTestEnvironment");
        public static string AllowDisablingTestEnvironments => Get("ProjectKnowledgeAllowDisablingTestEnvironments");
        public static string ExplicitEnvironmentAssignmentCount => Get("ProjectKnowledgeExplicitEnvironmentAssignmentCount");
        public static string EnvironmentsWithMultipleActiveRuns => Get("ProjectKnowledgeEnvironmentsWithMultipleActiveRuns");
        public static string ActiveRunsInConflictingEnvironments => Get("ProjectKnowledgeActiveRunsInConflictingEnvironments");
        public static string OrderPosition => Get("ProjectKnowledgeOrderPosition");
        public static string ProjectEnvironmentSettingsRestrictedNote => Get("ProjectKnowledgeProjectEnvironmentSettingsRestrictedNote");

        /// <summary>
        /// Failure-recurrence labels. The field labels RecurrenceBasis and RootCauseStatus pair
        /// with the value methods FailureRecurrenceBasisValue and FailureRootCauseStatusValue
        /// further down.
        /// </summary>
        public static string TestFailureRecurrences => Get("ProjectKnowledgeTestFailureRecurrences");
        public static string RecurrenceId => Get("ProjectKnowledgeRecurrenceId");
        public static string RecurrenceBasis => Get("ProjectKnowledgeRecurrenceBasis");
        public static string RecurrenceBasisCode => Get("ProjectKnowledgeRecurrenceBasisCode");
        public static string IndicatorStrength => Get("ProjectKnowledgeIndicatorStrength");
        public static string IndicatorStrengthCode => Get("ProjectKnowledgeIndicatorStrengthCode");
        public static string RootCauseStatus => Get("ProjectKnowledgeRootCauseStatus");
        public static string RootCauseStatusCode => Get("ProjectKnowledgeRootCauseStatusCode");
        public static string IsRecurring => Get("ProjectKnowledgeIsRecurring");
        public static string OccurrenceCount => Get("ProjectKnowledgeOccurrenceCount");
        public static string DistinctRuns => Get("ProjectKnowledgeDistinctRuns");
        public static string DistinctEnvironments => Get("ProjectKnowledgeDistinctEnvironments");
        public static string FirstOccurrence => Get("ProjectKnowledgeFirstOccurrence");
        public static string LastOccurrence => Get("ProjectKnowledgeLastOccurrence");
        public static string AffectedRuns => Get("ProjectKnowledgeAffectedRuns");
        public static string AffectedEnvironments => Get("ProjectKnowledgeAffectedEnvironments");
        public static string AffectedBuilds => Get("ProjectKnowledgeAffectedBuilds");
        public static string ChangeReferences => Get("ProjectKnowledgeChangeReferences");
        public static string Hypothesis => Get("ProjectKnowledgeHypothesis");
        /// <summary>
        /// Field labels only. The per-basis wording is produced separately by
        /// FailureRecurrenceHypothesis and FailureRecurrenceNextCheck.
        /// </summary>
        public static string NextCheck => Get("ProjectKnowledgeNextCheck");
        public static string SourceUrl => Get("ProjectKnowledgeSourceUrl");
        public static string RecurrenceNote => Get("ProjectKnowledgeRecurrenceNote");
        public static string RecurrenceScopeNote => Get("ProjectKnowledgeRecurrenceScopeNote");
        public static string RecurrenceIntegrationNote => Get("ProjectKnowledgeRecurrenceIntegrationNote");

        /// <summary>
        /// Matches the lowercased token, so casing in stored data does not matter.
        /// exactdefectreferenceset maps to the defect label, exactnormalizedevidence to the
        /// evidence label, and anything else to the individual label. These tokens differ from the
        /// failure-cluster ones, so a cluster token such as SharedDefectReferences passed here
        /// falls through to individual. Get runs only in the chosen arm, so one lookup happens per
        /// call. A null token throws NullReferenceException from ToLowerInvariant.
        /// </summary>
        public static string FailureRecurrenceBasisValue(string stableBasis) => stableBasis.ToLowerInvariant() switch {
            "exactdefectreferenceset" => Get("ProjectKnowledgeRecurrenceBasisDefect"),
            "exactnormalizedevidence" => Get("ProjectKnowledgeRecurrenceBasisEvidence"),
            _ => Get("ProjectKnowledgeRecurrenceBasisIndividual")
        };

        /// <summary>
        /// The comparison is ordinal and ignores case, so ConfirmedBySource, confirmedbysource and
        /// CONFIRMEDBYSOURCE all give the confirmed label. Every other value gives the unconfirmed
        /// label. The call is an instance method on stableStatus, so the token must be non-null.
        /// </summary>
        public static string FailureRootCauseStatusValue(string stableStatus) =>
            stableStatus.Equals("ConfirmedBySource", StringComparison.OrdinalIgnoreCase)
                ? Get("ProjectKnowledgeRootCauseConfirmed")
                : Get("ProjectKnowledgeRootCauseUnconfirmed");

        /// <summary>
        /// The switch selects a key name, and Get then runs once on the result. It uses the same
        /// three-way split as FailureRecurrenceBasisValue, so a given token gets a matching basis
        /// label and hypothesis.
        /// </summary>
        public static string FailureRecurrenceHypothesis(string stableBasis) => Get(stableBasis.ToLowerInvariant() switch {
            "exactdefectreferenceset" => "ProjectKnowledgeRecurrenceHypothesisDefect",
            "exactnormalizedevidence" => "ProjectKnowledgeRecurrenceHypothesisEvidence",
            _ => "ProjectKnowledgeRecurrenceHypothesisIndividual"
        });

        /// <summary>
        /// Mirrors FailureRecurrenceHypothesis with next-check keys. Adding a basis token means
        /// extending this switch, the hypothesis switch and FailureRecurrenceBasisValue together;
        /// otherwise the new token gets the individual text from whichever switch lacks it.
        /// </summary>
        public static string FailureRecurrenceNextCheck(string stableBasis) => Get(stableBasis.ToLowerInvariant() switch {
            "exactdefectreferenceset" => "ProjectKnowledgeRecurrenceNextCheckDefect",
            "exactnormalizedevidence" => "ProjectKnowledgeRecurrenceNextCheckEvidence",
            _ => "ProjectKnowledgeRecurrenceNextCheckIndividual"
        });

        public static string ReviewsDisabledNote => Get("ProjectKnowledgeReviewsDisabledNote");

        /// <summary>
        /// Four tester identity labels with independent keys. TesterIdentity reads its own key and
        /// is not built from the other three.
        /// </summary>
        public static string TesterDisplayName => Get("ProjectKnowledgeTesterDisplayName");
        public static string TesterSamName => Get("ProjectKnowledgeTesterSamName");
        public static string TesterUserId => Get("ProjectKnowledgeTesterUserId");
        public static string TesterIdentity => Get("ProjectKnowledgeTesterIdentity");
    }
}
