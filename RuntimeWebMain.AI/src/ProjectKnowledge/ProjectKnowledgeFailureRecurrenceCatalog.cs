/*
 * Describes one list-only entity for recurring test failures to the project knowledge layer, as a
 * fixed schema of named, typed, localized fields. Entities builds the definition anew on each call
 * and sends every field through the private Field helper, so all fields carry the same flags. The
 * schema mixes recurrence-level facts with per-member run, environment and test case values.
 * Recurrence-level facts include the basis, strength, root cause status, counts, first and last
 * occurrence, hypothesis and next check. The entity carries the Internal AI sensitivity level.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Has no state. It follows the same shape as the failure cluster catalog but keeps its own field
/// list and its own Field helper.
/// </summary>
internal static class ProjectKnowledgeFailureRecurrenceCatalog
{
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities()
    {
        // Only one entity is returned, and List is its only operation. Several facts come as a
        // code field plus a text field, such as recurrenceBasisCode with recurrenceBasis and
        // rootCauseStatusCode with rootCauseStatus, each declared as a separate String field.
        // memberEvidenceSummary and memberChangeReferences reuse the EvidenceSummary and
        // ChangeReferences labels of evidenceSummary and changeReferences, so only the field name
        // tells each pair apart. List-like values such as affectedRuns, affectedEnvironments and
        // affectedBuilds are typed String, as is sourceUrl.
        return new[]
        {
            new ProjectKnowledgeEntityDefinition(
                "test_failure_recurrence",
                ProjectKnowledgeLocalization.TestFailureRecurrences,
                new[]
                {
                    Field("id", ProjectKnowledgeLocalization.TestResultId, ProjectKnowledgeFieldType.Identifier),
                    Field("recurrenceId", ProjectKnowledgeLocalization.RecurrenceId, ProjectKnowledgeFieldType.String),
                    Field("recurrenceBasisCode", ProjectKnowledgeLocalization.RecurrenceBasisCode, ProjectKnowledgeFieldType.String),
                    Field("recurrenceBasis", ProjectKnowledgeLocalization.RecurrenceBasis, ProjectKnowledgeFieldType.String),
                    Field("indicatorStrengthCode", ProjectKnowledgeLocalization.IndicatorStrengthCode, ProjectKnowledgeFieldType.String),
                    Field("indicatorStrength", ProjectKnowledgeLocalization.IndicatorStrength, ProjectKnowledgeFieldType.String),
                    Field("rootCauseStatusCode", ProjectKnowledgeLocalization.RootCauseStatusCode, ProjectKnowledgeFieldType.String),
                    Field("rootCauseStatus", ProjectKnowledgeLocalization.RootCauseStatus, ProjectKnowledgeFieldType.String),
                    Field("isRecurring", ProjectKnowledgeLocalization.IsRecurring, ProjectKnowledgeFieldType.Boolean),
                    Field("occurrenceCount", ProjectKnowledgeLocalization.OccurrenceCount, ProjectKnowledgeFieldType.Integer),
                    Field("distinctRunCount", ProjectKnowledgeLocalization.DistinctRuns, ProjectKnowledgeFieldType.Integer),
                    Field("distinctTestCaseCount", ProjectKnowledgeLocalization.DistinctTestCases, ProjectKnowledgeFieldType.Integer),
                    Field("distinctEnvironmentCount", ProjectKnowledgeLocalization.DistinctEnvironments, ProjectKnowledgeFieldType.Integer),
                    Field("firstOccurrenceUtc", ProjectKnowledgeLocalization.FirstOccurrence, ProjectKnowledgeFieldType.DateTime),
                    Field("lastOccurrenceUtc", ProjectKnowledgeLocalization.LastOccurrence, ProjectKnowledgeFieldType.DateTime),
                    Field("evidenceSummary", ProjectKnowledgeLocalization.EvidenceSummary, ProjectKnowledgeFieldType.String),
                    Field("sharedDefectReferences", ProjectKnowledgeLocalization.SharedDefectReferences, ProjectKnowledgeFieldType.String),
                    Field("affectedRuns", ProjectKnowledgeLocalization.AffectedRuns, ProjectKnowledgeFieldType.String),
                    Field("affectedEnvironments", ProjectKnowledgeLocalization.AffectedEnvironments, ProjectKnowledgeFieldType.String),
                    Field("affectedBuilds", ProjectKnowledgeLocalization.AffectedBuilds, ProjectKnowledgeFieldType.String),
                    Field("changeReferences", ProjectKnowledgeLocalization.ChangeReferences, ProjectKnowledgeFieldType.String),
                    Field("hypothesis", ProjectKnowledgeLocalization.Hypothesis, ProjectKnowledgeFieldType.String),
                    Field("nextCheck", ProjectKnowledgeLocalization.NextCheck, ProjectKnowledgeFieldType.String),
                    Field("testRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
                    Field("testRunTitle", ProjectKnowledgeLocalization.TestRunTitle, ProjectKnowledgeFieldType.String),
                    Field("testRunCompletedUtc", ProjectKnowledgeLocalization.TestRunCompleted, ProjectKnowledgeFieldType.DateTime),
                    Field("testEnvironmentId", ProjectKnowledgeLocalization.TestEnvironmentId, ProjectKnowledgeFieldType.Identifier),
                    Field("testEnvironmentTitle", ProjectKnowledgeLocalization.TestEnvironment, ProjectKnowledgeFieldType.String),
                    Field("testCaseId", ProjectKnowledgeLocalization.TestCaseId, ProjectKnowledgeFieldType.Identifier),
                    Field("testCaseTitle", ProjectKnowledgeLocalization.TestCaseTitle, ProjectKnowledgeFieldType.String),
                    Field("tester", ProjectKnowledgeLocalization.Tester, ProjectKnowledgeFieldType.String),
                    Field("defectReferences", ProjectKnowledgeLocalization.DefectReferences, ProjectKnowledgeFieldType.String),
                    Field("memberEvidenceSummary", ProjectKnowledgeLocalization.EvidenceSummary, ProjectKnowledgeFieldType.String),
                    Field("memberChangeReferences", ProjectKnowledgeLocalization.ChangeReferences, ProjectKnowledgeFieldType.String),
                    Field("sourceUrl", ProjectKnowledgeLocalization.SourceUrl, ProjectKnowledgeFieldType.String)
                },
                new[] { ProjectKnowledgeOperation.List },
                Array.Empty<string>(),
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Internal)
        };
    }

    /// <summary>
    /// Returns a field that is filterable and groupable but neither selectable nor searchable.
    /// Every field of this entity takes these flags, and editing them here leaves the cluster
    /// catalog untouched.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type)
    {
        // The arguments pass through unchanged. The display name is whatever
        // ProjectKnowledgeLocalization value the call site chose and is not derived from the name.
        return new ProjectKnowledgeFieldDefinition(
            name,
            displayName,
            type,
            filterable: true,
            groupable: true,
            selectable: false,
            searchable: false);
    }
}
