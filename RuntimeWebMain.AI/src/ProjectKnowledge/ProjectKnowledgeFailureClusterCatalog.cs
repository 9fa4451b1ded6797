/*
 * Describes one list-only entity for test failure clusters to the project knowledge layer, as a
 * fixed schema of named, typed, localized fields. Entities builds the definition anew on each call
 * and passes every field through the private Field helper, so all fields share one set of flags.
 * The entity carries the Internal AI sensitivity level.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Holds no state, and each Entities call returns a fresh array, so callers never share an
/// instance.
/// </summary>
internal static class ProjectKnowledgeFailureClusterCatalog
{
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities()
    {
        // The array holds exactly one entity, and its only operation is List. Cluster-wide values
        // such as clusterId, clusterSize and sharedDefectReferences sit in the same flat field set
        // as per-run and per-test-case values. The field named id uses the test result id label.
        // Multi-valued data such as defect references and attachment extensions is typed as
        // String.
        return new[]
        {
            new ProjectKnowledgeEntityDefinition(
                "test_failure_cluster",
                ProjectKnowledgeLocalization.TestFailureClusters,
                new[]
                {
                    Field("id", ProjectKnowledgeLocalization.TestResultId, ProjectKnowledgeFieldType.Identifier),
                    Field("clusterId", ProjectKnowledgeLocalization.ClusterId, ProjectKnowledgeFieldType.String),
                    Field("clusterBasisCode", ProjectKnowledgeLocalization.ClusterBasisCode, ProjectKnowledgeFieldType.String),
                    Field("clusterBasis", ProjectKnowledgeLocalization.ClusterBasis, ProjectKnowledgeFieldType.String),
                    Field("groupingStrengthCode", ProjectKnowledgeLocalization.GroupingStrengthCode, ProjectKnowledgeFieldType.String),
                    Field("groupingStrength", ProjectKnowledgeLocalization.GroupingStrength, ProjectKnowledgeFieldType.String),
                    Field("clusterSize", ProjectKnowledgeLocalization.ClusterSize, ProjectKnowledgeFieldType.Integer),
                    Field("distinctTestCaseCount", ProjectKnowledgeLocalization.DistinctTestCases, ProjectKnowledgeFieldType.Integer),
                    Field("evidenceSummary", ProjectKnowledgeLocalization.EvidenceSummary, ProjectKnowledgeFieldType.String),
                    Field("sharedDefectReferences", ProjectKnowledgeLocalization.SharedDefectReferences, ProjectKnowledgeFieldType.String),
                    Field("testRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
                    Field("testRunTitle", ProjectKnowledgeLocalization.TestRunTitle, ProjectKnowledgeFieldType.String),
                    Field("testRunCompletedUtc", ProjectKnowledgeLocalization.TestRunCompleted, ProjectKnowledgeFieldType.DateTime),
                    Field("isLatestFailedRun", ProjectKnowledgeLocalization.LatestFailedRun, ProjectKnowledgeFieldType.Boolean),
                    Field("testCaseId", ProjectKnowledgeLocalization.TestCaseId, ProjectKnowledgeFieldType.Identifier),
                    Field("testCaseTitle", ProjectKnowledgeLocalization.TestCaseTitle, ProjectKnowledgeFieldType.String),
                    Field("tester", ProjectKnowledgeLocalization.Tester, ProjectKnowledgeFieldType.String),
                    Field("defectReferences", ProjectKnowledgeLocalization.DefectReferences, ProjectKnowledgeFieldType.String),
                    Field("attachmentCount", ProjectKnowledgeLocalization.AttachmentCount, ProjectKnowledgeFieldType.Integer),
                    Field("attachmentExtensions", ProjectKnowledgeLocalization.AttachmentExtensions, ProjectKnowledgeFieldType.String)
                },
                new[] { ProjectKnowledgeOperation.List },
                Array.Empty<string>(),
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Internal)
        };
    }

    /// <summary>
    /// Builds each field as filterable and groupable but neither selectable nor searchable.
    /// Changing these flags here changes every field of this entity. It does not affect the
    /// recurrence catalog, which has its own copy of this helper.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type)
    {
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
