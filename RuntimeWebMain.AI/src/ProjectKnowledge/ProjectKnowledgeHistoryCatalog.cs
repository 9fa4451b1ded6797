/*
 * Describes the two history entities the AI project-knowledge feature can expose. One holds
 * per-test-run history with result counts and percentages, and the other holds per-test-case
 * history aggregated over observed runs. Both allow only the List operation and are tagged
 * AiSensitivity.Internal, whereas the governance catalog leaves sensitivity to the constructor
 * default. Every field is built by the private Field helper, which fixes all flags, so no history
 * field is searchable.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

internal static class ProjectKnowledgeHistoryCatalog
{
   /// <summary>
   /// Returns test_run_history first and test_case_history second, with counts typed Integer and
   /// percentages Decimal. failureRatePercent and dataCompletenessPercent appear in both entities
   /// with the same labels. test_case_history's latestTestRunId and latestTestRunTitle reuse the
   /// labels of test_run_history's id and title, so the machine name is what tells these fields
   /// apart.
   /// </summary>
   public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities()
   {
      // A new list and new definitions are built on each call. Sensitivity is passed by name as
      // Internal, and leaving that argument out falls back to the constructor default, as the
      // governance entities do.
      return
      [
         new ProjectKnowledgeEntityDefinition(
            "test_run_history",
            ProjectKnowledgeLocalization.TestRunHistory,
            [
               Field("id", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
               Field("title", ProjectKnowledgeLocalization.TestRunTitle, ProjectKnowledgeFieldType.String),
               Field("startedUtc", ProjectKnowledgeLocalization.Started, ProjectKnowledgeFieldType.DateTime),
               Field("completedUtc", ProjectKnowledgeLocalization.Completed, ProjectKnowledgeFieldType.DateTime),
               Field("historyUtc", ProjectKnowledgeLocalization.HistoryPoint, ProjectKnowledgeFieldType.DateTime),
               Field("isFinished", ProjectKnowledgeLocalization.TestRunIsFinished, ProjectKnowledgeFieldType.Boolean),
               Field("testPlanId", ProjectKnowledgeLocalization.TestPlanId, ProjectKnowledgeFieldType.Identifier),
               Field("testEnvironmentId", ProjectKnowledgeLocalization.TestEnvironmentId, ProjectKnowledgeFieldType.Identifier),
               Field("totalResultCount", ProjectKnowledgeLocalization.TotalResults, ProjectKnowledgeFieldType.Integer),
               Field("successfulCount", ProjectKnowledgeLocalization.SuccessfulResults, ProjectKnowledgeFieldType.Integer),
               Field("partiallySuccessfulCount", ProjectKnowledgeLocalization.PartiallySuccessfulResults, ProjectKnowledgeFieldType.Integer),
               Field("failedCount", ProjectKnowledgeLocalization.FailedResults, ProjectKnowledgeFieldType.Integer),
               Field("notTestedCount", ProjectKnowledgeLocalization.NotTestedResults, ProjectKnowledgeFieldType.Integer),
               Field("successRatePercent", ProjectKnowledgeLocalization.SuccessRate, ProjectKnowledgeFieldType.Decimal),
               Field("partialRatePercent", ProjectKnowledgeLocalization.PartialRate, ProjectKnowledgeFieldType.Decimal),
               Field("failureRatePercent", ProjectKnowledgeLocalization.FailureRate, ProjectKnowledgeFieldType.Decimal),
               Field("dataCompletenessPercent", ProjectKnowledgeLocalization.DataCompleteness, ProjectKnowledgeFieldType.Decimal)
            ],
            [
               ProjectKnowledgeOperation.List
            ],
            sensitivity: AiSensitivity.Internal
         ),
         new ProjectKnowledgeEntityDefinition(
            "test_case_history",
            ProjectKnowledgeLocalization.TestCaseHistory,
            [
               Field("id", ProjectKnowledgeLocalization.TestCaseId, ProjectKnowledgeFieldType.Identifier),
               Field("title", ProjectKnowledgeLocalization.TestCaseTitle, ProjectKnowledgeFieldType.String),
               Field("observedRunCount", ProjectKnowledgeLocalization.ObservedRuns, ProjectKnowledgeFieldType.Integer),
               Field("successfulRunCount", ProjectKnowledgeLocalization.SuccessfulRuns, ProjectKnowledgeFieldType.Integer),
               Field("partiallySuccessfulRunCount", ProjectKnowledgeLocalization.PartiallySuccessfulRuns, ProjectKnowledgeFieldType.Integer),
               Field("failedRunCount", ProjectKnowledgeLocalization.FailedRuns, ProjectKnowledgeFieldType.Integer),
               Field("notTestedRunCount", ProjectKnowledgeLocalization.NotTestedRuns, ProjectKnowledgeFieldType.Integer),
               Field("failureRatePercent", ProjectKnowledgeLocalization.FailureRate, ProjectKnowledgeFieldType.Decimal),
               Field("dataCompletenessPercent", ProjectKnowledgeLocalization.DataCompleteness, ProjectKnowledgeFieldType.Decimal),
               Field("conclusiveRunCount", ProjectKnowledgeLocalization.ConclusiveRuns, ProjectKnowledgeFieldType.Integer),
               Field("successFailureTransitionCount", ProjectKnowledgeLocalization.SuccessFailureTransitions, ProjectKnowledgeFieldType.Integer),
               Field("hasSuccessFailureTransition", ProjectKnowledgeLocalization.HasSuccessFailureTransition, ProjectKnowledgeFieldType.Boolean),
               Field("hasFailure", ProjectKnowledgeLocalization.HasFailure, ProjectKnowledgeFieldType.Boolean),
               Field("firstObservedUtc", ProjectKnowledgeLocalization.FirstObserved, ProjectKnowledgeFieldType.DateTime),
               Field("lastObservedUtc", ProjectKnowledgeLocalization.LastObserved, ProjectKnowledgeFieldType.DateTime),
               Field("latestTestRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
               Field("latestTestRunTitle", ProjectKnowledgeLocalization.TestRunTitle, ProjectKnowledgeFieldType.String),
               Field("latestOutcome", ProjectKnowledgeLocalization.LatestOutcome, ProjectKnowledgeFieldType.String),
               Field("latestOutcomeCode", ProjectKnowledgeLocalization.OutcomeModeCode, ProjectKnowledgeFieldType.String),
               Field("contributingSourceCount", ProjectKnowledgeLocalization.ContributingSources, ProjectKnowledgeFieldType.Integer),
               Field("sourcesTruncated", ProjectKnowledgeLocalization.SourcesTruncated, ProjectKnowledgeFieldType.Boolean)
            ],
            [
               ProjectKnowledgeOperation.List
            ],
            sensitivity: AiSensitivity.Internal
         )
      ];
   }

   /// <summary>
   /// Unlike the governance helper, this one takes no searchable argument. The last constructor
   /// flag is always false, which fits entities whose only operation is List.
   /// </summary>
   private static ProjectKnowledgeFieldDefinition Field(
      string name,
      string displayName,
      ProjectKnowledgeFieldType type)
   {
      // The first two flags are true as in the governance helper, but the third is false here. So
      // history fields differ from governance fields in that position as well as in searchability.
      return new ProjectKnowledgeFieldDefinition(name, displayName, type, true, true, false, false);
   }
}
