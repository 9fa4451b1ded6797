/*
 * Rebuilds a query plan from the export queries in an evidence set, and returns null when the
 * evidence is null or no rich result carries a query step. Duplicate step ids are removed by
 * ordinal comparison, and the first occurrence is kept. The contract version comes from the answer
 * passport when that version is supported; otherwise it is v2 if any step has relations, and v1 if
 * none does.
 */
using System;
using System.Linq;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.QualityLenses;

public static class QualityLensPlanFactory
{
    public static ProjectKnowledgeQueryPlan? FromEvidence(
        ProjectAiChatEvidenceSet evidence)
    {
        if (evidence is null)
        {
            return null;
        }
        var steps = evidence.RichResults
            .Select(result => result.ExportQuery)
            .OfType<ProjectKnowledgeQueryStep>()
            .DistinctBy(step => step.StepId, StringComparer.Ordinal)
            .ToArray();
        if (steps.Length == 0)
        {
            return null;
        }
        var version = evidence.AnswerPassport?.QueryContractVersion;
        return new ProjectKnowledgeQueryPlan(
            ProjectKnowledgeContract.IsSupportedVersion(version)
                ? version!
                : steps.Any(step => step.Relations?.Count > 0)
                    ? "project-knowledge-query/v2"
                    : "project-knowledge-query/v1",
            steps);
    }
}
